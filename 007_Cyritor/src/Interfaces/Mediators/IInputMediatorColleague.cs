/*
 * Declares the input notifications a colleague of the input mediator can receive: mouse button
 * releases, clicks, drag starts and stops, wheel rotation, entering or leaving a node, and key
 * presses.
 */
using Stride.Physics;
using Cyritor.Viewer.Classes;

namespace Cyritor.Interfaces.Mediators;

/// <summary>
/// Colleague of the <see cref="IInputMediator"/>. Each colleague takes the notifications it needs;
/// the others do nothing.
/// </summary>
internal interface IInputMediatorColleague
{
    Task OnMouseButtonUpAsync(int mouseButton) => Task.CompletedTask;

    /// <summary>
    /// nodeUnderCursor is nullable, so a colleague must handle a click with no selectable node
    /// under the cursor.
    /// </summary>
    Task OnMouseButtonClickedAsync(int mouseButton, ISelectableNode? nodeUnderCursor, VisoModifiers modifiers) => Task.CompletedTask;

    /// <summary>
    /// A drag start carries the mouse-down position and a nullable raycast result, so a drag may
    /// begin where the raycast hit nothing.
    /// </summary>
    Task OnMouseButtonDragStartedAsync(int buttonIndex, int mouseDownX, int mouseDownY, HitResult? mouseToComponentRaycastResult) => Task.CompletedTask;

    Task OnMouseButtonDragStoppedAsync(int buttonIndex) => Task.CompletedTask;

    Task OnMouseWheelRotationAsync(int mouseWheelRotation) => Task.CompletedTask;

    Task OnMouseEnteredNodeAsync(ISelectableNode enteredNode) => Task.CompletedTask;

    Task OnMouseLeftNodeAsync(ISelectableNode leftNode) => Task.CompletedTask;

    Task OnKeyDownAsync(VisoKey key) => Task.CompletedTask;
}
