/*
 * Turns raw pointer input into per-frame mouse events for the rest of the viewer. Input callbacks
 * write into the "next" fields, and each Update copies them into the "current" fields and clears
 * the one-frame flags. It then runs in a fixed order: build the world ray from the camera, raycast
 * it for the nearest transform handle or component, report wheel and movement, report hover
 * changes, presses, releases and clicks, and finally start or stop drags. Click and drag handling
 * share the per-button press position, pressed entity and dragged flags, so the order of those
 * last two steps matters.
 */
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Viewer.Classes;
using Cyritor.Classes;
using Cyritor.Engine.Helper;
using Cyritor.Classes.Engine;
using Stride.Physics;
using Stride.Engine;
using Stride.Core.Mathematics;

namespace Cyritor.Engine;

/// <summary>
/// Provides the mouse movements to the other components.
/// </summary>
public class MouseManager : SyncScript
{
    /// <summary>
    /// A drag starts only when the squared pixel distance moved while a button is held exceeds this
    /// value. With 1, a one-pixel move along one axis (1) is not enough, but one pixel diagonally
    /// (1 + 1 = 2) is.
    /// </summary>
    private const int MIN_MOUSE_MOV_ACTIVATE_DIST_SQUARED = 1;

    // Owned services:
    private readonly IScriptWrapper m_scriptWrapper;
    private readonly ICameraService m_cameraMediator;
    private readonly IInputMediator m_inputMediator;

    /// <summary>
    /// Snapshot taken at the start of Update. Everything after the copy reads only these fields, so
    /// values stay consistent within one frame.
    /// </summary>
    private int m_currentXMove;
    private int m_currentYMove;
    private int m_currentWheel;
    private int m_currentX;
    private int m_currentY;
    private VisoModifiers m_currentModifiers;
    private readonly bool[] m_currentMouseButtonsPressed = new bool[3];
    private readonly bool[] m_currentMouseButtonsDownThisFrame = new bool[3];
    private readonly bool[] m_currentMouseButtonsUpThisFrame = new bool[3];

    /// <summary>
    /// Pending input written by the callbacks between frames. Moves and wheel accumulate, while
    /// position and modifiers keep the last value written.
    /// </summary>
    private int m_nextXMove;
    private int m_nextYMove;
    private int m_nextWheel;
    private int m_nextX;
    private int m_nextY;
    private VisoModifiers m_nextModifiers;
    private readonly bool[] m_nextMouseButtonsPressed = new bool[3];
    private readonly bool[] m_nextMouseButtonsDownThisFrame = new bool[3];
    private readonly bool[] m_nextMouseButtonsUpThisFrame = new bool[3];

    /// <summary>
    /// Per-button drag flags, indexed 0 to 2 like the other button arrays. While a flag is set, a
    /// release of that button sends no click.
    /// </summary>
    private readonly bool[] m_mouseButtonsDragged = new bool[3];
    private bool m_isRunning;
    /// <summary>
    /// Entity that was hit when each button went down. It is compared with the entity at release to
    /// decide whether the release counts as a click.
    /// </summary>
    private Entity?[] m_entityUnderMouseWhenButtonDown = new Entity[3];
    /// <summary>
    /// Pointer position at each button press. It is null while the button is not held, which also
    /// keeps HandleDragEvents from starting a drag.
    /// </summary>
    private (int xPos, int yPos)?[] m_mousePositionWhenButtonDown = new (int xPos, int yPos)?[3];
    /// <summary>
    /// One-shot flag consumed by the next button release, which suppresses that one click.
    /// </summary>
    private bool m_prohibitCurrentSelection = false;
    private HitResult? m_handleHitUnderMouseThisFrame;
    private HitResult? m_componentHitUnderMouseThisFrame;
    private SelectableComponent? m_componentUnderMouse;
    private object m_lockMouse = new();
    private object m_lockMove = new();
    private object m_lockWheel = new();
    private (Vector3 position, Vector3 direction) m_mouseRay;

    private CancellableTask m_updateComponentUnderMouseCancellableTask = new();

    /// <summary>
    /// Creates a new instance of <see cref="MouseManager"/>
    /// </summary>
    internal MouseManager(IScriptWrapper scriptWrapper, IInputMediator mouseMediator, ICameraService cameraMediator)
    {
        this.m_scriptWrapper = scriptWrapper;
        this.m_cameraMediator = cameraMediator;
        this.m_inputMediator = mouseMediator;
        // A negative priority makes Stride run this script's Update before scripts left at the
        // default priority of 0.
        this.Priority = -100;
    }

    public System.Threading.Tasks.Task UpdateComponentUnderMouseTask => m_updateComponentUnderMouseCancellableTask.Task;

    public bool IsRunning => m_isRunning;

    /// <inheritdoc/>
    public override void Start()
    {
        m_isRunning = true;
        base.Start();

        // Clears the per-button tracking and hover state, so a restart after Cancel begins with no
        // stale press or hit.
        m_entityUnderMouseWhenButtonDown = new Entity[3];
        m_mousePositionWhenButtonDown = new (int xPos, int yPos)?[3];
        m_prohibitCurrentSelection = false;
        m_handleHitUnderMouseThisFrame = null;
        m_componentHitUnderMouseThisFrame = null;
        m_componentUnderMouse = null;
    }

    /// <inheritdoc/>
    public override void Cancel()
    {
        // Sends drag-stopped for each button still dragging and a leave for the hovered component
        // before stopping, so listeners are not left in a drag or hover state.
        ResetMouseButtonDrag();
        ResetMouseOver();
        base.Cancel();
        m_isRunning = false;
    }

    /// <summary>
    /// mouseButton indexes the three-element arrays, so it must be 0, 1 or 2. The down flag lasts
    /// one frame, while the pressed flag stays set until SetMouseButtonUp.
    /// </summary>
    public void SetMouseButtonDown(int mouseButton, VisoModifiers modifiers)
    {
        m_nextMouseButtonsDownThisFrame[mouseButton] = true;
        m_nextMouseButtonsPressed[mouseButton] = true;
        m_nextModifiers = modifiers;
    }

    public void SetMouseButtonUp(int mouseButton, VisoModifiers modifiers)
    {
        m_nextMouseButtonsUpThisFrame[mouseButton] = true;
        m_nextMouseButtonsPressed[mouseButton] = false;
        m_nextModifiers = modifiers;
    }

    /// <summary>
    /// Informs the <see cref="MouseManager"/> of a pointer device movement.
    /// </summary>
    /// <param name="x">Amount of movement in the x axis.</param>
    /// <param name="y">Amount of movement in the y axis.</param>
    public void MouseMove(int x, int y)
    {
        // Movement reported while not running is dropped rather than added to the first frame
        // after Start.
        if (!m_isRunning)
        {
            return;
        }

        // Deltas add up until the next Update. For example, MouseMove(3, 0) then MouseMove(2, -1)
        // gives an X move of 5 and a Y move of -1.
        m_nextXMove += x;
        m_nextYMove += y;
    }

    /// <summary>
    /// Informs the <see cref="MouseManager"/> of a mouse wheel rotation.
    /// </summary>
    /// <param name="x">Amount of movement in the x axis.</param>
    /// <param name="y">Amount of movement in the y axis.</param>
    public void SetWheel(int x, int y)
    {
        // Only the vertical amount is accumulated; the x argument is not read.
        m_nextWheel += y;
    }

    public void SetMousePosition(int x, int y)
    {
        m_nextX = x;
        m_nextY = y;
    }

    /// <inheritdoc/>
    public override void Update()
    {
        // Moves and wheel are reset after the copy, so each frame reports only what arrived since
        // the last one.
        lock (m_lockMove)
        {
            m_currentXMove = m_nextXMove;
            m_currentYMove = m_nextYMove;
            m_nextXMove = 0;
            m_nextYMove = 0;
        };

        // The previous frame's wheel total is kept so HandleMouseWheel can report only changes.
        int previousWheel = m_currentWheel;
        lock (m_lockWheel)
        {
            m_currentWheel = m_nextWheel;
            m_nextWheel = 0;
        };

        lock (m_lockMouse)
        {
            m_currentX = m_nextX;
            m_currentY = m_nextY;
        }

        m_currentModifiers = m_nextModifiers;

        // Pressed state carries over between frames. The down and up flags are cleared once
        // copied, so each press or release is reported in exactly one frame.
        for (int i = 0; i < 3; i++)
        {
            m_currentMouseButtonsPressed[i] = m_nextMouseButtonsPressed[i];
            m_currentMouseButtonsDownThisFrame[i] = m_nextMouseButtonsDownThisFrame[i];
            m_currentMouseButtonsUpThisFrame[i] = m_nextMouseButtonsUpThisFrame[i];
            m_nextMouseButtonsDownThisFrame[i] = false;
            m_nextMouseButtonsUpThisFrame[i] = false;
        }

        // The hit test needs the new ray, and button handling reads the hits it produces. Drag
        // handling runs after the click check, so on the frame a dragged button is released the
        // drag flag is still set and no click is sent.
        CalculateMouseRay();
        CalculateHitResults();
        HandleMouseWheel(previousWheel);
        HandleMoveEvents();
        HandleButtonEvents();
        HandleDragEvents();
    }

    [Obsolete("Instead of reacting to mouse-up events on a low level and then suppressing the click event, use the higher level MouseMediator to get the appropriate mouse event, and set up SceneInteractionMediator for suppressing node selection.")]
    public void ProhibitCurrentSelection()
    {
        this.m_prohibitCurrentSelection = true;
    }

    private void ResetMouseOver()
    {
        if (m_componentUnderMouse != null)
        {
            m_inputMediator.NotifyMouseLeftNode(m_componentUnderMouse);
            m_componentUnderMouse = null;
        }
    }

    private void ResetMouseButtonDrag()
    {
        for (int i = 0; i < m_mouseButtonsDragged.Length; i++)
        {
            if (m_mouseButtonsDragged[i])
            {
                StopMouseButtonDrag(i);
            }
        }
    }

    private void StartMouseButtonDrag(int buttonIndex)
    {
        m_mouseButtonsDragged[buttonIndex] = true;
        // Cancel entity tracking when button down, because if drag is started, then the click event shouldn't be fired.
        m_entityUnderMouseWhenButtonDown[buttonIndex] = null;
        m_inputMediator.NotifyMouseButtonDragStarted(buttonIndex);
    }

    private void StopMouseButtonDrag(int buttonIndex)
    {
        m_mouseButtonsDragged[buttonIndex] = false;
        m_inputMediator.NotifyMouseButtonDragStopped(buttonIndex);
    }

    private void CalculateHitResults()
    {
        var previousComponentResult = m_componentHitUnderMouseThisFrame;
        var previousHandleResult = m_handleHitUnderMouseThisFrame;

        // A null result clears both hits without notifying listeners. Otherwise, hits are sorted
        // by HitFraction so the first one is nearest the camera. Casting to HitResult? lets
        // FirstOrDefault return null instead of a default struct when nothing matches.
        var results = m_scriptWrapper.RayCastResults(this, m_mouseRay.position, m_mouseRay.direction);
        if (results == null)
        {
            m_handleHitUnderMouseThisFrame = null;
            m_componentHitUnderMouseThisFrame = null;
            return;
        }

        // First, handle handles
        m_handleHitUnderMouseThisFrame = results.Where(h => h.Collider.Enabled && h.Collider.Tag == "Handle")
                                                .OrderBy(result => result.HitFraction) // order by distance to eye
                                                .Cast<HitResult?>()
                                                .FirstOrDefault();
        // Notifies when there is a handle hit now or there was one last frame. Listeners get one
        // final null when the pointer leaves a handle, and nothing while it stays off handles.
        if (m_handleHitUnderMouseThisFrame.HasValue || previousHandleResult.HasValue)
        {
            m_inputMediator.NotifyMouseToTransformHandleRaycastHitResultChanged(m_handleHitUnderMouseThisFrame);
        }

        // Then, handle selectable components
        if (m_handleHitUnderMouseThisFrame.HasValue)
        {
            // A handle hit takes precedence, so no component is reported this frame, regardless of
            // distance.
            m_componentHitUnderMouseThisFrame = null;
        }
        else
        {
            // Picks the nearest enabled collider that is not tagged as a handle.
            m_componentHitUnderMouseThisFrame = results.Where(h => h.Collider.Enabled && h.Collider.Tag != "Handle")
                                                 .OrderBy(result => result.HitFraction) // order by distance to eye
                                                 .Cast<HitResult?>()
                                                 .FirstOrDefault();
        }
        if (m_componentHitUnderMouseThisFrame.HasValue || previousComponentResult.HasValue)
        {
            m_inputMediator.NotifyMouseToComponentRaycastHitResultChanged(m_componentHitUnderMouseThisFrame);
        }
    }

    /// <summary>
    /// Computes the mouse ray in world space.
    /// </summary>
    private void CalculateMouseRay()
    {
        // Tell screen size and mouse position in screen
        Vector2 screenSize = new(m_scriptWrapper.BackBufferWidth(this), m_scriptWrapper.BackBufferHeight(this));
        Vector2 mousePos = new(m_currentX, m_currentY);

        // Builds the world-space origin and direction under the pointer from the back buffer size
        // and the camera's projection and view matrices.
        m_mouseRay = GeometryHelper.TransformScreenPointToWorldRay(mousePos, screenSize, m_cameraMediator.GetCameraProjectionMatrix(), m_cameraMediator.GetCameraViewMatrix());

        m_inputMediator.NotifyMouseRayChanged((m_mouseRay.position, m_mouseRay.direction));
    }

    private void HandleMoveEvents()
    {
        m_inputMediator.NotifyMousePositionChanged(m_currentX, m_currentY);
        m_inputMediator.NotifyMouseAxesChanged(m_currentXMove, m_currentYMove);
    }

    private void HandleButtonEvents()
    {
        // The entity may have no SelectableComponent. In that case the component is null, but the
        // entity is still used for click matching.
        var entity = m_componentHitUnderMouseThisFrame?.Collider?.Entity;
        var componentUnderMouse = entity?.Get<SelectableComponent>();

        // On a hover change, a leave for the old component is sent before an enter for the new
        // one.
        if (componentUnderMouse != m_componentUnderMouse)
        {
            if (m_componentUnderMouse != null)
            {
                m_inputMediator.NotifyMouseLeftNode(m_componentUnderMouse);
            }
            if (componentUnderMouse != null)
            {
                m_inputMediator.NotifyMouseEnteredNode(componentUnderMouse);
            }

            m_componentUnderMouse = componentUnderMouse;
        }

        for (int i = 0; i < 3; i++)
        {
            if (m_currentMouseButtonsDownThisFrame[i])
            {
                // Records where and over which entity the press happened; HandleDragEvents and the
                // release branch below read these values.
                m_mousePositionWhenButtonDown[i] = (m_currentX, m_currentY);
                m_entityUnderMouseWhenButtonDown[i] = entity;
                m_inputMediator.NotifyMouseButtonDown(i);
            }

            if (m_currentMouseButtonsUpThisFrame[i])
            {
                m_inputMediator.NotifyMouseButtonUp(i);
                // A pending prohibition swallows this release's click and is then cleared.
                if (m_prohibitCurrentSelection)
                {
                    m_prohibitCurrentSelection = false;
                }
                else if (!m_mouseButtonsDragged[i] && entity == m_entityUnderMouseWhenButtonDown[i])
                {
                    // A click needs no drag on this button and the same entity under the pointer
                    // as at press time. For example, pressing on one object and releasing over
                    // another sends no click.
                    m_inputMediator.NotifyMouseButtonClicked(i, m_componentUnderMouse, m_currentModifiers);
                }
                // Clearing the press position here means a press and release within the same frame
                // never reaches the drag check.
                m_mousePositionWhenButtonDown[i] = null;
                m_entityUnderMouseWhenButtonDown[i] = null;
            }
        }

        // The whole per-button arrays are passed, not just the buttons that changed.
        m_inputMediator.NotifyMouseButtonDownThisFrame(m_currentMouseButtonsDownThisFrame);
        m_inputMediator.NotifyMouseButtonUpThisFrame(m_currentMouseButtonsUpThisFrame);
    }

    private void HandleDragEvents()
    {
        for (int i = 0; i < 3; i++)
        {
            var mousePositionWhenButtonDown = m_mousePositionWhenButtonDown[i];

            // A drag ends once the button is no longer held.
            if (m_mouseButtonsDragged[i] && !m_currentMouseButtonsPressed[i])
            {
                StopMouseButtonDrag(i);
            }
            else if (!m_mouseButtonsDragged[i] && mousePositionWhenButtonDown != null)
            {
                // Only start drag if the mouse moves a enough while pressed.
                var (xDown, yDown) = mousePositionWhenButtonDown.Value;
                // For example, pressed at (100, 100) and now at (101, 101): dx² + dy² = 2 > 1, so
                // the drag starts. Starting it clears the press entity, which rules out a click.
                int dx = m_currentX - xDown, dy = m_currentY - yDown;

                if (dx * dx + dy * dy > MIN_MOUSE_MOV_ACTIVATE_DIST_SQUARED)
                {
                    StartMouseButtonDrag(i);
                }
            }
        }
    }

    private void HandleMouseWheel(int previousWheel)
    {
        // Reports only when this frame's accumulated wheel differs from the previous frame's; for
        // example, 120 followed by 0 reports 0.
        if (m_currentWheel != previousWheel)
        {
            m_inputMediator.NotifyMouseWheelRotation(m_currentWheel);
        }
    }
}
