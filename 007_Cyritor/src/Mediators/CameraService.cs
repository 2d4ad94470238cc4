/*
 * Moves and reads a player entity and its child camera, and derives the camera's world-space
 * vectors and matrices from them. Setup must run first, since every member reads the two entities
 * it stores. GetCameraWorldMatrix composes the camera's local rotation and translation with the
 * player's scale, rotation and translation. The view, frustum, direction and position methods all
 * reuse that composition. Projection settings are read and written on the camera's
 * CameraComponent, which is fetched anew on each access.
 */
using Stride.Core.Mathematics;
using Stride.Engine;
using Stride.Engine.Processors;
using Cyritor.Interfaces.Mediators;
using Cyritor.Shared;
using Cyritor.Shared.NonDtoTypes;

namespace Cyritor.Mediators;

/// <summary>
/// Moves the player and its camera. The player carries the position and the yaw, the camera (a
/// child of the player) carries the pitch and its height above the player.
/// </summary>
internal class CameraService : ICameraService
{
    /// <summary>
    /// Smallest orthographic size, so zooming in never turns the view inside out.
    /// </summary>
    private const float MIN_ORTHOGRAPHIC_SIZE = 0.01f;

    private Entity m_player = null!;
    private Entity m_camera = null!;
    private Bounds m_bounds;

    public CameraType CameraType
        => CameraComponent.Projection == CameraProjectionMode.Orthographic ? CameraType.Orthogonal : CameraType.Perspective;

    /// <summary>
    /// Looked up on the camera entity at every use rather than cached.
    /// </summary>
    private CameraComponent CameraComponent => m_camera.Get<CameraComponent>();

    public void Setup(Entity player, Entity camera)
    {
        m_player = player;
        m_camera = camera;
    }

    /// <summary>
    /// Bounds of the shown models.
    /// </summary>
    public void SetBounds(Bounds bounds)
    {
        m_bounds = bounds;
    }

    /// <summary>
    /// The offset is read from the current world matrices, so the camera lands on the given point
    /// and its rotation stays unchanged; e.g. with the camera 1.7 above the player and a target of
    /// (10, 2, 5), the player moves to (10, 0.3, 5).
    /// </summary>
    public void SetAbsolutCameraPosition(Vector3 position)
        => m_player.Transform.Position = position - GetRelativeCameraPosition();

    public void SetPlayerPosition(Vector3 position)
        => m_player.Transform.Position = position;

    public void MovePlayerBy(Vector3 movement)
        => m_player.Transform.Position += movement;

    /// <summary>
    /// World-space offset from the player to the camera.
    /// </summary>
    public Vector3 GetRelativeCameraPosition()
        => GetCameraWorldTranslationVector() - m_player.Transform.Position;

    public Vector3 GetAbsolutCameraPosition()
        => GetCameraWorldTranslationVector();

    public Vector3 GetPlayerPosition()
        => m_player.Transform.Position;

    public Quaternion GetCameraRotation()
        => m_camera.Transform.Rotation;

    public Quaternion GetPlayerRotation()
        => m_player.Transform.Rotation;

    public void SetCameraRotation(Quaternion rotation)
        => m_camera.Transform.Rotation = rotation;

    public void SetPlayerRotation(Quaternion rotation)
        => m_player.Transform.Rotation = rotation;

    public void RotateCameraBy(Quaternion rotation)
        => m_camera.Transform.Rotation *= rotation;

    public void RotatePlayerBy(Quaternion rotation)
        => m_player.Transform.Rotation *= rotation;

    /// <summary>
    /// With Stride's row vectors the left factor is applied first, so a point is scaled and turned
    /// about the player's origin before it is moved to the player's position.
    /// </summary>
    public Matrix GetUserWorldMatrix()
        => Matrix.Scaling(m_player.Transform.Scale)
           * Matrix.RotationQuaternion(m_player.Transform.Rotation)
           * Matrix.Translation(m_player.Transform.Position);

    public void SetCameraMode(CameraType cameraType)
        => CameraComponent.Projection = cameraType == CameraType.Orthogonal
            ? CameraProjectionMode.Orthographic
            : CameraProjectionMode.Perspective;

    public Matrix GetCameraProjectionMatrix()
    {
        var camera = CameraComponent;
        // The orthographic box is OrthographicSize high and that size times the aspect ratio wide;
        // e.g. size 10 at aspect 1.6 gives 16 by 10. The vertical field of view is stored in
        // degrees and converted for the perspective matrix.
        return camera.Projection == CameraProjectionMode.Orthographic
            ? Matrix.OrthoRH(camera.OrthographicSize * GetAspectRatio(), camera.OrthographicSize, camera.NearClipPlane, camera.FarClipPlane)
            : Matrix.PerspectiveFovRH(MathUtil.DegreesToRadians(camera.VerticalFieldOfView), GetAspectRatio(), camera.NearClipPlane, camera.FarClipPlane);
    }

    /// <summary>
    /// Maps world space into camera space, the inverse of the camera's placement.
    /// </summary>
    public Matrix GetCameraViewMatrix()
        => Matrix.Invert(GetCameraWorldMatrix());

    public Vector3 GetCameraWorldTranslationVector()
        => GetCameraWorldMatrix().TranslationVector;

    /// <summary>
    /// TransformNormal drops the translation and Normalize cancels any player scale, so the result
    /// is the camera's local X axis as a unit vector in world space.
    /// </summary>
    public Vector3 GetCameraWorldRight()
        => Vector3.Normalize(Vector3.TransformNormal(Vector3.UnitX, GetCameraWorldMatrix()));

    /// <summary>
    /// The camera looks along its negative Z axis.
    /// </summary>
    public Vector3 GetCameraForward()
        => Vector3.Normalize(Vector3.TransformNormal(-Vector3.UnitZ, GetCameraWorldMatrix()));

    public Vector3 GetCameraBackward()
        => -GetCameraForward();

    /// <summary>
    /// Clamped from below, also when reached through AddToOrthographicSize: size 3 plus -5 gives
    /// 0.01, not -2.
    /// </summary>
    public void SetOrthographicSize(float size)
        => CameraComponent.OrthographicSize = Math.Max(size, MIN_ORTHOGRAPHIC_SIZE);

    public float GetOrthographicSize()
        => CameraComponent.OrthographicSize;

    public void AddToOrthographicSize(float amount)
        => SetOrthographicSize(GetOrthographicSize() + amount);

    /// <summary>
    /// In degrees.
    /// </summary>
    public float GetVerticalFieldOfView()
        => CameraComponent.VerticalFieldOfView;

    public float GetAspectRatio()
        => CameraComponent.ActuallyUsedAspectRatio;

    public float GetFieldOfView()
        => GetVerticalFieldOfView();

    public BoundingFrustum GetCameraFrustumRef()
    {
        // View times projection, in row-vector order, gives the world-to-clip matrix that the
        // frustum's planes are built from; it is rebuilt on each call.
        var viewProjection = GetCameraViewMatrix() * GetCameraProjectionMatrix();
        return new BoundingFrustum(ref viewProjection);
    }

    public System.Numerics.Vector3 GetAbsolutCameraPositionNumerics()
    {
        // Copied component by component into a System.Numerics vector; the forward and up methods
        // below convert the same way.
        var position = GetAbsolutCameraPosition();
        return new System.Numerics.Vector3(position.X, position.Y, position.Z);
    }

    public System.Numerics.Vector3 GetCameraNormalNumerics()
    {
        var forward = GetCameraForward();
        return new System.Numerics.Vector3(forward.X, forward.Y, forward.Z);
    }

    public System.Numerics.Vector3 GetCameraUpNumerics()
    {
        // Same as GetCameraWorldRight, but for the camera's local Y axis.
        var up = Vector3.Normalize(Vector3.TransformNormal(Vector3.UnitY, GetCameraWorldMatrix()));
        return new System.Numerics.Vector3(up.X, up.Y, up.Z);
    }

    /// <summary>
    /// Camera in player space, then the player in world space.
    /// </summary>
    private Matrix GetCameraWorldMatrix()
        => Matrix.RotationQuaternion(m_camera.Transform.Rotation)
           * Matrix.Translation(m_camera.Transform.Position)
           * GetUserWorldMatrix();
}
