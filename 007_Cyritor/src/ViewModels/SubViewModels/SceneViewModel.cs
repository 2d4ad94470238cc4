/*
 * Turns input events into scene navigation commands while it is registered with the input and
 * navigation mediators, which happens between OnActivatedAsync and OnDeactivatedAsync. In mouse
 * mode, a left-button drag starts orbit rotation, a right-button drag starts a pan, and the wheel
 * starts or stops zoom. In keyboard mode, movement keys start WASD movement, and Escape or mouse
 * button 1 stops it. A mouse-mode drag or wheel event, or a keyboard-mode key press, first awaits
 * cancellation of the zoom service.
 */
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Classes;
using System.Threading.Tasks;
using System.Collections.Generic;
using Stride.Physics;
using Cyritor.Viewer.Classes;

namespace Cyritor.ViewModels.SubViewModels;

/// <summary>
///     Handles the navigation in the scene.
/// </summary>
internal class SceneViewModel
    : IViewModel,
    IInputMediatorColleague,
    ISceneNavigationMediatorColleague
{
    private readonly ISceneNavigationMediator m_sceneNavigationMediator;
    private readonly IZoomService m_zoomService;
    private readonly IInputMediator m_inputMediator;

    /// <summary>
    /// These are the WASD and arrow keys that begin keyboard movement when it is not already
    /// running.
    /// </summary>
    private readonly HashSet<VisoKey> m_keysThatStartWasdNavigation = [VisoKey.W, VisoKey.A, VisoKey.D, VisoKey.S,
                                                                 VisoKey.Up, VisoKey.Down, VisoKey.Left, VisoKey.Right];

    private readonly VisoKey m_keyThatStopsWasdNavigation = VisoKey.Escape;

    public SceneViewModel(ICameraService cameraMediator,
        IInputMediator inputMediator,
        ISceneNavigationMediator sceneNavigationMediator,
        IZoomService zoomService)
    {
        m_sceneNavigationMediator = sceneNavigationMediator;
        m_zoomService = zoomService;
        m_inputMediator = inputMediator;
    }

    public Task OnActivatedAsync()
    {
        m_inputMediator.RegisterColleague(this);
        m_sceneNavigationMediator.RegisterColleague(this);

        return Task.CompletedTask;
    }

    public Task OnDeactivatedAsync()
    {
        m_inputMediator.UnregisterColleague(this);
        m_sceneNavigationMediator.UnregisterColleague(this);

        return Task.CompletedTask;
    }

    /// <summary>
    /// Buttons other than 0 and 2 start nothing, but the zoom is still cancelled first.
    /// </summary>
    async Task IInputMediatorColleague.OnMouseButtonDragStartedAsync(int buttonIndex, int mouseDownX, int mouseDownY, HitResult? mouseToComponentRaycastResult)
    {
        if (m_sceneNavigationMediator.NavigationMode == NavigationMode.Mouse)
        {
            await m_zoomService.CancelAsync();

            switch (buttonIndex)
            {
                case 0: // left - rotation
                    m_sceneNavigationMediator.StartOrbitRotation(mouseDownX, mouseDownY, mouseToComponentRaycastResult);
                    break;
                case 2: // right - pan
                    m_sceneNavigationMediator.StartPan(mouseDownX, mouseDownY, mouseToComponentRaycastResult);
                    break;
            }
        }
    }

    /// <summary>
    /// The navigation mode is not checked here, so a drag that is in progress still stops after the
    /// mode changes.
    /// </summary>
    Task IInputMediatorColleague.OnMouseButtonDragStoppedAsync(int buttonIndex)
    {
        if (buttonIndex == 0 && m_sceneNavigationMediator.IsOrbitRotationInProgress)
        {
            m_sceneNavigationMediator.StopOrbitRotation();
        }

        if (buttonIndex == 2 && m_sceneNavigationMediator.IsPanInProgress)
        {
            m_sceneNavigationMediator.StopPan();
        }

        return Task.CompletedTask;
    }

    async Task IInputMediatorColleague.OnMouseWheelRotationAsync(int mouseWheelRotation)
    {
        if (m_sceneNavigationMediator.NavigationMode == NavigationMode.Mouse)
        {
            await m_zoomService.CancelAsync();

            // A zero rotation ends a running zoom. A nonzero one starts zoom only when none is
            // running, so repeated wheel ticks do not restart it.
            if (mouseWheelRotation == 0 && m_sceneNavigationMediator.IsZoomInProgress)
            {
                m_sceneNavigationMediator.StopZoom();
            }

            if (mouseWheelRotation != 0 && !m_sceneNavigationMediator.IsZoomInProgress)
            {
                m_sceneNavigationMediator.StartZoom();
            }
        }
    }

    async Task IInputMediatorColleague.OnKeyDownAsync(VisoKey key)
    {
        if (m_sceneNavigationMediator.NavigationMode == NavigationMode.Keyboard)
        {
            await m_zoomService.CancelAsync();

            // move camera
            if (!m_sceneNavigationMediator.IsWasdNavigationInProgress && m_keysThatStartWasdNavigation.Contains(key))
            {
                m_sceneNavigationMediator.StartWasdMovement();
            }
            else if (m_sceneNavigationMediator.IsWasdNavigationInProgress && key == m_keyThatStopsWasdNavigation)
            {
                m_sceneNavigationMediator.StopWasdMovement();
            }
        }
    }

    Task IInputMediatorColleague.OnMouseButtonUpAsync(int mouseButton)
    {
        if (m_sceneNavigationMediator.NavigationMode == NavigationMode.Keyboard)
        {
            // Mouse button 1 is a second way to leave keyboard movement besides Escape.
            if (m_sceneNavigationMediator.IsWasdNavigationInProgress && mouseButton == 1)
            {
                m_sceneNavigationMediator.StopWasdMovement();
            }
        }

        return Task.CompletedTask;
    }
}
