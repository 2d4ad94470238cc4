using System;
using System.Windows;

namespace evveLin;

/// <summary>
/// App
/// </summary>
public partial class App : Application
{
	private string _fileToOpen;

	/// <summary>
	/// Ruft die zu öffnende Datei ab.
	/// </summary>
	public string FileToOpen
	{
		get
		{
			return _fileToOpen;
		}
	}

	/// <summary>
	/// Ruft die Link-Datei ab oder legt sie fest.
	/// </summary>
	public string LinkFileToOpen
	{
		get;
		set;
	}

	/// <summary>
	/// Ruft die GAEB ID ab oder legt sie fest.
	/// </summary>
	public string LinkGaebId
	{
		get;
		set;
	}

	/// <summary>
	/// Ruft die IFC ID ab oder legt sie fest.
	/// </summary>
	public string LinkIfcId
	{
		get;
		set;
	}

	/// <summary>
	/// Ruft die DockWindow  ab oder legt diese fest.
	/// </summary>
	public bool DockWindow
	{
		get;
		set;
	}

	/// <summary>
	/// Initialisiert eine neue Instanz der <see cref="T:evveLin.App" />-Klasse.
	/// </summary>
	public App()
	{
		_fileToOpen = null;
		LinkFileToOpen = string.Empty;
		LinkGaebId = string.Empty;
		LinkIfcId = string.Empty;
		DockWindow = false;
		// Startup is raised before the StartupUri window is created, so that window already sees
		// the parsed options.
		base.Startup += new StartupEventHandler(Application_Startup);
	}

	/// <summary>
	/// Handelt das Application Startup.
	/// </summary>
	private void Application_Startup(object sender, StartupEventArgs e)
	{
		// Options are read by position: -l at index 1 with its value at 2, -g at 3/4, -j at 5/6,
		// -d at 7. Example: "a.x83 -l b.ifc -g 12 -j 34 -d" sets all five. A later option only
		// counts if every earlier slot is filled.
		if (e.Args.Length != 0)
		{
			_fileToOpen = e.Args[0];
			// If the first argument is a switch, no file is opened and FileToOpen stays null.
			if (_fileToOpen.StartsWith("-") || _fileToOpen.StartsWith("/"))
			{
				_fileToOpen = null;
			}
		}
		if (e.Args.Length > 2)
		{
			if (e.Args[1].StartsWith("-l") || e.Args[1].StartsWith("/l"))
			{
				LinkFileToOpen = e.Args[2];
			}
		}
		if (e.Args.Length > 4)
		{
			if (e.Args[3].StartsWith("-g") || e.Args[3].StartsWith("/g"))
			{
				LinkGaebId = e.Args[4];
			}
		}
		if (e.Args.Length > 6)
		{
			if (e.Args[5].StartsWith("-j") || e.Args[5].StartsWith("/j"))
			{
				LinkIfcId = e.Args[6];
			}
		}
		if (e.Args.Length > 7)
		{
			if (e.Args[7].StartsWith("-d") || e.Args[7].StartsWith("/d"))
			{
				DockWindow = true;
			}
		}
	}

	/// <summary>
	/// Exception.Message formatted
	/// </summary>
	public static string ExceptionMessage(Exception e, int maxDepth)
	{
		// maxDepth counts the outer exception, so 1 or less yields only its message. A null
		// exception yields "".
		string messages = "";
		if (e != null)
		{
			messages = e.Message ?? "";
			if (e.InnerException != null && maxDepth > 1)
			{
				messages = messages + "\r\n" + ExceptionMessage(e.InnerException, maxDepth - 1);
			}
		}
		return messages;
	}
}
