using Stride.Core.Mathematics;
using Stride.Engine;
using Cyritor.Shared;
using Cyritor.Shared.NonDtoTypes;

namespace Cyritor.Interfaces.Mediators;

/// <summary>
/// Mediates between camera controllers and camera service providing access to the currently used camera.
/// </summary>
internal interface ICameraService
{
    /// <summary>
    /// Gets the currently used camera type.
    /// </summary>
    CameraType CameraType { get; }

    /// <summary>
    /// Sets the bounds of the scene.
    /// </summary>
    /// <param name="bounds">The bounds.</param>
    void SetBounds(Bounds bounds);

    /// <summary>
    /// Sets the absolute location of the camera.
    /// </summary>
    /// <param name="position">The position.</param>
    void SetAbsolutCameraPosition(Vector3 position);

    /// <summary>
    /// Sets the location of the player.
    /// </summary>
    /// <param name="position">The position.</param>
    void SetPlayerPosition(Vector3 position);

    /// <summary>
    /// Moves the player by the specified amount.
    /// </summary>
    /// <param name="movement">The movement.</param>
    void MovePlayerBy(Vector3 movement);

    /// <summary>
    /// Gets the position of the camera relative to the player.
    /// </summary>
    /// <returns>Camera position relative to the player.</returns>
    Vector3 GetRelativeCameraPosition();

    /// <summary>
    /// Gets the position of the camera.
    /// </summary>
    /// <returns>Camera position.</returns>
    Vector3 GetAbsolutCameraPosition();

    /// <summary>
    /// Gets the position of the player.
    /// </summary>
    /// <returns>Player position.</returns>
    Vector3 GetPlayerPosition();

    /// <summary>
    /// Gets the rotation of the camera.
    /// </summary>
    /// <returns>Camera rotation.</returns>
    Quaternion GetCameraRotation();

    /// <summary>
    /// Gets the rotation of the player.
    /// </summary>
    /// <returns>Player rotation.</returns>
    Quaternion GetPlayerRotation();

    /// <summary>
    /// Sets the rotation of the camera.
    /// </summary>
    /// <param name="rotation">The rotation.</param>
    void SetCameraRotation(Quaternion rotation);

    /// <summary>
    /// Sets the rotation of the player.
    /// </summary>
    /// <param name="rotation">The rotation.</param>
    void SetPlayerRotation(Quaternion rotation);

    /// <summary>
    /// Rotates the camera.
    /// </summary>
    /// <param name="rotation">The rotation.</param>
    void RotateCameraBy(Quaternion rotation);

    /// <summary>
    /// Rotates the player.
    /// </summary>
    /// <param name="rotation">The rotation.</param>
    void RotatePlayerBy(Quaternion rotation);

    /// <summary>
    /// Gets the matrix responsible for the translation, rotation and scale of the player.
    /// </summary>
    Matrix GetUserWorldMatrix();

    /// <summary>
    /// Sets the camera to perspective or orthographic projection.
    /// </summary>
    /// <param name="cameraType">Type of the camera.</param>
    void SetCameraMode(CameraType cameraType);
    
    /// <summary>
    /// Gets the camera projection matrix.
    /// </summary>
    /// <returns>Camera projection matrix.</returns>
    Matrix GetCameraProjectionMatrix();

    /// <summary>
    /// Gets the camera view matrix.
    /// </summary>
    /// <returns>Camera view matrix.</returns>
    Matrix GetCameraViewMatrix();

    /// <summary>
    /// Gets the translation vector of the camera.
    /// </summary>
    /// <returns>The camera world translation vector.</returns>
    Vector3 GetCameraWorldTranslationVector();

    /// <summary>
    /// Gets the right vector of the camera.
    /// </summary>
    /// <returns>Right vector of the camera.</returns>
    Vector3 GetCameraWorldRight();

    /// <summary>
    /// Gets the forward vector of the camera
    /// </summary>
    /// <returns>The forward vector of the camera.</returns>
    Vector3 GetCameraForward();

    /// <summary>
    /// Gets the backward vector of the camera
    /// </summary>
    /// <returns>The backward vector of the camera.</returns>
    Vector3 GetCameraBackward();

    /// <summary>
    /// Sets the size of the orthographic camera.
    /// </summary>
    /// <param name="size">Size.</param>
    void SetOrthographicSize(float size);

    /// <summary>
    /// Gets the size of the orthographic camera.
    /// </summary>
    /// <returns>Orthographic camera size.</returns>
    float GetOrthographicSize();

    /// <summary>
    /// Increments the orthographic size by the given amount
    /// </summary>
    void AddToOrthographicSize(float amount);

    /// <summary>
    /// Gets the vertical field of view of the camera.
    /// </summary>
    float GetVerticalFieldOfView();

    /// <summary>
    /// Gets the aspect ratio of the camera.
    /// </summary>
    /// <returns>Aspect ratio of the camera.</returns>
    float GetAspectRatio();

    /// <summary>
    /// Gets the field of view of the camera.
    /// </summary>
    /// <returns>Field of view of the camera.</returns>
    float GetFieldOfView();

    /// <summary>
    /// Gets the reference to the camera frustum.
    /// </summary>
    /// <returns>Camera frustum.</returns>
    BoundingFrustum GetCameraFrustumRef();

    #region Numerics

    /// <summary>
    /// Gets the absolut camera position.
    /// </summary>
    System.Numerics.Vector3 GetAbsolutCameraPositionNumerics();

    /// <summary>
    /// Gets the camera normal.
    /// </summary>
    /// <returns>Camera normal.</returns>
    System.Numerics.Vector3 GetCameraNormalNumerics();

    /// <summary>
    /// Gets the camera up vector.
    /// </summary>
    /// <returns>Camera up vector.</returns>
    System.Numerics.Vector3 GetCameraUpNumerics();

    #endregion

    /// <summary>
    /// Setup the camera service with corresponding camera and player entities.
    /// The camera is assumed to be parented to player,
    /// so that it could inherit player's transformation.
    /// </summary>
    /// <param name="player">Player.</param>
    /// <param name="camera">Camera.</param>
    void Setup(Entity player, Entity camera);
}
