// A stand-in for the Stride engine (Stride.Games: game loop, time, window, game systems), so the viewer's code runs.
// It opens no window and draws nothing: Tick updates the game systems, the message loop paces the frames and, on
// Windows, runs the calling thread's window messages.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Stride.Core;
using Stride.Graphics;

namespace Stride.Games
{
    public interface IGame
    {
        GameTime UpdateTime { get; }

        GraphicsDevice GraphicsDevice { get; }
    }

    public class GameTime
    {
        public TimeSpan Total { get; private set; }

        public TimeSpan Elapsed { get; private set; }

        public int FrameCount { get; private set; }

        internal void Update(TimeSpan total, TimeSpan elapsed)
        {
            Total = total;
            Elapsed = elapsed;
            FrameCount++;
        }
    }

    /// <summary>
    /// Where the game runs; with IsUserManagingRun the caller drives the frames itself (Tick).
    /// </summary>
    public abstract class GameContext
    {
        public bool IsUserManagingRun { get; protected set; }

        public int RequestedWidth { get; set; }

        public int RequestedHeight { get; set; }
    }

    public class GameContext<TK> : GameContext
    {
        public GameContext(TK control, int requestedWidth = 0, int requestedHeight = 0, bool isUserManagingRun = false)
        {
            Control = control;
            RequestedWidth = requestedWidth;
            RequestedHeight = requestedHeight;
            IsUserManagingRun = isUserManagingRun;
        }

        public TK Control { get; }
    }

    /// <summary>
    /// The control is typed object: the stand-in builds for net10.0, without Windows Forms.
    /// </summary>
    public class GameContextWinforms : GameContext<object>
    {
        public GameContextWinforms(object control, int requestedWidth = 0, int requestedHeight = 0, bool isUserManagingRun = false)
            : base(control, requestedWidth, requestedHeight, isUserManagingRun)
        {
        }
    }

    public interface IMessageLoop : IDisposable
    {
        bool NextFrame();
    }

    /// <summary>
    /// No window is opened; the message loop runs the calling thread's pending window messages on Windows, as
    /// Stride's does, then waits one frame per call, and ends when the game exits or WM_QUIT arrives.
    /// </summary>
    public class GameWindow
    {
        private static readonly TimeSpan s_frame = TimeSpan.FromSeconds(1d / 60);
        private readonly ManualResetEventSlim m_closed = new(false);

        internal GameWindow()
        {
        }

        public bool Visible { get; set; } = true;

        /// <summary>
        /// Stride reports the window's actual minimized state, but here it changes only when the
        /// caller sets it, so Run keeps to WindowMinimumUpdateRate unless it is set.
        /// </summary>
        public bool IsMinimized { get; set; }

        public IMessageLoop CreateUserManagedMessageLoop() => new MessageLoop(this);

        internal void Close() => m_closed.Set();

        private sealed class MessageLoop(GameWindow window) : IMessageLoop
        {
            private const uint PM_REMOVE = 1, WM_QUIT = 0x0012;

            public bool NextFrame()
            {
                while (OperatingSystem.IsWindows() && PeekMessage(out var msg, IntPtr.Zero, 0, 0, PM_REMOVE))
                {
                    if (msg.Message == WM_QUIT)
                    {
                        return false;
                    }
                    TranslateMessage(ref msg);
                    DispatchMessage(ref msg);
                }
                return !window.m_closed.Wait(s_frame);
            }

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern bool PeekMessage(out Msg msg, IntPtr hWnd, uint filterMin, uint filterMax, uint removeMsg);

            [DllImport("user32.dll")]
            private static extern bool TranslateMessage(ref Msg msg);

            [DllImport("user32.dll", CharSet = CharSet.Unicode)]
            private static extern IntPtr DispatchMessage(ref Msg msg);

            public void Dispose()
            {
            }

            [StructLayout(LayoutKind.Sequential)]
            private struct Msg
            {
                public IntPtr HWnd;
                public uint Message;
                public IntPtr WParam;
                public IntPtr LParam;
                public uint Time;
                public int X, Y;
            }
        }
    }

    public abstract class GameSystemBase : ComponentBase
    {
        protected GameSystemBase(IServiceRegistry registry)
        {
            Services = registry;
            Game = registry?.GetService<IGame>();
        }

        public IServiceRegistry Services { get; }

        public IGame Game { get; }

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public virtual void Draw(GameTime gameTime)
        {
        }
    }

    public abstract class GameSystem : GameSystemBase
    {
        protected GameSystem(IServiceRegistry registry) : base(registry)
        {
        }
    }

    /// <summary>
    /// The game loop: Run initialises and then either returns (the caller ticks) or ticks until Exit.
    /// </summary>
    public abstract class GameBase : ComponentBase, IGame
    {
        private const int DEFAULT_WIDTH = 1280, DEFAULT_HEIGHT = 720;
        private readonly Stopwatch m_clock = new();
        private TimeSpan m_lastTick;
        private volatile bool m_exiting;

        protected GameBase()
        {
            Services = new ServiceRegistry();
            Services.AddService<IGame>(this);
            GameSystems = [];
            UpdateTime = new GameTime();
            WindowMinimumUpdateRate = new ThreadThrottler(TimeSpan.FromSeconds(1d / 60));
            MinimizedMinimumUpdateRate = new ThreadThrottler(15);
        }

        public IServiceRegistry Services { get; }

        /// <summary>
        /// Stride runs game systems in the order of their UpdateOrder and DrawOrder, while this
        /// stub has no such ordering: Update and Draw walk the list as it stands.
        /// </summary>
        public List<GameSystemBase> GameSystems { get; }

        public GameTime UpdateTime { get; }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public GraphicsContext GraphicsContext { get; private set; }

        public GameWindow Window { get; private set; }

        public bool IsRunning { get; private set; }

        public bool TreatNotFocusedLikeMinimized { get; set; } = true;

        /// <summary>
        /// This stub never reads it, so Tick draws every frame even with IsMinimized set, whereas
        /// Stride skips drawing a minimized window unless this is true.
        /// </summary>
        public bool DrawWhileMinimized { get; set; }

        public ThreadThrottler WindowMinimumUpdateRate { get; }

        public ThreadThrottler MinimizedMinimumUpdateRate { get; }

        public void Run(GameContext gameContext = null)
        {
            var width = gameContext?.RequestedWidth > 0 ? gameContext.RequestedWidth : DEFAULT_WIDTH;
            var height = gameContext?.RequestedHeight > 0 ? gameContext.RequestedHeight : DEFAULT_HEIGHT;
            Window = new GameWindow();
            // Unlike a Stride device, this one has no GPU behind it, and the requested size only
            // sets the back buffer's Width and Height.
            GraphicsDevice = GraphicsDevice.New();
            GraphicsDevice.Presenter = new GraphicsPresenter(GraphicsDevice, width, height);
            GraphicsContext = new GraphicsContext(GraphicsDevice);

            Initialize();
            foreach (var system in GameSystems)
            {
                system.Initialize();
            }
            LoadContent().GetAwaiter().GetResult();
            IsRunning = true;
            m_clock.Start();
            BeginRun();

            if (gameContext is { IsUserManagingRun: true })
            {
                return;
            }

            while (!m_exiting)
            {
                Tick();
                (Window.IsMinimized ? MinimizedMinimumUpdateRate : WindowMinimumUpdateRate).Throttle(out long _);
            }
            EndRun();
            IsRunning = false;
        }

        /// <summary>
        /// One frame: every enabled game system is updated, then drawn (nothing is drawn).
        /// </summary>
        public void Tick()
        {
            if (m_exiting || !IsRunning)
            {
                return;
            }
            var now = m_clock.Elapsed;
            // There is no fixed time step, so Elapsed is the real time since the previous Tick and
            // the first frame gets zero; for example, ticks at 0 ms and 16 ms give Elapsed values
            // of 0 and 16 ms.
            UpdateTime.Update(now, UpdateTime.FrameCount == 0 ? TimeSpan.Zero : now - m_lastTick);
            m_lastTick = now;
            Update(UpdateTime);
            Draw(UpdateTime);
        }

        public void Exit()
        {
            m_exiting = true;
            Window?.Close();
        }

        protected virtual void Initialize()
        {
        }

        protected virtual Task LoadContent() => Task.CompletedTask;

        protected virtual void BeginRun()
        {
        }

        protected virtual void EndRun()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (var system in GameSystems.ToArray())
            {
                if (system.Enabled)
                {
                    system.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (var system in GameSystems.ToArray())
            {
                if (system.Visible)
                {
                    system.Draw(gameTime);
                }
            }
        }

        protected override void Destroy()
        {
            Exit();
            base.Destroy();
        }
    }
}
