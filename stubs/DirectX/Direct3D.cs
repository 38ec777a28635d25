// Stand-in for Managed DirectX 9 (Microsoft.DirectX.Direct3D), a Windows device and renderer that can't
// be had here. Only what D3DLibrary.DScroller calls is here; it draws with System.Drawing into the
// control it was given, and its Caps say the adapter has no hardware support.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.DirectX.Direct3D {
	public enum SwapEffect { Discard }
	public enum Format { Unknown }
	public enum DepthFormat { D16 }
	public enum DeviceType { Hardware }
	public enum DrawTextFormat { NoClip }

	[Flags]
	public enum CreateFlags { SoftwareVertexProcessing = 1, HardwareVertexProcessing = 2, PureDevice = 4 }

	[Flags]
	public enum ClearFlags { Target = 1, ZBuffer = 2 }

	public class PresentParameters {
		public bool Windowed;
		public SwapEffect SwapEffect;
		public Format BackBufferFormat;
		public DepthFormat AutoDepthStencilFormat;
		public bool EnableAutoDepthStencil;
	}

	public class Sprite {
	}

	public struct DeviceCaps {
		public bool SupportsHardwareTransformAndLight { get { return false; } }
		public bool SupportsPureDevice { get { return false; } }
	}

	public struct Caps {
		public DeviceCaps DeviceCaps { get { return new DeviceCaps(); } }
	}

	public class AdapterInformation {
		public int Adapter { get { return 0; } }
	}

	public class AdapterListCollection {
		public AdapterInformation Default { get { return new AdapterInformation(); } }
	}

	public static class Manager {
		public static AdapterListCollection Adapters { get { return new AdapterListCollection(); } }

		public static Caps GetDeviceCaps(int adapter, DeviceType deviceType) {
			return new Caps();
		}
	}

	/// <summary>
	/// Renders into a back buffer the size of the control; Present copies it onto the control.
	/// </summary>
	public class Device : IDisposable {
		private Control renderWindow;
		internal Bitmap backBuffer;

		public Device(int adapter, DeviceType deviceType, Control renderWindow, CreateFlags behaviorFlags,
			params PresentParameters[] presentationParameters) {
			this.renderWindow = renderWindow;
			this.backBuffer = new Bitmap(Math.Max(1, renderWindow.ClientSize.Width),
				Math.Max(1, renderWindow.ClientSize.Height));
		}

		public void Clear(ClearFlags flags, Color color, float zdepth, int stencil) {
			if ((flags & ClearFlags.Target) != 0) {
				using (Graphics g = Graphics.FromImage(backBuffer)) {
					g.Clear(color);
				}
			}
		}

		public void BeginScene() {
		}

		public void EndScene() {
		}

		public void Present() {
			using (Graphics g = renderWindow.CreateGraphics()) {
				g.DrawImageUnscaled(backBuffer, 0, 0);
			}
		}

		public void Dispose() {
			backBuffer.Dispose();
		}
	}

	public class Font : IDisposable {
		private Device device;
		private System.Drawing.Font font;

		public Font(Device device, System.Drawing.Font font) {
			this.device = device;
			this.font = font;
		}

		/// <summary>
		/// Draws the text from the rectangle's top-left point, unclipped.
		/// </summary>
		public void DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color) {
			using (Graphics g = Graphics.FromImage(device.backBuffer))
			using (SolidBrush brush = new SolidBrush(color)) {
				g.DrawString(text, font, brush, rect.Left, rect.Top);
			}
		}

		public void Dispose() {
			device = null;
		}
	}
}
