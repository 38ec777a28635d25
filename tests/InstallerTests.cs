using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using Installer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class InstallerTests
    {
        const string Winlogon = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon";
        const string Run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";

        public InstallerTests()
        {
            // What the product's setup and Windows hold before InstallUtil runs.
            Registry.LocalMachine.DeleteSubKeyTree(@"Software\Vista", false);
            Registry.LocalMachine.DeleteSubKeyTree(Winlogon, false);
            Registry.LocalMachine.DeleteSubKeyTree(Run, false);
            Registry.LocalMachine.CreateSubKey(@"Software\Vista").SetValue("Path", "/opt/vista/");
            Registry.LocalMachine.CreateSubKey(Winlogon);
            Registry.LocalMachine.CreateSubKey(Run);
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        static object Value(string key, string name)
        {
            return Registry.LocalMachine.OpenSubKey(key).GetValue(name);
        }

        // Shows the dialog as Install does, lets the user act on it, then closes it.
        static void UseDialog(Action<Form> user)
        {
            frmProcess form = frmProcess.SingleTon();
            form.Shown += delegate
            {
                // A message box that opens meanwhile is answered at once.
                Timer answer = new Timer { Interval = 200 };
                answer.Tick += delegate
                {
                    foreach (Form open in new ArrayList(Application.OpenForms))
                        if (open != form) open.Close();
                };
                answer.Start();
                user(form);
                answer.Dispose();
                form.Close();
            };
            form.ShowDialog();
            form.Dispose();
        }

        static void Setup(Form form, string user, string pass, string confirm, string domain)
        {
            Find<CheckBox>(form, "chAutoLogin").Checked = true;
            Find<TextBox>(form, "txtUser").Text = user;
            Find<TextBox>(form, "txtPass").Text = pass;
            Find<TextBox>(form, "txtConfirm").Text = confirm;
            Find<TextBox>(form, "txtDomain").Text = domain;
            Find<Button>(form, "btnOk").PerformClick();
        }

        [Fact]
        public void InstallShowsTheDialogAndNextWritesDateAndVersion()
        {
            bool shown = false;
            frmProcess form = frmProcess.SingleTon();
            form.Shown += delegate
            {
                shown = true;
                form.BeginInvoke((MethodInvoker)delegate { Find<Button>(form, "btnNext").PerformClick(); });
            };

            new Installer1().Install(new Hashtable());

            Assert.True(shown);
            Assert.Equal(Convert.ToBase64String(Encoding.BigEndianUnicode.GetBytes("0")), Value(@"Software\Vista", "Version"));
            long date = long.Parse(Encoding.BigEndianUnicode.GetString(Convert.FromBase64String((string)Value(@"Software\Vista", "Date"))));
            Assert.InRange(DateTime.FromFileTime(date), DateTime.Now.AddMinutes(-5), DateTime.Now);
        }

        [Fact]
        public void SetupWritesTheAutoLoginDetails()
        {
            UseDialog(form => Setup(form, " ann ", "secret", "secret", "HOME"));

            Assert.Equal("ann", Value(Winlogon, "DefaultUserName"));
            Assert.Equal("secret", Value(Winlogon, "DefaultPassword"));
            Assert.Equal("HOME", Value(Winlogon, "DefaultDomainName"));
            Assert.Equal("1", Value(Winlogon, "AutoAdminLogon"));
        }

        [Theory]
        [InlineData("", "secret", "secret", "HOME")]
        [InlineData("ann", "secret", "secret", " ")]
        [InlineData("ann", "secret", "other", "HOME")]
        public void SetupWithIncompleteOrUnconfirmedDetailsWritesNothing(string user, string pass, string confirm, string domain)
        {
            UseDialog(form => Setup(form, user, pass, confirm, domain));

            Assert.Empty(Registry.LocalMachine.OpenSubKey(Winlogon).GetValueNames());
        }

        [Fact]
        public void SetupWithStartPlayerAutomaticallyAddsVistaAgentToRun()
        {
            UseDialog(delegate(Form form)
            {
                Find<CheckBox>(form, "chStartUp").Checked = true;
                Find<Button>(form, "btnOk").PerformClick();
            });

            Assert.Equal("/opt/vista/Vista.exe /play", Value(Run, "VistaAgent"));
        }

        // Setup leaves a DefaultPassword subkey beside the value; Windows' own auto-login setup doesn't.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UninstallRemovesTheEntriesAndTurnsAutoLoginOff(bool passwordSubKey)
        {
            Registry.LocalMachine.OpenSubKey(Run, true).SetValue("VistaAgent", "/opt/vista/Vista.exe /play");
            RegistryKey vista = Registry.LocalMachine.OpenSubKey(@"Software\Vista", true);
            vista.SetValue("Date", "x");
            vista.SetValue("Version", "x");
            RegistryKey winlogon = Registry.LocalMachine.OpenSubKey(Winlogon, true);
            if (passwordSubKey)
                winlogon.CreateSubKey("DefaultPassword");
            winlogon.SetValue("DefaultPassword", "secret");
            winlogon.SetValue("AutoAdminLogon", "1");

            new Installer1().Uninstall(null);

            Assert.Null(Value(Run, "VistaAgent"));
            Assert.Equal(new[] { "Path" }, Registry.LocalMachine.OpenSubKey(@"Software\Vista").GetValueNames());
            Assert.Null(Value(Winlogon, "DefaultPassword"));
            Assert.Equal("0", Value(Winlogon, "AutoAdminLogon"));
        }
    }
}
