using System.Collections.Generic;
using System.Threading.Tasks;
using Stride.Core.Mathematics;
using Stride.Physics;
using Cyritor.Viewer.Classes;

namespace Cyritor.Interfaces.Mediators;

/// <summary>
/// Defines input mediator that encapsulates responsibilities and interactions between input manager, selection,
/// highlighting, transformation helper services, mouse service and raycast helper (mouse state service).
/// </summary>
internal interface IInputMediator : IMediator<IInputMediatorColleague>
{
    /// <summary>
    /// Gets the queue task that publishes notifications to subscribers.
    /// </summary>
    Task PublishQueueTask { get; }

    /// <summary>
    /// Gets the mouse position.
    /// </summary>
    (int X, int Y) MousePosition { get; }

    /// <summary>
    /// Gets the rotation information of the mouse wheel over last frame
    /// </summary>
    int MouseWheelRotationThisFrame { get; }

    /// <summary>
    /// Gets the mouse wheel sensitivity.
    /// </summary>
    float MouseWheelSensitivity { get; }

    /// <summary>
    /// Gets the mouse axes (X/Y delta values) received by WM_INPUT messages.
    /// </summary>
    (float X, float Y) MouseAxes { get; }

    /// <summary>
    /// Gets the mouse axes sensitivity.
    /// </summary>
    float MouseAxesSensitivity { get; }

    /// <summary>
    /// Gets the mouse to component raycast hit result.
    /// </summary>
    /// <value>The mouse to component raycast hit result.</value>
    HitResult? MouseToComponentRaycastHitResult { get; }

    /// <summary>
    /// Gets the mouse to transform handle raycast hit result.
    /// </summary>
    HitResult? MouseToTransformHandleRaycastHitResult { get; }

    /// <summary>
    /// Gets the ray from mouse that is shot to the scene.
    /// </summary>
    (Vector3 Source, Vector3 Direction) MouseRay { get; }

    /// <summary>
    /// Determines whether drag by mouse is in progress (drag operation refers to dragging while holding down mouse button).
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <returns><c>true</c> if drag is in progress; otherwise, <c>false</c>.</returns>
    bool IsMouseButtonDragInProgress(int mouseButton);

    /// <summary>
    /// Gets the mouse position when button down.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <returns>(X and Y coordinate, if mouse is tracked; otherwise <c>null</c>.</returns>
    (int X, int Y)? GetMousePositionWhenButtonDown(int mouseButton);

    /// <summary>
    /// Determines whether mouse button is down over this frame.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <returns><c>true</c> if is down over this frame; otherwise, <c>false</c>.</returns>
    bool GetMouseButtonDownThisFrame(int mouseButton);

    /// <summary>
    /// Determines whether mouse button is up over this frame.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <returns><c>true</c> if is up over this frame; otherwise, <c>false</c>.</returns>
    bool GetMouseButtonUpThisFrame(int mouseButton);

    /// <summary>
    /// Gets the key that was pressed this frame.
    /// </summary>
    /// <param name="key">The key.</param>
    bool GetKeyDownThisFrame(VisoKey key);
    
    /// <summary>
    /// Gets the key that was released this frame.
    /// </summary>
    /// <param name="key">The key.</param>
    bool GetKeyUpThisFrame(VisoKey key);

    /// <summary>
    /// Determines whether a key is currently pressed.
    /// </summary>
    /// <param name="key">The key.</param>
    /// <returns><c>true</c> if the key is currently pressed; <c>false</c> otherwise.</returns>
    bool GetKeyPressed(VisoKey key);

    /// <summary>
    /// Determines whether the mouse button is currently pressed.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <returns><c>true</c> if the mouse button is currently pressed; <c>false</c> otherwise.</returns>
    bool GetMouseButtonPressed(int mouseButton);

    /// <summary>
    /// Informs that the position of the mouse (if mouse is tracked) was changed.
    /// </summary>
    void NotifyMousePositionChanged(int posX, int posY);

    /// <summary>
    /// Informs that mouse button was clicked (down and up on the same element).
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    /// <param name="nodeUnderCursor">The node under cursor.</param>
    /// <param name="modifiers">State of key modifiers (SHIFT, CTRL...)</param>
    void NotifyMouseButtonClicked(int mouseButton, ISelectableNode? nodeUnderCursor, VisoModifiers modifiers);

    /// <summary>
    /// Informs that mouse button is down.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    void NotifyMouseButtonDown(int mouseButton);

    /// <summary>
    /// Informs that mouse button is up.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    void NotifyMouseButtonUp(int mouseButton);

    /// <summary>
    /// Informs that the mouse entered node.
    /// </summary>
    /// <param name="node">The node.</param>
    void NotifyMouseEnteredNode(ISelectableNode node);

    /// <summary>
    /// Informs that the mouse left the node.
    /// </summary>
    /// <param name="node">The node.</param>
    void NotifyMouseLeftNode(ISelectableNode node);

    /// <summary>
    /// Informs that the mouse button started the drag.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    void NotifyMouseButtonDragStarted(int mouseButton);

    /// <summary>
    /// Informs that the mouse button stopped the drag.
    /// </summary>
    /// <param name="mouseButton">The mouse button.</param>
    void NotifyMouseButtonDragStopped(int mouseButton);

    /// <summary>
    /// Informs that mouse wheel was rotated.
    /// </summary>
    /// <param name="mouseWheelDelta">The mouse wheel delta.</param>
    void NotifyMouseWheelRotation(int mouseWheelDelta);

    /// <summary>
    /// Informs that mouse axis value (through WM_INPUT message) changed.
    /// </summary>
    void NotifyMouseAxesChanged(int deltaX, int deltaY);

    /// <summary>
    /// Informs that the result of the raycast from mouse position to components has changed.
    /// </summary>
    /// <param name="hitResult">The hit result.</param>
    void NotifyMouseToComponentRaycastHitResultChanged(HitResult? hitResult);

    /// <summary>
    /// Informs that the result of the raycast from mouse position to transform handles has changed.
    /// </summary>
    /// <param name="hitResult">The hit result.</param>
    void NotifyMouseToTransformHandleRaycastHitResultChanged(HitResult? hitResult);

    /// <summary>
    /// Informs that the mouse ray has changed.
    /// </summary>
    /// <param name="mouseRay">The mouse ray.</param>
    void NotifyMouseRayChanged((Vector3 Source, Vector3 Direction) mouseRay);

    /// <summary>
    /// Informs that the set of keys pressed down this frame has changed
    /// </summary>
    void NotifyCurrentKeysDownChanged(HashSet<VisoKey> m_nextKeysDown);

    /// <summary>
    /// Informs that the set of currently pressed keys has changed
    /// </summary>
    void NotifyCurrentKeysChanged(HashSet<VisoKey> m_nextKeys);

    /// <summary>
    /// Informs that the set of keys released this frame has changed
    /// </summary>
    void NotifyCurrentKeysUpChanged(HashSet<VisoKey> m_nextKeysUp);

    /// <summary>
    /// Informs that the mouse buttons pressed this frame has changed
    /// </summary>
    /// <param name="buttonsDownThisFrame">Flags per mouse button.</param>
    void NotifyMouseButtonDownThisFrame(bool[] buttonsDownThisFrame);

    /// <summary>
    /// Informs that the mouse buttons released this frame has changed
    /// </summary>
    /// <param name="buttonsUpThisFrame">Flags per mouse button.</param>
    void NotifyMouseButtonUpThisFrame(bool[] buttonsUpThisFrame);
}
