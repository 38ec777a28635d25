using System;
using System.Drawing;
using System.Windows.Forms;
using D3DLibrary;
using Xunit;

namespace Tests
{
    public class DScrollerTests : IDisposable
    {
        readonly Form form = new Form();
        readonly PictureBox box = new PictureBox { Size = new Size(200, 60) };
        readonly System.Drawing.Font font = new System.Drawing.Font("Verdana", 16);
        readonly DScroller scroller;

        public DScrollerTests()
        {
            form.Controls.Add(box);
            form.Show();
            scroller = new DScroller(box, font, "Hello", Color.Yellow, Color.Navy) { ScrollDistance = 10 };
        }

        public void Dispose()
        {
            form.Dispose();
        }

        [Fact]
        public void TheMessageScrollsUntilItHasLeftTheBoxThenResetStartsItAgain()
        {
            int length = (int)box.CreateGraphics().MeasureString("Hello", font).Width;
            Assert.True(scroller.InitializeGraphics());

            int steps = 1;
            while (scroller.moveText())
                steps++;

            // X goes 200, 190, ... and the last step takes it to -length or below.
            Assert.Equal((200 + length + 9) / 10, steps);
            Assert.False(scroller.moveText());
            Assert.True(scroller.resetPosition());
            Assert.True(scroller.moveText());
        }

        [Fact]
        public void AfterCloseDeviceMoveTextReturnsFalse()
        {
            scroller.InitializeGraphics();
            scroller.closeDevice();

            Assert.False(scroller.moveText());
        }
    }
}
