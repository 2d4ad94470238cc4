using Cyritor.Engine.Helper;
using Cyritor.Helper;
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Shared.NonDtoTypes;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Physics;
using Stride.Rendering;

namespace Cyritor.Engine;

/// <summary>
/// Orbits the camera around a pivot picked under the mouse, pans and zooms; a red sphere marks the
/// pivot while an orbit is in progress.
/// </summary>
public class MouseMoveManager : SyncScript, ISceneNavigationMediatorColleague
{
  private const float
    SPHERE_RADIUS = 0.02828f,
    ROTATION_SPEED = 2.0f,
    DEFAULT_CENTER_DISTANCE = 25.0f,
    ZOOM_FACTOR_TO_OBJECT = 0.15f,
    MIN_ZOOM_SPEED = 100 * 0.001f,
    MAX_ZOOM_SPEED = 50000 * 0.001f,
    ROOM_CENTER_OF_ROTATION_FACTOR = 0.5f, // How far to push the center of rotation inside the object dependent on the distance between the viewer and the room
    ROOM_DISTANCE_THRESHOLD_MIN = 2f,
    ROOM_DISTANCE_THRESHOLD_MAX = 20f,

    ORTHOGRAPHIC_ZOOM_FACTOR = 2f,
    ORTOGRAPHIC_PAN_FACTOR = 0.000975f;


  private readonly IScriptWrapper m_scriptWrapper;
  private readonly IEngineService m_engineService;
  private readonly ICameraService m_cameraMediator;
  private readonly ISceneNavigationMediator m_sceneNavigationMediator;
  private readonly IInputMediator m_inputMediator;

  private readonly Entity m_centerOfRotationSphere = new();
  private Vector3? m_centerOfRotation = null;
  /// <summary>
  /// Guards m_centerOfRotation, which is set from mediator callbacks and read every frame in
  /// Rotate.
  /// </summary>
  private object m_centerOfRotationLock = new();
  private float? m_panningFactor = null;

  private int m_lastMouseX = 0, m_lastMouseY = 0;


  internal MouseMoveManager(IScriptWrapper scriptWrapper, IEngineService engineService, IInputMediator inputMediator, ICameraService cameraMediator, ISceneNavigationMediator sceneNavigationMediator)
  {
    m_scriptWrapper = scriptWrapper;
    m_engineService = engineService;
    m_inputMediator = inputMediator;
    m_cameraMediator = cameraMediator;
    m_sceneNavigationMediator = sceneNavigationMediator;
  }


  public override void Start()
  {
    base.Start();

    // Reset variables
    m_panningFactor = null;
    lock (m_centerOfRotationLock)
    {
      m_centerOfRotation = null;
    }

    // Create center of rotation sphere
    if (m_centerOfRotationSphere.Scene is null)
    {
      // The sphere is attached only once; Start can run again and reuses the same entity, material
      // and model component.
      m_centerOfRotationSphere.Scene = m_scriptWrapper.GetRootScene(this);

      Material opaqueRedMaterial = MaterialHelper.CreateOpaqueMaterial(m_engineService.GraphicsDevice, new Color4(Color.Red));
      var renderer = m_centerOfRotationSphere.GetOrCreate<ModelComponent>();
      renderer.Materials.Clear();
      renderer.Materials.Add(0, opaqueRedMaterial);
    }

    // Register mouse mediator
    m_sceneNavigationMediator.RegisterColleague(this);
  }


  public override void Cancel()
  {
    base.Cancel();

    // Unregister mouse mediator
    m_sceneNavigationMediator.UnregisterColleague(this);
  }


  public override void Update()
  {
    // The actual logic depends on the mouse mode
    if (m_sceneNavigationMediator.IsPanInProgress)
    {
      Pan();
    }
    else if (m_sceneNavigationMediator.IsOrbitRotationInProgress)
    {
      Rotate();
    }

    // Zoom the camera
    if (m_inputMediator.MouseWheelRotationThisFrame != 0)
    {
      Zoom();
    }
  }


  void ISceneNavigationMediatorColleague.OnOrbitRotationStarted(int posX, int posY, HitResult? mouseToComponentRaycastResult)
  {
    lock (m_centerOfRotationLock)
    {
      CalculateCenterOfRotation(mouseToComponentRaycastResult);
    }
  }


  void ISceneNavigationMediatorColleague.OnOrbitRotationStopped()
  {
    lock (m_centerOfRotationLock)
    {
      m_centerOfRotation = null;
    }
    RemoveRotationSphere();
  }


  void ISceneNavigationMediatorColleague.OnPanStarted(int posX, int posY, HitResult? mouseToComponentRaycastResult)
  {
    CalculatePanningFactor(mouseToComponentRaycastResult);
    m_lastMouseX = posX;
    m_lastMouseY = posY;
  }


  void ISceneNavigationMediatorColleague.OnPanStopped()
  {
    m_panningFactor = null;
  }


  private void Pan()
  {
    // Pan does nothing until OnPanStarted has computed a factor, so a pan in progress with no
    // prior start is ignored.
    if (!m_panningFactor.HasValue) return;

    (int mouseX, int mouseY) = m_inputMediator.MousePosition;

    // Calculate inverse movement since we are moving the world relative to the camera
    int deltaX = mouseX - m_lastMouseX;
    int deltaY = mouseY - m_lastMouseY;
    m_lastMouseX = mouseX;
    m_lastMouseY = mouseY;
    // X is negated and Y kept because screen Y grows downward while camera Y grows upward, and the
    // camera moves opposite to the dragged world.
    Vector3 movement = new(-deltaX, deltaY, 0);
    movement *= m_panningFactor.Value;

    // Transform to rotated camera coordinates
    m_cameraMediator.GetCameraRotation().Rotate(ref movement);

    // Apply panning by moving the camera
    Matrix newCameraOrOrthographicPosition = Matrix.Translation(movement) * m_cameraMediator.GetUserWorldMatrix();
    // Transforming the origin by the combined matrix yields the translated camera position in
    // world space.
    Vector3 newCameraPosition = Vector3.TransformCoordinate(Vector3.Zero, newCameraOrOrthographicPosition);

    // Apply new position
    m_cameraMediator.SetPlayerPosition(newCameraPosition);
  }


  private void Rotate()
  {
    // Get center of rotation
    Vector3? centerOfRotation = m_centerOfRotation;
    // The value is copied once so a concurrent reset to null cannot change it between the check
    // and its use.
    if (!centerOfRotation.HasValue) return;

    // Rotate camera around center of rotation on the world y axis
    Vector3 vectorToCenterOfRotation = -(m_cameraMediator.GetAbsolutCameraPosition() - centerOfRotation.Value);
    // Yaw turns around world Y; with axis input 10, sensitivity 1 and a frame of 0.016 s the angle
    // is -10 * 2 * 0.016 = -0.32 rad.
    Quaternion yawRotation = Quaternion.RotationY(-m_inputMediator.MouseAxes.Item1 * m_inputMediator.MouseAxesSensitivity * ROTATION_SPEED * (float)Game.UpdateTime.Elapsed.TotalSeconds);
    yawRotation.Rotate(ref vectorToCenterOfRotation);

    // Apply yaw rotation by moving user to new position
    m_cameraMediator.SetAbsolutCameraPosition(-vectorToCenterOfRotation + centerOfRotation.Value);

    // Apply yaw rotation by rotating player
    m_cameraMediator.RotatePlayerBy(yawRotation);

    // Rotate user around center of rotation on the local x axis
    vectorToCenterOfRotation = m_cameraMediator.GetAbsolutCameraPosition() - centerOfRotation.Value;
    // Pitch must turn around the camera's local X, so the offset is taken into player space,
    // rotated there, and brought back with the re-inverted rotation.
    Quaternion inversePlayerRotation = m_cameraMediator.GetPlayerRotation();
    inversePlayerRotation.Invert();
    inversePlayerRotation.Rotate(ref vectorToCenterOfRotation);
    vectorToCenterOfRotation = -vectorToCenterOfRotation;
    Quaternion rotation = Quaternion.RotationX(-m_inputMediator.MouseAxes.Item2 * m_inputMediator.MouseAxesSensitivity * ROTATION_SPEED * (float)Game.UpdateTime.Elapsed.TotalSeconds);
    rotation.Rotate(ref vectorToCenterOfRotation);
    inversePlayerRotation.Invert();
    inversePlayerRotation.Rotate(ref vectorToCenterOfRotation);

    // Apply pitch rotation by moving user to new position
    m_cameraMediator.SetAbsolutCameraPosition(-vectorToCenterOfRotation + centerOfRotation.Value);

    // Apply pitch rotation by rotating camera
    m_cameraMediator.RotateCameraBy(-rotation);
  }


  private void Zoom()
  {
    if (m_cameraMediator.CameraType == CameraType.Perspective)
    {
      // Zoom in perspective camera
      // Get mouse to component raycast
      Vector3 targetPosition = m_inputMediator.MouseToComponentRaycastHitResult?.Point ?? new(0);

      // Calculate movement factor
      Vector3 cameraPosition = m_cameraMediator.GetAbsolutCameraPosition();
      float movementFactor = ZOOM_FACTOR_TO_OBJECT * Vector3.Distance(cameraPosition, targetPosition);
      // Speed is 15% of the distance, clamped to 0.1..50; at 40 units away the factor is 6.
      movementFactor = Math.Max(Math.Min(MAX_ZOOM_SPEED, movementFactor), MIN_ZOOM_SPEED);

      // Calculate normalized vector
      Vector3 nScape = GetNormalizedCameraToMousePointFarPlaneVector(cameraPosition);

      // The wheel sign gives the direction along the ray through the mouse toward the far plane.
      movementFactor *= m_inputMediator.MouseWheelRotationThisFrame * m_inputMediator.MouseWheelSensitivity * (float)Game.UpdateTime.Elapsed.TotalSeconds;
      m_cameraMediator.MovePlayerBy(movementFactor * nScape);
    }
    else
    {
      // Zoom with orthographic camera
      float addedZoom = -(m_inputMediator.MouseWheelRotationThisFrame * m_inputMediator.MouseWheelSensitivity) * (float)Game.UpdateTime.Elapsed.TotalSeconds * ORTHOGRAPHIC_ZOOM_FACTOR;
      m_cameraMediator.AddToOrthographicSize(addedZoom);
    }
  }


  private void CalculatePanningFactor(HitResult? hitResult)
  {
    // Get point on plane
    if (m_cameraMediator.CameraType == CameraType.Perspective)
    {
      Vector3 cameraForward = m_cameraMediator.GetCameraForward();
      Vector3 point = hitResult?.Point ?? new();
      Vector3 absolutCameraPosition = m_cameraMediator.GetAbsolutCameraPosition();
      Vector2 viewSize = new(GraphicsDevice.Presenter.BackBuffer.Width, GraphicsDevice.Presenter.BackBuffer.Height);

      (_, float delxByofPlane, _) = GeometryHelper.CalculateCameraPlane(point, absolutCameraPosition, cameraForward, viewSize, m_cameraMediator.GetCameraProjectionMatrix(), m_cameraMediator.GetCameraViewMatrix());

      // Get panning factor
      m_panningFactor = delxByofPlane / viewSize.X;
    }
    else
    {
      // Orthographic panning scales with the view size; at size 100 one pixel moves 0.0975 units.
      m_panningFactor = ORTOGRAPHIC_PAN_FACTOR * m_cameraMediator.GetOrthographicSize();
    }
  }


  private void CalculateCenterOfRotation(HitResult? hitResult)
  {
    // Calculate center of rotation
    if (!hitResult.HasValue)
    {
      // Cast pseudo sphere
      Vector3 cameraPosition = m_cameraMediator.GetAbsolutCameraPosition();
      Vector3 viewVector = GetNormalizedCameraToMousePointFarPlaneVector(cameraPosition);
      // Without a hit the pivot is put 25 units along the mouse ray.
      viewVector *= DEFAULT_CENTER_DISTANCE;

      // Move the center of rotation depending on the distance between the camera and the hit point
      m_centerOfRotation = cameraPosition + viewVector;
    }
    else
    {
      Vector3 cameraPosition = m_cameraMediator.GetAbsolutCameraPosition();
      float distance = Vector3.Distance(hitResult.Value.Point, cameraPosition);
      // Hits farther than 20 units are used directly; between 2 and 20 the pivot sits halfway to
      // the hit along the mouse ray, so at 10 units it is 5 units out; closer hits are used
      // directly.
      if (distance > ROOM_DISTANCE_THRESHOLD_MAX)
      {
        // If outside the room don't do anything
        m_centerOfRotation = hitResult.Value.Point;
      }
      else if (distance > ROOM_DISTANCE_THRESHOLD_MIN)
      {
        // In the room, inside the bounding box
        Vector3 viewVector = GetNormalizedCameraToMousePointFarPlaneVector(cameraPosition);
        viewVector *= distance * ROOM_CENTER_OF_ROTATION_FACTOR;

        // Move the center of rotation depending on the distance between the camera and the hit point
        m_centerOfRotation = cameraPosition + viewVector;
      }
      else
      {
        // Near the center of the room
        m_centerOfRotation = hitResult.Value.Point;
      }
    }

    // Draw center of rotation
    var model = new Model();
    // The radius grows with the square root of the distance so the marker keeps a readable screen
    // size; at 100 units it is 0.02828 * 10 = 0.28.
    MeshDraw sphereMeshDraw = m_scriptWrapper.GetNewSphere(this, SPHERE_RADIUS * (float)Math.Sqrt((double)Vector3.Distance(m_centerOfRotation!.Value, m_cameraMediator.GetAbsolutCameraPosition())));
    var mesh = new Mesh { Draw = sphereMeshDraw };
    model.Meshes.Add(mesh);
    m_centerOfRotationSphere.Get<ModelComponent>().Model = model;
    m_centerOfRotationSphere.Transform.Position = m_centerOfRotation!.Value;

    // Activate Sphere
    m_centerOfRotationSphere.Get<ModelComponent>().Enabled = true;
  }


  private Vector3 GetNormalizedCameraToMousePointFarPlaneVector(Vector3 cameraPosition)
  {
    Vector2 viewSize = new(GraphicsDevice.Presenter.BackBuffer.Width, GraphicsDevice.Presenter.BackBuffer.Height);
    Vector3 viewVector = GeometryHelper.TransformScreenPointToWorldRay(new(m_inputMediator.MousePosition.X, m_inputMediator.MousePosition.Y), viewSize, m_cameraMediator.GetCameraProjectionMatrix(), m_cameraMediator.GetCameraViewMatrix()).direction - cameraPosition;
    // Returns a unit direction from the camera through the mouse position on the far plane.
    viewVector.Normalize();
    return viewVector;
  }


  private void RemoveRotationSphere()
  {
    m_centerOfRotationSphere.Get<ModelComponent>().Enabled = false;
  }

}
