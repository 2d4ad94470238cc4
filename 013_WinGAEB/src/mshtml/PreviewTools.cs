/*
 * COM interop declarations for a small part of the MSHTML document model. The TypeIdentifier
 * attributes let the runtime treat these local types as equivalent to the MSHTML library's types
 * by GUID. They expose execCommand on a document, click events through HTMLDocumentEvents2_Event,
 * and the clicked element's tag name and inner text through the event object.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace mshtml
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("3050F55F-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier]
    public interface DispHTMLDocument
    {
        /// <summary>
        /// Called through IDispatch by dispatch id 1065. showUI defaults to false, and value may be
        /// omitted.
        /// </summary>
        [DispId(1065)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool execCommand([In][MarshalAs(UnmanagedType.BStr)] string cmdID, [Optional][In][DefaultParameterValue(false)] bool showUI, [Optional][In][MarshalAs(UnmanagedType.Struct)] object value);
    }

    /// <summary>
    /// Empty base for IHTMLDocument2; it carries the same GUID as HTMLDocument.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    public interface IHTMLDocument
    {
    }

    /// <summary>
    /// The document object as the browser control's Document returns it.
    /// </summary>
    [ComImport]
    [Guid("626FC520-A41E-11CF-A731-00A0C9082637")]
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocument")]
    public interface HTMLDocument : DispHTMLDocument
    {
    }

    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    [TypeIdentifier]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        /// <summary>
        /// Uses the same dispatch id as DispHTMLDocument.execCommand, so either interface reaches
        /// the document's execCommand.
        /// </summary>
        [DispId(1065)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        bool execCommand([In][MarshalAs(UnmanagedType.BStr)] string cmdID, [Optional][In][DefaultParameterValue(false)] bool showUI, [Optional][In][MarshalAs(UnmanagedType.Struct)] object value);
    }

    /// <summary>
    /// Source interface for document events; only onclick is declared, at the standard click
    /// dispatch id -600.
    /// </summary>
    [ComImport]
    [Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeIdentifier]
    public interface HTMLDocumentEvents2
    {
        [DispId(-600)]
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        bool onclick([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
    }

    /// <summary>
    /// Event-style view of the same source interface, so a .NET handler can be added to onclick and
    /// is connected through the COM connection point.
    /// </summary>
    [ComEventInterface(typeof(HTMLDocumentEvents2), typeof(HTMLDocumentEvents2))]
    [ComImport]
    [Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_Event")]
    public interface HTMLDocumentEvents2_Event
    {
        event HTMLDocumentEvents2_onclickEventHandler onclick;
    }

    /// <summary>
    /// A handler receives the event object, and its bool result goes back to the caller as the
    /// event's return value.
    /// </summary>
    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onclickEventHandler")]
    public delegate bool HTMLDocumentEvents2_onclickEventHandler([In][MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);

    /// <summary>
    /// Event object passed to click handlers; only the source element is readable through it.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier]
    public interface IHTMLEventObj
    {
        /// <summary>
        /// The element the event was raised on.
        /// </summary>
        [DispId(1001)]
        IHTMLElement srcElement
        {
            [DispId(1001)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
    }

    /// <summary>
    /// Declares only tagName, which is read-only, and innerText, which is readable and writable;
    /// both are marshalled as BSTR strings.
    /// </summary>
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    [TypeIdentifier]
    public interface IHTMLElement
    {
        [DispId(-2147417108)]
        string tagName
        {
            [DispId(-2147417108)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(-2147417085)]
        string innerText
        {
            [DispId(-2147417085)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // Setting innerText replaces the element's content with plain text.
            [DispId(-2147417085)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
    }
}
