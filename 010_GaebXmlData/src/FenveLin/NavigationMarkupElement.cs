/*
 * A link markup element that stores a target path and, when pressed, hands it to the OnPressed
 * delegate given at construction. Three static handlers fit that delegate: two start a process for
 * the path, and the third sends it over a named pipe to a viewer that is already running, when the
 * application flag and license allow it. The pipe connection, reader and writer are static and
 * shared by all instances. They are opened lazily on first use, and DeInitBimLinkChannel closes
 * the connection.
 */
namespace FenveLin
{
    using System.Diagnostics;
    using System.IO;
    using System.IO.Pipes;
    using System.Xml.Serialization;

    // We use a named pipe to communicate with a previously started BimBox
    // instance.
    [XmlType(Namespace = "http://www.melrelin.de/toBeReleased")]
    public class NavigationMarkupElement : MarkupElement
    {
        /// <summary>
        /// Null means no connection yet, and HighlighterClientFunc uses that to decide whether to
        /// connect.
        /// </summary>
        private static NamedPipeClientStream _pipeClient;
        private static StreamReader _pipeReader;
        private static StreamWriter _pipeWriter;

        public const string sSignFile = "file://";
        public const string sSignHttp = "http://";

        private string _path;

        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }
        }

        [XmlIgnore]
        public OnPressedType OnPressed;

        /// <summary>
        /// Constructor for deserialization: no name, path or handler, so LinkEventHandler does
        /// nothing until OnPressed is assigned.
        /// </summary>
        public NavigationMarkupElement()
            : this(null, null, null)
        {
            _path = null;
            HideInPrint = false;
        }

        public bool HideInPrint { get; set; }

        public delegate void OnPressedType(object sender, object e, string path);

        public NavigationMarkupElement(string name, string path, OnPressedType delagateToCall)
            : base(ElementType.link, name)
        {
            OnPressed = delagateToCall;
            _path = path;
        }

        /// <summary>
        /// Has the shape of a plain event handler so it can be attached to UI events, and adds the
        /// stored path as the third argument.
        /// </summary>
        public void LinkEventHandler(object sender, object e)
        {
            if (OnPressed != null)
            {
                OnPressed(sender, e, Path);
            }
        }

        public static void FileLink_RequestNavigate(object sender, object e, string name)
        {
            // The ProcessStartInfo is built from the name alone, so how a file or URL gets opened
            // depends on UseShellExecute's default on the runtime.
            Process.Start(new ProcessStartInfo(name));
        }

        public static void HyperLink_RequestNavigate(object sender, object e, string name)
        {
            Process.Start(new ProcessStartInfo(name));
        }

        public static void BimLink_HighlightInModel(object sender, object e, string name)
        {
            HighlighterClientFunc(name);
        }


        private static void InitBimLinkChannel()
        {
            // Connects to the local pipe "HighlightBimLink" and waits up to 20000 ms.
            var client = new NamedPipeClientStream("HighlightBimLink");
            try
            {
                client.Connect(20000);
            }
            catch
            {
                client.Dispose();
                throw;
            }
            // Reached only after a successful connect; on failure the stream is disposed and the
            // exception propagates, and _pipeClient stays null so the next call tries again.
            _pipeClient = client;

            // Reader and writer wrap the same stream for a line-based request and answer.
            _pipeReader = new StreamReader(_pipeClient);
            _pipeWriter = new StreamWriter(_pipeClient);
        }

        public static void DeInitBimLinkChannel()
        {
            // Needs an open channel, since _pipeClient is used without a null check. Setting it to
            // null makes the next highlight call reconnect and replace the reader and writer.
            _pipeClient.Dispose();
            _pipeClient = null;
        }

        private static string HighlighterClientFunc(string link)
        {
            // Three outcomes: flag and license send the link, flag without license shows a license
            // prompt through ShowNeedsLicenseDelegate, and no flag shows a message through
            // ShowMessageDelegate.
            if (ParserGlobals.Instance.AppArgs.HasFlag(ApplicationArguments.BimLinks))
            {
                if (ParserGlobals.Instance.GlobalCopyProtection.HasBimLicense)
                {
                    // Writes the link as one line and flushes it out of the buffer, then blocks
                    // until the viewer answers with one line.
                    if (_pipeClient == null) InitBimLinkChannel();
                    _pipeWriter?.WriteLine(link);
                    _pipeWriter?.Flush();
                    string answer = _pipeReader?.ReadLine();
                }
                else
                {
                    string msg = "Plus-Lizenz erforderlich";
                    string msg1 = "Zur Nutzung des IFC/BIM-Viewers benötigen Sie eine Plus Lizenz.\nFür weitere Informationen besuchen Sie unsere Website:";
                    string msgLink = "https://melrelin.de/produkt/bietertool/";
                    string msgLinkBez = "https://melrelin.de/produkt/bietertool/?ref=open_ifc_without_plus";
                    // FixedAG selects the second pair of link targets for the prompt.
                    if (ParserGlobals.Instance.GlobalCopyProtection.FixedAG)
                    {
                        msgLink = "https://melrelin.de/produkt/validierungstool/";
                        msgLinkBez = "https://melrelin.de/produkt/validierungstool/?ref=open_ifc_without_plus";
                    }

                    ParserGlobals.Instance.ShowNeedsLicenseDelegate(msg, msg1, msgLink, msgLinkBez);
                }
            }
            else
            {
                ParserGlobals.Instance.ShowMessageDelegate("Aktuell ist kein IFC-Modell/IFV-Viewer zum LV geöffnet.");
            }

            // Returns null on every path.
            return null;

        }

    }
}
