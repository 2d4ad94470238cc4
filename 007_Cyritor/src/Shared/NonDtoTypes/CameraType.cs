namespace Cyritor.Shared.NonDtoTypes;

/// <summary>
/// Type of the camera projection.
/// </summary>
public enum CameraType
{
    /// <summary>
    /// The objects in the scene are displayed as if viewed by a real camera
    /// through a lens that distorts the image and shows nearer objects bigger than far ones.
    /// </summary>
    Perspective,
    /// <summary>
    /// The objects in the scene are displayed as if viewed by a camera
    /// through a lens that does not distort the image;
    /// A size specification (scaling parameter) is useful
    /// but not mandatory and may be update anytime with an Orthographic <see cref="ICameraComponent"/>.
    /// </summary>
    Orthogonal
}
