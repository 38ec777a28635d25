/*
 * Hooks into an install run. Install shows the settings form from frmProcess modally, and only
 * after the user closes it writes the install date and a version number under Software\Vista, each
 * stored as Base64 of its UTF-16 big-endian text. Uninstall undoes what the form and RegEntry
 * wrote: the startup Run value, the Vista values and the Winlogon auto-login password, and it sets
 * AutoAdminLogon back to 0.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using Microsoft.Win32;
using System.Windows.Forms;

namespace Installer
{
	/// <summary>
	/// RunInstaller(true) lets the install utility find and run this class.
	/// </summary>
	[RunInstaller(true)]
	public class Installer1 : System.Configuration.Install.Installer
	{
		private System.ComponentModel.Container components = null;

		public Installer1()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// This installer method gets called by the "Installer" service.
		/// </summary>
		/// <param name="stateSaver"></param>
		public override void Install(IDictionary stateSaver)
		{
			try
			{
				// ShowDialog blocks until the form disposes itself from its Next button, so
				// RegEntry runs after the user's choices are applied; any exception is rethrown
				// and fails the install.
				Installer.frmProcess pInstanceOfProcessFrm = Installer.frmProcess.SingleTon ();
				pInstanceOfProcessFrm.ShowDialog();

				RegEntry ();
			}
			catch(Exception )
			{
				throw;
			}
		}

		private void InfoMessage(string strMessage)
		{
			MessageBox.Show(null, strMessage, null, MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

		#region  Registry related methods
		public void RegEntry()
		{
			int version = 0;

			try 
			{
				// Opened writable; if the key does not exist OpenSubKey returns null and the first
				// SetValue throws, failing the install.
				RegistryKey vistaKey =   Registry.LocalMachine.OpenSubKey(@"Software\Vista",true);
				// installed date
				vistaKey.SetValue("Date",Encryption((System.DateTime.Now.ToFileTime()).ToString()));
				// version is always 0 here, so the stored text is "ADA=".
				vistaKey.SetValue("Version",Encryption(version.ToString()));
				vistaKey.Close();
			}
			catch { throw; }
		}
	
		/// <summary>
		/// Reversible encoding rather than encryption: the text's UTF-16 big-endian bytes in
		/// Base64, e.g. "0" gives bytes 00 30 and then "ADA=".
		/// </summary>
		private string Encryption (string strToEncrypt)
		{
			byte[]ba	= System.Text.Encoding.BigEndianUnicode.GetBytes(strToEncrypt);
			return Convert.ToBase64String(ba);
		}
		#endregion

		#region Uninstall
		public override void Uninstall(IDictionary savedState)
		{
			// Any failure is swallowed so uninstall still completes, but it skips every step after
			// the one that failed.
			try
			{
				// Remove Vista from Startup
				RegistryKey runKey =   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run" , true);
				RegistryKey vistaEntry = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Vista" , true);
				runKey.DeleteValue ("VistaAgent" , false);

				vistaEntry.DeleteValue ("Date" , false);
				vistaEntry.DeleteValue ("Version" , false);
				runKey.Close();
				vistaEntry.Close();
				// Remove default login entry

				RegistryKey winlogonKey =   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon",true);
				// LoginInformation created both a subkey and a value named DefaultPassword, so
				// both are removed; the false argument ignores ones that are already gone.
				winlogonKey.DeleteSubKey ("DefaultPassword", false);
				winlogonKey.DeleteValue ("DefaultPassword", false);
				winlogonKey.SetValue ("AutoAdminLogon","0");
				winlogonKey.Close ();
				
			}
			catch {}
		}
		#endregion
		#endregion

		private void InitializeComponent()
		{
			this.BeforeInstall += new System.Configuration.Install.InstallEventHandler(this.Installer1_BeforeInstall);
		}

		private void Installer1_BeforeInstall(object sender, System.Configuration.Install.InstallEventArgs e)
		{

		}
	}
}
