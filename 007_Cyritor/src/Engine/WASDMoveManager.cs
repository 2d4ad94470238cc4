/*
 * Each frame, turns mouse and key input into first-person or flying camera motion, optionally
 * slides it along static colliders and pulls it onto nearby ground. Update applies pitch and yaw,
 * builds a movement step in the player's frame, then uses capsule sweeps from the physics
 * simulation to correct horizontal motion and measure ground distance before setting the player
 * position. Vertical velocity, current speed, airborne input time and last frame's ground state
 * carry over between frames. Start must run before Update, because it sets the simulation and
 * sweep capsule that the sweep helpers use.
 */
using Cyritor.Interfaces;
using Cyritor.Interfaces.Mediators;
using Cyritor.Viewer.Classes;
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Physics;

namespace Cyritor.Engine;

public class WASDMoveManager : SyncScript
{
  /// <summary>
  /// Speeds are in units per second and are multiplied by the frame's delta time. The two angles
  /// are in radians and are compared against the pitch read in ApplyPitchInput.
  /// </summary>
  private const float
    SPEED_FLY_INITIAL = 10,
    SPEED_FLY_CAP = 50,
    SPEED_WALK = 2,
    SPEED_FLY_ACCELERATION = 10,
    SPEED_FLY_ACCELERATION_DELAY = 1.5f,
    GRAVITY_THRESHOLD_GROUND_DISTANCE_COLLISION_ENABLED = 2,
    GRAVITY_THRESHOLD_GROUND_DISTANCE_COLLISION_DISABLED = 1,
    MAX_STEP_HEIGHT = 0.3f,
    MAX_SLOPE_ANGLE = MathUtil.PiOverFour,
    LOOK_UP_TAKEOFF_THRESHOLD_ANGLE = 0.6108653f,
    PITCH_LIMIT = 1.5236726f,
    SHAPE_SWEEP_COLLIDER_RADIUS = 0.1f, // Chosen as 10cm to simulate common human shoulder width
    GROUND_COLLISION_TOLERANCE = 2.5E-3f,
    HORIZONTAL_COLLISION_TOLERANCE = 1E-2f;
  private const int MAX_HORIZONTAL_COLLISION_ATTEMPTS = 3;

  private readonly ICameraService m_cameraMediator;
  private readonly IInputMediator m_inputMediator;

  /// <summary>
  /// Counts time spent airborne with non-zero horizontal input. Once it exceeds
  /// SPEED_FLY_ACCELERATION_DELAY, GetSpeed starts accelerating.
  /// </summary>
  private float m_secondsOfNonZeroFlyingMovementInput = 0;
  /// <summary>
  /// Holds the previous frame's isTouchingGround and decides whether this frame walks or flies.
  /// </summary>
  private bool m_isBelowGravityThreshold = false;
  /// <summary>
  /// Carried into ApplyGravity so falling speeds up across frames. It is reset to zero on landing,
  /// jumping or leaving ground range.
  /// </summary>
  private float m_verticalVelocity = 0;
  private float m_movementSpeed = 0;

  /// <summary>
  /// Set in Start. The sweep helpers need both values before they can be used.
  /// </summary>
  private Simulation m_simulation;
  private CapsuleColliderShape m_capsuleSweepColliderShape;
  private float m_capsuleSweepHeightOffset;


  internal WASDMoveManager(ICameraService cameraMediator, IInputMediator inputMediator)
  {
    m_cameraMediator = cameraMediator;
    m_inputMediator = inputMediator;
  }


  public bool CollisionsEnabled { get; set; }

  /// <summary>
  /// Ground farther below than this counts as out of reach: 2 units with collisions enabled, 1
  /// without.
  /// </summary>
  private float GravityThresholdGroundDistance => CollisionsEnabled
    ? GRAVITY_THRESHOLD_GROUND_DISTANCE_COLLISION_ENABLED
    : GRAVITY_THRESHOLD_GROUND_DISTANCE_COLLISION_DISABLED;


  public override void Start()
  {
    base.Start();

    m_simulation = this.GetSimulation();

    // Initialize shape for sweeping
    var capsuleHeight = m_cameraMediator.GetRelativeCameraPosition().Y - SHAPE_SWEEP_COLLIDER_RADIUS - MAX_STEP_HEIGHT;
    var shape = new CapsuleColliderShape(false, SHAPE_SWEEP_COLLIDER_RADIUS, capsuleHeight, ShapeOrientation.UpY);
    m_capsuleSweepColliderShape = shape;
    m_capsuleSweepHeightOffset = (0.5f * shape.Length) + MAX_STEP_HEIGHT + SHAPE_SWEEP_COLLIDER_RADIUS;
  }


  public override void Update()
  {
    // Calculate delta time
    float deltaTime = (float)Game.UpdateTime.Elapsed.TotalSeconds;
    bool wasZoom = false;

    // Camera rotation (Pitch)
    ApplyPitchInput(out bool isLookingUp, deltaTime);

    // Camera rotation (Yaw)
    ApplyYawInput(deltaTime);

    // Get input vector
    Vector3 playerMovement = GetInputVector();

    // Translate player position
    Vector3 flyingMovement = new(playerMovement.X, 0, playerMovement.Z);
    // Normalizing keeps diagonal key input from moving faster; a zero vector stays zero. The wheel
    // term is added afterwards, so zoom is not capped by this.
    flyingMovement.Normalize();
    flyingMovement.Z -= m_inputMediator.MouseWheelRotationThisFrame * m_inputMediator.MouseWheelSensitivity;
    bool isZooming = m_inputMediator.MouseWheelRotationThisFrame != 0;

    // The speed counts as flying when the player looks up past the takeoff angle or was off the
    // ground last frame.
    m_movementSpeed = GetSpeed(m_movementSpeed, m_secondsOfNonZeroFlyingMovementInput > SPEED_FLY_ACCELERATION_DELAY
      , isLookingUp || (!m_isBelowGravityThreshold), deltaTime);

    float flyingMovementModifier = m_movementSpeed * deltaTime;
    Vector3 flyingMovementStep = flyingMovementModifier * flyingMovement;
    // Shift and Control move along world Y and are never rotated by the camera.
    float thirdPersonMovement = flyingMovementModifier * playerMovement.Y;

    // When airborne or looking up, the step follows the full camera rotation including pitch. On
    // the ground it stays level in the player's yaw frame.
    if (!m_isBelowGravityThreshold | isLookingUp)
    {
      m_cameraMediator.GetCameraRotation().Rotate(ref flyingMovementStep);
    }

    // Apply movement
    var newOrthographicPosition = Matrix.Translation(flyingMovementStep) * m_cameraMediator.GetUserWorldMatrix();
    Vector3 nextUserPosition = Vector3.TransformCoordinate(Vector3.Zero, newOrthographicPosition)
      + (new Vector3(0, thirdPersonMovement, 0));

    // Apply collision
    // Check for collision and modify the next position so that player can slide along the object if colliding
    if (CollisionsEnabled && !isZooming && !wasZoom)
    {
      // Sliding correction is skipped on wheel-zoom frames.
      CorrectNextUserPositionByEvaluatingHorizontalCollision(ref nextUserPosition);
    }

    // Check for ground collision
    float nextGroundDistance = GetGroundDistance(m_cameraMediator.GetPlayerPosition(), nextUserPosition);
    // Infinity means no ground hit lay within sweep range.
    bool isTouchingGround = !float.IsInfinity(nextGroundDistance) && nextGroundDistance < GravityThresholdGroundDistance;
    bool isJumping = isLookingUp || thirdPersonMovement > 0;

    // Gravity only acts when ground is within the threshold. Farther away, or while jumping,
    // vertical velocity is zeroed and the user hovers.
    if (isTouchingGround && !isJumping)
    {
      // With collisions off, holding Control ignores the ground so the user can sink through
      // floors.
      ApplyGravity(ref nextUserPosition, nextGroundDistance,
        ignoreGround: !CollisionsEnabled && thirdPersonMovement < 0, deltaTime,
        out bool touchingGround, out float actualDeltaPositionY);

      // The velocity is derived from the displacement actually applied. The deltaTime check avoids
      // dividing by zero.
      m_verticalVelocity = touchingGround ? 0 : Math.Abs(deltaTime) > 0 ? actualDeltaPositionY / deltaTime : 0;
    }
    else
    {
      m_verticalVelocity = 0;
    }

    // Update since last flyingMovement input
    if (isTouchingGround || flyingMovementStep.LengthSquared() == 0)
    {
      m_secondsOfNonZeroFlyingMovementInput = 0;
    }
    else
    {
      m_secondsOfNonZeroFlyingMovementInput += deltaTime;
    }

    m_cameraMediator.SetPlayerPosition(nextUserPosition);
    m_isBelowGravityThreshold = isTouchingGround;
  }


  /// <summary>
  /// Opposite keys cancel to 0. W gives -Z (forward), S gives +Z, Shift gives +Y and Control gives
  /// -Y.
  /// </summary>
  private Vector3 GetInputVector()
  {
    int xMove = 0;
    if (m_inputMediator.GetKeyPressed(VisoKey.A))
    {
      xMove--;
    }
    if (m_inputMediator.GetKeyPressed(VisoKey.D))
    {
      xMove++;
    }

    int zMove = 0;
    if (m_inputMediator.GetKeyPressed(VisoKey.W))
    {
      zMove--;
    }
    if (m_inputMediator.GetKeyPressed(VisoKey.S))
    {
      zMove++;
    }

    int yMove = 0;
    if (m_inputMediator.GetKeyPressed(VisoKey.Control))
    {
      yMove--;
    }
    if (m_inputMediator.GetKeyPressed(VisoKey.Shift))
    {
      yMove++;
    }

    Vector3 playerMovement = new(xMove, yMove, zMove);
    return playerMovement;
  }


  /// <summary>
  /// Uses half of g. Starting at rest with dt 0.1, velocity becomes -0.4905 and the step -0.049.
  /// With ground 0.03 below, the user lands exactly by moving -0.03. A negative ground distance (a
  /// step up to MAX_STEP_HEIGHT) also counts as touching, which lifts the user onto it.
  /// </summary>
  private void ApplyGravity(ref Vector3 nextUserPosition, float nextGroundDistance, bool ignoreGround, float deltaTime, out bool isTouchingGround, out float actualDeltaPositionY)
  {
    const float acceleration = -9.81f * 0.5f;
    float velocity = m_verticalVelocity + acceleration * deltaTime;
    float deltaPositionY = deltaTime * velocity;

    // Apply vertical velocity and eventually beneath ground collision.

    isTouchingGround = !ignoreGround && nextGroundDistance < -deltaPositionY;

    actualDeltaPositionY = isTouchingGround ? -nextGroundDistance : deltaPositionY;

    nextUserPosition += actualDeltaPositionY * Vector3.UnitY;
  }


  private void ApplyYawInput(float deltaTime)
  {
    Quaternion yawRotation = Quaternion.RotationY(-m_inputMediator.MouseAxes.X * m_inputMediator.MouseAxesSensitivity * deltaTime);
    m_cameraMediator.RotatePlayerBy(yawRotation);
  }


  /// <summary>
  /// isLookingUp uses the pitch before this frame's change. Clamping example: current 1.5 plus
  /// input 0.1 exceeds the limit, so the input becomes 0.1 - 0.0763 and the pitch ends exactly at
  /// PITCH_LIMIT.
  /// </summary>
  private void ApplyPitchInput(out bool isLookingUp, float deltaTime)
  {
    Vector3 cameraForward = m_cameraMediator.GetCameraForward();
    float currentPitchAngle = Quaternion.BetweenDirections(cameraForward, Vector3.UnitZ).YawPitchRoll.Y;

    float nextPitch = -m_inputMediator.MouseAxes.Y * m_inputMediator.MouseAxesSensitivity * deltaTime;
    float resultingPitch = currentPitchAngle + nextPitch;
    isLookingUp = currentPitchAngle > LOOK_UP_TAKEOFF_THRESHOLD_ANGLE;

    if (resultingPitch > PITCH_LIMIT)
    {
      nextPitch -= resultingPitch - PITCH_LIMIT;
    }
    else if (resultingPitch < -PITCH_LIMIT)
    {
      nextPitch -= resultingPitch + PITCH_LIMIT;
    }

    m_cameraMediator.RotateCameraBy(Quaternion.RotationX(nextPitch));
  }


  /// <seealso cref="https://stackoverflow.com/questions/50783112/collision-detection-with-vector-projection" />
  private void CorrectNextUserPositionByEvaluatingHorizontalCollision(ref Vector3 nextUserPosition)
  {
    Vector3 originPosition = m_cameraMediator.GetPlayerPosition() + (m_capsuleSweepHeightOffset * Vector3.UnitY);
    var originMatrix = Matrix.Translation(originPosition);
    // Each pass re-sweeps the corrected path, so up to three walls can be slid along in turn.
    for (int i = 0; i < MAX_HORIZONTAL_COLLISION_ATTEMPTS; i++)
    {
      Vector3 nextMovementPosition = nextUserPosition + (m_capsuleSweepHeightOffset * Vector3.UnitY);
      var nextMovementMatrix = Matrix.Translation(nextMovementPosition);

      // https://forum.stride3d.net/d/328-sweep-may-only-be-called-during-fixedupdate/5
      HitResult[] results = ShapeSweepFiltered(m_capsuleSweepColliderShape, originMatrix, nextMovementMatrix).ToArray();

      if (results.Length == 0)
      {
        return;
      }

      // Get closest valid hit
      HitResult nextHit = results.OrderBy(r => r.HitFraction).First();

      bool HitIsValid(HitResult h)
      {
        return h.Succeeded && !MathUtil.NearEqual(h.HitFraction, 1);
      }

      // The deeper an object has penetrated within the shape, the more the HitFraction is approaching 0,
      // figuratively meaning that the object has not yet breached the ColliderShape.
      // DevNote: Favor having them overlap than get stuck in a wall. Based on in-game observations,
      // this seems to be a good compromise.
      if (!HitIsValid(nextHit))
      {
        return;
      }

      // Pulls the hit back by HORIZONTAL_COLLISION_TOLERANCE along the path. For a 0.5 move hit at
      // fraction 0.4: (0.2 - 0.01) / 0.5 = 0.38. The user advances 38% of the way, and the
      // remaining 62% is redirected along the wall.
      float deltaOriginToNextMovementNorm = (nextMovementPosition - originPosition).Length();
      float accordingHitFraction = Math.Max(0,
        ((nextHit.HitFraction * deltaOriginToNextMovementNorm) - HORIZONTAL_COLLISION_TOLERANCE)
          / deltaOriginToNextMovementNorm);

      var expectedDeltaMovement = (nextMovementPosition - originPosition) * accordingHitFraction;
      var remainingDeltaMovement = (originPosition - nextMovementPosition) * (accordingHitFraction - 1);
      float remainingDistance = remainingDeltaMovement.Length();

      var remainingDirection = remainingDeltaMovement / remainingDistance;

      // The normal is flattened so sliding stays horizontal.
      var normal = nextHit.Normal; normal.Y = 0; normal.Normalize();
      var remainingVelocity = ProjectOnPlane(remainingDirection, normal) * remainingDistance;
      var totalVelocity = expectedDeltaMovement + remainingVelocity;
      // Since the following velocity steps are applied iteratively for up to 3 times,
      // make sure that the y velocity is cancelled afterward by storing it separately.
      var nextTotalVelocity = new Vector3(totalVelocity.X, (nextMovementPosition - originPosition).Y, totalVelocity.Z);

      // Set up for next loop if necessary
      nextUserPosition = m_cameraMediator.GetPlayerPosition() + nextTotalVelocity;
    }
  }


  /// <summary>
  /// The capsule sweeps downward from its raised height by MAX_STEP_HEIGHT plus the ground
  /// threshold. Hits whose normal is tilted more than MAX_SLOPE_ANGLE from up are dropped as walls,
  /// not ground.
  /// </summary>
  private HitResult[] ShapeSweepTowardsGround(Vector3 position)
  {
    Vector3 originPosition = position + (m_capsuleSweepHeightOffset * Vector3.UnitY);
    Vector3 moveToPosition = position + (m_capsuleSweepHeightOffset - MAX_STEP_HEIGHT - GravityThresholdGroundDistance) * Vector3.UnitY;

    var originMatrix = Matrix.Translation(originPosition);
    var moveToMatrix = Matrix.Translation(moveToPosition);

    HitResult[] results = ShapeSweepFiltered(m_capsuleSweepColliderShape, originMatrix, moveToMatrix)
      .Where(result => Math.Acos(Vector3.Dot(result.Normal, Vector3.UnitY)) <= MAX_SLOPE_ANGLE)
      .ToArray();

    return results;
  }


  // DevNote: Filter out already penetrating objects and objects disabled during hit, so the viewer does not
  // get caught on a wall when clipping through it for a second or gets stuck in the floor until it activates
  // again.
  private IEnumerable<HitResult> ShapeSweepFiltered(ColliderShape colliderShape, Matrix sweepStartMatrix, Matrix sweepEndMatrix)
  {
    // A sweep from start to start collects colliders that already overlap the capsule, and these
    // are removed from the real sweep. Only static colliders are queried.
    List<HitResult> alreadyPenetratingColliders = [];
    m_simulation.ShapeSweepPenetrating(
      colliderShape, sweepStartMatrix, sweepStartMatrix, alreadyPenetratingColliders,
      CollisionFilterGroups.StaticFilter, CollisionFilterGroupFlags.StaticFilter);
    HashSet<Guid> alreadyPenetratingColliderIds = [.. alreadyPenetratingColliders.Select(r => r.Collider.Id)];

    List<HitResult> results = [];
    m_simulation.ShapeSweepPenetrating(
      colliderShape, sweepStartMatrix, sweepEndMatrix, results,
      CollisionFilterGroups.StaticFilter, CollisionFilterGroupFlags.StaticFilter);
    return results.Where(result => result.Collider.Enabled && !alreadyPenetratingColliderIds.Contains(result.Collider.Id));
  }


  private float GetGroundDistance(Vector3 moveFromPosition, Vector3 moveToPosition)
  {
    // Colliders whose hit point lies above the current position by more than the tolerance are
    // ignored at the next position.
    var nowRangeResults = ShapeSweepTowardsGround(moveFromPosition);

    HashSet<Guid> alreadyPenetratingInNowRangeColliderIds = [];
    foreach (HitResult result in nowRangeResults)
    {
      if (moveFromPosition.Y - result.Point.Y < -GROUND_COLLISION_TOLERANCE)
      {
        alreadyPenetratingInNowRangeColliderIds.Add(result.Collider.Id);
      }
    }

    var nextRangeResults = ShapeSweepTowardsGround(moveToPosition);
    float smallestPositiveDistance = float.PositiveInfinity;
    foreach (var result in nextRangeResults)
    {
      if (alreadyPenetratingInNowRangeColliderIds.Contains(result.Collider.Id))
      {
        continue;
      }

      // The distance can be negative, down to -MAX_STEP_HEIGHT, for ground slightly above the
      // feet. If nothing qualifies, the result stays infinity.
      float distance = moveToPosition.Y - result.Point.Y;
      if (distance < smallestPositiveDistance && distance > -MAX_STEP_HEIGHT)
      {
        smallestPositiveDistance = distance;
      }
    }

    return smallestPositiveDistance;
  }


  /// <summary>
  /// Walking always returns SPEED_WALK. Flying starts at no less than SPEED_FLY_INITIAL. For
  /// example, a speed of 2 rises to 10, and with acceleration and dt 0.1 it becomes 11, capped at
  /// 50. Without acceleration it falls back to 10.
  /// </summary>
  private static float GetSpeed(float currentSpeed, bool accelerate, bool isFlying, float deltaSeconds)
  {
    if (isFlying)
    {
      if (currentSpeed < SPEED_FLY_INITIAL)
      {
        currentSpeed = SPEED_FLY_INITIAL;
      }
      return accelerate ? Math.Min(currentSpeed + (SPEED_FLY_ACCELERATION * deltaSeconds), SPEED_FLY_CAP) : SPEED_FLY_INITIAL;
    }
    return SPEED_WALK;
  }


  /// <summary>
  /// The double cross product gives a direction in the plane. The dot then returns the in-plane
  /// part of the unit input vector, with length between 0 and 1. A vector parallel to the normal
  /// yields zero, so a head-on hit stops sliding.
  /// </summary>
  private static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal)
  {
    vector.Normalize();
    var projectedPlaneX = Vector3.Cross(Vector3.Cross(vector, planeNormal), planeNormal);
    projectedPlaneX.Normalize();

    float ratio = Vector3.Dot(vector, projectedPlaneX);
    return projectedPlaneX * ratio;
  }
}
