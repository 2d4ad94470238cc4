/*
 * Hosts the viewer engine in a WinForms control and feeds it user input. The constructor creates
 * the engine, and RunAsync subscribes to its Loaded event before running it against this control.
 * The mouse and keyboard handlers, the application message filter and raw mouse registration are
 * set up only once Loaded fires. Ordinary WinForms events become engine button indices, key codes
 * and modifier flags, while raw mouse messages caught in PreFilterMessage become movement deltas.
 * Most other public members pass calls straight to the engine.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows;
using Cyritor.Native.Windows;
using System.Threading;
using System.Threading.Tasks;

namespace Cyritor.Viewer.WinForms
{
    public partial class VisoViewer : UserControl, IMessageFilter
    {
        /// <summary>
        /// Created in RegisterEventHandlers from this control's handle and read by PreFilterMessage
        /// to decode raw mouse data and get the screen size.
        /// </summary>
        private WinWindow m_winWindow;
        /// <summary>
        /// Last absolute pointer position in screen pixels, used to turn absolute raw input into
        /// deltas; both coordinates start at 0 until the first absolute event.
        /// </summary>
        private int m_absoluteMouseMovementLastPositionX;
        private int m_absoluteMouseMovementLastPositionY;

        public VisoViewer()
        {
            InitializeComponent();

            // The engine exists from construction on, but it receives no input until it raises
            // Loaded.
            Engine = new VisoViewerEngineWinForms();

            // Hover highlighting starts off; callers can turn it on through the Engine property.
            Engine.EnableMouseOverHighlight = false;
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public VisoViewerEngineWinForms Engine { get; private set; }

        /// <summary>
        /// The handler is attached before the engine is awaited, so it is already in place when the
        /// engine raises Loaded during its run.
        /// </summary>
        public async Task RunAsync()
        {
            Engine.Loaded += OnEngineLoaded;
            await Engine.RunAsync(this);
        }

        /// <summary>
        /// Input wiring waits for this event, so mouse and key activity before the engine has
        /// loaded is not forwarded.
        /// </summary>
        private void OnEngineLoaded(object? sender, EventArgs e)
        {
            RegisterEventHandlers();
        }

        /// <summary>
        /// The message filter is removed before the engine exits, so raw mouse messages are no
        /// longer translated for an engine that is shutting down.
        /// </summary>
        public void Exit()
        {
            Application.RemoveMessageFilter(this);
            Engine.Exit();
        }
        bool IMessageFilter.PreFilterMessage(ref Message msg)
        {
            // Only messages with code 0xFF are read as raw mouse input; every other message passes
            // through untouched.
            if (msg.Msg == 0xFF)
            {
                var input = m_winWindow.GetRawMouse(msg.LParam);
                // Absolute devices report positions rather than motion, so they are turned into
                // deltas against the last position stored in the fields.
                if (input.Flags.HasFlag(RawMouseFlags.MOUSE_MOVE_ABSOLUTE))
                {
                    bool isVirtual = input.Flags.HasFlag(RawMouseFlags.MOUSE_VIRTUAL_DESKTOP);
                    // The virtual desktop flag selects whether the scale uses the whole virtual
                    // desktop or a single screen.
                    var screenSize = m_winWindow.GetScreenSize(isVirtual);
                    int screenWidth = screenSize.width;
                    int screenHeight = screenSize.height;

                    // Absolute coordinates run from 0 to 65535 and are scaled to pixels and
                    // truncated: LastX 32767 on a 1920-wide screen gives 0.49999 × 1920 = 959.98,
                    // stored as 959.
                    int realXPosition = (int)((input.LastX / 65535f) * screenWidth);
                    int realYPosition = (int)((input.LastY / 65535f) * screenHeight);

                    // Because the stored position starts at 0,0, the first absolute event reports
                    // the whole position as its delta. For example, a move from 959 to 970 sends
                    // deltaX 11.
                    OnRawMouseInput(realXPosition - m_absoluteMouseMovementLastPositionX, realYPosition - m_absoluteMouseMovementLastPositionY);
                    m_absoluteMouseMovementLastPositionX = realXPosition;
                    m_absoluteMouseMovementLastPositionY = realYPosition;
                }
                else
                {
                    // Relative devices already report motion, so LastX and LastY are passed on
                    // unchanged as the deltas.
                    OnRawMouseInput(input.LastX, input.LastY);
                }
            }
            // Returning false lets every message, raw input included, carry on to normal dispatch.
            return false;
        }


        /// <summary>
        /// Read-only views of engine state; this control stores no copy of its own.
        /// </summary>
        public bool MovementEnabled { get { return Engine.MovementEnabled; } }
        public bool IsSpinning { get { return Engine.IsSpinning; } }

        /// <summary>
        /// Spinning and movement control are pure pass-throughs; the engine holds and checks the
        /// state read by IsSpinning and MovementEnabled.
        /// </summary>
        public void StartSpinning(float speed, float zoom)
        {
            Engine.StartSpinning(speed, zoom);
        }
        public void StopSpinning()
        {
            Engine.StopSpinning();
        }

        public void DisableMovement()
        {
            Engine.DisableMovement();
        }
        public void EnableMovement()
        {
            Engine.EnableMovement();
        }

        /// <summary>
        /// The defaults give a 300 by 300 overlay centred both ways.
        /// </summary>
        public void AddOverlay(string imagePath, int width = 300, int height = 300, Core.Vertical vertical = Core.Vertical.Center, Core.Horizontal horizontal = Core.Horizontal.Center)
        {
            Engine.AddOverlay(imagePath, width, height, vertical, horizontal);
        }
        public void ClearOverlays()
        {
            Engine.ClearOverlays();
        }

        public void DeselectAllShapes()
        {
            Engine.DeselectAllShapes();
        }
        /// <summary>
        /// Shapes are picked by product GUID strings; this control does no matching of its own.
        /// </summary>
        public void SelectShapesByProductGuid(IEnumerable<string> guids)
        {
            Engine.SelectShapesByProductGuid(guids);
        }
        /// <summary>
        /// The token goes to the engine unchanged, so cancellation behaviour is the engine's.
        /// </summary>
        public async Task ZoomToComponentsAsync(IEnumerable<string> guids, CancellationToken token = default)
        {
            await Engine.ZoomToComponentsAsync(guids, token);
        }

        /// <summary>
        /// Runs once per Loaded event; each run adds another subscription to every handler and
        /// another message filter.
        /// </summary>
        private void RegisterEventHandlers()
        {
            MouseEnter += OnMouseEnter;
            MouseLeave += OnMouseLeave;

            MouseDown += OnMouseDown;
            MouseUp += OnMouseUp;

            MouseWheel += OnMouseWheel;

            KeyDown += OnKeyDown;
            KeyUp += OnKeyUp;

            MouseMove += OnMouseMove;

            // Accessing Handle creates the control's window if it does not exist yet, so raw mouse
            // input is registered against this control's own window.
            Application.AddMessageFilter(this);
            m_winWindow = new WinWindow(Handle);
            m_winWindow.RegisterRawMouse();
        }
        private void OnMouseEnter(object? sender, EventArgs e)
        {
            // Entering and leaving the control resumes and pauses the engine, so it works only
            // while the pointer is over the viewer.
            Engine.Resume();
        }
        private void OnMouseLeave(object? sender, EventArgs e)
        {
            Engine.Pause();
        }
        private void OnMouseDown(object? sender, MouseEventArgs e)
        {
            // The modifier state is read at the moment of the click rather than taken from the
            // event arguments.
            Engine.NotifyMouseButtonDown(GetMouseButtonIndex(e.Button), GetCurrentKeyboardModifiers());
        }
        private void OnMouseUp(object? sender, MouseEventArgs e)
        {
            Engine.NotifyMouseButtonUp(GetMouseButtonIndex(e.Button), GetCurrentKeyboardModifiers());
        }
        private void OnMouseWheel(object? sender, MouseEventArgs e)
        {
            Engine?.NotifyMouseWheel(e.Delta);
        }
        private void OnKeyDown(object? sender, KeyEventArgs e)
        {
            Engine?.NotifyKeyPressed(GetVisoKey(e.KeyData));
        }
        private void OnKeyUp(object? sender, KeyEventArgs e)
        {
            Engine?.NotifyKeyReleased(GetVisoKey(e.KeyData));
        }

        /// <summary>
        /// The shared path for both raw input branches; the deltas reach the engine in pixels for
        /// absolute devices and in the device's own units for relative ones.
        /// </summary>
        private void OnRawMouseInput(int deltaX, int deltaY)
        {
            Engine?.NotifyRawMouseMove(deltaX, deltaY);
        }
        private void OnMouseMove(object? sender, MouseEventArgs e)
        {
            // Client coordinates relative to this control, unlike the raw deltas above.
            Engine?.NotifyMousePositionChanged(e.X, e.Y);
        }

        #region Helpers

        /// <summary>
        /// Maps to the engine's button indices: 0 is left, 1 is middle and 2 is right. XButtons,
        /// None and combined button flags give -1.
        /// </summary>
        private static int GetMouseButtonIndex(MouseButtons mouseButtons)
        {
            switch (mouseButtons)
            {
                case MouseButtons.Left: return 0;
                case MouseButtons.Middle: return 1;
                case MouseButtons.Right: return 2;
                default: return -1;
            }
        }
        /// <summary>
        /// Each case compares the whole KeyData, so a key sent with modifier bits, such as Keys.A |
        /// Keys.Shift, matches no case and gives VisoKey.None. Several keys share one value: both
        /// Win keys give Meta, left and right Shift and Control collapse into one key, Separator
        /// and Decimal both give Dot, and BrowserBack gives Back.
        /// </summary>
        private static Classes.VisoKey GetVisoKey(Keys keyData)
        {
            switch (keyData)
            {
                case Keys.Back: return Classes.VisoKey.Back;
                case Keys.Tab: return Classes.VisoKey.Tab;
                case Keys.Clear: return Classes.VisoKey.Clear;
                case Keys.Return: return Classes.VisoKey.Return;
                case Keys.ShiftKey: return Classes.VisoKey.Shift;
                case Keys.ControlKey: return Classes.VisoKey.Control;
                case Keys.Menu: return Classes.VisoKey.Menu;
                case Keys.Pause: return Classes.VisoKey.Pause;
                case Keys.Capital: return Classes.VisoKey.CapsLock;
                case Keys.Escape: return Classes.VisoKey.Escape;
                case Keys.Space: return Classes.VisoKey.Space;
                case Keys.NumLock: return Classes.VisoKey.NumLock;
                case Keys.PageUp: return Classes.VisoKey.PageUp;
                case Keys.Next: return Classes.VisoKey.PageDown;
                case Keys.End: return Classes.VisoKey.End;
                case Keys.Home: return Classes.VisoKey.Home;
                case Keys.Left: return Classes.VisoKey.Left;
                case Keys.Up: return Classes.VisoKey.Up;
                case Keys.Right: return Classes.VisoKey.Right;
                case Keys.Down: return Classes.VisoKey.Down;
                case Keys.Select: return Classes.VisoKey.Select;
                case Keys.Print: return Classes.VisoKey.Print;
                case Keys.Execute: return Classes.VisoKey.Execute;
                case Keys.Insert: return Classes.VisoKey.Insert;
                case Keys.Delete: return Classes.VisoKey.Delete;
                case Keys.Help: return Classes.VisoKey.Help;
                case Keys.A: return Classes.VisoKey.A;
                case Keys.B: return Classes.VisoKey.B;
                case Keys.C: return Classes.VisoKey.C;
                case Keys.D: return Classes.VisoKey.D;
                case Keys.E: return Classes.VisoKey.E;
                case Keys.F: return Classes.VisoKey.F;
                case Keys.G: return Classes.VisoKey.G;
                case Keys.H: return Classes.VisoKey.H;
                case Keys.I: return Classes.VisoKey.I;
                case Keys.J: return Classes.VisoKey.J;
                case Keys.K: return Classes.VisoKey.K;
                case Keys.L: return Classes.VisoKey.L;
                case Keys.M: return Classes.VisoKey.M;
                case Keys.N: return Classes.VisoKey.N;
                case Keys.O: return Classes.VisoKey.O;
                case Keys.P: return Classes.VisoKey.P;
                case Keys.Q: return Classes.VisoKey.Q;
                case Keys.R: return Classes.VisoKey.R;
                case Keys.S: return Classes.VisoKey.S;
                case Keys.T: return Classes.VisoKey.T;
                case Keys.U: return Classes.VisoKey.U;
                case Keys.V: return Classes.VisoKey.V;
                case Keys.W: return Classes.VisoKey.W;
                case Keys.X: return Classes.VisoKey.X;
                case Keys.Y: return Classes.VisoKey.Y;
                case Keys.Z: return Classes.VisoKey.Z;
                case Keys.LWin: return Classes.VisoKey.Meta;
                case Keys.RWin: return Classes.VisoKey.Meta;
                case Keys.Sleep: return Classes.VisoKey.Sleep;
                case Keys.Multiply: return Classes.VisoKey.Multiply;
                case Keys.Add: return Classes.VisoKey.Add;
                case Keys.Separator: return Classes.VisoKey.Dot;
                case Keys.Subtract: return Classes.VisoKey.Minus;
                case Keys.Decimal: return Classes.VisoKey.Dot;
                case Keys.Divide: return Classes.VisoKey.Divide;
                case Keys.F1: return Classes.VisoKey.F1;
                case Keys.F2: return Classes.VisoKey.F2;
                case Keys.F3: return Classes.VisoKey.F3;
                case Keys.F4: return Classes.VisoKey.F4;
                case Keys.F5: return Classes.VisoKey.F5;
                case Keys.F6: return Classes.VisoKey.F6;
                case Keys.F7: return Classes.VisoKey.F7;
                case Keys.F8: return Classes.VisoKey.F8;
                case Keys.F9: return Classes.VisoKey.F9;
                case Keys.F10: return Classes.VisoKey.F10;
                case Keys.F11: return Classes.VisoKey.F11;
                case Keys.F12: return Classes.VisoKey.F12;
                case Keys.F13: return Classes.VisoKey.F13;
                case Keys.F14: return Classes.VisoKey.F14;
                case Keys.F15: return Classes.VisoKey.F15;
                case Keys.F16: return Classes.VisoKey.F16;
                case Keys.F17: return Classes.VisoKey.F17;
                case Keys.F18: return Classes.VisoKey.F18;
                case Keys.F19: return Classes.VisoKey.F19;
                case Keys.F20: return Classes.VisoKey.F20;
                case Keys.F21: return Classes.VisoKey.F21;
                case Keys.F22: return Classes.VisoKey.F22;
                case Keys.F23: return Classes.VisoKey.F23;
                case Keys.F24: return Classes.VisoKey.F24;
                case Keys.NumPad0: return Classes.VisoKey.NumPad0;
                case Keys.NumPad1: return Classes.VisoKey.NumPad1;
                case Keys.NumPad2: return Classes.VisoKey.NumPad2;
                case Keys.NumPad3: return Classes.VisoKey.NumPad3;
                case Keys.NumPad4: return Classes.VisoKey.NumPad4;
                case Keys.NumPad5: return Classes.VisoKey.NumPad5;
                case Keys.NumPad6: return Classes.VisoKey.NumPad6;
                case Keys.NumPad7: return Classes.VisoKey.NumPad7;
                case Keys.NumPad8: return Classes.VisoKey.NumPad8;
                case Keys.NumPad9: return Classes.VisoKey.NumPad9;
                case Keys.Scroll: return Classes.VisoKey.ScrollLock;
                case Keys.BrowserBack: return Classes.VisoKey.Back;
                case Keys.BrowserSearch: return Classes.VisoKey.BrowserSearch;
                case Keys.LShiftKey: return Classes.VisoKey.Shift;
                case Keys.RShiftKey: return Classes.VisoKey.Shift;
                case Keys.LControlKey: return Classes.VisoKey.Control;
                case Keys.RControlKey: return Classes.VisoKey.Control;
                // The left and right Menu keys are told apart here, left as Alt and right as
                // AltGr, unlike the Shift and Control pairs.
                case Keys.LMenu: return Classes.VisoKey.Alt;
                case Keys.RMenu: return Classes.VisoKey.AltGr;
                case Keys.BrowserFavorites: return Classes.VisoKey.BrowserFavorites;
                case Keys.BrowserRefresh: return Classes.VisoKey.BrowserRefresh;
                case Keys.BrowserStop: return Classes.VisoKey.BrowserStop;
                case Keys.BrowserForward: return Classes.VisoKey.BrowserForward;
                case Keys.BrowserHome: return Classes.VisoKey.BrowserHome;
                case Keys.VolumeMute: return Classes.VisoKey.VolumeMute;
                case Keys.VolumeDown: return Classes.VisoKey.VolumeDown;
                case Keys.VolumeUp: return Classes.VisoKey.VolumeUp;
                case Keys.MediaNextTrack: return Classes.VisoKey.MediaNext;
                case Keys.MediaPreviousTrack: return Classes.VisoKey.MediaPrevious;
                case Keys.MediaStop: return Classes.VisoKey.MediaStop;
                case Keys.MediaPlayPause: return Classes.VisoKey.MediaTogglePlayPause;
                case Keys.LaunchMail: return Classes.VisoKey.LaunchMail;
                case Keys.SelectMedia: return Classes.VisoKey.Select;
                case Keys.Play: return Classes.VisoKey.Play;
                case Keys.Zoom: return Classes.VisoKey.Zoom;
                case Keys.Shift: return Classes.VisoKey.Shift;
                case Keys.Control: return Classes.VisoKey.Control;
                case Keys.Alt: return Classes.VisoKey.Alt;
                default: return Classes.VisoKey.None;
            }
        }
        /// <summary>
        /// Builds the flag set from the current Control.ModifierKeys by OR-ing in one engine flag
        /// for each modifier found; with none held it returns VisoModifiers.None.
        /// </summary>
        private static Classes.VisoModifiers GetCurrentKeyboardModifiers()
        {
            Classes.VisoModifiers keyboardModifiers = Classes.VisoModifiers.None;
            // Both the modifier bit and the key code are tested for Shift and Control, so either
            // one sets the flag.
            if (Control.ModifierKeys.HasFlag(Keys.Shift) || Control.ModifierKeys.HasFlag(Keys.ShiftKey))
            {
                keyboardModifiers |= Classes.VisoModifiers.Shift;
            }
            if (Control.ModifierKeys.HasFlag(Keys.Control) || Control.ModifierKeys.HasFlag(Keys.ControlKey))
            {
                keyboardModifiers |= Classes.VisoModifiers.Control;
            }
            if (Control.ModifierKeys.HasFlag(Keys.Alt))
            {
                keyboardModifiers |= Classes.VisoModifiers.Alt;
            }
            if (Control.ModifierKeys.HasFlag(Keys.LWin) || Control.ModifierKeys.HasFlag(Keys.RWin))
            {
                keyboardModifiers |= Classes.VisoModifiers.Windows;
            }

            return keyboardModifiers;
        }
        #endregion

    }
}
