/*
 * Holds the state that one parse session shares: the assembly location, a logger, a
 * copy-protection object, launch arguments, link-file data, version strings, settings objects and
 * the current open-file state. The constructor gives every member a usable default, including
 * no-op callbacks, so other code can read or invoke any member right after construction and
 * replace only what it needs. CurrentState and CurrentSubState form a two-level state, and
 * changing the main state clears the sub-state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FenveLin.Tools;
using WinGAEB.Settings;

namespace FenveLin
{
	public class ParserGlobalsData
	{
#region Delegates

		public delegate void ShowErrorsAndWarningsType(LoadStatistics.LoadStatistics loadStatistics);
		public delegate void ShowMessageType(string s1);
		public delegate void ShowNeedsLicenseType(string s0, string s1, string s2, string s3);

		/// <summary>
		/// Each callback starts as an empty lambda in the constructor, so invoking one that no host
		/// has replaced does nothing instead of throwing.
		/// </summary>
		public ButtonMarkupElement.OnPressedType ShowInvoiceDialogDelagate;
		public ShowErrorsAndWarningsType ShowErrorsAndWarningsDelegate;
		public ShowNeedsLicenseType ShowNeedsLicenseDelegate;
		public ShowMessageType ShowMessageDelegate;

#endregion

#region Properties

		/// <summary>
		/// The path pointing to the application's assembly without "file://".
		/// </summary>
		public string AssemblyPath { get; protected set; }

		public LoggerBaseClass FileLog { get; protected set; }
		public CopyProtection.CopyProtectionCheck GlobalCopyProtection { get; protected set; }
		public ApplicationArguments AppArgs { get; set; } 
		public string AdditionalFileToOpen { get; set; }
		public LinkFileDescription BimLinkFile { get; set; }
		public List<string> BimLinksFromLinkFile {get;set;}

		public string ProgName { get; set; }
		public string VersionString { get; protected set; }
		public string VersionStringLong { get; protected set; }
		public string VersionStringLongLong { get; protected set; }

		public SettingsManagerBase SettingsManagerBase { get; protected set; }   
		public PrinterSettingsV12 PrinterSettings { get; set; }

		public ParserSettings WinGAEBApplicationSettings { get; set; }        
		/// <summary>
		/// Both flags are computed from CurrentState on every read, so they change only when the
		/// state changes.
		/// </summary>
		public bool LoadingEditableDA86 => CurrentState == State.EditingQuantities;
		public bool ReadOnlyModus => CurrentState == State.ReadOnlyFileOpen;

		public State CurrentState
		{
			get { return _state; }
			// Assigning a different state resets the sub-state to NoSubState. Assigning the
			// current state again leaves CurrentSubState as it was.
			set 
			{ 
				if(value != _state)
				{
					_state = value;
					_subState = SubState.NoSubState; 
				}
			}
		}

		public SubState CurrentSubState { get { return _subState; } set { _subState = value; } }

		private State _state = State.NoFileOpen;
		private SubState _subState = SubState.NoSubState;
		public InfoClass.FileLoadedType MainFileType { get; set; }
		public GaebVersion CurrentGaebVersion { get; set; }


#endregion

#region Constructors + InitVersionString

		public ParserGlobalsData()
		{
			// CodeBase is a file URI, and Uri.LocalPath turns it into an ordinary file-system
			// path.
			AssemblyPath = new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath;
			// This StatisticsLogger has no LoadStatistics, so its Write drops every line until one
			// is attached.
			FileLog = new StatisticsLogger(LogLevel.Blather, LogFormat.WithDateTimeAndLogLevel, false, null);
			GlobalCopyProtection = new CopyProtection.CopyProtectionCheck();
			AppArgs = ApplicationArguments.NoArguments;
			AdditionalFileToOpen = null;
			BimLinkFile = new LinkFileDescription();
			BimLinksFromLinkFile = new List<string>();

			ProgName = ("wingaeb console Version " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
			VersionString = InitVersionString();
			VersionStringLong = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version.ToString();
			VersionStringLongLong = " Parser Version " + VersionStringLong;

			WinGAEBApplicationSettings = new ParserSettings();
			PrinterSettings = new PrinterSettingsV12
			{
				PreliminaryRemarksBegin = true,
				PreliminaryRemarksEnd = true
			};
			SettingsManagerBase = new SettingsManagerBase();

			ShowInvoiceDialogDelagate = () => { };
			ShowErrorsAndWarningsDelegate = loadStatistics => { };
			ShowNeedsLicenseDelegate = (s0, s1, s2, s3) => { };
			ShowMessageDelegate = s => { };
		}

		private static string InitVersionString()
		{
			string versionString = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version.ToString();
			string[] versionStringArray = versionString.Split('.');
			if (versionStringArray != null && versionStringArray.Length > 2)
			{
				versionString = versionStringArray[0] + "." + versionStringArray[1];
			}

			return versionString;
		}

#endregion
	}
}
