using System;
using System.Drawing;
using System.Windows.Forms;
using D3DLibrary;

namespace ScrollerExample {
	/// <summary>
	/// Usage: ScrollerExample.exe "message": scrolls the message round and round across a PictureBox.
	/// </summary>
	class Program {
		[STAThread]
		static void Main(string[] args) {
			Form form = new Form();
			form.Text = "Scroller";
			form.ClientSize = new Size(400, 100);
			PictureBox box = new PictureBox();
			box.Dock = DockStyle.Fill;
			form.Controls.Add(box);

			DScroller scroller = new DScroller(box, new System.Drawing.Font("Verdana", 24, FontStyle.Bold, GraphicsUnit.Pixel),
				args.Length > 0 ? args[0] : "Hello", Color.Yellow, Color.Navy);
			scroller.ScrollDistance = 4;

			Timer timer = new Timer();
			timer.Interval = 30;
			timer.Tick += delegate {
				if (!scroller.moveText())
					scroller.resetPosition();
			};
			form.Shown += delegate {
				scroller.InitializeGraphics();
				timer.Start();
			};
			form.FormClosed += delegate {
				timer.Stop();
				scroller.closeDevice();
			};
			Application.Run(form);
		}
	}
}
