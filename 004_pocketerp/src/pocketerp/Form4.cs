/*
 * Lets the user pick one of six customer-information reports with radio buttons. Each checked
 * button writes its tag and caption into the main form's level-2 menu selection fields. Back and
 * OK, on the form or through the main toolbar's Record3 and Record4 tools, set the main form's
 * Result to Cancel or OK. IncaInit saves the toolbar state with PushState, and Form4_Closing
 * restores it with PopState, so the two must stay paired.
 */
using System;

namespace pocketerp {
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using OpenNETCF.Diagnostics;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;
using com.bratanix;

public class Form4 : System.Windows.Forms.Form, IIncaForm
	{
		private FormHelper fh;
		internal System.Windows.Forms.RadioButton stockon_grp;
		internal System.Windows.Forms.RadioButton stockon;
		internal System.Windows.Forms.RadioButton account;
		private OpenNETCF.Windows.Forms.Button2 Next;
		private OpenNETCF.Windows.Forms.Button2 Prev;
		private System.Windows.Forms.Label label2;
		internal System.Windows.Forms.RadioButton orders;
		internal System.Windows.Forms.RadioButton receipts;
		internal System.Windows.Forms.RadioButton stockon_cmp;

		public Form4()
		{
			InitializeComponent();
			fh = new FormHelper(this);
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
		}
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Form4));
			this.label2 = new System.Windows.Forms.Label();
			this.stockon_grp = new System.Windows.Forms.RadioButton();
			this.stockon = new System.Windows.Forms.RadioButton();
			this.account = new System.Windows.Forms.RadioButton();
			this.Next = new OpenNETCF.Windows.Forms.Button2();
			this.Prev = new OpenNETCF.Windows.Forms.Button2();
			this.orders = new System.Windows.Forms.RadioButton();
			this.receipts = new System.Windows.Forms.RadioButton();
			this.stockon_cmp = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(9, 0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(224, 20);
			this.label2.Text = "Πληροφορίες πελάτη";
			// 
			// stockon_grp
			// 
			this.stockon_grp.Location = new System.Drawing.Point(13, 116);
			this.stockon_grp.Name = "stockon_grp";
			this.stockon_grp.Size = new System.Drawing.Size(216, 20);
			this.stockon_grp.TabIndex = 4;
			this.stockon_grp.Text = "Είδη ανά πελάτη συγκεντρωτικά";
			this.stockon_grp.Click += new System.EventHandler(this.radio_CheckedChanged);
			this.stockon_grp.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// stockon
			// 
			this.stockon.Location = new System.Drawing.Point(13, 93);
			this.stockon.Name = "stockon";
			this.stockon.Size = new System.Drawing.Size(216, 20);
			this.stockon.TabIndex = 5;
			this.stockon.Text = "Είδη ανά πελάτη";
			this.stockon.Click += new System.EventHandler(this.radio_CheckedChanged);
			this.stockon.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// account
			// 
			this.account.Checked = true;
			this.account.Location = new System.Drawing.Point(13, 70);
			this.account.Name = "account";
			this.account.Size = new System.Drawing.Size(216, 20);
			this.account.TabIndex = 6;
			this.account.Text = "Καρτέλα λογιστικής";
			this.account.Click += new System.EventHandler(this.radio_CheckedChanged);
			this.account.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// Next
			// 
			this.Next.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Next.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Next.Image = ((System.Drawing.Image)(resources.GetObject("Next.Image")));
			this.Next.ImageIndex = -1;
			this.Next.ImageList = null;
			this.Next.Location = new System.Drawing.Point(144, 169);
			this.Next.Name = "Next";
			this.Next.Size = new System.Drawing.Size(72, 24);
			this.Next.TabIndex = 2;
			this.Next.Text = "Εντάξει";
			this.Next.Click += new System.EventHandler(this.Next_Click);
			// 
			// Prev
			// 
			this.Prev.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Prev.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Prev.Image = ((System.Drawing.Image)(resources.GetObject("Prev.Image")));
			this.Prev.ImageIndex = -1;
			this.Prev.ImageList = null;
			this.Prev.Location = new System.Drawing.Point(32, 169);
			this.Prev.Name = "Prev";
			this.Prev.Size = new System.Drawing.Size(72, 24);
			this.Prev.TabIndex = 3;
			this.Prev.Text = "Πίσω";
			this.Prev.Click += new System.EventHandler(this.Prev_Click);
			// 
			// orders
			// 
			this.orders.Location = new System.Drawing.Point(13, 24);
			this.orders.Name = "orders";
			this.orders.Size = new System.Drawing.Size(216, 20);
			this.orders.TabIndex = 1;
			this.orders.Text = "Παραγγελίες/Τιμολογήσεις";
			this.orders.Click += new System.EventHandler(this.radio_CheckedChanged);
			this.orders.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// receipts
			// 
			this.receipts.Location = new System.Drawing.Point(13, 47);
			this.receipts.Name = "receipts";
			this.receipts.Size = new System.Drawing.Size(216, 20);
			this.receipts.TabIndex = 0;
			this.receipts.Text = "Εισπράξεις";
			this.receipts.Click += new System.EventHandler(this.radio_CheckedChanged);
			this.receipts.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// stockon_cmp
			// 
			this.stockon_cmp.Location = new System.Drawing.Point(13, 139);
			this.stockon_cmp.Name = "stockon_cmp1";
			this.stockon_cmp.Size = new System.Drawing.Size(216, 20);
			this.stockon_cmp.TabIndex = 8;
			this.stockon_cmp.Text = "Είδη ανά πελάτη ανά χρήση";
			this.stockon_cmp.Click += new System.EventHandler(this.radio_CheckedChanged);
			this.stockon_cmp.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// Form4
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(242, 288);
			this.Controls.Add(this.stockon_cmp);
			this.Controls.Add(this.receipts);
			this.Controls.Add(this.orders);
			this.Controls.Add(this.Next);
			this.Controls.Add(this.Prev);
			this.Controls.Add(this.stockon_grp);
			this.Controls.Add(this.stockon);
			this.Controls.Add(this.account);
			this.Controls.Add(this.label2);
			this.Name = "Form4";
			this.Text = "Form4";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Form4_Closing);
			this.ResumeLayout(false);
		}
		#region reports
		private void radio_CheckedChanged(object sender, System.EventArgs e) {
			this.SyncRadioChecked(sender as System.Windows.Forms.RadioButton);
		}
		/// <summary>
		/// Only a button that is now checked publishes its selection; the unchecking event from the
		/// previous button is ignored. Click and CheckedChanged both route here, so one selection
		/// may be written twice with the same values.
		/// </summary>
		private void SyncRadioChecked(RadioButton rb) {
			string tag = null;
			bool changed = false;
			if (rb.Checked) {
				if (rb == this.orders) tag = "orders";
				else if (rb == this.receipts) tag = "receipts";
				else if (rb == this.account) tag = "account";
				else if (rb == this.stockon) tag = "stockon";
				else if (rb == this.stockon_grp) tag = "stockon_grp";
				else if (rb == this.stockon_cmp) tag = "stockon_cmp";
				changed = true;
			}
			if (changed) {
				// The tag is the fixed key for the chosen report, and the description is the
				// button's visible text.
				FormHelper.MainForm.level2MenuSelection = tag;
				FormHelper.MainForm.level2MenuSelectionDesc = rb.Text;
			}
		}
		private void Prev_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.Result = DialogResult.Cancel;
		}
		private void Next_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.Result = DialogResult.OK;
		}
		#endregion
		private void Form4_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			BTool.PopState();
		}
		#region Incacontrols implementations
		public void IncaInit()
		{
			Form1 mf = FormHelper.MainForm;
			this.Prev.ImageAlign = ContentAlignment2.MiddleLeft;
			this.Next.ImageAlign = ContentAlignment2.MiddleRight;
			// Saves the current toolbar before clearing its handlers, so Form4_Closing can restore
			// it.
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool t = mf[BToolType.Record3];
			t.Handler = this.Prev_Click;
			t.Enabled = true;
			t = mf[BToolType.Record4];
			t.Handler = this.Next_Click;
			t.Enabled = true;
			// Account is checked by default, so this publishes "account" as the initial selection.
			// The later calls only overwrite it if their button is already checked.
			this.SyncRadioChecked(this.account);
			this.SyncRadioChecked(this.stockon);
			this.SyncRadioChecked(this.stockon_grp);
			this.SyncRadioChecked(this.stockon_cmp);
			if (FormHelper.MainForm.HasSIP) FormHelper.MainForm.iP.Enabled = false;
		}
		#endregion
	}
}
