/*
 * Holds the mouse and keyboard state that the input managers push in through the Notify methods,
 * and answers per-frame queries about it. Most Notify methods only store state. Clicks, button
 * ups, drag starts and stops, wheel turns, node enter and leave, and each key of a new key-down
 * set are also published. Publishing chains each event onto PublishQueueTask, so colleagues get
 * events one at a time on pool threads, in publish order. Button indexes outside 0 to 2 are
 * ignored by setters and read back as false or null.
 */
using Stride.Core.Mathematics;
using Stride.Physics;
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Viewer.Classes;

namespace Cyritor.Mediators;

/// <summary>
/// Keeps the input state of the current frame, as the mouse and key managers report it, and
/// passes the input events on to the colleagues. The colleagues are called one event after the
/// other on a queue, away from the engine's update.
/// </summary>
internal class InputMediator : IInputMediator
{
    /// <summary>
    /// Wheel units per frame are 120 per notch; at 60 frames per second one notch then zooms about
    /// 15% of the distance to the object.
    /// </summary>
    private const float MOUSE_WHEEL_SENSITIVITY = 0.5f;
    private const float MOUSE_AXES_SENSITIVITY = 1f;
    private const int MOUSE_BUTTON_COUNT = 3;

    /// <summary>
    /// Guarded by locking the list itself, and copied before each publish so it can change while
    /// events are delivered.
    /// </summary>
    private readonly List<IInputMediatorColleague> m_colleagues = [];
    /// <summary>
    /// Serializes the swap of PublishQueueTask, so two publishers cannot both chain onto the same
    /// previous task and drop one link from the chain.
    /// </summary>
    private readonly object m_publishLock = new();
    /// <summary>
    /// Per-button state indexed 0 to 2: held, being dragged, and the cursor position when the
    /// button went down (null while it is up).
    /// </summary>
    private readonly bool[] m_mouseButtonsPressed = new bool[MOUSE_BUTTON_COUNT];
    private readonly bool[] m_mouseButtonsDragged = new bool[MOUSE_BUTTON_COUNT];
    private readonly (int X, int Y)?[] m_mousePositionsWhenButtonDown = new (int X, int Y)?[MOUSE_BUTTON_COUNT];
    /// <summary>
    /// Replaced each frame by copies of the arrays the input manager passes in.
    /// </summary>
    private bool[] m_mouseButtonsDownThisFrame = new bool[MOUSE_BUTTON_COUNT];
    private bool[] m_mouseButtonsUpThisFrame = new bool[MOUSE_BUTTON_COUNT];
    /// <summary>
    /// Held, pressed-this-frame and released-this-frame keys; each is replaced by the caller's set
    /// itself, not a copy.
    /// </summary>
    private HashSet<VisoKey> m_keys = [];
    private HashSet<VisoKey> m_keysDown = [];
    private HashSet<VisoKey> m_keysUp = [];

    /// <summary>
    /// Tail of the publish chain; awaiting it waits until every event published so far has reached
    /// every colleague.
    /// </summary>
    public Task PublishQueueTask { get; private set; } = Task.CompletedTask;

    public (int X, int Y) MousePosition { get; private set; }

    public int MouseWheelRotationThisFrame { get; private set; }

    public float MouseWheelSensitivity => MOUSE_WHEEL_SENSITIVITY;

    public (float X, float Y) MouseAxes { get; private set; }

    public float MouseAxesSensitivity => MOUSE_AXES_SENSITIVITY;

    public HitResult? MouseToComponentRaycastHitResult { get; private set; }

    public HitResult? MouseToTransformHandleRaycastHitResult { get; private set; }

    public (Vector3 Source, Vector3 Direction) MouseRay { get; private set; }

    public void RegisterColleague(IInputMediatorColleague colleague)
    {
        lock (m_colleagues)
        {
            // A colleague registered twice still gets each event once.
            if (!m_colleagues.Contains(colleague))
            {
                m_colleagues.Add(colleague);
            }
        }
    }

    public void UnregisterColleague(IInputMediatorColleague colleague)
    {
        lock (m_colleagues)
        {
            m_colleagues.Remove(colleague);
        }
    }

    public bool IsMouseButtonDragInProgress(int mouseButton)
        => IsMouseButton(mouseButton) && m_mouseButtonsDragged[mouseButton];

    public (int X, int Y)? GetMousePositionWhenButtonDown(int mouseButton)
        => IsMouseButton(mouseButton) ? m_mousePositionsWhenButtonDown[mouseButton] : null;

    public bool GetMouseButtonDownThisFrame(int mouseButton)
        => IsMouseButton(mouseButton) && m_mouseButtonsDownThisFrame[mouseButton];

    public bool GetMouseButtonUpThisFrame(int mouseButton)
        => IsMouseButton(mouseButton) && m_mouseButtonsUpThisFrame[mouseButton];

    public bool GetKeyDownThisFrame(VisoKey key) => m_keysDown.Contains(key);

    public bool GetKeyUpThisFrame(VisoKey key) => m_keysUp.Contains(key);

    public bool GetKeyPressed(VisoKey key) => m_keys.Contains(key);

    public bool GetMouseButtonPressed(int mouseButton)
        => IsMouseButton(mouseButton) && m_mouseButtonsPressed[mouseButton];

    public void NotifyMousePositionChanged(int posX, int posY)
    {
        MousePosition = (posX, posY);
    }

    public void NotifyMouseButtonClicked(int mouseButton, ISelectableNode? nodeUnderCursor, VisoModifiers modifiers)
    {
        Publish(c => c.OnMouseButtonClickedAsync(mouseButton, nodeUnderCursor, modifiers));
    }

    public void NotifyMouseButtonDown(int mouseButton)
    {
        if (!IsMouseButton(mouseButton))
        {
            return;
        }

        m_mouseButtonsPressed[mouseButton] = true;
        // Records the position last sent by NotifyMousePositionChanged, so that update must come
        // first for a drag to start where the button went down. No event is published for a button
        // going down.
        m_mousePositionsWhenButtonDown[mouseButton] = MousePosition;
    }

    public void NotifyMouseButtonUp(int mouseButton)
    {
        if (!IsMouseButton(mouseButton))
        {
            return;
        }

        m_mouseButtonsPressed[mouseButton] = false;
        // With the position cleared, a later drag start falls back to the current position.
        m_mousePositionsWhenButtonDown[mouseButton] = null;
        Publish(c => c.OnMouseButtonUpAsync(mouseButton));
    }

    public void NotifyMouseEnteredNode(ISelectableNode node)
    {
        Publish(c => c.OnMouseEnteredNodeAsync(node));
    }

    public void NotifyMouseLeftNode(ISelectableNode node)
    {
        Publish(c => c.OnMouseLeftNodeAsync(node));
    }

    /// <summary>
    /// The drag starts where the button went down, on what the mouse points at now.
    /// </summary>
    public void NotifyMouseButtonDragStarted(int mouseButton)
    {
        if (!IsMouseButton(mouseButton))
        {
            return;
        }

        m_mouseButtonsDragged[mouseButton] = true;
        // Position and hit result are copied into locals now, so the queued event carries their
        // values at publish time, not at the time the queue reaches it.
        var (x, y) = m_mousePositionsWhenButtonDown[mouseButton] ?? MousePosition;
        var hitResult = MouseToComponentRaycastHitResult;
        Publish(c => c.OnMouseButtonDragStartedAsync(mouseButton, x, y, hitResult));
    }

    public void NotifyMouseButtonDragStopped(int mouseButton)
    {
        if (!IsMouseButton(mouseButton))
        {
            return;
        }

        m_mouseButtonsDragged[mouseButton] = false;
        Publish(c => c.OnMouseButtonDragStoppedAsync(mouseButton));
    }

    public void NotifyMouseWheelRotation(int mouseWheelDelta)
    {
        // Kept for this frame's queries and also published with the same delta.
        MouseWheelRotationThisFrame = mouseWheelDelta;
        Publish(c => c.OnMouseWheelRotationAsync(mouseWheelDelta));
    }

    public void NotifyMouseAxesChanged(int deltaX, int deltaY)
    {
        MouseAxes = (deltaX, deltaY);
    }

    public void NotifyMouseToComponentRaycastHitResultChanged(HitResult? hitResult)
    {
        MouseToComponentRaycastHitResult = hitResult;
    }

    public void NotifyMouseToTransformHandleRaycastHitResultChanged(HitResult? hitResult)
    {
        MouseToTransformHandleRaycastHitResult = hitResult;
    }

    public void NotifyMouseRayChanged((Vector3 Source, Vector3 Direction) mouseRay)
    {
        MouseRay = mouseRay;
    }

    public void NotifyCurrentKeysDownChanged(HashSet<VisoKey> m_nextKeysDown)
    {
        m_keysDown = m_nextKeysDown;

        // Each key in the new set is published as its own event, in the set's enumeration order.
        foreach (var key in m_nextKeysDown)
        {
            Publish(c => c.OnKeyDownAsync(key));
        }
    }

    public void NotifyCurrentKeysChanged(HashSet<VisoKey> m_nextKeys)
    {
        m_keys = m_nextKeys;
    }

    public void NotifyCurrentKeysUpChanged(HashSet<VisoKey> m_nextKeysUp)
    {
        m_keysUp = m_nextKeysUp;
    }

    public void NotifyMouseButtonDownThisFrame(bool[] buttonsDownThisFrame)
    {
        // The spread makes a new array, so later changes to the caller's array leave this frame's
        // state alone.
        m_mouseButtonsDownThisFrame = [.. buttonsDownThisFrame];
    }

    public void NotifyMouseButtonUpThisFrame(bool[] buttonsUpThisFrame)
    {
        m_mouseButtonsUpThisFrame = [.. buttonsUpThisFrame];
    }

    private static bool IsMouseButton(int mouseButton)
        => mouseButton >= 0 && mouseButton < MOUSE_BUTTON_COUNT;

    /// <summary>
    /// Queues the event behind the ones before it; a colleague that fails is logged and the others
    /// still get the event.
    /// </summary>
    private void Publish(Func<IInputMediatorColleague, Task> notification)
    {
        IInputMediatorColleague[] colleagues;
        lock (m_colleagues)
        {
            // A colleague registered after this snapshot misses the event, and one unregistered
            // after it still gets it.
            colleagues = [.. m_colleagues];
        }

        lock (m_publishLock)
        {
            var previous = PublishQueueTask;
            // Each link waits for the one before it, then calls the colleagues one after another,
            // awaiting each, so a slow colleague delays every later event.
            PublishQueueTask = Task.Run(async () =>
            {
                await previous;

                foreach (var colleague in colleagues)
                {
                    try
                    {
                        await notification(colleague);
                    }
                    catch (Exception e)
                    {
                        // Caught so this link completes; otherwise it would fault and make every
                        // later "await previous" throw.
                        Serilog.Log.Error(e, "input notification failed");
                    }
                }
            });
        }
    }
}
