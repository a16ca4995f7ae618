/*
 * Asks for a date range and prints a document report for the agent, checking first that the range
 * holds any documents. kind 0 counts DOCID 2 and 7; any other kind counts DOCID 1 to 4 and 7. In
 * both cases, orders whose ID is stored as a cancelled ORD_CANCELED_ORDERID property are left out.
 * The toolbar is rebound in IncaInit and restored on closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;

using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Καταστάσεις πωλήσεων (0) και αποθήκης (1)
	/// </summary>
	public class Report1 : Form, IIncaForm
	{
		private System.Windows.Forms.Label Header;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		internal System.Windows.Forms.DateTimePicker From;
		internal System.Windows.Forms.DateTimePicker To;
		private OpenNETCF.Windows.Forms.Button2 Print;
		private FormHelper fh;
		private int kind;

		public Report1(string title, int kind)
		{
			InitializeComponent();
			Header.Text = title;
			this.kind = kind;
			fh = new FormHelper(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.Header = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.From = new System.Windows.Forms.DateTimePicker();
			this.To = new System.Windows.Forms.DateTimePicker();
			this.Print = new OpenNETCF.Windows.Forms.Button2();
			this.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.Header.Location = new System.Drawing.Point(8, 0);
			this.Header.Size = new System.Drawing.Size(208, 16);
			this.label1.Location = new System.Drawing.Point(8, 32);
			this.label1.Size = new System.Drawing.Size(64, 20);
			this.label1.Text = "Από";
			this.From.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.From.Location = new System.Drawing.Point(80, 32);
			this.From.Size = new System.Drawing.Size(136, 20);
			this.label2.Location = new System.Drawing.Point(8, 60);
			this.label2.Size = new System.Drawing.Size(64, 20);
			this.label2.Text = "Έως και";
			this.To.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.To.Location = new System.Drawing.Point(80, 60);
			this.To.Size = new System.Drawing.Size(136, 20);
			this.Print.BackColor = System.Drawing.SystemColors.Control;
			this.Print.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Print.Location = new System.Drawing.Point(80, 96);
			this.Print.Size = new System.Drawing.Size(80, 24);
			this.Print.Text = "Εκτύπωση";
			this.Print.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.Print.Click += new System.EventHandler(this.Print_Click);
			this.ClientSize = new System.Drawing.Size(232, 256);
			this.Controls.Add(this.Print);
			this.Controls.Add(this.To);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.From);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Header);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Report1_Closing);
		}
		#endregion

		public void IncaInit()
		{
			Form1 fm = FormHelper.MainForm;
			// Both pickers use the current culture's short date pattern.
			From.CustomFormat = To.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			From.Value = To.Value = DateTime.Today;
			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool t = fm[BToolType.Prev];
			t.Handler = new EventHandler(Prev_Click);
			t.Enabled = true;

			t = fm[BToolType.Print];
			t.Handler = new EventHandler(Print_Click);
			t.Enabled = true;
		}

		private void Print_Click(object sender, EventArgs e)
		{
			// τα παραστατικά του διαστήματος που δεν έχουν ακυρωθεί, όπως τα διαβάζει η εκτύπωση
			SqlCeCommand cmd = new SqlCeCommand(String.Format(@"SELECT COUNT(*) FROM ORDER_MAIN WHERE AGENTID=?
				AND LOGTIME BETWEEN ? AND ? AND ({0}) AND ORDERID NOT IN (SELECT CONVERT(INT,PVALUE)
				FROM ORDER_PROP WHERE PNAME='ORD_CANCELED_ORDERID')",
				kind == 0 ? "DOCID=2 OR DOCID=7" : "DOCID>=1 AND DOCID<=4 OR DOCID=7"), iFunc.DB);
			// Parameters are positional, so they must be added in the order AGENTID, FROM, TO,
			// matching the question marks.
			SqlCeParameterCollection pc = cmd.Parameters;
			pc.Add("AGENTID", FormHelper.MainForm.AgentID);
			pc.Add("FROM", From.Value.Date);
			// Extends the end date to 23:59:59 so documents on the last chosen day are included.
			pc.Add("TO", To.Value.Date + new TimeSpan(23, 59, 59));
			try
			{
				// With no matching documents only a message is shown and nothing is printed.
				if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
					fh.ShowMsg("Δεν υπάρχουν παραστατικά στο διάστημα αυτό", FormHelper.MainForm.Text);
				else
					Printer.print_report(FormHelper.MainForm, kind, From.Value.Date, To.Value.Date);
			}
			catch (Exception ex)
			{
				iFunc.ExcMessage(ex);
			}
			finally
			{
				cmd.Dispose();
			}
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void Report1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Restores the toolbar state pushed in IncaInit.
			BTool.PopState();
		}
	}
}
