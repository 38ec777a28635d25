using System;
using System.IO;
using System.Windows.Forms;
using FlashPlayerControlLibrary;

namespace FlashPlayerExample
{
    /// <summary>
    /// Usage: FlashPlayerExample.exe movie.swf: plays the movie in a form, looping at high quality.
    /// </summary>
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            form.Text = "Flash player";
            FlashPlayerControl player = new FlashPlayerControl();
            player.Dock = DockStyle.Fill;
            form.Controls.Add(player);
            form.Shown += delegate
            {
                using (Stream movie = File.OpenRead(args[0]))
                {
                    player.PutMovieFromStream(movie);
                }
                player.FlashProperty_Quality = 1;
                player.FlashProperty_Loop = 1;
                player.FlashMethod_Play();
                Console.WriteLine("Installed version: 0x{0:x8}", FlashPlayerControl.GetInstalledFlashVersion());
                Console.WriteLine("Using version: 0x{0:x8}", FlashPlayerControl.GetUsingFlashVersion());
                Console.WriteLine("Audio enabled: {0}", FlashPlayerControl.GetAudioEnabled());
            };
            Application.Run(form);
        }
    }
}
