/*
 * Draws a text message with Direct3D into a PictureBox and moves it horizontally one step per
 * call, so that a timer or loop can make it scroll. The constructor stores the box, font, message
 * and colours. It places the text just off the right edge and measures how wide the message is.
 * InitializeGraphics must run before moveText, because it creates the device and Direct3D font
 * that moveText uses. moveText returns false once the text has fully left the box, and closeDevice
 * releases the device and font.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.DirectX.Direct3D;

namespace D3DLibrary {
	public class DScroller {
		private Microsoft.DirectX.Direct3D.Device device = null;
		private Microsoft.DirectX.Direct3D.Font defFont;

		private PictureBox pictureBox1;
		private int startPositionX;
		private int startPositionY;
		/// <summary>
		/// Pixels subtracted from the X position on each moveText call, so a positive value moves
		/// the text left.
		/// </summary>
		private int scrollDistance = -1;

		/// <summary>
		/// Pixel width of the message; moveText uses it to tell when the whole string has passed
		/// the left edge.
		/// </summary>
		private int scrollMessageLength;

		private System.Drawing.Font font;
		private string scrollMessage;

		private System.Drawing.Color foreColor;
		private System.Drawing.Color backColor;

		//************************************************************************

		public DScroller(
			PictureBox p, //we pass it a picturebox
			System.Drawing.Font newFont, //passes it a font
			string msg, //pass it a message
			Color fColor,
			Color bColor) {

			try {
				this.pictureBox1 = p;
				this.font = newFont;
				this.scrollMessage = msg;

				// Centres the text vertically and puts its left edge at the box's right edge. For
				// example, a box 100 high and a font 20 high give Y = 50 - 10 = 40.
				this.startPositionY = (pictureBox1.Height / 2) - (font.Height / 2);
				this.startPositionX = pictureBox1.Width;

				this.foreColor = fColor;
				this.backColor = bColor;

				// This relies on pictureBox1, font and scrollMessage already being assigned above.
				this.getScrollMsgLength();
			} catch (Exception ex) {
				ex.ToString();

			}
		}
		//************************************************************************

		public bool InitializeGraphics() {
			// Set up the presentation parameters.
			try {

				// Format.Unknown lets the back buffer take the current display format. The
				// automatic 16-bit depth buffer is what moveText's ZBuffer clear acts on.
				PresentParameters pparams = new PresentParameters();
				pparams.Windowed = true;
				pparams.SwapEffect = SwapEffect.Discard;
				pparams.BackBufferFormat = Format.Unknown;
				pparams.AutoDepthStencilFormat = DepthFormat.D16;
				pparams.EnableAutoDepthStencil = true;

				int adapterOrd = Manager.Adapters.Default.Adapter;

				//Filling of the Creation struct
				CreateFlags createFlags = CreateFlags.SoftwareVertexProcessing;

				//Check if device support hardware vertex processing
				Caps caps = Manager.GetDeviceCaps(adapterOrd, DeviceType.Hardware);
				// Hardware vertex processing replaces the software default when transform and
				// lighting are supported, and PureDevice is added on top when available.
				if (caps.DeviceCaps.SupportsHardwareTransformAndLight == true)
					createFlags = CreateFlags.HardwareVertexProcessing;

				if (caps.DeviceCaps.SupportsPureDevice)
					createFlags |= CreateFlags.PureDevice;

				this.device = new Device(adapterOrd,
					DeviceType.Hardware, this.pictureBox1, createFlags, pparams);

				// This font is tied to the device, so closeDevice disposes it before the device.
				this.defFont = new Microsoft.DirectX.Direct3D.Font(device, this.font);

				this.device.Clear(ClearFlags.Target, Color.Black, 0, 0);

				return true;
			} catch (Exception ex) {
				ex.ToString();
				return false;
			}
		}

		//************************************************************************

		private static Bitmap CreateImage(string sImageText) {
			Bitmap bmpImage = new Bitmap(1, 1);

			int intWidth = 0;
			int intHeight = 0;

			// Create the Font object for the image text drawing.
			System.Drawing.Font objFont = new System.Drawing.Font("Verdana",
				24,
				FontStyle.Bold,
				GraphicsUnit.Pixel);

			// Create a graphics object to measure the text's width and height.
			Graphics objGraphics = Graphics.FromImage(bmpImage);

			// This is where the bitmap size is determined.
			intWidth = (int) objGraphics.MeasureString(sImageText, objFont).Width;
			intHeight = (int) objGraphics.MeasureString(sImageText, objFont).Height;

			// Create the bmpImage again with the correct size for the text and font.
			bmpImage =
				new Bitmap(bmpImage, new Size(intWidth, intHeight));

			// Add the colors to the new bitmap.
			objGraphics = Graphics.FromImage(bmpImage);

			// Set Background color
			objGraphics.Clear(Color.Navy);

			objGraphics.TextRenderingHint =
				System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;

			objGraphics.DrawString(sImageText,
				objFont,
				new SolidBrush(Color.Red),
				0,
				0);

			objGraphics.Flush();

			return bmpImage;
		}
		//************************************************************************
		public bool resetPosition() {
			try {
				// Recomputes the starting point from the box's current size, for example after a
				// resize or to start the scroll again.
				this.startPositionY = (pictureBox1.Height / 2) - (font.Height / 2);
				this.startPositionX = pictureBox1.Width;

				return true;
			} catch (Exception ex) {
				ex.ToString();
				return false;
			}
		}
		//************************************************************************
		public bool moveText() {
			try {

				device.Clear(ClearFlags.Target | ClearFlags.ZBuffer, backColor, 0, 0);
				device.BeginScene();

				// A zero-size rectangle with NoClip draws the whole string from this top-left
				// point, even past the box edges.
				this.defFont.DrawText(null, this.scrollMessage,
					new Rectangle(this.startPositionX, this.startPositionY, 0, 0),
					DrawTextFormat.NoClip, this.foreColor);

				device.EndScene();

				device.Present();

				// With a 200-wide box and ScrollDistance 5, X goes 200, 195, and so on. A
				// 120-pixel message finishes once X <= -120.
				this.startPositionX -= this.scrollDistance;

				//if finished scrolling off picturebox, return false
				if (this.startPositionX <= -1 * this.scrollMessageLength)
					return false;

				return true;
			} catch (Exception ex) {
				ex.ToString();
				return false;
			}
		}

		//************************************************************************

		public void closeDevice() {
			try {
				// If this runs before InitializeGraphics or runs twice, the null fields throw and
				// control goes to the catch.
				this.defFont.Dispose();
				this.defFont = null;
				this.device.Dispose();
				this.device = null;
				if (this.pictureBox1 != null)
					this.pictureBox1 = null;
			} catch (Exception ex) {
				ex.ToString();
			}
		}

		//************************************************************************

		private void getScrollMsgLength() {
			try {
				Graphics pictureBoxGraphics = this.pictureBox1.CreateGraphics();

				SizeF size = pictureBoxGraphics.MeasureString(this.scrollMessage, this.font);
				this.scrollMessageLength = (int) size.Width;

				pictureBoxGraphics.Dispose();
			} catch (Exception ex) {
				// When measuring fails, this estimates the width as character count times font
				// size. For example, 10 characters at size 12 give 120.
				this.scrollMessageLength = (int) (this.scrollMessage.Length * this.font.Size);
				ex.ToString();
			}
		}

		public int ScrollDistance {
			get { return scrollDistance; }
			set { this.scrollDistance = value; }
		}
	}
}
