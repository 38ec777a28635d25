using System.IO;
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
    }
}
