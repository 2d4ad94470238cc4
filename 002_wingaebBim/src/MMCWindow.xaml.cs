/*
 * Lets the user open a .mmc container, hands it to a BimFileHandler that extracts it, and fills
 * two combo boxes with its building model and BoQ file descriptions. A container can be opened
 * through the Open command's file dialog, or from the path App took from the command line once the
 * window has loaded. The show buttons start the external viewers wingaebx.exe and evveLin.exe with
 * the selected file, the link file and both selected ids; the download buttons copy the selected
 * file out of the extraction directory. All of these read the selections that the two
 * SelectionChanged handlers write into the shared handler, so a container must be opened first.
 * The started processes are kept so that the Close command can ask their main windows to close.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Globalization;
using Microsoft.Win32;
using BimBase;
using MMContainer;
using System.Diagnostics;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace wingaebBim
{
	/// <summary>
	/// Interaction logic for MmcWindow.xaml
	/// </summary>
	public partial class MmcWindow : Window
	{
		/// <summary>
		/// Holds the extraction directory, the file lists and the current GAEB and IFC selections
		/// that the show and save methods read; the Close command replaces it with a fresh
		/// instance.
		/// </summary>
		BimFileHandler _myBimFileHandler = null;
		/// <summary>
		/// Only the most recently started wingaebx process is kept; starting another overwrites it.
		/// </summary>
		Process _wingaebProcess = null;
		Process _ifcProcess = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public MmcWindow()
		{
			InitializeComponent();
			this._myBimFileHandler = new BimFileHandler();
			this._wingaebProcess = null;
			this._ifcProcess = null;
		}

		/// <summary>
		/// Routes Open and Close to this window's handlers; both CanExecute handlers always allow
		/// execution. Runs from Window_Initialized.
		/// </summary>
		private void AddCommandBindings()
		{
			CommandBinding cbOpen = new CommandBinding(
				ApplicationCommands.Open, this.OpenCommandHandler, this.OpenCanExecuteHandler);
			this.CommandBindings.Add(cbOpen);
			CommandBinding cbClose = new CommandBinding(
				ApplicationCommands.Close, this.CloseCommandHandler, this.CloseCanExecuteHandler);
			this.CommandBindings.Add(cbClose);
		}

		private void Window_Initialized(object sender, EventArgs e)
		{
			AddCommandBindings();
		}

		/// <summary>
		/// A cancelled dialog does nothing. A failure is shown with the full ToString text,
		/// including the stack trace, unlike the other handlers, which use ExceptionMessage with
		/// depth 1.
		/// </summary>
		private void OpenCommandHandler(object sender, RoutedEventArgs e)
		{
			try
			{
				OpenFileDialog fileDialog = new OpenFileDialog();
				fileDialog.Filter = "BIM-LV-Container (*.mmc)|*.mmc";
				bool? result = fileDialog.ShowDialog(this);

				if (result == true)
				{ OpenFile(fileDialog.FileName); }
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.ToString(), "Fehler beim Öffnen der Datei", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		private void OpenCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		/// <summary>
		/// CloseMainWindow only asks each viewer to close, and the ?. skips viewers that were never
		/// started; Shutdown then ends this application whether or not they close.
		/// </summary>
		private void CloseCommandHandler(object sender, RoutedEventArgs e)
		{
			this._myBimFileHandler = null;
			this._myBimFileHandler = new BimFileHandler();

			//AktivesFenster schließen 
			_wingaebProcess?.CloseMainWindow();
			_ifcProcess?.CloseMainWindow();

			//MainWindow schließen -> führt zum Beenden des Programmes
			App.Current.Shutdown();

		}

		private void CloseCanExecuteHandler(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}
		/// <summary>
		/// An empty or whitespace path is ignored without a message. The extension test upper-cases
		/// the path and looks at the last three characters only, so "plan.mmc" and "plan.MMC" both
		/// reach OpenMmcFile.
		/// </summary>
		public void OpenFile(string filePath)
		{
			if (!string.IsNullOrWhiteSpace(filePath))
			{
				if (!File.Exists(filePath))
				{
					MessageBox.Show(
						string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath),
						"Fehler beim Öffnen der Datei",
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
				else if (filePath.ToUpper().EndsWith("MMC"))
				{
					OpenMmcFile(filePath);
				}
				else
				{
					MessageBox.Show(
						string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht erkannt werden.", filePath),
						"Fehler beim Öffnen der Datei",
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}

			}
		}

		/// <summary>
		/// Public and reachable without OpenFile, so it checks for the file again itself. Any
		/// exception, from the handler or from the UI updates, ends in the message box at the end.
		/// </summary>
		public void OpenMmcFile(string filePath)
		{

			try
			{
				if (!File.Exists(filePath))
				{
					MessageBox.Show(
						string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gefunden werden.", filePath),
						"Fehler beim Öffnen der Datei",
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
				else
				{
					// A non-empty error message is shown whatever the return value is, so text can
					// appear even when the open succeeds.
					bool returnValue = this._myBimFileHandler.OpenBimFile(filePath, out ErrorMessage errorMessage);

					if (!string.IsNullOrEmpty(errorMessage?.Message))
					{ System.Windows.MessageBox.Show(errorMessage.Message, errorMessage.Caption, MessageBoxButton.OK, MessageBoxImage.Error); }


					// On failure the viewer buttons are disabled with a 2-unit border, OpenBoth is
					// disabled and the download buttons are hidden; the combo boxes and text
					// blocks are left as they were.
					if (!returnValue)
					{
						this.IfcFileButton1.IsEnabled = false;
						this.IfcFileButton1.BorderThickness = new Thickness(2);
						this.GaebFileButton1.IsEnabled = false;
						this.GaebFileButton1.BorderThickness = new Thickness(2);
						this.OpenBothButton.IsEnabled = false;
						this.GaebFileDownloadButton.Visibility = Visibility.Hidden;
						this.IfcFileDownloadButton.Visibility = Visibility.Hidden;
					}
					else
					{
						//IFC-Dateiliste
						IfcFilesCB.Visibility = Visibility.Visible;
						// First() throws InvalidOperationException on an empty list; the outer
						// catch turns that into the "Exception beim Verarbeiten" message.
						IfcFilesCB.ItemsSource = this._myBimFileHandler.FilesFromMmcXml.BuildingModelFiles;
						IfcFilesCB.SelectedItem = this._myBimFileHandler.FilesFromMmcXml.BuildingModelFiles.First();
						IfcFilesCB.FontSize = 14;
						//GAEB-Dateiliste
						GaebFilesCB.Visibility = Visibility.Visible;
						GaebFilesCB.ItemsSource = this._myBimFileHandler.FilesFromMmcXml.BoQFiles;
						GaebFilesCB.SelectedItem = this._myBimFileHandler.FilesFromMmcXml.BoQFiles.First();
						GaebFilesCB.FontSize = 14;
						this.IfcFileButton1.IsEnabled = true;
						this.IfcFileButton1.BorderThickness = new Thickness(0);
						this.GaebFileButton1.IsEnabled = true;
						this.GaebFileButton1.BorderThickness = new Thickness(0);

						this.GaebFileDownloadButton.Visibility = Visibility.Visible;
						this.IfcFileDownloadButton.Visibility = Visibility.Visible;
						this.MultimodelFileTextBlock.Text = this._myBimFileHandler.MultiModelFileName;
						this.LinkFileTextBlock.Text = this._myBimFileHandler.LinkFileName;
						this.Title = "wingaeb BIM - " + this._myBimFileHandler.BimFileName;
						this.OpenBothButton.IsEnabled = true;
					}

				}
			}
			catch (Exception e)
			{
				MessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, "Exception beim Verarbeiten der Datei {0}. {1}", filePath, App.ExceptionMessage(e, 1)),
					"Fehler beim Öffnen der Datei",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Lookup order: the entry assembly's directory if wingaebx.exe is there; otherwise the
		/// sibling folder "wingaeb xml" next to that directory (for "...\bin" this gives
		/// "...\wingaeb xml"). On Windows, an AppPath value under the HKLM Settings key replaces
		/// that sibling folder; a missing key yields null and keeps it. The caller checks whether
		/// the exe really exists.
		/// </summary>
		private static string GetWingaebExeLocation()
		{
			string exeLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

			if (!File.Exists(Path.Combine(exeLocation, "wingaebx.exe")))
			{
				exeLocation = Path.Combine(Directory.GetParent(exeLocation).FullName, "wingaeb xml");
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					using (RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\wingaeb\\wingaeb xml\\Settings"))
					{
						string appPath = settingsKey?.GetValue("AppPath") as string;
						if (appPath != null)
						{ exeLocation = appPath; }
					}
				}
			}

			return exeLocation;
		}

		/// <summary>
		/// Same order as GetWingaebExeLocation, but it tests for evveLin.exe and reads the "wingaeb
		/// ifc" key. The fallback folder is still "wingaeb xml".
		/// </summary>
		private static string GetEvveLinLocation()
		{
			string exeLocation = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);

			if (!File.Exists(Path.Combine(exeLocation, "evveLin.exe")))
			{
				exeLocation = Path.Combine(Directory.GetParent(exeLocation).FullName, "wingaeb xml");
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
				{
					using (RegistryKey settingsKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\wingaeb\\wingaeb ifc\\Settings"))
					{
						string appPath = settingsKey?.GetValue("AppPath") as string;
						if (appPath != null)
						{ exeLocation = appPath; }
					}
				}
			}

			return exeLocation;
		}

		private void GaebFileButton1_Click(object sender, RoutedEventArgs e)
		{
			ShowGaebFile(false);
		}
		private void GaebFileDownloadButton_Click(object sender, RoutedEventArgs e)
		{
			this.SaveGaebFile();
		}
		/// <summary>
		/// Builds the argument line: the quoted GAEB path, -l with the quoted link file path, -g
		/// with the selected GAEB id and -j with the selected IFC id, both unquoted, plus -d for
		/// side by side. With ids 2 and 5 this gives "\"&lt;dir&gt;\\a.x86\" -l
		/// \"&lt;dir&gt;\\&lt;link&gt;\" -g 2 -j 5".
		/// </summary>
		private void ShowGaebFile(bool bSideBySide)
		{
			string gaebFile = Path.Combine(this._myBimFileHandler.BimExtractionDirectory, this._myBimFileHandler.SelectedGaebFile.FileName);

			string exeLocation = MmcWindow.GetWingaebExeLocation();
			string pathToWingaebExe = Path.Combine(exeLocation, "wingaebx.exe");

			if (!File.Exists(pathToWingaebExe))
			{
				System.Windows.MessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, "wingaeb xml konnte nicht gestartet werden. Die Datei wingaebx.exe wurde in \"{0}\"nicht gefunden.", exeLocation),
					"Fehler beim Starten von wingaeb xml",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
			else
			{
				string ifcFilePath = Path.Combine(this._myBimFileHandler.BimExtractionDirectory, this._myBimFileHandler.LinkFileName);
				string programArguments = "\"" + gaebFile + "\" -l \"" + ifcFilePath + "\" -g " + this._myBimFileHandler.SelectedGaebFile.Id + " -j " + this._myBimFileHandler.SelectedIfcFile.Id;
				if (bSideBySide)
				{ programArguments += " -d"; }

				StartWingaeb(pathToWingaebExe, programArguments);
			}
		}


		/// <summary>
		/// UseShellExecute is false, so the exe is started directly. If wingaeb runs with a file
		/// open, a new process starts alongside it. If it runs without a file, the first wingaebx
		/// process is asked to close its main window before the new one starts. If it does not run,
		/// the process is simply started. Every branch stores the new process in _wingaebProcess.
		/// </summary>
		private void StartWingaeb(string wingaebExePath, string programArguments)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(wingaebExePath, programArguments);

			startInfo.UseShellExecute = false;

			try
			{
				if (WingaebInstanceInfo.IsWingaebRunning())
				{
					if (WingaebInstanceInfo.HasWingaebFileOpen())
					{
						this._wingaebProcess = new System.Diagnostics.Process();
						this._wingaebProcess.StartInfo = startInfo;
						this._wingaebProcess.Start();
					}
					else
					{
						System.Diagnostics.Process[] wingaebxProcesses = System.Diagnostics.Process.GetProcessesByName("wingaebx");
						if (wingaebxProcesses.Length > 0)
						{
							Process wingaebxProcess = wingaebxProcesses[0];

							//AktivesFenster schließen 
							wingaebxProcess.CloseMainWindow();
							// Close releases this Process component's handle; it does not end the
							// process.
							wingaebxProcess.Close();
						}

						this._wingaebProcess = new System.Diagnostics.Process();
						this._wingaebProcess.StartInfo = startInfo;
						this._wingaebProcess.Start();

					}

				}
				else
				{
					this._wingaebProcess = new System.Diagnostics.Process();
					this._wingaebProcess.StartInfo = startInfo;
					this._wingaebProcess.Start();
				}
			}
			catch (Exception e)
			{
				MessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, "Wingaeb konnte nicht gestartet werden. {0}", App.ExceptionMessage(e, 1)),
					"Fehler beim Öffnen der Datei",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// The first filter entry uses the file's own extension, e.g. ".x83" gives "GAEB Datei
		/// (*.x83)|*.x83". FilterIndex is 1-based, so 2 preselects the GAEB XML list. The copy is
		/// skipped when the chosen path string equals the source path.
		/// </summary>
		private void SaveGaebFile()
		{
			string gaebFile = Path.Combine(this._myBimFileHandler.BimExtractionDirectory, this._myBimFileHandler.SelectedGaebFile.FileName);
			string ext = Path.GetExtension(gaebFile);
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = string.Format("GAEB Datei (*{0})|*{0}|GAEB XML Leistungsverzeichnis (*.x81;*.x82;*.x83;*.x85;*.x86)|*.x81;*.x82;*.x83;*.x85;*.x86|Alle Dateien|*.*", ext);
			sfd.FilterIndex = 2;
			sfd.InitialDirectory = this._myBimFileHandler.BimExtractionDirectory;
			sfd.FileName = this._myBimFileHandler.SelectedGaebFile.FileName;

			if ((sfd.ShowDialog() == true) && sfd.FileName != gaebFile)
			{
				CopyToTarget(gaebFile, sfd.FileName);
			}
		}

		private void IfcFileButton1_Click(object sender, RoutedEventArgs e)
		{
			ShowIfcFile(false);
		}

		private void IfcFileDownloadButton_Click(object sender, RoutedEventArgs e)
		{
			this.SaveIfcFile();
		}
		/// <summary>
		/// Uses the same argument shape as ShowGaebFile, but the first argument is the IFC file.
		/// evveLin is started without any check for a running instance, and the new process
		/// replaces _ifcProcess.
		/// </summary>
		private void ShowIfcFile(bool bSideBySide)
		{
			string ifcFile = Path.Combine(this._myBimFileHandler.BimExtractionDirectory, this._myBimFileHandler.SelectedIfcFile.FileName);

			string exeLocation = MmcWindow.GetEvveLinLocation();
			string pathToWingaebExe = Path.Combine(exeLocation, "evveLin.exe");

			if (!File.Exists(pathToWingaebExe))
			{
				System.Windows.MessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, "wingaeb ifc konnte nicht gestartet werden. Die Datei evveLin.exe wurde in \"{0}\"nicht gefunden.", exeLocation),
					"Fehler beim Starten von wingaeb ifc",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
			else
			{
				string ifcFilePath = Path.Combine(this._myBimFileHandler.BimExtractionDirectory, this._myBimFileHandler.LinkFileName);
				string programArguments = "\"" + ifcFile + "\" -l \"" + ifcFilePath + "\" -g " + this._myBimFileHandler.SelectedGaebFile.Id + " -j " + this._myBimFileHandler.SelectedIfcFile.Id;
				if (bSideBySide)
				{ programArguments += " -d"; }

				System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(pathToWingaebExe, programArguments);

				try
				{
					this._ifcProcess = new System.Diagnostics.Process();
					this._ifcProcess.StartInfo = startInfo;
					this._ifcProcess.Start();
				}
				catch (Exception e)
				{
					MessageBox.Show(
						string.Format(CultureInfo.CurrentCulture, "Wingaeb konnte nicht gestartet werden. {0}", App.ExceptionMessage(e, 1)),
						"Fehler beim Öffnen der Datei",
						MessageBoxButton.OK,
						MessageBoxImage.Error);
				}
			}

		}

		/// <summary>
		/// Asks for a target file in a dialog window and copies the selected IFC file there
		/// </summary>
		private void SaveIfcFile()
		{
			string ifcFile = Path.Combine(this._myBimFileHandler.BimExtractionDirectory, this._myBimFileHandler.SelectedIfcFile.FileName);

			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = string.Format("IFC Bauwerksinformationsmodell (*.ifc)|*.ifc|Alle Dateien|*.*");
			sfd.InitialDirectory = this._myBimFileHandler.BimExtractionDirectory;
			sfd.FileName = this._myBimFileHandler.SelectedIfcFile.FileName;

			if ((sfd.ShowDialog() == true) && sfd.FileName != ifcFile)
			{
				CopyToTarget(ifcFile, sfd.FileName);
			}
		}

		/// <summary>
		/// Copies a file of the container to the chosen target. A failure, such as a locked or
		/// read-only target, is shown to the user.
		/// </summary>
		private static void CopyToTarget(string file, string target)
		{
			try
			{
				File.Copy(file, target, true);
			}
			catch (Exception ex)
			{
				MessageBox.Show(
					string.Format(CultureInfo.CurrentCulture, "Die Datei '{0}' konnte nicht gespeichert werden. {1}", target, App.ExceptionMessage(ex, 1)),
					"Fehler beim Speichern der Datei",
					MessageBoxButton.OK,
					MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Both viewers get -d; the GAEB viewer is started first.
		/// </summary>
		private void OpenBothButton_Click(object sender, RoutedEventArgs e)
		{
			ShowGaebFile(true);
			ShowIfcFile(true);
		}

		/// <summary>
		/// The command-line path is opened only after the window has loaded, so any error message
		/// boxes have a visible owner window.
		/// </summary>
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			string fileToOpen = ((App)App.Current).FileToOpen;
			if (!string.IsNullOrWhiteSpace(fileToOpen))
			{
				this.OpenFile(fileToOpen);
			}

		}
		private void Window_Closed(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// The version comes from the executing assembly and is set before ShowDialog, because
		/// About copies it to its label when it loads.
		/// </summary>
		private void ShowAboutDialog(object sender, RoutedEventArgs e)
		{
			string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			About aboutBox = new About()
			{
				Owner = this,
				Version = version
			};

			aboutBox.ShowDialog();
		}
		/// <summary>
		/// Only the first added item is used. The as cast makes any item that is not a
		/// MultiModelFileDescription a null selection.
		/// </summary>
		private void IfcFileTextBlock_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e != null && e.AddedItems.Count > 0)
			{ this._myBimFileHandler.SelectedIfcFile = e.AddedItems[0] as MultiModelFileDescription; }
		}
		private void GaebFileTextBlock_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (e != null && e.AddedItems.Count > 0)
			{ this._myBimFileHandler.SelectedGaebFile = e.AddedItems[0] as MultiModelFileDescription; }
		}

	}
}
