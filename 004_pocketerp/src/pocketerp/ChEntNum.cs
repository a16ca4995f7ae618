/*
 * Lists the allowed document series from Form1.EntypList with the next number of each, and lets
 * the user set that number. IncaInit fills the list, saves the toolbar state and maps the Cancel
 * and OK buttons to this form. Change_Click stores the typed number minus one as ISSUENR. The list
 * rows are added in EntypList order, so a selected row index also picks the matching entry.
 * Closing restores the toolbar and re-enables the menu item that opened the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;

using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Αρίθμηση εντύπων
	/// </summary>
	public class ChEntNum : Form, IIncaForm
	{
		private System.Windows.Forms.Label Header;
		internal System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.TextBox Next;
		internal OpenNETCF.Windows.Forms.Button2 Change;
		internal OpenNETCF.Windows.Forms.Button2 Cancel;
		private FormHelper fh;
		/// <summary>
		/// The menu item that opened the form. It is enabled again when the form closes.
		/// </summary>
		private MenuItem m_sender;

		public ChEntNum(MenuItem m)
		{
			InitializeComponent();
			m_sender = m;
			fh = new FormHelper(this);
			Header.Text = m.Text;
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.Header = new System.Windows.Forms.Label();
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.Next = new System.Windows.Forms.TextBox();
			this.Change = new OpenNETCF.Windows.Forms.Button2();
			this.Cancel = new OpenNETCF.Windows.Forms.Button2();
			this.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.Header.Location = new System.Drawing.Point(8, 0);
			this.Header.Size = new System.Drawing.Size(208, 16);
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.FullRowSelect = true;
			this.lv.HideSelection = false;
			this.lv.Location = new System.Drawing.Point(8, 20);
			this.lv.Size = new System.Drawing.Size(208, 140);
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
			this.columnHeader1.Text = "Έντυπο";
			this.columnHeader1.Width = 150;
			this.columnHeader2.Text = "Επόμενο";
			this.columnHeader2.Width = 54;
			this.label1.Location = new System.Drawing.Point(8, 168);
			this.label1.Size = new System.Drawing.Size(72, 20);
			this.label1.Text = "Επόμενο";
			this.Next.Location = new System.Drawing.Point(80, 168);
			this.Next.Size = new System.Drawing.Size(136, 20);
			this.Change.BackColor = System.Drawing.SystemColors.Control;
			this.Change.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Change.Location = new System.Drawing.Point(8, 196);
			this.Change.Size = new System.Drawing.Size(72, 24);
			this.Change.Text = "Αλλαγή";
			this.Change.Click += new System.EventHandler(this.Change_Click);
			this.Cancel.BackColor = System.Drawing.SystemColors.Control;
			this.Cancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Cancel.Location = new System.Drawing.Point(144, 196);
			this.Cancel.Size = new System.Drawing.Size(72, 24);
			this.Cancel.Text = "Κλείσιμο";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			this.ClientSize = new System.Drawing.Size(232, 256);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.Change);
			this.Controls.Add(this.Next);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.Header);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ChEntNum_Closing);
		}
		#endregion

		public void IncaInit()
		{
			Form1 fm = FormHelper.MainForm;
			// οι σειρές του πωλητή με τον επόμενο αριθμό τους
			foreach (Form1.EntypAllowed ez in fm.EntypList)
			{
				ListViewItem it = new ListViewItem(ez.ToString());
				// num holds the last number issued and the column shows the next one: num 41 shows
				// 42.
				it.SubItems.Add((ez.num + 1).ToString());
				lv.Items.Add(it);
			}
			// The state is saved before the handlers are cleared so that PopState in
			// ChEntNum_Closing brings back the previous buttons.
			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool t = fm[BToolType.Cancel];
			t.Handler = new EventHandler(Cancel_Click);
			t.Enabled = true;

			t = fm[BToolType.OK];
			t.Handler = new EventHandler(Change_Click);
			t.Enabled = true;
		}

		private void lv_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lv.SelectedIndices.Count > 0)
				Next.Text = lv.Items[lv.SelectedIndices[0]].SubItems[1].Text;
		}

		private void Change_Click(object sender, EventArgs e)
		{
			if (lv.SelectedIndices.Count == 0) return;
			int i = lv.SelectedIndices[0], n;
			// Typing 42 stores 41. Empty, non-numeric or overflowing text, or 0, gives n below
			// zero and is rejected.
			try { n = int.Parse(Next.Text.Trim()) - 1; }
			catch { n = -1; }
			if (n < 0)
			{
				fh.ShowMsg("Λάθος αριθμός", FormHelper.MainForm.Text);
				return;
			}
			// ο επόμενος αριθμός είναι ISSUENR+1, όπως τον παίρνει το τιμολόγιο
			Form1.EntypAllowed ez = (Form1.EntypAllowed)FormHelper.MainForm.EntypList[i];
			SqlCeCommand cmd = FormHelper.MainForm.Sql.UpdateIssueNrCommand;
			// The command is shared through Sql, and clearing Transaction runs this update on its
			// own.
			cmd.Transaction = null;
			SqlCeParameterCollection p = cmd.Parameters;
			p["ISSUENR"].Value = n;
			p["DOCID"].Value = ez.docid;
			p["ISSUESEQ"].Value = ez.seq;
			try
			{
				// Memory and the list change only when exactly one row was updated, so a series
				// that matches no row stays as it was.
				if (cmd.ExecuteNonQuery() == 1)
				{
					ez.num = n;
					lv.Items[i].SubItems[1].Text = (n + 1).ToString();
				}
			}
			catch (Exception ex)
			{
				iFunc.ExcMessage(ex);
			}
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void ChEntNum_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			BTool.PopState();
			m_sender.Enabled = true;
		}
	}
}
