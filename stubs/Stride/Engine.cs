// A stand-in for the Stride engine (Stride.Engine: entities, components, scenes, scripts, the game), so the viewer's code runs.
// Scripts and micro-threads run on the thread that ticks the game; components hold their values, nothing is drawn.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Stride.Core;
using Stride.Core.Collections;
using Stride.Core.Mathematics;
using Stride.Core.MicroThreading;
using Stride.Core.Serialization.Contents;
using Stride.Engine.Processors;
using Stride.Games;
using Stride.Graphics;
using Stride.Physics;
using Stride.Rendering;
using Stride.Rendering.Compositing;
using Stride.Rendering.Lights;

namespace Stride.Engine
{
    public abstract class EntityComponent
    {
        public Entity Entity { get; internal set; }

        public Guid Id { get; set; } = Guid.NewGuid();
    }

    public abstract class ActivableEntityComponent : EntityComponent
    {
        public virtual bool Enabled { get; set; } = true;
    }

    public sealed class Entity : ComponentBase, IEnumerable<EntityComponent>
    {
        private readonly List<EntityComponent> m_components = [];

        internal Scene SceneValue;

        public Entity() : this(null)
        {
        }

        public Entity(string name) : base(name)
        {
            Transform = new TransformComponent();
            Add(Transform);
        }

        public TransformComponent Transform { get; }

        /// <summary>
        /// The scene of the entity's root. Setting it takes the entity from its parent first.
        /// </summary>
        public Scene Scene
        {
            get
            {
                var root = this;
                while (root.Transform.Parent != null)
                {
                    root = root.Transform.Parent.Entity;
                }
                return root.SceneValue;
            }
            set
            {
                Transform.Parent = null;
                if (SceneValue == value)
                {
                    return;
                }
                SceneValue?.Entities.Remove(this);
                value?.Entities.Add(this);
            }
        }

        public void SetParent(Entity parent) => Transform.Parent = parent?.Transform;

        public void AddChild(Entity child) => child.Transform.Parent = Transform;

        public T Get<T>() where T : EntityComponent
        {
            lock (m_components)
            {
                return m_components.OfType<T>().FirstOrDefault();
            }
        }

        public T GetOrCreate<T>() where T : EntityComponent, new()
        {
            lock (m_components)
            {
                var component = Get<T>();
                if (component == null)
                {
                    component = new T();
                    Add(component);
                }
                return component;
            }
        }

        public void Add(EntityComponent component)
        {
            lock (m_components)
            {
                if (component.Entity == this)
                {
                    return;
                }
                if (component.Entity != null)
                {
                    throw new InvalidOperationException("This component is already attached to another entity.");
                }
                m_components.Add(component);
                component.Entity = this;
            }
        }

        public void Remove<T>() where T : EntityComponent
        {
            lock (m_components)
            {
                var component = Get<T>();
                if (component != null)
                {
                    m_components.Remove(component);
                    component.Entity = null;
                }
            }
        }

        public void RemoveAll<T>() where T : EntityComponent
        {
            lock (m_components)
            {
                foreach (var component in m_components.OfType<T>().ToArray())
                {
                    m_components.Remove(component);
                    component.Entity = null;
                }
            }
        }

        public IEnumerator<EntityComponent> GetEnumerator()
        {
            lock (m_components)
            {
                return ((IEnumerable<EntityComponent>)m_components.ToArray()).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class EntityExtensions
    {
        public static void EnableAll(this Entity entity, bool enabled = true, bool applyOnChildren = false)
        {
            foreach (var component in entity.OfType<ActivableEntityComponent>())
            {
                component.Enabled = enabled;
            }
            if (applyOnChildren)
            {
                foreach (var child in entity.Transform.GetChildren())
                {
                    child.Entity.EnableAll(enabled, true);
                }
            }
        }
    }

    public sealed class TransformComponent : EntityComponent
    {
        private readonly List<TransformComponent> m_children = [];
        private TransformComponent m_parent;

        public Vector3 Position;

        public Quaternion Rotation = Quaternion.Identity;

        public Vector3 Scale = Vector3.One;

        public Matrix LocalMatrix = Matrix.Identity;

        public Matrix WorldMatrix = Matrix.Identity;

        /// <summary>
        /// Not in Stride's releases: marks a transform that is not meant to move. Stored only.
        /// </summary>
        public bool IsStatic { get; set; }

        /// <summary>
        /// A root entity that gets a parent leaves the scene's root list.
        /// </summary>
        public TransformComponent Parent
        {
            get => m_parent;
            set
            {
                if (m_parent == value)
                {
                    return;
                }
                if (value != null && Entity?.SceneValue != null)
                {
                    Entity.SceneValue.Entities.Remove(Entity);
                }
                if (m_parent != null)
                {
                    lock (m_parent.m_children)
                    {
                        m_parent.m_children.Remove(this);
                    }
                }
                m_parent = value;
                if (value != null)
                {
                    lock (value.m_children)
                    {
                        value.m_children.Add(this);
                    }
                }
            }
        }

        internal TransformComponent[] GetChildren()
        {
            lock (m_children)
            {
                return [.. m_children];
            }
        }

        public void UpdateLocalMatrix() => Matrix.Transformation(ref Scale, ref Rotation, ref Position, out LocalMatrix);

        public void UpdateWorldMatrix()
        {
            UpdateLocalMatrix();
            if (Parent != null)
            {
                Parent.UpdateWorldMatrix();
                WorldMatrix = LocalMatrix * Parent.WorldMatrix;
            }
            else
            {
                WorldMatrix = LocalMatrix;
            }
        }
    }

    public class CameraComponent : ActivableEntityComponent
    {
        public CameraProjectionMode Projection { get; set; } = CameraProjectionMode.Perspective;

        /// <summary>
        /// In degrees.
        /// </summary>
        public float VerticalFieldOfView { get; set; } = 45.0f;

        public float OrthographicSize { get; set; } = 10.0f;

        public float NearClipPlane { get; set; } = 0.1f;

        public float FarClipPlane { get; set; } = 1000.0f;

        /// <summary>
        /// Width over height of the screen, taken at each frame's draw.
        /// </summary>
        public float ActuallyUsedAspectRatio { get; private set; } = 16.0f / 9.0f;

        internal void Update(float screenAspectRatio) => ActuallyUsedAspectRatio = screenAspectRatio;
    }

    public sealed class LightComponent : ActivableEntityComponent
    {
        public ILight Type { get; set; }

        public float Intensity { get; set; } = 1.0f;
    }

    public sealed class ModelComponent : ActivableEntityComponent
    {
        public ModelComponent()
        {
        }

        public ModelComponent(Model model)
        {
            Model = model;
        }

        public Model Model { get; set; }

        public IndexingDictionary<Material> Materials { get; } = new();

        public RenderGroup RenderGroup { get; set; }
    }

    /// <summary>
    /// Holds only a root list of entities. Stride's Scene can also hold child scenes and an offset,
    /// so SceneSystem here walks the root scene's entities alone.
    /// </summary>
    public sealed class Scene : ComponentBase
    {
        public Scene()
        {
            Entities = [];
            Entities.CollectionChanged += OnEntitiesChanged;
        }

        public TrackingCollection<Entity> Entities { get; }

        private void OnEntitiesChanged(object sender, TrackingCollectionChangedEventArgs e)
        {
            var entity = (Entity)e.Item;
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (entity.Transform.Parent != null || entity.SceneValue != null)
                    {
                        throw new InvalidOperationException("This entity already has a parent or a scene. Detach it first.");
                    }
                    entity.SceneValue = this;
                    break;
                case NotifyCollectionChangedAction.Remove:
                    entity.SceneValue = null;
                    break;
            }
        }
    }

    /// <summary>
    /// Empty here, while Stride's Prefab holds a list of entities and can instantiate copies of
    /// them.
    /// </summary>
    public sealed class Prefab : ComponentBase
    {
    }

    public sealed class SceneInstance : ComponentBase
    {
        public SceneInstance(IServiceRegistry services, Scene rootScene = null)
        {
            Services = services;
            RootScene = rootScene;
        }

        public IServiceRegistry Services { get; }

        public Scene RootScene { get; set; }
    }

    /// <summary>
    /// Stands in for the scene's processors: each frame the world matrices are brought up to date, the scene's scripts are
    /// handed to the script system, and at draw time the cameras take the screen's aspect ratio.
    /// </summary>
    public class SceneSystem : GameSystemBase
    {
        private CameraComponent[] m_cameras = [];

        public SceneSystem(IServiceRegistry registry) : base(registry)
        {
        }

        public SceneInstance SceneInstance { get; set; }

        public GraphicsCompositor GraphicsCompositor { get; set; }

        public override void Update(GameTime gameTime)
        {
            var scripts = new HashSet<ScriptComponent>();
            var cameras = new List<CameraComponent>();
            var scene = SceneInstance?.RootScene;
            if (scene != null)
            {
                foreach (var entity in scene.Entities.ToArray())
                {
                    Visit(entity.Transform, Matrix.Identity, scripts, cameras);
                }
            }
            Services.GetService<ScriptSystem>()?.SetSceneScripts(scripts);
            m_cameras = [.. cameras];
        }

        /// <summary>
        /// Renders nothing and leaves GraphicsCompositor unused, whereas Stride's SceneSystem draws
        /// the scene through its compositor. Here only the enabled cameras found in the last Update
        /// take the back buffer's width over height. A back buffer of zero width or height leaves
        /// them unchanged.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            var backBuffer = Game?.GraphicsDevice?.Presenter?.BackBuffer;
            if (backBuffer is not { Width: > 0, Height: > 0 })
            {
                return;
            }
            foreach (var camera in m_cameras)
            {
                camera.Update((float)backBuffer.Width / backBuffer.Height);
            }
        }

        private static void Visit(TransformComponent transform, Matrix parentWorld, HashSet<ScriptComponent> scripts, List<CameraComponent> cameras)
        {
            transform.UpdateLocalMatrix();
            transform.WorldMatrix = transform.LocalMatrix * parentWorld;
            foreach (var component in transform.Entity)
            {
                if (component is ScriptComponent script)
                {
                    scripts.Add(script);
                }
                else if (component is CameraComponent camera && camera.Enabled)
                {
                    cameras.Add(camera);
                }
            }
            foreach (var child in transform.GetChildren())
            {
                Visit(child, transform.WorldMatrix, scripts, cameras);
            }
        }
    }

    public abstract class ScriptComponent : EntityComponent
    {
        public IServiceRegistry Services { get; private set; }

        public IGame Game { get; private set; }

        public GraphicsDevice GraphicsDevice { get; private set; }

        public ContentManager Content { get; private set; }

        public ScriptSystem Script { get; private set; }

        public SceneSystem SceneSystem { get; private set; }

        /// <summary>
        /// Lower values update first.
        /// </summary>
        public int Priority { get; set; }

        internal void Initialize(IServiceRegistry registry)
        {
            Services = registry;
            Game = registry.GetService<IGame>();
            GraphicsDevice = Game?.GraphicsDevice;
            Content = registry.GetService<ContentManager>();
            Script = registry.GetService<ScriptSystem>();
            SceneSystem = registry.GetService<SceneSystem>();
        }

        public virtual void Cancel()
        {
        }
    }

    public abstract class StartupScript : ScriptComponent
    {
        public virtual void Start()
        {
        }
    }

    public abstract class SyncScript : StartupScript
    {
        public abstract void Update();
    }

    public abstract class AsyncScript : ScriptComponent
    {
        public abstract Task Execute();
    }

    /// <summary>
    /// Starts and cancels scripts, updates the sync scripts each frame and runs the micro-threads (tasks whose awaits come
    /// back on the frame's thread).
    /// </summary>
    public sealed class ScriptSystem : GameSystemBase
    {
        private readonly object m_lock = new();
        private readonly HashSet<ScriptComponent> m_registered = [];
        private readonly HashSet<ScriptComponent> m_fromScene = [];
        private readonly List<ScriptComponent> m_toStart = [];
        private readonly List<ScriptComponent> m_toCancel = [];
        private readonly List<ScriptComponent> m_running = [];
        private readonly ConcurrentQueue<Action> m_work = new();
        private readonly SynchronizationContext m_context;
        private List<TaskCompletionSource> m_nextFrame = [];

        public ScriptSystem(IServiceRegistry registry) : base(registry)
        {
            m_context = new FrameSynchronizationContext(m_work);
        }

        public void Add(ScriptComponent script)
        {
            lock (m_lock)
            {
                if (m_registered.Add(script))
                {
                    m_toStart.Add(script);
                }
            }
        }

        public void Remove(ScriptComponent script)
        {
            lock (m_lock)
            {
                if (!m_registered.Remove(script))
                {
                    return;
                }
                m_fromScene.Remove(script);
                if (!m_toStart.Remove(script))
                {
                    m_toCancel.Add(script);
                }
            }
        }

        /// <summary>
        /// Runs the function on the frame's thread, from the next frame on.
        /// </summary>
        public MicroThread AddTask(Func<Task> microThreadFunction, long priority = 0)
        {
            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            m_work.Enqueue(() =>
            {
                Task task;
                try
                {
                    task = microThreadFunction();
                }
                catch (Exception e)
                {
                    completion.SetException(e);
                    return;
                }
                task.ContinueWith(t =>
                {
                    if (t.IsFaulted)
                        completion.SetException(t.Exception!.InnerExceptions);
                    else if (t.IsCanceled)
                        completion.SetCanceled();
                    else
                        completion.SetResult();
                }, TaskContinuationOptions.ExecuteSynchronously);
            });
            return new MicroThread(completion.Task);
        }

        /// <summary>
        /// Completes at the start of the next frame.
        /// </summary>
        public Task NextFrame()
        {
            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            lock (m_lock)
            {
                m_nextFrame.Add(completion);
            }
            return completion.Task;
        }

        public Task WhenAll(params MicroThread[] microThreads) => Task.WhenAll(microThreads.Select(m => m.Task));

        internal void SetSceneScripts(HashSet<ScriptComponent> scripts)
        {
            lock (m_lock)
            {
                foreach (var script in m_fromScene.Where(s => !scripts.Contains(s)).ToArray())
                {
                    Remove(script);
                }
                foreach (var script in scripts.Where(s => !m_registered.Contains(s)))
                {
                    Add(script);
                    m_fromScene.Add(script);
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(m_context);
            try
            {
                ScriptComponent[] starting, cancelling;
                List<TaskCompletionSource> frameWaiters;
                lock (m_lock)
                {
                    starting = [.. m_toStart];
                    cancelling = [.. m_toCancel];
                    m_toStart.Clear();
                    m_toCancel.Clear();
                    frameWaiters = m_nextFrame;
                    m_nextFrame = [];
                }

                foreach (var script in cancelling)
                {
                    if (m_running.Remove(script))
                    {
                        script.Cancel();
                    }
                }
                foreach (var script in starting)
                {
                    script.Initialize(Services);
                    m_running.Add(script);
                    switch (script)
                    {
                        case StartupScript startupScript:
                            startupScript.Start();
                            break;
                        case AsyncScript asyncScript:
                            AddTask(asyncScript.Execute);
                            break;
                    }
                }

                foreach (var waiter in frameWaiters)
                {
                    waiter.SetResult();
                }
                RunWork();

                foreach (var script in m_running.OfType<SyncScript>().OrderBy(s => s.Priority).ToArray())
                {
                    script.Update();
                }
                RunWork();
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(previous);
            }
        }

        private void RunWork()
        {
            while (m_work.TryDequeue(out var work))
            {
                work();
            }
        }

        private sealed class FrameSynchronizationContext(ConcurrentQueue<Action> work) : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => work.Enqueue(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    /// <summary>
    /// The game with its script, scene, content and physics systems.
    /// </summary>
    public class Game : GameBase
    {
        /// <summary>
        /// Adds only the script, scene and physics systems plus content. Stride's Game also creates
        /// input, audio and other systems of its own.
        /// </summary>
        public Game()
        {
            Script = new ScriptSystem(Services);
            SceneSystem = new SceneSystem(Services);
            Content = new ContentManager(Services);
            var physics = new Bullet2PhysicsSystem(Services);
            Services.AddService(Script);
            Services.AddService(SceneSystem);
            Services.AddService(Content);
            Services.AddService<IPhysicsSystem>(physics);
            GameSystems.Add(Script);
            GameSystems.Add(SceneSystem);
            GameSystems.Add(physics);
        }

        public ScriptSystem Script { get; }

        public SceneSystem SceneSystem { get; }

        public ContentManager Content { get; }
    }
}

namespace Stride.Engine.Processors
{
    public enum CameraProjectionMode
    {
        Perspective,
        Orthographic,
    }
}

namespace Stride.Core.MicroThreading
{
    /// <summary>
    /// Only wraps the task that tracks the function, while Stride's MicroThread also carries a
    /// name, a state and cancellation.
    /// </summary>
    public class MicroThread
    {
        internal MicroThread(Task task)
        {
            Task = task;
        }

        internal Task Task { get; }
    }
}

namespace Stride.Core.Serialization.Contents
{
    /// <summary>
    /// The stand-in has no asset database, so no asset can be loaded.
    /// </summary>
    public class ContentManager
    {
        public ContentManager(IServiceRegistry services)
        {
        }

        public T Load<T>(string url) where T : class
            => throw new InvalidOperationException($"The asset '{url}' is not available: the engine stand-in holds no content.");
    }
}
