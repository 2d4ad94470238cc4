/*
 * Answers highlight requests from another process over the named pipe "HighlightBimLink". The
 * caller first passes in the viewer, window and link entities through the setters, then
 * StartServer runs a background task that waits for a single client. Each request line holds one
 * ID or several IDs separated by tabs. Highlight maps these through the link entities to product
 * GUIDs and selects the matching shapes, and every line is answered with "ack" or "nack". The
 * static fields are the only state, set on the UI thread and read by the server task.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading.Tasks;
using Cyritor.Viewer.Wpf;

namespace evveLin
{
    public static class Highlighter
    {
        private static VisoViewer _visoViewer = null;
        private static BimWindow _bimWindow = null;
        private static LinkModel.LinkFileEntities _links = null;
        /// <summary>
        /// Becomes 1 only after a client has connected and the reader and writer exist, and returns
        /// to 0 when the serving loop ends; IsServerRunning treats any positive value as running.
        /// </summary>
        private static int _serverRunning = 0;


        /// <summary>
        /// Überprüft, ob die Server-Aufgabe zur Hervorhebung im BIM-Modell (noch) läuft.
        /// </summary>
        public static bool IsServerRunning()
        {
            return _serverRunning > 0;
        }


        public static void SetViewer(VisoViewer visoViewer)
        {
            _visoViewer = visoViewer;
        }


        public static void SetMainWindow(BimWindow bimWindow)
        {
            _bimWindow = bimWindow;
        }


        public static void SetLinkedEntities(LinkModel.LinkFileEntities links)
        {
            _links = links;
        }


        public static void StartServer()
        {
            // Startet die Aufgabe, die asynchron eine NamedPipe anlegt, auf
            // den Client wartet, dort die Anweisungen liest und entsprechend
            // umsetzt (Hervorhebung im BIM-Modell). (02/2025)
            Task.Factory.StartNew(
                 () =>
                 {
                     _serverRunning = 0;
                     var pipeServer = new NamedPipeServerStream("HighlightBimLink");
                     pipeServer.WaitForConnection();
                     var sr = new StreamReader(pipeServer);
                     var sw = new StreamWriter(pipeServer);
                     _serverRunning = 1;
                     try
                     {
                         // The loop runs while a viewer is set; each request line gets exactly one
                         // reply line, flushed at once so it reaches the client before the next
                         // read.
                         while (_visoViewer != null)
                         {
                             // An empty or whitespace line, and the null ReadLine returns at end
                             // of stream, are answered with nack without touching the viewer.
                             string gaebId = sr.ReadLine();
                             if (string.IsNullOrWhiteSpace(gaebId))
                             {
                                 sw.WriteLine("nack");
                             }
                             else if (TryHighlight(gaebId))
                             {
                                 sw.WriteLine("ack");
                             }
                             else
                             {
                                 sw.WriteLine("nack");
                             }
                             sw.Flush();
                         }
                     }
                     catch (IOException)
                     {
                     }
                     catch (Exception)
                     {
                     }
                     _serverRunning = 0;
                     pipeServer.Dispose();
                 }
                 );
        }


        /// <summary>
        /// Any exception from Highlight is written to the debug output and reported as failure, so
        /// it cannot end the server loop.
        /// </summary>
        private static bool TryHighlight(string gaebId)
        {
            try
            {
                return Highlight(gaebId);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine(ex);
                return false;
            }
        }


        public static bool Highlight(string gaebId)
        {
            _visoViewer.DeselectAllShapes();
            // A tab marks a multi-ID request: "A\tB" yields two IDs looked up in one call to
            // GetListForGeabIds, and it succeeds only when at least one GUID comes back. The
            // selection is cleared beforehand either way.
            if (gaebId.Contains('\t'))
            {
                string[] Ids = gaebId.Split('\t');
                if (Ids.Length > 0)
                {
                    var gaebIds = Ids.ToList();
                    var pguids = _links.GetListForGeabIds(gaebIds);
                    if (pguids.Count > 0)
                    {
                        _visoViewer.SelectShapesByProductGuid(pguids);
                        return true;
                    }
                    return false;
                }
                return false;
            }

            // For a single ID, selection happens only when HasListForGeabId reports an entry; the
            // list is then passed on without a count check.
            if (_links.HasListForGeabId(gaebId))
            {
                var pguids = _links.GetListForGeabId(gaebId);
                _visoViewer.SelectShapesByProductGuid(pguids);
                return true;
            }
            return false;
        }

    } // Klasse Highlighter
}
