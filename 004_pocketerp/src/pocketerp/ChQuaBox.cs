/*
 * Asks for a new quantity. ShowBox shows the box over the main form, and IncaInit saves the
 * toolbar state and maps the OK and Cancel buttons. OK_Click stores the value in Result, then
 * closes through Cancel_Click, which restores the toolbar and closes the box. Only after that does
 * it call onSuccess, which can read Result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Αλλαγή ποσότητας (bubble): με «Εντάξει» η νέα ποσότητα στο Result και κλήση του onSuccess
	/// </summary>
	public class ChQuaBox : Form, IIncaBox
	{
		public decimal Result;
		private EventHandler onSuccess;
		private NumericUpDown Qua;
		private Button2 OK, Cancel;

		public ChQuaBox(EventHandler onSuccess, decimal qua)
		{
			this.onSuccess = onSuccess;
			Label l = new Label();
			l.Text = "Νέα ποσότητα";
			l.Location = new Point(8, 8);
			l.Size = new Size(160, 16);
			// A QuaDec of 0 selects integerUp. Any other value selects decimalUp.
			Qua = FormHelper.MainForm.QuaDec == 0 ? (NumericUpDown)new integerUp() : new decimalUp();
			Qua.Location = new Point(8, 28);
			Qua.Size = new Size(160, 22);
			// A negative starting quantity leaves the control's default. A larger one is capped at
			// Maximum, because setting Value above Maximum throws.
			if (qua >= 0) Qua.Value = Math.Min(qua, Qua.Maximum);
			OK = new Button2();
			OK.Text = "Εντάξει";
			OK.Location = new Point(8, 58);
			OK.Size = new Size(76, 24);
			OK.Click += new EventHandler(OK_Click);
			Cancel = new Button2();
			Cancel.Text = "Άκυρο";
			Cancel.Location = new Point(92, 58);
			Cancel.Size = new Size(76, 24);
			Cancel.Click += new EventHandler(Cancel_Click);
			Controls.Add(l);
			Controls.Add(Qua);
			Controls.Add(OK);
			Controls.Add(Cancel);
			Text = "Αλλαγή ποσότητας";
		}

		public void IncaInit()
		{
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool B = FormHelper.MainForm[BToolType.Ok];
			B.Handler = new EventHandler(OK_Click);
			B.Enabled = true;
			B = FormHelper.MainForm[BToolType.Cancel];
			B.Handler = new EventHandler(Cancel_Click);
			B.Enabled = true;
		}

		public void ShowBox()
		{
			FormHelper.ShowLikeBox(FormHelper.MainForm, this);
			Qua.Focus();
		}

		private void OK_Click(object sender, EventArgs e)
		{
			Result = Qua.Value;
			// The box is closed and the toolbar restored before the callback runs, so the callback
			// sees the caller's buttons.
			Cancel_Click(sender, e);
			if (onSuccess != null) onSuccess(this, EventArgs.Empty);
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			BTool.PopState();
			FormHelper.CloseBox();
		}
	}
}
