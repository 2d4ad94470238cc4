/*
 * Collects recipient addresses and attachment paths in two lists. SendMailPopup copies them into
 * unmanaged arrays of MapiRecipDesc and MapiFileDesc, points a MapiMessage at those arrays and
 * passes it to MAPISendMail. The native memory lives only for that call, and the finally block
 * releases it. The lists are never cleared, so a second SendMailPopup on the same instance repeats
 * every recipient and attachment added before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace WinGAEB.Tools
{
    /// <summary>
    /// Hands a mail with attachments to the default mail program through Simple MAPI
    /// (MAPISendMail in MAPI32.dll). The mail opens in the program's own window, where the user
    /// completes and sends it.
    /// </summary>
    public class MAPIWrapper
    {
        /// <summary>
        /// MAPI_LOGON_UI lets MAPI show a logon dialog when no session exists yet; MAPI_DIALOG
        /// makes it show the message window instead of sending straight away.
        /// </summary>
        private const int MAPI_LOGON_UI = 0x00000001;
        private const int MAPI_DIALOG = 0x00000008;
        private const int MAPI_TO = 1;
        private const int SUCCESS_SUCCESS = 0;
        /// <summary>
        /// The code MAPISendMail returns when the user closes the window without sending;
        /// SendMailPopup turns it into false rather than an exception.
        /// </summary>
        private const int MAPI_USER_ABORT = 1;

        private readonly List<string> _attachments = new List<string>();
        private readonly List<string> _recipientsTo = new List<string>();

        public void AddAttachment(string filePath)
        {
            // Null or empty paths are dropped without notice, and a path added twice is attached
            // twice.
            if (!string.IsNullOrEmpty(filePath))
            {
                _attachments.Add(filePath);
            }
        }

        public void AddRecipientTo(string mailAddress)
        {
            if (!string.IsNullOrEmpty(mailAddress))
            {
                _recipientsTo.Add(mailAddress);
            }
        }

        /// <summary>
        /// Opens the mail window with subject, body, recipients and attachments. Returns false when
        /// the user cancels; any other MAPI error is thrown.
        /// </summary>
        public bool SendMailPopup(string subject, string body)
        {
            MapiMessage message = new MapiMessage();
            message.subject = subject;
            message.noteText = body;

            // The unmanaged sizes are the stride between array entries. For MapiRecipDesc in a
            // 64-bit process that is 40 bytes (two ints, two string pointers, an int padded to 8,
            // a pointer), so the third recipient is written at recips + 80.
            int recipSize = Marshal.SizeOf(typeof(MapiRecipDesc));
            int fileSize = Marshal.SizeOf(typeof(MapiFileDesc));
            message.recipCount = _recipientsTo.Count;
            message.recips = _recipientsTo.Count > 0 ? Marshal.AllocHGlobal(recipSize * _recipientsTo.Count) : IntPtr.Zero;
            message.fileCount = _attachments.Count;
            message.files = _attachments.Count > 0 ? Marshal.AllocHGlobal(fileSize * _attachments.Count) : IntPtr.Zero;

            try
            {
                for (int i = 0; i < _recipientsTo.Count; i++)
                {
                    MapiRecipDesc recip = new MapiRecipDesc();
                    recip.recipClass = MAPI_TO;
                    recip.name = _recipientsTo[i];
                    // The SMTP: prefix gives MAPI the address type, while the bare address serves
                    // as the display name.
                    recip.address = "SMTP:" + _recipientsTo[i];
                    // false: the block from AllocHGlobal holds no earlier structure whose strings
                    // would have to be freed.
                    Marshal.StructureToPtr(recip, message.recips + i * recipSize, false);
                }
                for (int i = 0; i < _attachments.Count; i++)
                {
                    MapiFileDesc file = new MapiFileDesc();
                    // -1: the attachment is not placed inside the body text
                    file.position = -1;
                    file.path = _attachments[i];
                    file.name = Path.GetFileName(_attachments[i]);
                    Marshal.StructureToPtr(file, message.files + i * fileSize, false);
                }

                // Zero session and window handles let MAPI open its own session and show the mail
                // window without an owner. MapiMessage is a class, so it is passed as a pointer to
                // its fields.
                int result = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI | MAPI_DIALOG, 0);
                if (result != SUCCESS_SUCCESS && result != MAPI_USER_ABORT)
                {
                    throw new InvalidOperationException(string.Format("Die E-Mail konnte nicht erstellt werden (MAPI-Fehler {0}). Bitte prüfen Sie, ob ein E-Mail-Programm als Standard eingerichtet ist.", result));
                }
                return result == SUCCESS_SUCCESS;
            }
            finally
            {
                if (message.recips != IntPtr.Zero)
                {
                    // DestroyStructure frees the ANSI string copies that StructureToPtr allocated
                    // for each entry, so it must run before FreeHGlobal releases the block they
                    // sit in.
                    for (int i = 0; i < _recipientsTo.Count; i++)
                    {
                        Marshal.DestroyStructure(message.recips + i * recipSize, typeof(MapiRecipDesc));
                    }
                    Marshal.FreeHGlobal(message.recips);
                }
                if (message.files != IntPtr.Zero)
                {
                    for (int i = 0; i < _attachments.Count; i++)
                    {
                        Marshal.DestroyStructure(message.files + i * fileSize, typeof(MapiFileDesc));
                    }
                    Marshal.FreeHGlobal(message.files);
                }
            }
        }

        [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
        private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

        /// <summary>
        /// Field order and types follow the native MapiMessage, whose ULONG fields are 32 bits wide
        /// on Windows, so int matches.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiMessage
        {
            public int reserved;
            public string subject;
            public string noteText;
            public string messageType;
            public string dateReceived;
            public string conversationID;
            public int flags;
            public IntPtr originator;
            public int recipCount;
            public IntPtr recips;
            public int fileCount;
            public IntPtr files;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiRecipDesc
        {
            public int reserved;
            public int recipClass;
            public string name;
            public string address;
            public int eIDSize;
            public IntPtr entryID;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class MapiFileDesc
        {
            public int reserved;
            public int flags;
            public int position;
            public string path;
            public string name;
            public IntPtr type;
        }
    }
}
