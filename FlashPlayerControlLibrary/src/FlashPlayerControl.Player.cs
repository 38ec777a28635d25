using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace FlashPlayerControlLibrary
{
    public unsafe partial class FlashPlayerControl
    {
        /// <summary>
        /// The window class that Native.RegisterFlashWindowClass registers; the player's windows are
        /// of this class. The stand-in player in stubs/ registers the same name.
        /// </summary>
        internal const string WindowClassName = "FlashPlayerControl";

        /// <summary>WM_NOTIFY from the player, reflected back to the control by its parent.</summary>
        private const int OCM_NOTIFY = 0x204E;

        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ClassName = WindowClassName;
                return cp;
            }
        }

        /// <summary>
        /// Copies the stream into a temporary file for the player to read. Mode 0 loads it into the
        /// layer; mode 1 makes it the movie, and the layer is not used.
        /// </summary>
        public void LoadMovieFromStreamEx(int layer, int mode, Stream stream)
        {
            string path = Path.GetTempFileName();
            using (FileStream file = File.Create(path))
            {
                stream.CopyTo(file);
            }
            fixed (char* widePath = path)
            {
                if (mode == 0)
                    Native.FPC_LoadMovieW((HWND__*)Handle.ToInt32(), layer, (ushort*)widePath);
                else
                    Native.FPC_PutMovieW((HWND__*)Handle.ToInt32(), (ushort*)widePath);
            }
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == OCM_NOTIFY)
            {
                tagNMHDR* header = (tagNMHDR*)m.LParam;
                switch (header->code)
                {
                    case FPCN.ReadyStateChange:
                        raise_OnReadyStateChange(((NMReadyStateChange*)header)->newState);
                        break;
                    case FPCN.Progress:
                        raise_OnProgress(((NMProgress*)header)->percentDone);
                        break;
                    case FPCN.FSCommand:
                        NMFSCommand* command = (NMFSCommand*)header;
                        raise_OnFSCommand(new string((char*)command->command), new string((char*)command->args));
                        break;
                    case FPCN.LoadExternalResource:
                        LoadExternalResource((NMLoadExternalResource*)header);
                        break;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Hands the player the resource that the handler's stream holds, copied into memory that the
        /// player frees with LocalFree. With no handler or no stream, data and size stay zero.
        /// </summary>
        private void LoadExternalResource(NMLoadExternalResource* info)
        {
            using (Stream stream = raise_OnLoadExternalResource(new string((char*)info->relativePath)))
            {
                if (stream == null)
                    return;
                MemoryStream copy = new MemoryStream();
                stream.CopyTo(copy);
                byte[] bytes = copy.ToArray();
                IntPtr data = Marshal.AllocHGlobal(bytes.Length);
                Marshal.Copy(bytes, 0, data, bytes.Length);
                info->data = (void*)data;
                info->size = (uint)bytes.Length;
            }
        }
    }
}
