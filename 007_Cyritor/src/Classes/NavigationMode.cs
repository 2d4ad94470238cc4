namespace Cyritor.Classes;

/// <summary>
/// How the user moves through the scene.
/// </summary>
public enum NavigationMode
{
    /// <summary>
    /// No movement by mouse or keyboard, e.g. while spinning.
    /// </summary>
    None,

    /// <summary>
    /// Orbit, pan and zoom with the mouse.
    /// </summary>
    Mouse,

    /// <summary>
    /// Walk and fly with the keyboard (WASD) and mouse look.
    /// </summary>
    Keyboard,
}
