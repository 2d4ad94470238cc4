/*
 * Lazily creates one WinGAEBGlobalsData, and InitInstance installs it as the shared ParserGlobals
 * instance before calling its Init.
 */
using FenveLin;

namespace WinGAEB
{
    public class WinGAEBGlobals : ParserGlobals
    {
        static WinGAEBGlobalsData _instance = null;
        /// <summary>
        /// The new modifier hides the inherited Instance, so this class's callers get the
        /// WinGAEBGlobalsData type directly.
        /// </summary>
        public new static WinGAEBGlobalsData Instance
        {
            get { return _instance ?? (_instance = new WinGAEBGlobalsData()); }
        }

        public static void InitInstance()
        {
            ParserGlobals.Instance = Instance;
            Instance.Init();
        }
    }
}
