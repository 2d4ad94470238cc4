using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Cyritor.Native.Windows;

namespace Cyritor.Native;

/// <summary>Puts the cursor into interop mode.</summary>
public static class InteropCursor
{
    private static nint s_cursor;

    /// <summary>Hides the cursor.</summary>
    public static void Hide() => Interop.ShowCursor(false);

    /// <summary>Shows the cursor.</summary>
    public static void Show() => Interop.ShowCursor(true);

    /// <summary>Sets the cursor position.</summary>
    /// <param name="x">The x position.</param>
    /// <param name="y">The y position.</param>
    /// <returns>True is set, false if not.</returns>
    public static bool SetCursorPos(int x, int y) => Interop.SetCursorPos(x, y);

    /// <summary>Clips the cursor region.</summary>
    /// <param name="rectangle">The rectangle to be clipped.</param>
    /// <returns>True if is set, false if not.</returns>
    public static bool ClipCursor(Rectangle rectangle)
    {
        // The Win32 rectangle takes right and bottom edges, not width and height.
        var winRect = new Rect(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom);
        return Interop.ClipCursor(ref winRect);
    }


    /// <summary>Frees the cursor region.</summary>
    /// <returns>True if is set, false if not.</returns>
    public static bool FreeCursor() => Interop.ClipCursor(nint.Zero);

    private static class Interop
    {
        private const string User32 = "user32.dll";

        [DllImport(User32)]
        internal static extern int ShowCursor(
            [MarshalAs(UnmanagedType.Bool)]
            bool bShow
        );

        [DllImport(User32)]
        internal static extern bool SetCursorPos(int x, int y);

        [DllImport(User32)]
        internal static extern bool ClipCursor(ref Rect lpRect);

        [DllImport(User32)]
        internal static extern bool ClipCursor(IntPtr lpRect);

        [DllImport(User32)]
        internal static extern nint SetCursor(nint handle);

        [DllImport(User32)]
        internal static extern nint GetCursor();
    }
}
