namespace Cyritor.Viewer.Wpf
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    
    using Cyritor.Viewer.Core;
    using VisoViewerWF = global::Cyritor.Viewer.WinForms.VisoViewer;

    /// <summary>
    /// Interaktionslogik für VisoViewer.xaml
    /// </summary>
    public partial class VisoViewer : UserControl
    {

        // Hinweis:
        // Da es für die WF-Engine theoretisch mehrere VisoViewer geben könnte (je eine pro WF-Control),
        // (was praktisch wahrscheinlich aber nicht der Fall ist,)
        // sind die Controls in der WF auch nicht im WPF-Layout eingebettet sondern im WFH.
        // 
        // Umgekehrt wären dann auch mehrere WFHs denkbar.
        // Nur im Falle eines einzigen VV (hier dieser WPF-Klasse) muss dieser sich selbst
        // entsprechend mit den der Engine gemeldeten Ereignissen (IsLoading-Status etc.) verhalten.
        VisoViewerWF m_visoViewer;

    public VisoViewer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each Loaded event builds and starts a fresh WinForms viewer. In design mode nothing is
        /// created, so every member below stays a no-op or reports false.
        /// </summary>
        private void RootLoaded(object sender, RoutedEventArgs e)
        {
            // Für den Designer nichts machen
            if(DesignerProperties.GetIsInDesignMode(this)) return;
            // else...

            m_visoViewer = new VisoViewerWF();
            WindowsFormsHost.Child = m_visoViewer;
            // The returned task is not awaited, so the Loaded handler returns while the viewer
            // starts.
            m_visoViewer.RunAsync();

            // Sobald das WFHost-Control gezeichnet ist, Größe setzen
            WindowsFormsHost.Dispatcher.BeginInvoke(new Action(() =>
            {
                // This is queued at Loaded priority because ActualWidth and ActualHeight are only
                // set after layout. The int cast truncates, so a width of 300.7 becomes 300.
                m_visoViewer.Size = new System.Drawing.Size((int)WindowsFormsHost.ActualWidth, (int)WindowsFormsHost.ActualHeight);
            }), System.Windows.Threading.DispatcherPriority.Loaded);
        }

        private void RootUnloaded(object sender, RoutedEventArgs e)
        {
            // The viewer is null if the control unloads in the designer or before it was ever
            // loaded.
            m_visoViewer?.Exit();
        }

        /// <summary>
        /// This is false until a viewer exists.
        /// </summary>
        public bool MovementEnabled => m_visoViewer?.MovementEnabled ?? false;

        public bool IsSpinning => m_visoViewer?.IsSpinning ?? false;

        public void StartSpinning(float speed, float zoom) => m_visoViewer?.StartSpinning(speed, zoom);
        public void StopSpinning() => m_visoViewer?.StopSpinning();

        public void DisableMovement() => m_visoViewer?.DisableMovement();
        public void EnableMovement() => m_visoViewer?.EnableMovement();

        public void AddOverlay(string imagePath, int width = 300, int height = 300,
                               Vertical vertical = Vertical.Center, Horizontal horizontal = Horizontal.Center)
            => m_visoViewer?.AddOverlay(imagePath, width, height, vertical, horizontal);
        public void ClearOverlays() => m_visoViewer?.ClearOverlays();

        public async Task ClearSceneAsync()
        {
            // Engine may be null before loading. The returned task then completes without doing
            // anything.
            var eng = m_visoViewer?.Engine;
            if(eng is null) return;
            // else...
            await eng.ClearSceneAsync();
        }

        public async Task ImportIfcFileIntoSceneAsync(string filePath)
        {
            var eng = m_visoViewer?.Engine;
            if(eng is null) return;
            // else...
            await eng.ImportIfcFileIntoSceneAsync(filePath);
        }

        public async Task ResetViewAsync()
        {
            var eng = m_visoViewer?.Engine;
            if(eng is null) return;
            // else...
            await eng.ResetViewAsync();
        }

        public void DeselectAllShapes() => m_visoViewer?.DeselectAllShapes();

        public void SelectShapesByProductGuid(IEnumerable<string> guids) => m_visoViewer?.SelectShapesByProductGuid(guids);

        /// <summary>
        /// The single guid is wrapped in a one-element array so the multi-component zoom is reused.
        /// </summary>
        public async Task ZoomToComponentAsync(string guid, CancellationToken token = default)
        {
            if (m_visoViewer is null) return;
            // else...
            await m_visoViewer.ZoomToComponentsAsync(new[] { guid }, token);
        }


        public async Task ZoomToComponentsAsync(IEnumerable<string> guids, CancellationToken token = default)
        {
            if (m_visoViewer is null) return;
            // else...
            await m_visoViewer.ZoomToComponentsAsync(guids, token);
        }


    }
}
