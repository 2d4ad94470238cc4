/*
 * Mirrors Win32 constants and structures so managed code can pass them to native window and
 * raw-input calls unchanged. Each enum is backed by the integer width of the native parameter it
 * feeds. InputDevice describes a device to register for raw input, and RawInputHeader, RawData and
 * RawMouse together form the mouse packet read back. Field order and offsets are the contract with
 * the native side, so reordering or resizing a field corrupts every read.
 */
using System;
using System.Runtime.InteropServices;

// ReSharper disable InconsistentNaming

#pragma warning disable 1591
namespace Cyritor.Native.Windows;

#region Enums

/// <summary>
/// Extended window styles, backed by long so they can be combined and widened to a pointer-sized
/// value.
/// </summary>
internal enum WS_EX : long
{
    ToolWindow = 128L,
    NoActivate = 134217728L, //0x08000000
    AppWwindow = 262144L 
}

/// <summary>
/// Window message identifiers; some names are aliases with one value, such as KeyFirst and KeyDown,
/// so a switch over this enum cannot list both.
/// </summary>
public enum WM
{
    Null = 0x0000,
    Create = 0x0001,
    Destroy = 0x0002,
    Move = 0x0003,
    Size = 0x0005,
    Activate = 0x0006,
    SetFocus = 0x0007,
    KillFocus = 0x0008,
    Enable = 0x000A,
    SetReDraw = 0x000B,
    SetText = 0x000C,
    GetText = 0x000D,
    GetTextLength = 0x000E,
    Paint = 0x000F,
    Close = 0x0010,
    QueryEndSession = 0x0011,
    QueryOpen = 0x0013,
    EndSession = 0x0016,
    Quit = 0x0012,
    EraseBkGnd = 0x0014,
    SysColorChange = 0x0015,
    ShowWindow = 0x0018,
    WinIniChange = 0x001A,
    DevModeChange = 0x001B,
    ActivateApp = 0x001C,
    FontChange = 0x001D,
    TimeChange = 0x001E,
    CancelMode = 0x001F,
    SetCursor = 0x0020,
    MouseActivate = 0x0021,
    ChildActivate = 0x0022,
    QueueSync = 0x0023,
    GetMinMaxInfo = 0x0024,
    PaintIcon = 0x0026,
    IconEraseBkGnd = 0x0027,
    NextDlgCtl = 0x0028,
    Spoolerstatus = 0x002A,
    DrawItem = 0x002B,
    MeasureItem = 0x002C,
    DeleteItem = 0x002D,
    VKeyToItem = 0x002E,
    CharToItem = 0x002F,
    SetFont = 0x0030,
    GetFont = 0x0031,
    SetHotKey = 0x0032,
    GetHotKey = 0x0033,
    QueryDragIcon = 0x0037,
    CompareItem = 0x0039,
    GetObject = 0x003D,
    Compacting = 0x0041,
    CommonNotify = 0x0044,
    WindowPosChanging = 0x0046,
    WindowPosChanged = 0x0047,
    Power = 0x0048,
    CopyData = 0x004A,
    CancelJournal = 0x004B,
    Notify = 0x004E,
    InputLangChangeRequest = 0x0050,
    InputLangChange = 0x0051,
    TCard = 0x0052,
    Help = 0x0053,
    UserChanged = 0x0054,
    NotifyFormat = 0x0055,
    ContextMenu = 0x007B,
    StyleChanging = 0x007C,
    StyleChanged = 0x007D,
    DisplayChange = 0x007E,
    GetIcon = 0x007F,
    SetIcon = 0x0080,
    NcCreate = 0x0081,
    NcDestroy = 0x0082,
    McCalcSize = 0x0083,
    NcHitTest = 0x0084,
    NcPaint = 0x0085,
    NcActivate = 0x0086,
    GetDlgCode = 0x0087,
    SyncPaint = 0x0088,
    NcMouseMove = 0x00A0,
    NcLButtonDown = 0x00A1,
    NcLButtonUp = 0x00A2,
    NcLButtonDblclk = 0x00A3,
    NcRButtonDown = 0x00A4,
    NcRButtonUp = 0x00A5,
    NcRButtonDblclk = 0x00A6,
    NcMButtonDown = 0x00A7,
    NcMButtonUp = 0x00A8,
    NcMButtonDblclk = 0x00A9,
    NcXButtonDown = 0x00AB,

    NcXButtonUp = 0x00AC,

    NcXButtonDblclk = 0x00AD,
    Input_Device_Change = 0x00FE,
    /// <summary>
    /// The message that delivers raw input once a device is registered with InputDevice; its packet
    /// is then read with the Rid commands.
    /// </summary>
    Input = 0x00FF,
    KeyFirst = 0x0100,
    KeyDown = 0x0100,
    KeyUp = 0x0101,
    Char = 0x0102,
    DeadChar = 0x0103,
    SysKeyDown = 0x0104,
    SysKeyUp = 0x0105,
    SysChar = 0x0106,
    SysDeadChar = 0x0107,
    UniChar = 0x0109,
    /// <summary>
    /// KeyLast equals UniChar, so the range KeyFirst to KeyLast (0x0100 to 0x0109) covers every
    /// keyboard message above.
    /// </summary>
    KeyLast = 0x0109,
    Unicode_NoChar = 0xFFFF,
    Ime_StartComposition = 0x010D,
    Ime_EndComposition = 0x010E,
    Ime_Composition = 0x010F,

    Ime_KeyLast = 0x010F,

    InitDialog = 0x0110,
    Command = 0x0111,
    SysCommand = 0x0112,
    Timer = 0x0113,
    HScroll = 0x0114,
    VScroll = 0x0115,
    InitMenu = 0x0116,
    InitMenupOpUp = 0x0117,
    Gesture = 0x0119,
    GestureNotify = 0x011A,
    MenuSELECT = 0x011F,
    MenuChar = 0x0120,
    ENTERIDLE = 0x0121,
    MenuRButtonUp = 0x0122,
    MenuDrag = 0x0123,
    MenuGetObject = 0x0124,
    UninitMenupOpUp = 0x0125,
    MenuCommand = 0x0126,
    CHANGEUISTATE = 0x0127,
    UpDATEUISTATE = 0x0128,
    QUERYUISTATE = 0x0129,
    CtlColorMsgbox = 0x0132,
    CtlColorEdit = 0x0133,
    CtlColorListbox = 0x0134,
    CtlColorBtn = 0x0135,
    CtlColorDlg = 0x0136,
    CtlColorScrollbar = 0x0137,
    CtlColorStatic = 0x0138,
    Mn_GetHMenu = 0x01E1,

    MouseFirst = 0x0200,
    MouseMove = 0x0200,
    LButtonDown = 0x0201,
    LButtonUp = 0x0202,
    LButtonDblclk = 0x0203,
    RButtonDown = 0x0204,
    RButtonUp = 0x0205,
    RButtonDblclk = 0x0206,
    MButtonDown = 0x0207,
    MButtonUp = 0x0208,
    MButtonDblclk = 0x0209,
    MouseWheel = 0x020A,
    XButtonDown = 0x020B,
    XButtonUp = 0x020C,
    XButtonDblclk = 0x020D,
    MouseHWheel = 0x020E,

    /// <summary>
    /// Mouse messages run from 0x0200 to 0x020E, so MouseFirst &lt;= msg &lt;= MouseLast selects
    /// all client-area mouse messages, both wheels included.
    /// </summary>
    MouseLast = 0x020E,

    ParentNotify = 0x0210,
    EnterMenuLoop = 0x0211,
    ExitMenuLoop = 0x0212,
    NextMenu = 0x0213,
    Sizing = 0x0214,
    CaptureChanged = 0x0215,
    Moving = 0x0216,

    PowerBroadcast = 0x0218
}

/// <summary>
/// MOUSE_MOVE_RELATIVE is zero, so relative motion means the MOUSE_MOVE_ABSOLUTE bit is clear;
/// HasFlag on a zero flag always returns true.
/// </summary>
[Flags]
public enum RawMouseFlags : ushort
{
    MOUSE_MOVE_RELATIVE = 0,
    MOUSE_MOVE_ABSOLUTE = 1,
    MOUSE_VIRTUAL_DESKTOP = 0x02,
    MOUSE_ATTRIBUTES_CHANGED = 0x04,
    MOUSE_MOVE_NOCOALESCE = 0x08
}

/// <summary>
/// Combined members are built from their parts, e.g. OverlappedWindow = 0xC00000 | 0x80000 |
/// 0x40000 | 0x20000 | 0x10000 = 0xCF0000. Group and MinimizeBox share a value, as do Tabstop and
/// MaximizeBox, so naming a value is ambiguous.
/// </summary>
[Flags]
internal enum WS : uint

{
     Border = 0x00800000,
    Caption = 0x00C00000,     /* WS_BORDER | WS_DLGFRAME  */
    Child = 1073741824U, //0x40000000,
    ClipChildren = 33554432U, //0x02000000,
    ClipSiblings = 67108864U, //0x04000000,
    Disabled = 134217728U, //0x08000000,
    DlgFrame = 0x00400000,
    Group = 0x00020000,
    HScroll = 0x00100000,
    Maximize = 0x01000000,
    MaximizeBox = 0x00010000,
    Minimize = 0x20000000,
    MinimizeBox = 0x00020000,
    Overlapped = 0x00000000,
    OverlappedWindow = Overlapped | Caption | SysMenu | SizeFrame | MinimizeBox | MaximizeBox, // 0x00CF0000),
    Popup = 2147483648U, //0x80000000,
    PopupWindow = Popup | Border | SysMenu, //0x80880000,
    SizeFrame = 0x00040000,
    SysMenu = 0x00080000,
    Tabstop = 0x00010000,
    Visible = 268435456U, //0x10000000
}

internal enum Hwnd : long
{
    Bottom = 1,
    NoTopMost = -2,
    Top = 0,
    TopMost = -1,
}

/// <summary>
/// Placement options combined with bitwise OR; DrawFrane and FrameChanged are equal, as are
/// NoOwnerZOrder and NoRepositioning.
/// </summary>
internal enum SWP : int
{
    AsyncWindowPos = 0x4000,
    DeferErase = 0x2000,
    DrawFrane = 0x20,
    FrameChanged = 0x20,
    HideWindow = 0x0080,
    NoActivate = 0x0010,
    NoCopyBits = 0x0100,
    NoMove = 0x0002,
    NoOwnerZOrder = 0x0200,
    NoRedraw = 0x0008,
    NoRepositioning = 0x0200,
    NoSendChanging = 0x0400,
    NoSize = 0x0001,
    NoZOrder = 0x0004,
    ShowWindow = 0x0040,
}

/// <summary>
/// Header returns only the header, so a caller can learn the packet type and size before reading
/// the whole packet with Input.
/// </summary>
internal enum Rid : uint
{
    Header = 0x10000000 + 0x00000005,
    Input = 0x10000000 + 0x00000003
}

internal enum InputDeviceInfo : uint
{
    DeviceName = 0x20000000 + 0x00000007,
    DeviceInfo = 0x20000000 + 0x0000000b,
    PreparseData = 0x20000000 + 0x00000005
}

internal enum DeviceNotification : int
{
    DeviceNotifyWindowHandle = 0x00000000,
    DeviceNotifyServiceHandle = 0x00000001,
    DeviceNotifyAllInterfaceClasses = 0x00000004
}

[Flags]
internal enum InputDeviceFlags : int
{
    None = 0x00000000,
    Remove = 0x00000001,
    Exclude = 0x00000010,
    PageOnly = 0x00000020,
    NoLegacy = 0x00000030,
    InputSing = 0x00000100,
    CaptureMouse = 0x00000200,
    NoHotKeys = 0x00000200,
    AppKeys = 0x00000400,
    ExInputSink = 0x00001000,
    DevNotify = 0x00002000
}

/// <summary>
/// HID usage page of a raw input device (usUsagePage of RAWINPUTDEVICE).
/// </summary>
internal enum HidUsagePage : ushort
{
    Generic = 0x01,
}

/// <summary>
/// HID usage on the generic desktop page (usUsage of RAWINPUTDEVICE).
/// </summary>
internal enum HidUsage : ushort
{
    Mouse = 0x02,
}
#endregion

#region Structs

/// <summary>
/// Win32 RECT: the right and bottom edges, not width and height.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct Rect
{
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;

    /// <summary>
    /// Takes edges, not a size: a 100 by 50 area at (10, 20) is new Rect(10, 20, 110, 70), and its
    /// width is Right - Left.
    /// </summary>
    public Rect(int left, int top, int right, int bottom)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
    }
}

/// <summary>
/// Device and WParam are pointer-sized, so the header is 16 bytes in a 32-bit process and 24 in a
/// 64-bit one, and the payload starts right after it.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
internal struct  RawInputHeader
{
    public uint Type;
    public uint Size;
    public nint Device;
    public nint WParam;
}

[StructLayout(LayoutKind.Sequential)]
internal struct RawInputData
{
    public RawInputHeader Header;
    public RawData Data;
}

/// <summary>
/// Mouse at offset 0 mirrors the native union of device payloads; only the mouse member is
/// declared.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
internal struct RawData
{
    [FieldOffset(0)]
    internal RawMouse Mouse;
}

/// <summary>
/// Buttons overlaps ButtonFlags at offset 4 and ButtonData at offset 6, so writing one changes the
/// others; two padding bytes follow Flags, and the struct spans 24 bytes.
/// </summary>
[StructLayout(LayoutKind.Explicit)]
public struct RawMouse
{
    [FieldOffset(0)]
    public RawMouseFlags Flags;

    [FieldOffset(4)]
    public uint Buttons;

    [FieldOffset(4)]
    public ushort ButtonFlags;

    [FieldOffset(6)]
    public ushort ButtonData;

    [FieldOffset(8)]
    public uint RawButtons;

    [FieldOffset(12)]
    public int LastX;

    [FieldOffset(16)]
    public int LastY;

    [FieldOffset(20)]
    public uint ExtraInformation;
}

/// <summary>
/// Default sequential layout matches the native registration record: two 16-bit usage fields, a
/// 32-bit flag field and a window handle; Generic with Mouse selects mice.
/// </summary>
internal struct InputDevice
{
    internal HidUsagePage UsagePage;

    internal HidUsage Usage;

    internal InputDeviceFlags Flags;

    internal nint Target;
}
#endregion Structs
#pragma warning restore 1591
