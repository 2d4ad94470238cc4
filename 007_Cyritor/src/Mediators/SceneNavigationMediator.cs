/*
 * Tracks the current navigation mode and which kinds of scene navigation are running. Each change
 * is reported to the registered colleagues synchronously, on the caller's thread, in registration
 * order. Start methods set their flag and notify even when that navigation already runs. Stop
 * methods notify only if their flag was set, so each stop is reported once. Zoom sets only a flag
 * and notifies no one.
 */
using Stride.Physics;
using Cyritor.Classes;
using Cyritor.Interfaces.Mediators;
using Cyritor.Shared;

namespace Cyritor.Mediators;

/// <summary>
/// Keeps the navigation mode and which navigation runs, and tells every colleague when either
/// changes.
/// </summary>
internal class SceneNavigationMediator : ISceneNavigationMediator
{
    private readonly List<ISceneNavigationMediatorColleague> m_colleagues = [];

    public NavigationMode NavigationMode { get; private set; } = NavigationMode.None;

    /// <summary>
    /// Mouse navigation covers orbit and pan only; IsNavigationInProgress also counts zoom, WASD
    /// and spin.
    /// </summary>
    public bool IsMouseNavigationInProgress => IsOrbitRotationInProgress || IsPanInProgress;

    public bool IsOrbitRotationInProgress { get; private set; }

    public bool IsPanInProgress { get; private set; }

    public bool IsZoomInProgress { get; private set; }

    public bool IsWasdNavigationInProgress { get; private set; }

    public bool IsSpinRotationInProgress { get; private set; }

    public bool IsNavigationInProgress
        => IsMouseNavigationInProgress || IsZoomInProgress || IsWasdNavigationInProgress || IsSpinRotationInProgress;

    public void RegisterColleague(ISceneNavigationMediatorColleague colleague)
    {
        lock (m_colleagues)
        {
            // Duplicates are ignored, so a colleague hears each change once.
            if (!m_colleagues.Contains(colleague))
            {
                m_colleagues.Add(colleague);
            }
        }
    }

    public void UnregisterColleague(ISceneNavigationMediatorColleague colleague)
    {
        lock (m_colleagues)
        {
            m_colleagues.Remove(colleague);
        }
    }

    public void SetNavigationMode(NavigationMode navigationMode)
    {
        // Setting the current mode again does nothing and notifies nobody.
        if (NavigationMode == navigationMode)
        {
            return;
        }

        NavigationMode = navigationMode;
        Notify(c => c.OnNavigationModeChanged());
    }

    public void StartSpinRotation(Bounds bounds, float speed, float zoom)
    {
        // The flag is set before the colleagues run, so a colleague reading
        // IsSpinRotationInProgress in its callback sees true.
        IsSpinRotationInProgress = true;
        Notify(c => c.OnSpinRotationStarted(bounds, speed, zoom));
    }

    public void StopSpinRotation()
    {
        if (!IsSpinRotationInProgress)
        {
            return;
        }

        IsSpinRotationInProgress = false;
        Notify(c => c.OnSpinRotationStopped());
    }

    public void StartOrbitRotation(int posX, int posY, HitResult? mouseToComponentRaycastResult)
    {
        IsOrbitRotationInProgress = true;
        Notify(c => c.OnOrbitRotationStarted(posX, posY, mouseToComponentRaycastResult));
    }

    public void StopOrbitRotation()
    {
        if (!IsOrbitRotationInProgress)
        {
            return;
        }

        IsOrbitRotationInProgress = false;
        Notify(c => c.OnOrbitRotationStopped());
    }

    public void StartPan(int posX, int posY, HitResult? mouseToComponentRaycastResult)
    {
        IsPanInProgress = true;
        Notify(c => c.OnPanStarted(posX, posY, mouseToComponentRaycastResult));
    }

    public void StopPan()
    {
        if (!IsPanInProgress)
        {
            return;
        }

        IsPanInProgress = false;
        Notify(c => c.OnPanStopped());
    }

    public void StartZoom()
    {
        // The colleague interface has no zoom callback; this flag only feeds
        // IsNavigationInProgress.
        IsZoomInProgress = true;
    }

    public void StopZoom()
    {
        IsZoomInProgress = false;
    }

    public void StartWasdMovement()
    {
        IsWasdNavigationInProgress = true;
        Notify(c => c.OnWasdNavigationStarted());
    }

    public void StopWasdMovement()
    {
        if (!IsWasdNavigationInProgress)
        {
            return;
        }

        IsWasdNavigationInProgress = false;
        Notify(c => c.OnWasdNavigationStopped());
    }

    private void Notify(Action<ISceneNavigationMediatorColleague> notification)
    {
        ISceneNavigationMediatorColleague[] colleagues;
        lock (m_colleagues)
        {
            // A colleague may register or unregister while it is notified.
            colleagues = [.. m_colleagues];
        }

        // Callbacks run synchronously; an exception in one ends the loop and reaches the caller,
        // and the colleagues after it are not told.
        foreach (var colleague in colleagues)
        {
            notification(colleague);
        }
    }
}
