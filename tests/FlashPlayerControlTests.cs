using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using FlashPlayerControlLibrary;
using Xunit;

namespace Tests
{
    public unsafe class FlashPlayerControlTests : IDisposable
    {
        readonly Form form = new Form();
        readonly FlashPlayerControl player = new FlashPlayerControl();
        readonly HWND__* hwnd;

        public FlashPlayerControlTests()
        {
            form.Controls.Add(player);
            form.Show();
            hwnd = (HWND__*)player.Handle.ToInt32();
        }

        public void Dispose()
        {
            form.Dispose();
        }

        delegate int StringGetter(ushort* buffer, uint* size);

        static string Read(StringGetter getter)
        {
            ushort* buffer = stackalloc ushort[1024];
            uint size = 1024;
            Assert.Equal(0, getter(buffer, &size));
            return new string((char*)buffer, 0, (int)size);
        }

        [Fact]
        public void PlayStartsThePlayer()
        {
            short playing;
            player.FlashMethod_Play();

            Native.FPC_IsPlaying(hwnd, &playing);
            Assert.Equal(1, playing);
        }

        [Fact]
        public void QualityReachesThePlayer()
        {
            int quality;
            player.FlashProperty_Quality = 2;

            Native.FPC_GetQuality(hwnd, &quality);
            Assert.Equal(2, quality);
        }

        [Fact]
        public void LoadMovieFromStreamHandsTheBytesToTheLayer()
        {
            byte[] movie = { 70, 87, 83, 9, 1, 2, 3 };
            player.LoadMovieFromStream(3, new MemoryStream(movie));

            string path = Read(delegate(ushort* buffer, uint* size)
            {
                fixed (char* target = "_level3")
                    return Native.FPC_TGetPropertyW(hwnd, (ushort*)target, 0, buffer, size);
            });
            Assert.Equal(movie, File.ReadAllBytes(path));
        }

        [Fact]
        public void PutMovieFromStreamMakesItTheMovie()
        {
            byte[] movie = { 67, 87, 83, 10, 4, 5 };
            player.PutMovieFromStream(new MemoryStream(movie));

            string path = Read((buffer, size) => Native.FPC_GetMovieW(hwnd, buffer, size));
            Assert.Equal(movie, File.ReadAllBytes(path));
        }

        [Fact]
        public void TheVersionsAreThePlayers()
        {
            Assert.NotEqual(0u, FlashPlayerControl.GetInstalledFlashVersion());
            Assert.Equal(Native.GetInstalledFlashVersion(), FlashPlayerControl.GetInstalledFlashVersion());
            Assert.Equal(Native.GetUsingFlashVersion(), FlashPlayerControl.GetUsingFlashVersion());
        }

        [Fact]
        public void AudioIsSwitchedForTheProcess()
        {
            FlashPlayerControl.SetAudioEnabled(false);
            Assert.Equal(0, Native.FPCGetAudioEnabled());
            Assert.False(FlashPlayerControl.GetAudioEnabled());

            FlashPlayerControl.SetAudioEnabled(true);
            Assert.Equal(1, Native.FPCGetAudioEnabled());
            Assert.True(FlashPlayerControl.GetAudioEnabled());
        }

        // Delivers a notification as the player's parent reflects it back to the control.
        void Notify(void* notification, int code)
        {
            ((tagNMHDR*)notification)->code = code;
            Message message = Message.Create(player.Handle, 0x204E, IntPtr.Zero, (IntPtr)notification);
            player.WindowTarget.OnMessage(ref message);
        }

        [Fact]
        public void ReadyStateChangeProgressAndFSCommandRaiseTheirEvents()
        {
            int state = 0, percent = 0;
            string command = null, args = null;
            player.OnReadyStateChange += newState => state = newState;
            player.OnProgress += percentDone => percent = percentDone;
            player.OnFSCommand += (c, a) => { command = c; args = a; };

            NMReadyStateChange ready = new NMReadyStateChange { newState = 4 };
            Notify(&ready, FPCN.ReadyStateChange);
            NMProgress progress = new NMProgress { percentDone = 60 };
            Notify(&progress, FPCN.Progress);
            fixed (char* c = "fullscreen")
            fixed (char* a = "true")
            {
                NMFSCommand fscommand = new NMFSCommand { command = (ushort*)c, args = (ushort*)a };
                Notify(&fscommand, FPCN.FSCommand);
            }

            Assert.Equal(4, state);
            Assert.Equal(60, percent);
            Assert.Equal("fullscreen", command);
            Assert.Equal("true", args);
        }

        [Theory]
        [InlineData(new byte[] { 1, 2, 3, 250 })]
        [InlineData(null)]
        public void LoadExternalResourceHandsTheStreamsBytesToThePlayer(byte[] resource)
        {
            string asked = null;
            player.OnLoadExternalResource += path => { asked = path; return resource == null ? null : new MemoryStream(resource); };

            NMLoadExternalResource info = new NMLoadExternalResource();
            fixed (char* path = "images/logo.png")
            {
                info.relativePath = (ushort*)path;
                Notify(&info, FPCN.LoadExternalResource);
            }

            Assert.Equal("images/logo.png", asked);
            byte[] data = new byte[info.size];
            if (info.data != null)
                Marshal.Copy((IntPtr)info.data, data, 0, data.Length);
            Marshal.FreeHGlobal((IntPtr)info.data);
            Assert.Equal(resource ?? new byte[0], data);
        }
    }
}
