using System;
using System.Linq;
using System.Windows;

namespace wingaebBim
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Application
	{
		string _fileToOpen = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public App()
		{
			this.Startup += this.Application_Startup;
		}

		private void Application_Startup(object sender, StartupEventArgs e)
		{
			// Only the first argument is considered; one starting with "-" or "/" is taken as a
			// switch, so no file is opened.
			if (e.Args.Length > 0)
			{
				this._fileToOpen = e.Args[0];
				if (this._fileToOpen.StartsWith("-") || this._fileToOpen.StartsWith("/"))
				{ this._fileToOpen = null; }
			}
		}

		/// <summary>
		/// File to open
		/// </summary>
		/// <remarks>It comes from command line parameters of the application</remarks>
		public string FileToOpen { get => _fileToOpen; }

		/// <summary>
		/// Constructs the complete exception message
		/// </summary>
		/// <param name="e">The exception</param>
		/// <param name="maxDepth">The meximum depth of the inner exceptions</param>
		/// <returns>The messages of the exception and its inner exceptions</returns>
		public static string ExceptionMessage(Exception e, int maxDepth)
		{
			// A null exception gives an empty string.
			string res = "";

			if (e != null)
			{
				res = e.Message ?? "";

				// maxDepth counts the outer exception: 1 gives only its message, 2 adds the first
				// inner one on a new line. Values below 1 still return the outer message.
				if ((e.InnerException != null) && (maxDepth > 1))
				{
					res = res + "\r\n" + ExceptionMessage(e.InnerException, maxDepth - 1);
				}
			}

			return res;
		}
	}
}
