using Cyritor.Engine.Helper;
using Cyritor.Interfaces.Mediators;
using Cyritor.Shared;

using Stride.Core.Mathematics;
using Stride.Engine;


namespace Cyritor.Viewer.Core.Scripts;

/// <summary>
/// a simple spin implementation partially conforming to the implementation found in Stride.Samples<br />
/// the collegue interface methods allow a fixed height for the camera
/// </summary>
public class SpinManager : SyncScript, ISceneNavigationMediatorColleague
{
    /// <summary>
    /// Fixed starting view direction, tilted slightly downward; the spin always begins from this
    /// direction regardless of where the camera was.
    /// </summary>
    public static readonly Vector3 DIRECTION_TO_NORTH = Vector3.Normalize(
        new Vector3(0, -0.2f, -1));

    private readonly ICameraService m_cameraService;

    private readonly ISceneNavigationMediator m_sceneNavigationMediator;

    /// <summary>
    /// whether or not this script is currently updating
    /// </summary>
    private bool m_isSpinning;

    /// <summary>
    /// distance from the center of the sphere where the camera will be placed
    /// </summary>
    private float m_distance;

    /// <summary>
    /// vector from camera to the center of the sphere
    /// </summary>
    private Vector3 m_forward;

    /// <summary>
    /// center of the sphere that the camera will circle around
    /// </summary>
    private Vector3 m_center;

    /// <summary>
    /// represents the movement (rotations) per second
    /// </summary>
    private float m_speed = 1;

    #region ctor
    // internal as this service isn't meant for offering any public methods
    // this ctor hack is just a way to inject into the script
    internal SpinManager(
        ICameraService cameraMediator,
        ISceneNavigationMediator sceneNavigationMediator)
    {
        m_cameraService = cameraMediator;

        m_sceneNavigationMediator = sceneNavigationMediator;
    }

    public override void Start()
    {
        base.Start();

        m_sceneNavigationMediator.RegisterColleague(this);
    }
    #endregion

    public override void Update()
    {
        // Stays attached to the scene and does no work until a spin is started.
        if (!m_isSpinning)  return;

        // increment where the camera is looking at
        var spin = Matrix.Translation(m_forward) * Matrix.RotationY(m_speed * (float)Game.UpdateTime.Elapsed.TotalSeconds);

        // Rotating the translation about Y turns the horizontal direction by speed × elapsed
        // seconds radians; for example speed 0.5 over 0.02 s turns it by 0.01 rad. The Y component
        // of the direction is unchanged, so the camera height stays fixed.
        m_forward = spin.TranslationVector;

        Move();
    }

    #region ISceneNavigationMediatorColleague
    /// <summary>
    /// initialise based on the size of the model and the current state of the camera
    /// </summary>
    /// <param name="bounds"></param>
    /// <param name="speed"></param>
    /// <param name="zoom"> 1 is default where the entire model fits into the field of view</param>
    void ISceneNavigationMediatorColleague.OnSpinRotationStarted(Bounds bounds, float speed, float zoom)
    {
        // Only X and Z come from the model; Y is kept from the previous centre (zero on the first
        // spin), which keeps the orbit height fixed as the class summary describes.
        m_center = new Vector3(bounds.Center.X, m_center.Y, bounds.Center.Z);

        float verticalFieldOfView;
        float horizontalFieldOfView;
        float fieldOfView;

        // vertical field of view
        verticalFieldOfView = m_cameraService.GetVerticalFieldOfView();

        // The horizontal value is approximated as vertical × aspect, a linear scaling rather than
        // the exact tangent relation.
        horizontalFieldOfView = m_cameraService.GetVerticalFieldOfView()
            * m_cameraService.GetAspectRatio();
        // take the smaller of the two fields of view (which means the entire model should always be visible)
        fieldOfView = Math.Min(verticalFieldOfView, horizontalFieldOfView);

        var largest = Math.Max(Math.Max(bounds.Size.X, bounds.Size.Y), bounds.Size.Z);

        // distance from model center
        m_distance = largest / zoom / (float)Math.Tan((Math.PI / 180) * fieldOfView * 0.5);

        m_speed = speed;
        m_isSpinning = true;

        // set the forward vector to be set to the default wiewport to the model
        m_forward = -DIRECTION_TO_NORTH;

        // Places the camera immediately instead of waiting for the next Update.
        Move();
    }

    void ISceneNavigationMediatorColleague.OnSpinRotationStopped()
    {
        m_isSpinning = false;
    }

    /// <summary>
    /// set positiom, rotation and height of camera, return to overview position
    /// </summary>
    private void Move()
    {
        // offset from the center along m_forward
        var position = m_center + m_forward * m_distance;

        // The output names are swapped relative to the setters below, so the first output goes to
        // SetPlayerRotation and the second to SetCameraRotation; changing one side without the
        // other swaps yaw and pitch.
        GeometryHelper.GetYawPitch(m_forward, out var cameraRotation, out var playerRotation);

        m_cameraService.SetPlayerPosition(position);
        m_cameraService.SetPlayerRotation(cameraRotation);
        m_cameraService.SetCameraRotation(playerRotation);
    }
    #endregion
}
