/*
 * Lets the user choose a customer. Every change in Login calls FormHelper.SelectCustomer and shows
 * the resulting Form1.Customer. Enter searches while no customer is chosen and continues
 * otherwise. The Prev and Next buttons report Cancel or OK through fh.SetMainResult. IncaInit
 * saves the toolbar state and maps Cancel, OK and Find, and Closing restores that state.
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
	/// Επιλογή πελάτη (στάδιο 3)
	/// </summary>
	public class CustSelect : System.Windows.Forms.Form, IIncaForm
	{
		private FormHelper fh;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		internal IncaTextBox2 Login;
		internal OpenNETCF.Windows.Forms.Button2 Find;
		internal System.Windows.Forms.Label CustInfo;
		internal OpenNETCF.Windows.Forms.Button2 Next;
		internal OpenNETCF.Windows.Forms.Button2 Prev;

		public CustSelect()
		{
			InitializeComponent();
			fh = new FormHelper(this);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.Login = new IncaTextBox2();
			this.Find = new OpenNETCF.Windows.Forms.Button2();
			this.CustInfo = new System.Windows.Forms.Label();
			this.Next = new OpenNETCF.Windows.Forms.Button2();
			this.Prev = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Επιλογή πελάτη";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 36);
			this.label2.Size = new System.Drawing.Size(56, 20);
			this.label2.Text = "Πελάτης";
			// 
			// Login
			// 
			this.Login.InputStyle = IncaTextBoxInputStyle.Caps;
			this.Login.Location = new System.Drawing.Point(64, 36);
			this.Login.MaxLength = 20;
			this.Login.Name = "Login";
			this.Login.Size = new System.Drawing.Size(128, 20);
			this.Login.TabIndex = 0;
			this.Login.TextChanged += new System.EventHandler(this.CustomerChanged);
			this.Login.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Login_KeyPress);
			// 
			// Find
			// 
			this.Find.Location = new System.Drawing.Point(196, 36);
			this.Find.Name = "Find";
			this.Find.Size = new System.Drawing.Size(28, 20);
			this.Find.TabIndex = 1;
			this.Find.Text = "...";
			this.Find.Click += new System.EventHandler(this.Find_Click);
			// 
			// CustInfo
			// 
			this.CustInfo.Location = new System.Drawing.Point(8, 64);
			this.CustInfo.Size = new System.Drawing.Size(224, 132);
			// 
			// Next
			// 
			this.Next.Location = new System.Drawing.Point(144, 204);
			this.Next.Name = "Next";
			this.Next.Size = new System.Drawing.Size(72, 24);
			this.Next.TabIndex = 2;
			this.Next.Text = "Εντάξει";
			this.Next.Click += new System.EventHandler(this.Next_Click);
			// 
			// Prev
			// 
			this.Prev.Location = new System.Drawing.Point(32, 204);
			this.Prev.Name = "Prev";
			this.Prev.Size = new System.Drawing.Size(72, 24);
			this.Prev.TabIndex = 3;
			this.Prev.Text = "Πίσω";
			this.Prev.Click += new System.EventHandler(this.Prev_Click);
			// 
			// CustSelect
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.Prev);
			this.Controls.Add(this.Next);
			this.Controls.Add(this.CustInfo);
			this.Controls.Add(this.Find);
			this.Controls.Add(this.Login);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "CustSelect";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.CustSelect_Closing);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Ο κωδικός άλλαξε: ο πελάτης του γίνεται ο τρέχων (Form1.Customer)
		/// </summary>
		private void CustomerChanged(object sender, EventArgs e)
		{
			Form1 mf = FormHelper.MainForm;
			// This runs on every keystroke. A non-null result means a customer matched the code.
			if (FormHelper.SelectCustomer(mf, Login.Text.Trim()) != null)
				CustInfo.Text = mf.Customer.ToString();
			else
				CustInfo.Text = string.Empty;
		}

		private void Login_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				// A customer counts as chosen when Customer.Login is non-empty. Enter without one
				// opens the search.
				if (FormHelper.MainForm.Customer.Login.Length == 0)
					Find_Click(Find, EventArgs.Empty);
				else
					Next_Click(Next, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Αναζήτηση πελάτη κατά κωδικό, επωνυμία ή ΑΦΜ με ό,τι έχει γραφτεί
		/// </summary>
		private void Find_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.LoadSCust(Login);
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void Next_Click(object sender, EventArgs e)
		{
			// Continuing requires a chosen customer. Without one the user is warned and focus
			// returns to the code box.
			if (FormHelper.MainForm.Customer.Login.Length == 0)
			{
				fh.ShowMsg("Δεν έχετε επιλέξει πελάτη!", Text);
				Login.Focus();
			}
			else
				fh.SetMainResult(DialogResult.OK);
		}

		/// <summary>
		/// This pairs with BTool.PushState in IncaInit.
		/// </summary>
		private void CustSelect_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			BTool.PopState();
		}

		public void IncaInit()
		{
			Form1 mf = FormHelper.MainForm;
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool t = mf[BToolType.Cancel];
			t.Handler = new EventHandler(Prev_Click);
			t.Enabled = true;
			t = mf[BToolType.OK];
			t.Handler = new EventHandler(Next_Click);
			t.Enabled = true;
			t = mf[BToolType.Find];
			t.Handler = new EventHandler(Find_Click);
			t.Enabled = true;
			// Shows the details for any code already in the box when the form appears.
			CustomerChanged(Login, EventArgs.Empty);
			Login.Focus();
		}
	}
}
