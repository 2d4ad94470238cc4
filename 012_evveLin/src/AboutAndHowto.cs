using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace evveLin;

/// <summary>
/// About
/// </summary>
public partial class About : Window, IComponentConnector
{
	private string _version = "";

	/// <summary>
	/// Initialisiert die Komponente.
	/// </summary>
	public About()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Handelt das Laden.
	/// </summary>
	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		// Any left click, or Escape, closes the dialog.
		base.MouseLeftButtonUp += delegate
		{
			Close();
		};
		base.KeyUp += new KeyEventHandler(CloseOnEscape);
		// Version is read only here, so it must be set before the window is shown.
		VersionLabel.Content = string.Format(CultureInfo.CurrentCulture, "{0}", new object[1] { _version });
	}

	/// <summary>
	/// Ruft die Version ab oder legt sie fest.
	/// </summary>
	public string Version
	{
		get
		{
			return _version;
		}
		set
		{
			_version = value;
		}
	}

	/// <summary>
	/// Opens the link in the default browser.
	/// </summary>
	private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
	{
		// UseShellExecute lets the shell open the http and mailto links with their default
		// handler. Without it, .NET tries to start the URI as a program.
		Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri)
		{
			UseShellExecute = true
		});
		// Stops any further handling of the navigation request.
		e.Handled = true;
	}

	/// <summary>
	/// Close dialog on escape.
	/// </summary>
	private void CloseOnEscape(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			Close();
		}
	}
}

/// <summary>
/// Interaction logic for howto.xaml.
/// </summary>
public partial class Howto : Window, IComponentConnector
{
	/// <summary>
	/// Initialisiert die Komponente.
	/// </summary>
	public Howto()
	{
		InitializeComponent();
	}

	/// <summary>
	/// Handelt das Laden.
	/// </summary>
	private void Window_Loaded(object sender, RoutedEventArgs e)
	{
		base.KeyUp += new KeyEventHandler(CloseOnEscape);
		HowtoDocumentViewer.AcceptsTab = true;
		string path = Path.Combine(GetDokumentationLocation(), "Bedienhinweise.rtf");
		string documentContent = null;
		// If the file is missing or fails to read or parse, the viewer is left empty and no error
		// is shown.
		try
		{
			FileStream fs = File.OpenRead(path);
			StreamReader sr = new StreamReader(fs);
			documentContent = sr.ReadToEnd();
			sr.Close();
			fs.Close();
			SetRtf(documentContent);
		}
		catch (Exception)
		{
		}
	}

	/// <summary>
	/// GetDokumentationLocation
	/// </summary>
	private static string GetDokumentationLocation()
	{
		// The folder is found next to the entry assembly, not the working directory.
		return Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "Dokumentation");
	}

	/// <summary>
	/// Close dialog on escape.
	/// </summary>
	private void CloseOnEscape(object sender, KeyEventArgs e)
	{
		if (e.Key == Key.Escape)
		{
			Close();
		}
	}

	/// <summary>
	/// Sets the rtf.
	/// </summary>
	public void SetRtf(string document)
	{
		using MemoryStream rtfMemoryStream = new MemoryStream(Encoding.UTF8.GetBytes(document));
		rtfMemoryStream.Position = 0L;
		// Selecting everything first makes Load replace the whole document instead of inserting at
		// the caret.
		HowtoDocumentViewer.SelectAll();
		HowtoDocumentViewer.Selection.Load(rtfMemoryStream, DataFormats.Rtf);
	}
}
