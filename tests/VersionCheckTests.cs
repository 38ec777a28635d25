using System.IO;
using Microsoft.Win32;
using PPViewVersion;
using Xunit;

namespace Tests
{
    public class VersionCheckTests
    {
        [Theory]
        [InlineData(null, true)]
        [InlineData("7.0", true)]
        [InlineData("8.0", false)]
        public void RunsTheSetupUnlessViewerVersion8IsInstalled(string version, bool runs)
        {
            Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\Office", false);
            if (version != null)
                Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Office\8.0\PowerPoint\Viewer\8.0").SetValue("Version", version);
            string setup = Path.GetTempFileName();
            File.WriteAllText(setup, "#!/bin/sh\ntouch \"$0.ran\"\n");
            File.Delete(setup + ".ran");
            System.Diagnostics.Process.Start("chmod", "+x " + setup).WaitForExit();

            VersionCheck.Main(setup);

            Assert.Equal(runs, File.Exists(setup + ".ran"));
        }

        [Fact]
        public void WithNoArgumentDoesNothing()
        {
            VersionCheck.Main();
        }
    }
}
