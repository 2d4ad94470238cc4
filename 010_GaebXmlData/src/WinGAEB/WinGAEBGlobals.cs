/*
 * Process-wide static state: common folder paths, the global logger, the copy protection check,
 * command-line flags, settings, and the current application state with its sub-state.
 */
using System;
using System.IO;
using System.Reflection;


namespace WinGAEB
{
    public class WinGAEBGlobals
    {
        /// <summary>
        /// Lower-cased; WINGAEB_TEMP_PATH builds on it.
        /// </summary>
        public static readonly String TEMP_PATH = Path.GetTempPath().ToLower();
        public static readonly String WINGAEB_TEMP_PATH = Path.Combine(TEMP_PATH, "wingaeb xml");
        public static readonly String ASSEMBLY_PATH = new System.Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
        public static readonly String WINGAEB_PERSONAL_DATA_PATH = Environment.GetFolderPath(Environment.SpecialFolder.Personal)+Path.DirectorySeparatorChar+"WinGAEB"+Path.DirectorySeparatorChar;
        public static readonly String WINGAEB_DATA_ROOT_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+ @"\SchnittstelleBAU\wingaeb xml\";
        public static readonly String WINGAEB_LOG_PATH = WINGAEB_DATA_ROOT_PATH+@"Log\";
        /// <summary>
        /// The default is a StatisticsLogger without a statistics target, so lines logged through
        /// FileLog are dropped until it is replaced.
        /// </summary>
        public static Tools.ILogger FileLog = new Tools.StatisticsLogger(Tools.LogLevel.Blather, Tools.LogFormat.WithDateTimeAndLogLevel, false, null);
        public static CopyProtection.CopyProtectionCheck CopyProtection = new CopyProtection.CopyProtectionCheck();

        static State _state = State.NoFileOpen;
        static SubState _subState = SubState.NoSubState;

        /// <summary>
        /// Both are derived from CurrentState, not stored.
        /// </summary>
        public static bool LoadingEditableDA86 { get { return CurrentState == State.EditingQuantities; } }
        public static bool ReadOnlyModus { get { return CurrentState == State.ReadOnlyFileOpen;  } }

        public static State CurrentState
        {
            get { return _state; }
            // Changing to a different state resets the sub-state; assigning the current state
            // again keeps it.
            set {
                if (value != _state)
                {
                    _state = value;
                    _subState = SubState.NoSubState;
                }
            }
        }

        public static SubState CurrentSubState
        {
            get { return _subState; }
            set
            {
                _subState = value;
            }
        }
        public static GaebVersion CurrentGaebVersion { get; set; }

        public static ApplicationArguments AppArgs = ApplicationArguments.NoArguments;

        /// <summary>
        /// Shortens the version of the assembly holding tgGAEBInfo to major.minor, e.g.
        /// major.minor.build.revision becomes major.minor.
        /// </summary>
        public static String VersionString()
        {
            System.Version ver = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version;
            String versionString = ver.ToString();
            String[] versionParts = versionString.Split('.');
            if (versionParts != null && versionParts.Length > 2)
            {
                versionString = versionParts[0]+"."+versionParts[1];
            }
            return versionString;
        }

        public static String VersionStringLong()
        {
            System.Version ver = typeof(GaebXmlData.tgGAEBInfo).Assembly.GetName().Version;
            String versionString = ver.ToString();
            return versionString;
        }

        public static SettingsManager SettingsManager = new SettingsManager();
    }

}
