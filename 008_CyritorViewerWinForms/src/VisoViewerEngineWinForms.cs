using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using Cyritor.Viewer.Core;
using Stride.Games;

namespace Cyritor.Viewer.WinForms
{
    /// <summary>
    /// The viewer engine drawing into a WinForms control.
    /// </summary>
    public class VisoViewerEngineWinForms : VisoViewerEngine
    {
        /// <summary>
        /// Raised once the engine has set up its scene and takes input.
        /// </summary>
        public event EventHandler? Loaded;

        /// <summary>
        /// Starts the engine on the control. The engine then runs the message loop of the calling
        /// (UI) thread, so this returns when the engine exits; <see cref="Loaded"/> is raised from
        /// within that loop.
        /// </summary>
        public async Task RunAsync(Control control)
        {
            var initializeTask = InitializeAndNotifyAsync();

            Run(new GameContextWinforms(control, 0, 0, true));

            await initializeTask;
        }

        private async Task InitializeAndNotifyAsync()
        {
            await InitializeAsync();
            Loaded?.Invoke(this, EventArgs.Empty);
        }
    }
}
