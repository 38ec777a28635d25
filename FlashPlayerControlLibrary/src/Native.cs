/*
 * Declares the unmanaged entry points the Flash player control calls, along with hand-written
 * helpers that manage reference-counted string blocks and variants through raw pointers. The entry
 * points cover window messaging, Win32 global memory and COM streams, OLE strings and variants,
 * and the FPC_ functions that drive a Flash player window through its HWND. Each string block is
 * 12 bytes: a wide string pointer at offset 0, a narrow string pointer at offset 4 and a reference
 * count at offset 8. A string handle is a single 4-byte slot that holds a pointer to such a block,
 * or zero when empty. Construction sets the count to 1, copies and AddRef calls raise it, and
 * release lowers it, freeing both strings and the block once it reaches zero. Failures are handed
 * to _com_issue_error instead of being returned, and every pointer is read and written as a 32-bit
 * int.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FlashPlayerControlLibrary
{
    #region Native

    /// <summary>
    /// Static holder for the extern declarations and the string and variant helpers, with no state
    /// of its own. It is unsafe because nearly every signature passes raw pointers.
    /// </summary>
    internal unsafe class Native
    {

        /// <summary>
        /// SuppressUnmanagedCodeSecurity skips the per-call stack walk for the unmanaged-code
        /// permission. PreserveSig keeps the native return value unchanged, so an int result is a
        /// raw status the caller must inspect rather than an exception. Every declaration below
        /// repeats this pair. SendMessageA delivers a message to hwnd synchronously and returns the
        /// handler's result.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int SendMessageA(HWND__* hwnd, uint msg, uint wParam, int lParam);

        /// <summary>
        /// Takes no arguments and returns an int status. The Ex form further down also accepts a
        /// pointer and a uint.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int RegisterFlashWindowClass();

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void delete(void* memory);

        /// <summary>
        /// Undoes one GlobalLock on the same handle. Each lock on a movable block needs its own
        /// matching unlock before the block is freed or handed elsewhere.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int GlobalUnlock(void* memory);

        /// <summary>
        /// Turns a global memory handle into a usable pointer and raises its lock count. The
        /// pointer stays valid only until the matching GlobalUnlock.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void* GlobalLock(void* memory);

        /// <summary>
        /// Wraps a global memory handle in a COM IStream written through the out pointer. A nonzero
        /// deleteOnRelease makes the stream free the handle when its last reference goes, so the
        /// caller must not free it separately.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int CreateStreamOnHGlobal(void* memory, int deleteOnRelease, IStream** stream);

        /// <summary>
        /// Allocates the given number of bytes from the global heap with the given flags. With a
        /// movable flag the result is a handle rather than a pointer, which is why GlobalLock is
        /// declared alongside.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void* GlobalAlloc(uint flags, uint bytes);

        /// <summary>
        /// Raw allocator used for the 12-byte string blocks. ConstructBstr treats a null return as
        /// allocation failure.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void* @new(uint size);

        /// <summary>
        /// All FPC_ functions take the window handle of a Flash player window as their first
        /// argument and return an int status. This one passes a rectangle as four ints in the order
        /// left, top, right, bottom.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_SetZoomRect(HWND__* hwnd, int left, int top, int right, int bottom);

        /// <summary>
        /// Passes a single int zoom factor for the given window.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Zoom(HWND__* hwnd, int factor);

        /// <summary>
        /// Passes x and y offsets plus an int mode, whose values are not defined in this class.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Pan(HWND__* hwnd, int x, int y, int mode);

        /// <summary>
        /// The playback commands from here through FPC_StopPlay take only the window handle and
        /// return the int status.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Play(HWND__* hwnd);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Stop(HWND__* hwnd);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Back(HWND__* hwnd);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Forward(HWND__* hwnd);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_Rewind(HWND__* hwnd);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_StopPlay(HWND__* hwnd);

        /// <summary>
        /// Moves the given window to a frame chosen by an int frame number.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GotoFrame(HWND__* hwnd, int frameNum);

        /// <summary>
        /// Getters share one pattern: the value comes back through the pointer argument, while the
        /// int return carries only the status.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_CurrentFrame(HWND__* hwnd, int* frameNum);

        /// <summary>
        /// The playing state is reported as a short through the pointer.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_IsPlaying(HWND__* hwnd, short* playing);

        /// <summary>
        /// The load percentage is written as an int through the pointer.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PercentLoaded(HWND__* hwnd, int* percent);

        /// <summary>
        /// Takes a frame number by value and reports through a short pointer whether that frame is
        /// loaded.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_FrameLoaded(HWND__* hwnd, int frameNum, short* loaded);

        /// <summary>
        /// The version is written as an int through the pointer. It is per window, unlike the two
        /// parameterless version functions further down.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_FlashVersion(HWND__* hwnd, int* version);

        /// <summary>
        /// The ready state is written as an int through the pointer.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetReadyState(HWND__* hwnd, int* state);

        /// <summary>
        /// The frame count is written as an int through the pointer.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetTotalFrames(HWND__* hwnd, int* frames);

        /// <summary>
        /// Put and Get pairs mirror each other from here on. Each Put takes the value directly and
        /// each Get takes a pointer of the same type, with short used for on/off settings and int
        /// for numeric ones.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutPlaying(HWND__* hwnd, short playing);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetPlaying(HWND__* hwnd, short* playing);

        /// <summary>
        /// Quality is set as an int by value, matching the int pointer used by FPC_GetQuality.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutQuality(HWND__* hwnd, int quality);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetQuality(HWND__* hwnd, int* quality);

        /// <summary>
        /// Scale mode is set as an int by value and read back through an int pointer.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutScaleMode(HWND__* hwnd, int scaleMode);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetScaleMode(HWND__* hwnd, int* scaleMode);

        /// <summary>
        /// Align mode follows the same int Put and Get pattern as scale mode.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutAlignMode(HWND__* hwnd, int alignMode);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetAlignMode(HWND__* hwnd, int* alignMode);

        /// <summary>
        /// The background colour is set as a single int by value, separate from the string form
        /// handled by FPC_GetBGColorW.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutBackgroundColor(HWND__* hwnd, int color);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetBackgroundColor(HWND__* hwnd, int* color);

        /// <summary>
        /// Looping is an on/off setting passed as a short.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutLoop(HWND__* hwnd, short loop);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetLoop(HWND__* hwnd, short* loop);

        /// <summary>
        /// String getters end in W and take a UTF-16 buffer plus a pointer to its size as a uint.
        /// Passing the size by pointer lets the native side both read it and write it back.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetMovieW(HWND__* hwnd, ushort* buffer, uint* size);

        /// <summary>
        /// Sets the frame number as an int by value, paired with FPC_GetFrameNum, which reads it
        /// through a pointer.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutFrameNum(HWND__* hwnd, int frameNum);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetFrameNum(HWND__* hwnd, int* frameNum);

        /// <summary>
        /// Uses the same buffer-and-size-pointer pattern as FPC_GetMovieW.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetWModeW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetSAlignW(HWND__* hwnd, ushort* buffer, uint* size);

        /// <summary>
        /// The menu setting is an on/off short, paired with FPC_GetMenu.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutMenu(HWND__* hwnd, short menu);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetMenu(HWND__* hwnd, short* menu);

        /// <summary>
        /// Receives a failing HRESULT. Every error path in the helpers below funnels into it,
        /// including the allocation failures in the constructors.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void _com_issue_error(int hr);

        /// <summary>
        /// Copies a null-terminated wide string into a new BSTR. A null source yields a null
        /// result, which is why ConstructBstr also checks the source before treating a null result
        /// as failure.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern ushort* SysAllocString(ushort* source);

        /// <summary>
        /// Base and scale strings are read with the same buffer-and-size-pointer pattern as
        /// FPC_GetMovieW.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetBaseW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetScaleW(HWND__* hwnd, ushort* buffer, uint* size);

        /// <summary>
        /// Device font is an on/off short, paired with FPC_GetDeviceFont.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutDeviceFont(HWND__* hwnd, short deviceFont);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetDeviceFont(HWND__* hwnd, short* deviceFont);

        /// <summary>
        /// Embed movie is an on/off short, paired with FPC_GetEmbedMovie.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutEmbedMovie(HWND__* hwnd, short embedMovie);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetEmbedMovie(HWND__* hwnd, short* embedMovie);

        /// <summary>
        /// Returns the background colour as a string, separate from the int form used by
        /// FPC_GetBackgroundColor.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetBGColorW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetQuality2W(HWND__* hwnd, ushort* buffer, uint* size);

        /// <summary>
        /// Frees a BSTR obtained from SysAllocString. The helpers below only call it after checking
        /// that the slot is nonzero.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void SysFreeString(ushort* bstr);

        /// <summary>
        /// The remaining string getters through FPC_GetMovieDataW all share the
        /// buffer-and-size-pointer shape.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetSWRemoteW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetStackingW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetFlashVarsW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetAllowScriptAccessW(HWND__* hwnd, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetMovieDataW(HWND__* hwnd, ushort* buffer, uint* size);

        /// <summary>
        /// Takes no window handle and returns a uint version value, whose encoding is not spelled
        /// out here.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern uint GetInstalledFlashVersion();

        /// <summary>
        /// Like GetInstalledFlashVersion this takes no window, so it reports the version the
        /// library uses rather than one per player window.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern uint GetUsingFlashVersion();

        /// <summary>
        /// Neither audio function takes a window handle, so the setting is not tied to one player
        /// window. The flag is an int on the way in and on the way out.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void FPCSetAudioEnabled(int enable);

        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPCGetAudioEnabled();

        /// <summary>
        /// Takes an untyped pointer and a uint and returns an int, unlike the parameterless
        /// RegisterFlashWindowClass.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int RegisterFlashWindowClassEx(void* p0, uint p1);

        /// <summary>
        /// Atomically decrements and returns the new value. ReleaseBstrData uses this returned
        /// value, not a later read, to decide whether it held the last reference.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int InterlockedDecrement(int* addend);

        /// <summary>
        /// Takes a target string and an int property index, and writes the value as a double
        /// through the pointer.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TGetPropertyAsNumberW(HWND__* hwnd, ushort* target, int property, double* value);

        /// <summary>
        /// Passes a null-terminated UTF-16 path with no size argument, so the string must be
        /// terminated.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutMovieW(HWND__* hwnd, ushort* path);

        /// <summary>
        /// String setters take only a null-terminated UTF-16 pointer. Unlike the getters there is
        /// no size argument, so each string must be terminated.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutWModeW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutSAlignW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutBaseW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutScaleW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutBGColorW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutQuality2W(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutSWRemoteW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutStackingW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutFlashVarsW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutAllowScriptAccessW(HWND__* hwnd, ushort* value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_PutMovieDataW(HWND__* hwnd, ushort* value);

        /// <summary>
        /// Like FPC_PutMovieW, but an int layer number comes before the path.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_LoadMovieW(HWND__* hwnd, int layer, ushort* path);

        /// <summary>
        /// Functions with T after the prefix take a target string naming what to act on, placed
        /// before their other arguments.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TGotoFrameW(HWND__* hwnd, ushort* target, int frameNum);

        /// <summary>
        /// The label is a second null-terminated string after the target.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TGotoLabelW(HWND__* hwnd, ushort* target, ushort* label);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TCurrentFrameW(HWND__* hwnd, ushort* target, int* frameNum);

        /// <summary>
        /// Combines the target argument with the buffer-and-size-pointer output pattern of the
        /// string getters.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TCurrentLabelW(HWND__* hwnd, ushort* target, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TPlayW(HWND__* hwnd, ushort* target);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TStopPlayW(HWND__* hwnd, ushort* target);

        /// <summary>
        /// Both name and value are null-terminated UTF-16 strings.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_SetVariableW(HWND__* hwnd, ushort* name, ushort* value);

        /// <summary>
        /// The name is passed in, and the value comes back through the buffer-and-size-pointer
        /// pair.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_GetVariableW(HWND__* hwnd, ushort* name, ushort* buffer, uint* size);

        /// <summary>
        /// Sets a property, chosen by an int index on the target, to a string value.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TSetPropertyW(HWND__* hwnd, ushort* target, int property, ushort* value);

        /// <summary>
        /// Reads the same indexed property back as a string through a buffer and size pointer.
        /// </summary>
        [DllImport("FPCPlayer")]
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TGetPropertyW(HWND__* hwnd, ushort* target, int property, ushort* buffer, uint* size);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TCallFrameW(HWND__* hwnd, ushort* target, int frameNum);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TCallLabelW(HWND__* hwnd, ushort* target, ushort* label);

        /// <summary>
        /// The numeric setter takes the double by value, while FPC_TGetPropertyNumW writes it
        /// through a pointer.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TSetPropertyNumW(HWND__* hwnd, ushort* target, int property, double value);

        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int FPC_TGetPropertyNumW(HWND__* hwnd, ushort* target, int property, double* value);

        /// <summary>
        /// Maps an ANSI name to a message id shared across the session, so the same name yields the
        /// same id in every window. It returns 0 on failure.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern uint RegisterWindowMessageA(sbyte* name);

        /// <summary>
        /// Atomically increments and returns the new value. The helpers below use it to add a
        /// reference to a shared string block.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int InterlockedIncrement(int* addend);

        /// <summary>
        /// Clears dest and then copies source into it, duplicating owned data such as BSTRs. Dest
        /// must already hold a valid variant, which is why ConstructVariant calls VariantInit
        /// first.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int VariantCopy(tagVARIANT* dest, tagVARIANT* source);

        /// <summary>
        /// Sets the variant to the empty type without reading its previous contents, so it is safe
        /// on uninitialized storage.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void VariantInit(tagVARIANT* variant);

        /// <summary>
        /// Frees a local memory handle. It returns null on success and the handle on failure.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern void* LocalFree(void* memory);

        /// <summary>
        /// Takes a pointer, a uint and a pointer and returns an int status.
        /// </summary>
        [System.Security.SuppressUnmanagedCodeSecurity]
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        public static extern int NativeRoutine(void* p0, uint p1, void* p2);

        /// <summary>
        /// Initializes a caller-provided listener record in place by storing the notification
        /// header pointer, truncated to an int, in its first 4 bytes.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static FlashPlayerControlLibrary.S_Msg__EventsListener_Data* CreateEventsListenerData(FlashPlayerControlLibrary.S_Msg__EventsListener_Data* data, tagNMHDR* pNMHDR)
        {
            *(int*)data = (int)pNMHDR;
            // Returns the same record so it can be used like a constructor result.
            return data;
        }

        /// <summary>
        /// Drops this handle's reference to its block. An empty handle, whose slot is zero, is left
        /// alone.
        /// </summary>
        public static void DestroyBstr(_bstr_t* bstr)
        {
            // The handle's only field is the block pointer, read as a 4-byte int.
            uint bstrData = (uint)(*(int*)bstr);
            if (bstrData != 0u)
            {
                // Zeroing the slot after the release stops a second DestroyBstr or FreeBstr on the
                // same handle from releasing the block again.
                ReleaseBstrData((_bstr_t.Data_t*)bstrData);
                *(int*)bstr = 0;
            }
        }

        /// <summary>
        /// Performs the same steps as DestroyBstr: release the block if any, then clear the slot.
        /// </summary>
        public static void FreeBstr(_bstr_t* bstr)
        {
            uint bstrData = (uint)(*(int*)bstr);
            if (bstrData != 0u)
            {
                ReleaseBstrData((_bstr_t.Data_t*)bstrData);
                *(int*)bstr = 0;
            }
        }

        /// <summary>
        /// Lowers the count and frees everything only when it reaches zero. Example: a block shared
        /// by two handles has count 2. The first release returns 1 and frees nothing; the second
        /// returns 0 and frees the wide string, the narrow string and the block.
        /// </summary>
        public static uint ReleaseBstrData(_bstr_t.Data_t* data)
        {
            // The count lives at byte offset 8, after the two string pointers.
            var refCount = (_bstr_t.Data_t*)((byte*)data + 8);
            if (InterlockedDecrement((int*)refCount) == 0)
            {
                if (data != null)
                {
                    // The strings are freed before the block because their pointers are stored
                    // inside it.
                    uint wideString = (uint)(*(int*)data);
                    if (wideString != 0u)
                    {
                        SysFreeString((ushort*)wideString);
                    }
                    uint narrowString = (uint)(*(int*)((byte*)data + 4));
                    if (narrowString != 0u)
                    {
                        // The narrow string is released with delete, not SysFreeString, because it
                        // is not a BSTR.
                        delete((void*)narrowString);
                    }
                    delete((void*)data);
                }
                return 0u;
            }
            // When other owners remain, this returns the count read back after the decrement.
            return (uint)(*(int*)refCount);
        }

        /// <summary>
        /// Frees both strings and then frees the block only when bit 0 of flags is set, ignoring
        /// the count. Flags 1 releases everything; flags 0 leaves the block for a caller that owns
        /// its storage. Either way the original pointer is returned.
        /// </summary>
        public static void* DeleteBstrData(_bstr_t.Data_t* data, uint flags)
        {
            // Reads the wide string pointer at offset 0, which is zero when there is no string.
            uint wideString = (uint)(*(int*)data);
            if (wideString != 0u)
            {
                SysFreeString((ushort*)wideString);
            }
            uint narrowString = (uint)(*(int*)((byte*)data + 4));
            if (narrowString != 0u)
            {
                delete((void*)narrowString);
            }
            if ((flags & 1u) != 0u)
            {
                delete((void*)data);
            }
            return (void*)data;
        }

        /// <summary>
        /// Frees the two strings but leaves the block and its count untouched, and does not zero
        /// the pointers. The block must therefore not be released through ReleaseBstrData
        /// afterwards, or the strings would be freed twice.
        /// </summary>
        public static void DestroyBstrData(_bstr_t.Data_t* data)
        {
            uint wideString = (uint)(*(int*)data);
            if (wideString != 0u)
            {
                SysFreeString((ushort*)wideString);
            }
            uint narrowString = (uint)(*(int*)((byte*)data + 4));
            if (narrowString != 0u)
            {
                delete((void*)narrowString);
            }
        }

        /// <summary>
        /// Performs the same steps as DestroyBstrData: strings are freed and the block, count and
        /// pointers are left as they were.
        /// </summary>
        public static void FreeBstrData(_bstr_t.Data_t* data)
        {
            uint wideString = (uint)(*(int*)data);
            if (wideString != 0u)
            {
                SysFreeString((ushort*)wideString);
            }
            uint narrowString = (uint)(*(int*)((byte*)data + 4));
            if (narrowString != 0u)
            {
                delete((void*)narrowString);
            }
        }

        /// <summary>
        /// Builds a new handle from a wide string by allocating a block with count 1 and storing
        /// its pointer in the handle slot.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static _bstr_t* ConstructBstr(_bstr_t* bstr, ushort* source)
        {
            // Twelve bytes covers the three 4-byte slots: wide pointer, narrow pointer and count.
            var allocated = (_bstr_t.Data_t*)@new(12u);
            // This flag becomes true only when the try body finishes. The finally block uses it to
            // tell an exit through _com_issue_error from a normal one, and frees the block only in
            // the first case.
            bool completed = false;
            _bstr_t.Data_t* data;
            try
            {
                // A null allocation skips initialization. The error for it is issued after the
                // handle slot has been written.
                if (allocated != null)
                {
                    *(int*)((byte*)allocated + 4) = 0;
                    *(int*)((byte*)allocated + 8) = 1;
                    // Example: a null source gives a null BSTR without error, leaving a valid
                    // block with count 1 and no string. A non-null source with a null result means
                    // the copy could not be allocated.
                    int wideString = (int)SysAllocString(source);
                    *(int*)allocated = wideString;
                    if (wideString == 0 && source != null)
                    {
                        _com_issue_error(-2147024882);
                    }
                    data = allocated;
                }
                else
                {
                    data = null;
                }
                completed = true;
            }
            finally
            {
                if (!completed)
                {
                    // Reached only when the body did not complete, so a block that was handed out
                    // is never freed here.
                    delete((void*)allocated);
                }
            }
            *(int*)bstr = (int)data;
            // The slot is written before this check, so even on failure the handle holds zero
            // rather than leftover memory.
            if (data == null)
            {
                _com_issue_error(-2147024882);
            }
            return bstr;
        }

        public static void* Allocate(uint sz)
        {
            return @new(sz);
        }

        /// <summary>
        /// Applies the same initialization as ConstructBstr, but to storage the caller already has,
        /// so there is no allocation and no cleanup here. If SysAllocString fails, the block keeps
        /// count 1 and a null wide pointer when the error is issued.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static _bstr_t.Data_t* ConstructBstrData(_bstr_t.Data_t* data, ushort* source)
        {
            *(int*)((byte*)data + 4) = 0;
            *(int*)((byte*)data + 8) = 1;
            int wideString = (int)SysAllocString(source);
            *(int*)data = wideString;
            if (wideString == 0 && source != null)
            {
                _com_issue_error(-2147024882);
            }
            return data;
        }

        /// <summary>
        /// Returns the address of the wide string slot at offset 0. Writing through it replaces the
        /// BSTR without touching the count.
        /// </summary>
        public static ushort** GetBstrString(_bstr_t.Data_t* data)
        {
            return (ushort**)data;
        }

        /// <summary>
        /// Only negative values count as failures, so positive success codes such as S_FALSE pass
        /// silently.
        /// </summary>
        public static void CheckError(int hr)
        {
            if (hr < 0)
            {
                _com_issue_error(hr);
            }
        }

        /// <summary>
        /// Copy construction shares the source's block instead of copying its strings. It copies
        /// the pointer and raises the count, and an empty source yields an empty handle.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static _bstr_t* ConstructBstr(_bstr_t* bstr, _bstr_t* source)
        {
            int data = *(int*)source;
            *(int*)bstr = data;
            if (data != 0)
            {
                // Adding 2 to an int pointer steps 8 bytes, which lands on the count. Example:
                // copying a handle whose block has count 1 leaves both handles pointing at the
                // same block with count 2.
                InterlockedIncrement((int*)data + 2);
            }
            return bstr;
        }

        /// <summary>
        /// Adds a reference to the handle's existing block, if any, without creating a new handle.
        /// An empty slot is ignored.
        /// </summary>
        public static void AddRefBstr(_bstr_t* bstr)
        {
            uint data = (uint)(*(int*)bstr);
            if (data != 0u)
            {
                InterlockedIncrement((int*)data + 2);
            }
        }

        /// <summary>
        /// Raises the count at offset 8 and returns the value read back afterwards.
        /// </summary>
        public static uint AddRefBstrData(_bstr_t.Data_t* data)
        {
            var refCount = (_bstr_t.Data_t*)((byte*)data + 8);
            InterlockedIncrement((int*)refCount);
            return (uint)(*(int*)refCount);
        }

        /// <summary>
        /// Copy-constructs a variant so that it owns its own copy of the source's data.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public static _variant_t* ConstructVariant(_variant_t* variant, _variant_t* varSrc)
        {
            // VariantCopy clears its destination first, so the fresh storage must hold a valid
            // empty variant before the copy.
            VariantInit((tagVARIANT*)variant);
            int hr = VariantCopy((tagVARIANT*)variant, (tagVARIANT*)varSrc);
            // On failure the variant is left initialized but empty, and the status goes to
            // _com_issue_error.
            if (hr < 0)
            {
                _com_issue_error(hr);
            }
            return variant;
        }

    }

    #endregion
}
