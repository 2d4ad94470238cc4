using Stride.Physics;
using Cyritor.Classes;
using Cyritor.Shared;

namespace Cyritor.Interfaces.Mediators;

/// <summary>
/// Mediates between scene navigation controllers and dispatches changes such as navigation modes.
/// Manages amount of zoom, rotation and visbility settings for scene navigation.
/// </summary>
internal interface ISceneNavigationMediator : IMediator<ISceneNavigationMediatorColleague>
{
    /// <summary>
    /// Gets the navigation mode.
    /// </summary>
    /// <value>The navigation mode.</value>
    NavigationMode NavigationMode { get; }

    #region navigation modes - zoom, pan, rotation

    /// <summary>
    /// Reports whether a mouse-driven navigation is running. It sits beside the per-mode flags
    /// below: orbit rotation and pan start from a mouse position, while WASD movement and spin
    /// rotation do not. Callers that only need to know whether the camera is moving should use
    /// IsNavigationInProgress.
    /// </summary>
    bool IsMouseNavigationInProgress { get; }
    
    /// <summary>
    /// Determines whether orbit rotation is in progress.
    /// </summary>
    /// <value><c>true</c> if orbit rotation is in progress; otherwise, <c>false</c>.</value>
    bool IsOrbitRotationInProgress { get; }
    
    /// <summary>
    /// Determines whether pan is in progress.
    /// </summary>
    /// <value><c>true</c> if pan is in progress; otherwise, <c>false</c>.</value>
    bool IsPanInProgress { get; }

    /// <summary>
    /// Determines whether zoom is in progress.
    /// </summary>
    /// <value><c>true</c> if zoom is in progress; otherwise, <c>false</c>.</value>
    bool IsZoomInProgress { get; }

    /// <summary>
    /// Determines whether WASD movement is in progress.
    /// </summary>
    /// <value><c>true</c> if WASD movement is in progress; otherwise, <c>false</c>.</value>
    bool IsWasdNavigationInProgress { get; }


    /// <summary>
    /// Determines whether navigation is in progress.
    /// </summary>
    /// <value><c>true</c> if navigation is in progress; otherwise, <c>false</c>.</value>
    bool IsNavigationInProgress { get; }

    /// <summary>
    /// Determines whether spin rotation is in progress
    /// </summary>
    bool IsSpinRotationInProgress { get; }
    
    #endregion navigation modes - zoom, pan, rotation


    #region control of navigation modes - zoom, pan, rotation
    
    /// <summary>
    /// Starts the spin rotation.
    /// </summary>
    /// <param name="bounds">Rotation is centered on CenterOfGravity.</param>
    /// <param name="speed">The speed.</param>
    /// <param name="zoom">Distance between camera and center of rotation.</param>
    void StartSpinRotation(Bounds bounds, float speed, float zoom);
    
    /// <summary>
    /// Stops the spin rotation.
    /// </summary>
    void StopSpinRotation();

    /// <summary>
    /// Sets the navigation mode.
    /// </summary>
    /// <param name="navigationMode">The navigation mode.</param>
    void SetNavigationMode(NavigationMode navigationMode);
    
    /// <summary>
    /// Starts the orbit rotation.
    /// </summary>
    /// <param name="posX">Mouse position X.</param>
    /// <param name="posY">Mouse position Y.</param>
    /// <param name="mouseToComponentRaycastResult">If not <c>null</c> navigation is centered on
    /// the component under cursor which is determined by raycast result.
    /// Otherwise, navigation is centered on the middle of the screen.</param>
    void StartOrbitRotation(int posX, int posY, HitResult? mouseToComponentRaycastResult);

    /// <summary>
    /// Stops the orbit rotation.
    /// </summary>
    void StopOrbitRotation();

    /// <summary>
    /// Starts the pan.
    /// </summary>
    /// <param name="posX">Mouse position X.</param>
    /// <param name="posY">Mouse position Y.</param>
    /// <param name="mouseToComponentRaycastResult">The mouse to component raycast result.</param>
    void StartPan(int posX, int posY, HitResult? mouseToComponentRaycastResult);

    /// <summary>
    /// Stops the pan.
    /// </summary>
    void StopPan();

    /// <summary>
    /// Starts the zoom.
    /// </summary>
    void StartZoom();

    /// <summary>
    /// Stops the zoom.
    /// </summary>
    void StopZoom();

    /// <summary>
    /// Starts the WASD movement.
    /// </summary>
    void StartWasdMovement();

    /// <summary>
    /// Stops the WASD movement.
    /// </summary>
    void StopWasdMovement();

    #endregion control of navigation modes - zoom, pan, rotation

}
