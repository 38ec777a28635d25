/*
 * Settings dialog shown during install through SingleTon. Setup applies whichever options are
 * checked: auto-login details written to Winlogon, a Run entry that starts Vista.exe /play at
 * logon, and an optional DirectX setup that blocks until dxsetup exits, then fills a progress bar.
 * Next registers Flash.ocx from the installer DLL's folder, runs Setup itself when that button is
 * disabled, then disposes the form, which ends ShowDialog and clears the shared instance.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.Resources;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Installer {

	public class frmProcess : System.Windows.Forms.Form {
		private System.ComponentModel.IContainer components ;
		private System.Windows.Forms.GroupBox grpDetails;
		private System.Windows.Forms.CheckBox chDirectX;
		private System.Windows.Forms.GroupBox grpAutoLogin;
		private System.Windows.Forms.TextBox txtUser;
		private System.Windows.Forms.TextBox txtDomain;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtConfirm;
		private System.Windows.Forms.TextBox txtPass;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.CheckBox chAutoLogin;
		private System.Windows.Forms.CheckBox chStartUp;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.ProgressBar pbarDetails;
		private System.Windows.Forms.Button btnNext;

		/// <summary>
		/// Shared instance; Dispose resets it to null so the next SingleTon call builds a new form.
		/// </summary>
		static frmProcess		FrmProcess = null;
		public static frmProcess SingleTon()
		{
			if (FrmProcess == null)
			{
				FrmProcess		= new frmProcess();
				// Controls are built here and not in a constructor, so a form created with new has
				// no controls.
				FrmProcess.InitializeComponent();
			}

			return FrmProcess;
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
						
			FrmProcess = null;
		}	
		
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager( typeof(frmProcess));
			this.grpDetails = new System.Windows.Forms.GroupBox();
			this.grpAutoLogin = new System.Windows.Forms.GroupBox();
			this.txtUser = new System.Windows.Forms.TextBox();
			this.txtDomain = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.txtConfirm = new System.Windows.Forms.TextBox();
			this.txtPass = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.chAutoLogin = new System.Windows.Forms.CheckBox();
			this.chStartUp = new System.Windows.Forms.CheckBox();
			this.chDirectX = new System.Windows.Forms.CheckBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.lblMessage = new System.Windows.Forms.Label();
			this.pbarDetails = new System.Windows.Forms.ProgressBar();
			this.btnNext = new System.Windows.Forms.Button();
			this.grpDetails.SuspendLayout();
			this.grpAutoLogin.SuspendLayout();
			this.SuspendLayout();
			// 
			// grpDetails
			// 
			this.grpDetails.Controls.Add(this.grpAutoLogin);
			this.grpDetails.Controls.Add(this.chAutoLogin);
			this.grpDetails.Controls.Add(this.chStartUp);
			this.grpDetails.Controls.Add(this.chDirectX);
			this.grpDetails.Location = new System.Drawing.Point(-8, 67);
			this.grpDetails.Name = "grpDetails";
			this.grpDetails.Size = new System.Drawing.Size(624, 253);
			this.grpDetails.TabIndex = 1;
			this.grpDetails.TabStop = false;
			this.grpDetails.Enter += new System.EventHandler(this.grpDetails_Enter);
			// 
			// grpAutoLogin
			// 
			this.grpAutoLogin.BackColor = System.Drawing.Color.Transparent;
			this.grpAutoLogin.Controls.Add(this.txtUser);
			this.grpAutoLogin.Controls.Add(this.txtDomain);
			this.grpAutoLogin.Controls.Add(this.label1);
			this.grpAutoLogin.Controls.Add(this.txtConfirm);
			this.grpAutoLogin.Controls.Add(this.txtPass);
			this.grpAutoLogin.Controls.Add(this.label4);
			this.grpAutoLogin.Controls.Add(this.label3);
			this.grpAutoLogin.Controls.Add(this.label2);
			this.grpAutoLogin.Enabled = false;
			this.grpAutoLogin.Location = new System.Drawing.Point(-5, 120);
			this.grpAutoLogin.Name = "grpAutoLogin";
			this.grpAutoLogin.Size = new System.Drawing.Size(653, 136);
			this.grpAutoLogin.TabIndex = 16;
			this.grpAutoLogin.TabStop = false;
			// 
			// txtUser
			// 
			this.txtUser.Location = new System.Drawing.Point(127, 20);
			this.txtUser.Name = "txtUser";
			this.txtUser.Size = new System.Drawing.Size(162, 20);
			this.txtUser.TabIndex = 4;
			this.txtUser.Text = "";
			// 
			// txtDomain
			// 
			this.txtDomain.Location = new System.Drawing.Point(127, 100);
			this.txtDomain.Name = "txtDomain";
			this.txtDomain.Size = new System.Drawing.Size(162, 20);
			this.txtDomain.TabIndex = 7;
			this.txtDomain.Text = "";
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(28, 102);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(43, 16);
			this.label1.TabIndex = 18;
			this.label1.Text = "Domain";
			// 
			// txtConfirm
			// 
			this.txtConfirm.Location = new System.Drawing.Point(127, 73);
			this.txtConfirm.Name = "txtConfirm";
			this.txtConfirm.PasswordChar = '*';
			this.txtConfirm.Size = new System.Drawing.Size(162, 20);
			this.txtConfirm.TabIndex = 6;
			this.txtConfirm.Text = "";
			// 
			// txtPass
			// 
			this.txtPass.Location = new System.Drawing.Point(127, 47);
			this.txtPass.Name = "txtPass";
			this.txtPass.PasswordChar = '*';
			this.txtPass.Size = new System.Drawing.Size(162, 20);
			this.txtPass.TabIndex = 5;
			this.txtPass.Text = "";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new System.Drawing.Point(28, 77);
			this.label4.Name = "label4";
			this.label4.TabIndex = 17;
			this.label4.Text = "Confirm Password ";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(28, 50);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(54, 16);
			this.label3.TabIndex = 14;
			this.label3.Text = "Password";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(28, 23);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(28, 16);
			this.label2.TabIndex = 13;
			this.label2.Text = "User";
			// 
			// chAutoLogin
			// 
			this.chAutoLogin.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chAutoLogin.Location = new System.Drawing.Point(24, 64);
			this.chAutoLogin.Name = "chAutoLogin";
			this.chAutoLogin.Size = new System.Drawing.Size(160, 16);
			this.chAutoLogin.TabIndex = 3;
			this.chAutoLogin.Text = "Windows auto login details.";
			this.chAutoLogin.CheckedChanged += new System.EventHandler(this.chAutoLogin_CheckedChanged);
			// 
			// chStartUp
			// 
			this.chStartUp.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chStartUp.Location = new System.Drawing.Point(24, 32);
			this.chStartUp.Name = "chStartUp";
			this.chStartUp.Size = new System.Drawing.Size(185, 16);
			this.chStartUp.TabIndex = 2;
			this.chStartUp.Text = "Start player automatically.";
			this.chStartUp.CheckedChanged += new System.EventHandler(this.chStartUp_CheckedChanged);
			// 
			// chDirectX
			// 
			this.chDirectX.Enabled = false;
			this.chDirectX.Location = new System.Drawing.Point(280, 24);
			this.chDirectX.Name = "chDirectX";
			this.chDirectX.Size = new System.Drawing.Size(152, 24);
			this.chDirectX.TabIndex = 0;
			this.chDirectX.Text = "Install Direct X 9.0.";
			this.chDirectX.Visible = false;
			this.chDirectX.CheckedChanged += new System.EventHandler(this.chDirectX_CheckedChanged);
			// 
			// btnOk
			// 
			this.btnOk.Enabled = false;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnOk.Location = new System.Drawing.Point(312, 328);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(77, 24);
			this.btnOk.TabIndex = 8;
			this.btnOk.Text = "&Setup";
			this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(-1, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(505, 72);
			this.pictureBox1.TabIndex = 22;
			this.pictureBox1.TabStop = false;
			// 
			// lblMessage
			// 
			this.lblMessage.BackColor = System.Drawing.Color.White;
			this.lblMessage.Font = new System.Drawing.Font("Microsoft Sans Serif", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.Location = new System.Drawing.Point(18, 15);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(360, 24);
			this.lblMessage.TabIndex = 23;
			this.lblMessage.Text = "Start up and Windows Login settings";
			// 
			// pbarDetails
			// 
			this.pbarDetails.Location = new System.Drawing.Point(0, 360);
			this.pbarDetails.Name = "pbarDetails";
			this.pbarDetails.Size = new System.Drawing.Size(496, 20);
			this.pbarDetails.Step = 20;
			this.pbarDetails.TabIndex = 24;
			// 
			// btnNext
			// 
			this.btnNext.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnNext.Location = new System.Drawing.Point(408, 328);
			this.btnNext.Name = "btnNext";
			this.btnNext.Size = new System.Drawing.Size(77, 24);
			this.btnNext.TabIndex = 25;
			this.btnNext.Text = "Next > ";
			this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
			// 
			// frmProcess
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(497, 383);
			this.Controls.Add(this.btnNext);
			this.Controls.Add(this.pbarDetails);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.grpDetails);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "frmProcess";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Vista SE-DSS";
			this.Load += new System.EventHandler(this.frmProcess_Load);
			this.grpDetails.ResumeLayout(false);
			this.grpAutoLogin.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void btnOk_Click(object sender, System.EventArgs e)
		{		
			try
			{
				// Invalid login input returns early and leaves both buttons as they were, so the
				// user can correct the fields and press Setup again.
				if (chAutoLogin.Checked)
				{
					if (!LoginInformation ())
					{
						return;
					}
					pbarDetails.Value += 10;
					// true disables Next while the remaining steps run; see EnNextButton.
					EnNextButton (true);
				}
				else
				{
					pbarDetails.Value += 10;
					EnNextButton (true);
				}

					
				if (chStartUp.Checked)
				{
					AutoStart();
				}
				bool bDirectXDone = true;
				if (chDirectX.Checked)
				{
					// A cancelled or failed DirectX run skips the progress fill below.
					if (InstallDirectX (GetDirectXpath()) == false)
						bDirectXDone = false;
				}
				if (bDirectXDone)
				{
					// Busy-counts, then adds 1 until 100, all on the UI thread; starting from 10
					// after the login step this takes 90 passes.
					while (pbarDetails.Value<100)
					{
						for (int count=0;count<21000000;count++){}               
						pbarDetails.Value+=1;
					}
				}
			
				// false re-enables Next, and the bar is reset to 0 for another run.
				EnNextButton (false);
				pbarDetails.Value = 0;
				btnNext.Focus ();
			}
			catch (Exception ee)
			{
				MessageBox.Show (ee.Message);
			}
		}

		private bool LoginInformation()
		{
			txtUser.Focus ();
			string userName	= txtUser.Text.Trim();
			string passWord	= txtPass.Text;
			string domainName	= txtDomain.Text.Trim();

			// Only user and domain must be non-blank; an empty password passes if the confirmation
			// is also empty.
			if (!validateEntry())
			{
				ShowErrMessage ("Please Enter Complete Information"); 
				return false;
			}

			// Exact comparison without trimming, so trailing spaces must match too.
			if (!(txtConfirm.Text.Equals (passWord)))
			{
				ShowErrMessage ("Please Enter Same Password "); 
				return false;
			}
			RegistryKey  winlogonKey =   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Winlogon",true);
			// Each CreateSubKey makes an empty subkey named like the value written next to it;
			// Uninstall deletes the DefaultPassword one.
			winlogonKey.CreateSubKey ("DefaultPassword").Close();
			winlogonKey.SetValue ("DefaultPassword",passWord);
			winlogonKey.CreateSubKey ("DefaultUserName").Close();
			winlogonKey.SetValue ("DefaultUserName",userName);
			winlogonKey.CreateSubKey ("AutoAdminLogon").Close();
			// AutoAdminLogon "1" together with DefaultUserName, DefaultPassword and
			// DefaultDomainName turns on Windows automatic logon; Uninstall sets it back to "0".
			winlogonKey.SetValue ("AutoAdminLogon","1");
			winlogonKey.SetValue ("DefaultDomainName",domainName);
			winlogonKey.Close ();
			
			return true;
		}

		private bool validateEntry()
		{		
			if(txtUser.Text.Trim().Length <= 0)
				return false;			

			if(txtDomain.Text.Trim().Length <= 0)
				return false;			

			return true;
		}

		#region  Private methods
		/// <summary>
		/// To Place Path Entry in Registry
		/// </summary>
		public void AutoStart()
		{
			string strVistaPath = null;
			RegistryKey vistaKey = Registry.LocalMachine.OpenSubKey(@"Software\Vista");
			// A missing Path value becomes an empty string; a missing Vista key makes this line
			// throw, and btnOk_Click reports the error.
			strVistaPath = Convert.ToString(vistaKey.GetValue("Path"));
			vistaKey.Close();
			//Place Vista Entry in Startup
			RegistryKey runKey =   Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",true);
			// No separator is added, so Path needs its trailing backslash, e.g. C:\Vista\ gives
			// C:\Vista\Vista.exe /play.
			runKey.SetValue ("VistaAgent",strVistaPath + "Vista.exe " + "/play");
			runKey.Close ();
		}
	
		#endregion

		#region  Directx && Vista installation methods
		private bool InstallDirectX(string strFilePath)
		{
			this.Refresh ();
			bool bResult = true;
			try 
			{
				// A cancelled file dialog passes null, which makes Process.Start throw and lands
				// in the catch.
				Process pStartDXSetup = Process.Start(strFilePath,"/installmanageddx /silent");
				pStartDXSetup.PriorityClass = ProcessPriorityClass.High;
				// Blocks until a running dxsetup process reports exit; the returned flag is not
				// used.
				IsProcessExists("dxsetup");
			}
			catch
			{
				ShowErrMessage ("Please provide a valid path.");
				bResult = false;
			}
			return bResult;
		}
				
		private string GetDirectXpath()
		{
			string strPath = null;
			OpenFileDialog pOpenFileDlg = new OpenFileDialog();
			pOpenFileDlg.FileName ="DxSetup.exe";
			pOpenFileDlg.Filter = "Executable file|*.exe";
			pOpenFileDlg.InitialDirectory="DirectX9.0c";
			
			if(pOpenFileDlg.ShowDialog ()== DialogResult.OK)
			{
				strPath =	pOpenFileDlg.FileName;
			}
			pOpenFileDlg.Dispose ();
			
			return strPath;
		}
		
		private void ShowErrMessage(string strMessage)
		{
			MessageBox.Show(null, strMessage, null, MessageBoxButtons.OK, MessageBoxIcon.Warning);
		}

		private void ShowMessage(string strMessage)
		{
			MessageBox.Show(null, strMessage, null,MessageBoxButtons.OK , MessageBoxIcon.Information);
		}

		private void EnNextButton(bool disable)
		{
			// The argument means disable: true turns Next off and false turns it on.
			if (disable == false)
				btnNext.Enabled = true;
			else if (disable == true)
				btnNext.Enabled = false;
		}

		private void EnSetupButton()
		{
			bool enable = false;
			if(chAutoLogin.Checked)
				enable = true;
			if(chDirectX.Checked)
				enable = true;
			if(chStartUp.Checked)
				enable = true;
			// Setup is enabled when any option is checked and Next is its opposite, so chosen
			// options must be applied before moving on.
			btnNext.Enabled = !enable;
			btnOk.Enabled = enable;
		}
		private bool IsProcessExists(string strProcessName)
		{
			this.Refresh ();

			bool flag = true;
			Process[] pProcess = Process.GetProcessesByName(strProcessName);
			flag = pProcess.Length > 0;
			// Polls with no wait until any process in the list has exited; when none is found at
			// the start, it returns false at once.
			while (flag)
			{
				foreach (Process pTempProcess in pProcess)
				{
					if (pTempProcess.HasExited == true)
						flag = false;
					
				}
			}
			return flag;
		}
		private void chAutoLogin_CheckedChanged(object sender, System.EventArgs e)
		{
			EnSetupButton();
			grpAutoLogin.Enabled = chAutoLogin.Checked; 
		}
		#endregion

		private void btnNext_Click(object sender, System.EventArgs e)
		{
			try
			{
				//regirser flash ocx
				string strOcxPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				// Cuts the assembly path just before installer.dll, ignoring case, to get its
				// folder; if the name is absent IndexOf gives -1 and Substring throws, which is
				// reported below.
				strOcxPath = strOcxPath.Substring(0,Assembly.GetExecutingAssembly().Location.IndexOf("installer.dll", StringComparison.OrdinalIgnoreCase));
				// Runs regsvr32 /s "folder\Flash.ocx" with no prompts; the two escapes are a space
				// and a double quote.
				Process prRegsvr32 = Process.Start("Regsvr32",@"/s" + '\x0020' + '\x0022' + strOcxPath + "Flash.ocx" + '\x0022');
				prRegsvr32.WaitForExit();
			}
			catch(System.Exception exp)
			{
				MessageBox.Show(exp.ToString());

			}
			// Setup is disabled only while no option is checked, so this runs its no-option path,
			// which just fills the progress bar; with options checked, Next stays disabled until
			// Setup has finished.
			if (btnOk.Enabled == false)
			{
				btnOk_Click(null,null);
			}
			
			// Disposing closes the dialog, returns control to Installer1.Install and clears the
			// shared instance.
			this.Dispose ();
		}

		private void frmProcess_Load(object sender, System.EventArgs e)
		{
		}

		private void chDirectX_CheckedChanged(object sender, System.EventArgs e)
		{
			EnSetupButton();
		}

		private void chStartUp_CheckedChanged(object sender, System.EventArgs e)
		{
			EnSetupButton();
		}

		private void grpDetails_Enter(object sender, System.EventArgs e)
		{
		}
	}
}
