/*
 * Wraps a native Flash window in a Windows Forms control. The constructor registers the native
 * window class once per process. Each FlashMethod_ call and FlashProperty_ setter then passes its
 * arguments, together with this control's window handle, to the matching Native function. The
 * version and audio helpers are static and call Native without a handle. The four events are
 * raised through protected raise_ methods that skip invocation when nothing is subscribed, and
 * both stream-loading methods funnel into LoadMovieFromStreamEx.
 */
using System.Windows.Forms;
using System.IO;
using System.Security;

namespace FlashPlayerControlLibrary
{
    public unsafe partial class FlashPlayerControl : Control
    {
        /// <summary>
        /// Process-wide flag that stays 0 until Native.RegisterFlashWindowClass returns nonzero,
        /// then becomes 1. All instances share it, so registration succeeds at most once.
        /// </summary>
        private static int m_bRegistered = 0;

        public delegate void __Delegate_OnReadyStateChange(int newState);
        public event __Delegate_OnReadyStateChange OnReadyStateChange;
        /// <summary>
        /// Forwards the state value unchanged; with no subscribers the call does nothing.
        /// </summary>
        protected void raise_OnReadyStateChange(int newState)
        {
            if (OnReadyStateChange != null)
                OnReadyStateChange(newState);
        }

        public delegate void __Delegate_OnProgress(int percentDone);
        public event __Delegate_OnProgress OnProgress;
        protected void raise_OnProgress(int percentDone)
        {
            if (OnProgress != null)
                OnProgress(percentDone);
        }

        public delegate void __Delegate_OnFSCommand(string command, string args);
        public event __Delegate_OnFSCommand OnFSCommand;
        protected void raise_OnFSCommand(string command, string args)
        {
            if (OnFSCommand != null)
                OnFSCommand(command, args);
        }

        public delegate Stream __Delegate_OnLoadExternalResource(string strRelativePath);
        public event __Delegate_OnLoadExternalResource OnLoadExternalResource;
        /// <summary>
        /// Lets a subscriber supply content for a relative path. Returns null when no handler is
        /// attached. With several handlers, the multicast invocation returns only the last
        /// handler's Stream.
        /// </summary>
        protected Stream raise_OnLoadExternalResource(string strRelativePath)
        {
            if (OnLoadExternalResource != null)
                return OnLoadExternalResource(strRelativePath);
            return null;
        }

        public FlashPlayerControl()
        {
            // If registration returns 0, the flag stays 0 and the next control constructed tries
            // again.
            if (0 == m_bRegistered)
            {
                if (0 != Native.RegisterFlashWindowClass())
                    m_bRegistered = 1;
            }
        }

        public void FlashMethod_SetZoomRect(int left, int top, int right, int bottom)
        {
            // Reading Handle creates the control's window if it does not exist yet, so
            // handle-based calls also work before the control is shown. The IntPtr is converted to
            // int and cast to the native HWND__ pointer type, the same pattern used by every
            // handle-based call here.
            Native.FPC_SetZoomRect((HWND__*)Handle.ToInt32(), left, top, right, bottom);
        }
        
        public void FlashMethod_Zoom(int factor)
        {
            Native.FPC_Zoom((HWND__*)Handle.ToInt32(), factor);
        }

        public void FlashMethod_Pan(int x, int y, int mode)
        {
            Native.FPC_Pan((HWND__*)Handle.ToInt32(), x, y, mode);
        }

        public void FlashMethod_Play()
        {
            Native.FPC_Play((HWND__*)Handle.ToInt32());
        }

        public void FlashMethod_Stop()
        {
            Native.FPC_Stop((HWND__*)Handle.ToInt32());
        }

        public void FlashMethod_Back()
        {
            Native.FPC_Back((HWND__*)Handle.ToInt32());
        }

        public void FlashMethod_Forward()
        {
            Native.FPC_Forward((HWND__*)Handle.ToInt32());
        }

        public void FlashMethod_Rewind()
        {
            Native.FPC_Rewind((HWND__*)Handle.ToInt32());
        }

        public void FlashMethod_StopPlay()
        {
            Native.FPC_StopPlay((HWND__*)Handle.ToInt32());
        }

        public void FlashMethod_GotoFrame(int FrameNum)
        {
            Native.FPC_GotoFrame((HWND__*)Handle.ToInt32(), FrameNum);
        }

        /// <summary>
        /// Write-only, with no getter to read the value back. The value goes to the native window
        /// unchanged, as with the other FlashProperty_ setters.
        /// </summary>
        public short FlashProperty_Playing
        {
            set
            {
                Native.FPC_PutPlaying((HWND__*)Handle.ToInt32(), value);
            }
        }

        /// <summary>
        /// Passes the caller's layer and 0 as the middle argument to LoadMovieFromStreamEx.
        /// </summary>
        public void LoadMovieFromStream(int nLayer, Stream pStream)
        {
            LoadMovieFromStreamEx(nLayer, 0, pStream);
        }

        /// <summary>
        /// Differs from LoadMovieFromStream only in its arguments: layer -1 and 1 as the middle
        /// argument.
        /// </summary>
        public void PutMovieFromStream(Stream pStream)
        {
            LoadMovieFromStreamEx(-1, 1, pStream);
        }

        /// <summary>
        /// Static, so it needs no control instance or window handle.
        /// </summary>
        public static uint GetInstalledFlashVersion()
        {
            return Native.GetInstalledFlashVersion();
        }

        public static uint GetUsingFlashVersion()
        {
            return Native.GetUsingFlashVersion();
        }

        public int FlashProperty_Quality
        {
            set
            {
                Native.FPC_PutQuality((HWND__*)Handle.ToInt32(), value);
            }
        }

        public int FlashProperty_ScaleMode
        {
            set
            {
                Native.FPC_PutScaleMode((HWND__*)Handle.ToInt32(), value);
            }
        }

        public int FlashProperty_AlignMode
        {
            set
            {
                Native.FPC_PutAlignMode((HWND__*)Handle.ToInt32(), value);
            }
        }

        public int FlashProperty_BackgroundColor
        {
            set
            {
                Native.FPC_PutBackgroundColor((HWND__*)Handle.ToInt32(), value);
            }
        }

        public short FlashProperty_Loop
        {
            set
            {
                Native.FPC_PutLoop((HWND__*)Handle.ToInt32(), value);
            }
        }

        public int FlashProperty_FrameNum
        {
            set
            {
                Native.FPC_PutFrameNum((HWND__*)Handle.ToInt32(), value);
            }
        }

        public short FlashProperty_Menu
        {
            set
            {
                Native.FPC_PutMenu((HWND__*)Handle.ToInt32(), value);
            }
        }

        public short FlashProperty_DeviceFont
        {
            set
            {
                Native.FPC_PutDeviceFont((HWND__*)Handle.ToInt32(), value);
            }
        }

        public short FlashProperty_EmbedMovie
        {
            set
            {
                Native.FPC_PutEmbedMovie((HWND__*)Handle.ToInt32(), value);
            }
        }

        public static void SetAudioEnabled(bool bEnable)
        {
            // The bool is sent as 1 for true and 0 for false.
            Native.FPCSetAudioEnabled(bEnable ? 1 : 0);
        }

        public static bool GetAudioEnabled()
        {
            // Any nonzero native result counts as enabled: both 1 and 2 give true, and only 0
            // gives false.
            return 0 == Native.FPCGetAudioEnabled() ? false : true;
        }
    }
}
