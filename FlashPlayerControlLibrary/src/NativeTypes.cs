using System.Runtime.InteropServices;

namespace FlashPlayerControlLibrary
{
    // The native types that Native's entry points and helpers name, laid out as the player's
    // 32-bit code sees them: every pointer slot is 4 bytes.

    /// <summary>A window, known only by its handle.</summary>
    public struct HWND__
    {
        public int unused;
    }

    /// <summary>A COM stream, known only by its vtable pointer.</summary>
    public struct IStream
    {
        public int vtable;
    }

    /// <summary>The header that starts every WM_NOTIFY notification.</summary>
    public struct tagNMHDR
    {
        public int hwndFrom;
        public int idFrom;
        public int code;
    }

    /// <summary>A VARIANT: its type in the first 2 bytes, its value in the last 8.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)]
    public struct tagVARIANT
    {
        public ushort vt;
    }

    /// <summary>A _variant_t is a VARIANT and nothing more.</summary>
    public struct _variant_t
    {
        public tagVARIANT variant;
    }

    /// <summary>A _bstr_t holds the pointer to its shared Data_t block.</summary>
    public struct _bstr_t
    {
        public int data;

        /// <summary>The 12-byte block: wide string, narrow string and reference count.</summary>
        public struct Data_t
        {
            public int wideString;
            public int narrowString;
            public int refCount;
        }
    }

    /// <summary>What the events listener is handed: the pointer to the notification's header.</summary>
    public struct S_Msg__EventsListener_Data
    {
        public int pNMHDR;
    }

    /// <summary>
    /// The notification codes that the player sends its window's parent with WM_NOTIFY, in
    /// tagNMHDR.code; each notification's data follows its header.
    /// </summary>
    public static class FPCN
    {
        public const int ReadyStateChange = -1001;
        public const int Progress = -1002;
        public const int FSCommand = -1003;
        public const int LoadExternalResource = -1004;
    }

    public struct NMReadyStateChange
    {
        public tagNMHDR hdr;
        public int newState;
    }

    public struct NMProgress
    {
        public tagNMHDR hdr;
        public int percentDone;
    }

    public unsafe struct NMFSCommand
    {
        public tagNMHDR hdr;
        public ushort* command;
        public ushort* args;
    }

    /// <summary>
    /// The control fills data and size with the resource, in memory from LocalAlloc that the
    /// player frees with LocalFree; it leaves them zero when there is no resource.
    /// </summary>
    public unsafe struct NMLoadExternalResource
    {
        public tagNMHDR hdr;
        public ushort* relativePath;
        public void* data;
        public uint size;
    }
}
