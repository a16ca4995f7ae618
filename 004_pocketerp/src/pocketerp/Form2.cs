/*
 * The main task choice. The Name of the checked radio button is stored in Form1.mainMenuSelection,
 * and Prev or Next set Form1.Result to Cancel or OK. IncaInit clears the toolbar handlers without
 * saving them first, maps Cancel and OK, syncs the selection and disables the input panel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Κύρια επιλογή εργασίας (στάδιο 2)
	/// </summary>
	public class Form2 : System.Windows.Forms.Form, IIncaForm
	{
		private FormHelper fh;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.RadioButton CustRadio;
		internal System.Windows.Forms.RadioButton plan;
		internal System.Windows.Forms.RadioButton Personal;
		internal System.Windows.Forms.RadioButton Inventory;
		internal OpenNETCF.Windows.Forms.Button2 Next;
		internal OpenNETCF.Windows.Forms.Button2 Prev;

		public Form2()
		{
			InitializeComponent();
			fh = new FormHelper(this);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.CustRadio = new System.Windows.Forms.RadioButton();
			this.plan = new System.Windows.Forms.RadioButton();
			this.Personal = new System.Windows.Forms.RadioButton();
			this.Inventory = new System.Windows.Forms.RadioButton();
			this.Next = new OpenNETCF.Windows.Forms.Button2();
			this.Prev = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Επιλογή εργασίας";
			// 
			// CustRadio
			// 
			this.CustRadio.Checked = true;
			this.CustRadio.Location = new System.Drawing.Point(16, 36);
			this.CustRadio.Name = "CustRadio";
			this.CustRadio.Size = new System.Drawing.Size(208, 20);
			this.CustRadio.TabIndex = 0;
			this.CustRadio.Text = "Πελάτες";
			this.CustRadio.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// plan
			// 
			this.plan.Location = new System.Drawing.Point(16, 60);
			this.plan.Name = "plan";
			this.plan.Size = new System.Drawing.Size(208, 20);
			this.plan.TabIndex = 1;
			this.plan.Text = "Πλάνο επισκέψεων";
			this.plan.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// Personal
			// 
			this.Personal.Location = new System.Drawing.Point(16, 84);
			this.Personal.Name = "Personal";
			this.Personal.Size = new System.Drawing.Size(208, 20);
			this.Personal.TabIndex = 2;
			this.Personal.Text = "Προσωπικά";
			this.Personal.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// Inventory
			// 
			this.Inventory.Location = new System.Drawing.Point(16, 108);
			this.Inventory.Name = "Inventory";
			this.Inventory.Size = new System.Drawing.Size(208, 20);
			this.Inventory.TabIndex = 3;
			this.Inventory.Text = "Απογραφή";
			this.Inventory.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
			// 
			// Next
			// 
			this.Next.Location = new System.Drawing.Point(144, 144);
			this.Next.Name = "Next";
			this.Next.Size = new System.Drawing.Size(72, 24);
			this.Next.TabIndex = 4;
			this.Next.Text = "Εντάξει";
			this.Next.Click += new System.EventHandler(this.Next_Click);
			// 
			// Prev
			// 
			this.Prev.Location = new System.Drawing.Point(32, 144);
			this.Prev.Name = "Prev";
			this.Prev.Size = new System.Drawing.Size(72, 24);
			this.Prev.TabIndex = 5;
			this.Prev.Text = "Πίσω";
			this.Prev.Click += new System.EventHandler(this.Prev_Click);
			// 
			// Form2
			// 
			this.Controls.Add(this.Prev);
			this.Controls.Add(this.Next);
			this.Controls.Add(this.Inventory);
			this.Controls.Add(this.Personal);
			this.Controls.Add(this.plan);
			this.Controls.Add(this.CustRadio);
			this.Controls.Add(this.label1);
			this.Name = "Form2";
			this.ResumeLayout(false);
		}

		private void radio_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton rb = sender as RadioButton;
			// The control's Name is the stored value, so renaming a radio button in the designer
			// changes what mainMenuSelection receives.
			if (rb.Checked)
				FormHelper.MainForm.mainMenuSelection = rb.Name;
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.Result = DialogResult.Cancel;
		}

		private void Next_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.Result = DialogResult.OK;
		}

		public void IncaInit()
		{
			Form1 mf = FormHelper.MainForm;
			BTool.ClearAllHandlers();
			BTool t = mf[BToolType.Cancel];
			t.Handler = new EventHandler(Prev_Click);
			t.Enabled = true;
			t = mf[BToolType.OK];
			t.Handler = new EventHandler(Next_Click);
			t.Enabled = true;
			// Only the checked button writes, so mainMenuSelection matches the radio button that
			// is already checked, CustRadio by default.
			foreach (RadioButton rb in new RadioButton[] { CustRadio, plan, Personal, Inventory })
				radio_CheckedChanged(rb, EventArgs.Empty);
			// Hides the on-screen keyboard on devices that have one.
			if (mf.HasSIP) mf.iP.Enabled = false;
		}
	}
}
