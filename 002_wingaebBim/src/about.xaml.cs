using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace wingaebBim
{
	/// <summary>
	/// The About box of wingaeb BIM
	/// </summary>
	/// <remarks>It shows the version of the program</remarks>
	public partial class About : Window
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public About()
		{
			InitializeComponent();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			this.MouseLeftButtonUp += (mbsender, mbe) => { this.Close(); };
			this.KeyUp += this.CloseOnEscape;

			// Read at load time, so Version must be set before the window is shown;
			// ShowAboutDialog sets it in the object initializer before ShowDialog.
			this.VersionLabel.Content = string.Format(CultureInfo.CurrentCulture, "{0}", this._version);
		}

		private string _version = "";

		/// <summary>
		/// The version string of the program
		/// </summary>
		public string Version { get => _version; set => _version = value; }

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			// UseShellExecute must be true so the web or mailto link goes to the default handler;
			// on .NET it defaults to false.
			Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
			e.Handled = true;
		}

		private void CloseOnEscape(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				this.Close();
			}
		}
	}
}
