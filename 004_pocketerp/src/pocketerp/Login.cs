/*
 * The salesperson login step. IncaInit clears the toolbar, allows error messages and runs one
 * timer tick at once. The tick polls Form1.InitMsg every 100 ms: null means the database is still
 * opening, empty means it is ready, and any other text is an error passed to LoginError. Once it
 * is ready, empty fields are filled once from iFunc, and with AutoEntry and a non-empty ID the
 * login is submitted. Go hands off to Form1.OnGoButton, and Exit sets Result to No.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using com.bratanix;
using com.bratanix.IncaControls;

namespace pocketerp
{
	/// <summary>
	/// Είσοδος πωλητή (στάδιο 1)
	/// </summary>
	public class Login : System.Windows.Forms.Form, IIncaForm
	{
		private FormHelper fh;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		internal IncaTextBox2 OperatorID;
		internal System.Windows.Forms.TextBox Passwd;
		internal System.Windows.Forms.Label ErrorMsg;
		internal OpenNETCF.Windows.Forms.Button2 Go;
		internal OpenNETCF.Windows.Forms.Button2 Exit;
		private System.Windows.Forms.Timer timer1;
		private bool m_CanSetErrorMsg = false;
		private bool m_AutoDone = false;

		public Login()
		{
			InitializeComponent();
			fh = new FormHelper(this);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.OperatorID = new IncaTextBox2();
			this.Passwd = new System.Windows.Forms.TextBox();
			this.ErrorMsg = new System.Windows.Forms.Label();
			this.Go = new OpenNETCF.Windows.Forms.Button2();
			this.Exit = new OpenNETCF.Windows.Forms.Button2();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Είσοδος πωλητή";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(96, 20);
			this.label2.Text = "Κωδικός";
			// 
			// OperatorID
			// 
			this.OperatorID.InputStyle = IncaTextBoxInputStyle.Numeric;
			this.OperatorID.Location = new System.Drawing.Point(104, 40);
			this.OperatorID.MaxLength = 9;
			this.OperatorID.Name = "OperatorID";
			this.OperatorID.Size = new System.Drawing.Size(120, 20);
			this.OperatorID.TabIndex = 0;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 68);
			this.label3.Size = new System.Drawing.Size(96, 20);
			this.label3.Text = "Συνθηματικό";
			// 
			// Passwd
			// 
			this.Passwd.Location = new System.Drawing.Point(104, 68);
			this.Passwd.Name = "Passwd";
			this.Passwd.PasswordChar = '*';
			this.Passwd.Size = new System.Drawing.Size(120, 20);
			this.Passwd.TabIndex = 1;
			this.Passwd.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Passwd_KeyPress);
			// 
			// Go
			// 
			this.Go.Location = new System.Drawing.Point(136, 100);
			this.Go.Name = "Go";
			this.Go.Size = new System.Drawing.Size(88, 24);
			this.Go.TabIndex = 2;
			this.Go.Text = "Είσοδος";
			this.Go.Click += new System.EventHandler(this.Go_Click);
			// 
			// Exit
			// 
			this.Exit.Location = new System.Drawing.Point(8, 100);
			this.Exit.Name = "Exit";
			this.Exit.Size = new System.Drawing.Size(88, 24);
			this.Exit.TabIndex = 3;
			this.Exit.Text = "Έξοδος";
			this.Exit.Click += new System.EventHandler(this.Exit_Click);
			// 
			// ErrorMsg
			// 
			this.ErrorMsg.ForeColor = System.Drawing.Color.Red;
			this.ErrorMsg.Location = new System.Drawing.Point(8, 136);
			this.ErrorMsg.Size = new System.Drawing.Size(224, 64);
			this.ErrorMsg.Visible = false;
			// 
			// timer1
			// 
			this.timer1.Interval = 100;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Login
			// 
			this.Controls.Add(this.ErrorMsg);
			this.Controls.Add(this.Exit);
			this.Controls.Add(this.Go);
			this.Controls.Add(this.Passwd);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.OperatorID);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "Login";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Η φόρμα είναι έτοιμη να δείξει μηνύματα λάθους
		/// </summary>
		public bool CanSetErrorMsg
		{
			get { return m_CanSetErrorMsg; }
		}

		public void IncaInit()
		{
			BTool.ClearAllHandlers();
			m_CanSetErrorMsg = true;
			OperatorID.Focus();
			// The direct call checks readiness at once and starts the timer if the database is not
			// ready yet.
			timer1_Tick(null, EventArgs.Empty);
		}

		/// <summary>
		/// Περιμένει το άνοιγμα της βάσης· μετά συμπληρώνει (και με AutoEntry υποβάλλει) τα στοιχεία του config
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			string msg = FormHelper.MainForm.InitMsg;
			// The timer keeps running only while InitMsg is null, and Go is enabled only when
			// InitMsg is empty.
			timer1.Enabled = msg == null;
			Go.Enabled = msg != null && msg.Length == 0;
			if (msg == null)
				return;
			if (msg.Length != 0)
			{
				FormHelper.MainForm.LoginError = msg;
				return;
			}
			if (m_AutoDone)
				return;
			// The flag makes filling and auto-submit happen once, so later ticks never press Go
			// again.
			m_AutoDone = true;
			if (OperatorID.Text.Length == 0)
				OperatorID.Text = iFunc.UserName;
			if (Passwd.Text.Length == 0)
				Passwd.Text = iFunc.UserPassword;
			if (iFunc.AutoEntry && OperatorID.Text.Length != 0)
				Go_Click(Go, EventArgs.Empty);
		}

		private void Go_Click(object sender, EventArgs e)
		{
			// Clears the previous error before the new attempt.
			FormHelper.MainForm.LoginError = null;
			FormHelper.MainForm.OnGoButton(Go, true);
		}

		private void Passwd_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter submits only when Go is enabled, which means the database is ready.
			if (e.KeyChar == '\r' && Go.Enabled)
			{
				e.Handled = true;
				Go_Click(Go, EventArgs.Empty);
			}
		}

		private void Exit_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.Result = DialogResult.No;
		}
	}
}
