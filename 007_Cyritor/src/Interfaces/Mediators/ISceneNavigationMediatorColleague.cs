using Stride.Physics;
using Cyritor.Shared;

namespace Cyritor.Interfaces.Mediators;

/// <summary>
/// Colleague of the <see cref="ISceneNavigationMediator"/>. Each colleague takes the notifications
/// it needs; the others do nothing.
/// </summary>
internal interface ISceneNavigationMediatorColleague
{
    void OnNavigationModeChanged() { }

    void OnOrbitRotationStarted(int posX, int posY, HitResult? mouseToComponentRaycastResult) { }

    void OnOrbitRotationStopped() { }

    void OnPanStarted(int posX, int posY, HitResult? mouseToComponentRaycastResult) { }

    void OnPanStopped() { }

    void OnWasdNavigationStarted() { }

    void OnWasdNavigationStopped() { }

    void OnSpinRotationStarted(Bounds bounds, float speed, float zoom) { }

    void OnSpinRotationStopped() { }
}
