/*
 * Records a payment from the current customer in cash and cheques. IncaInit fills in the customer,
 * the balance and the receipt number, and rebinds the main form's toolbar buttons after pushing
 * their state, which Receipt_Closing pops again. Each cheque is checked and kept as a ListView row
 * whose Tag holds number, bank, amount and due date, and the shown total is recomputed on every
 * change. OK_Click validates the input, then UpdateFiles writes the payment row, the cheque lines
 * and the next series number in one transaction; only after that succeeds does it try to send and
 * print.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using OpenNETCF.Drawing;

using com.bratanix;
using com.bratanix.IncaControls;

namespace pocketerp
{
	/// <summary>
	/// Είσπραξη από πελάτη: μετρητά και επιταγές, στη σειρά απόδειξης που επιλέχθηκε (ή χειρόγραφη)
	/// </summary>
	public class Receipt : Form, IIncaForm
	{
		private FormHelper fh;
		private System.Windows.Forms.Label Header;
		private System.Windows.Forms.Label Customer;
		private System.Windows.Forms.Label label1;
		internal System.Windows.Forms.Label Balance;
		private System.Windows.Forms.Label label2;
		internal IncaTextBox2 Number;
		private System.Windows.Forms.Label label3;
		internal IncaTextBox2 Cash;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		internal IncaTextBox2 DraftNr;
		internal IncaTextBox2 Bank;
		internal IncaTextBox2 ChAmount;
		private System.Windows.Forms.Label label7;
		internal System.Windows.Forms.DateTimePicker Due;
		internal OpenNETCF.Windows.Forms.Button2 AddCheque;
		internal System.Windows.Forms.ListView Cheques;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem DropCheque;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label Total;
		internal OpenNETCF.Windows.Forms.Button2 OK;
		internal OpenNETCF.Windows.Forms.Button2 Cancel;

		/// <summary>
		/// Customer account, used as G11ACC both when reading the balance and when writing the
		/// payment row.
		/// </summary>
		private string login;
		/// <summary>
		/// Selected receipt series; null means the user types the number by hand.
		/// </summary>
		private Form1.EntypAllowed entypon;

		public Receipt(string login)
		{
			InitializeComponent();
			fh = new FormHelper(this);
			this.login = login;
			Due.Value = DateTime.Today;
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.Header = new System.Windows.Forms.Label();
			this.Customer = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.Balance = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.Number = new com.bratanix.IncaControls.IncaTextBox2();
			this.label3 = new System.Windows.Forms.Label();
			this.Cash = new com.bratanix.IncaControls.IncaTextBox2();
			this.label4 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.DraftNr = new com.bratanix.IncaControls.IncaTextBox2();
			this.Bank = new com.bratanix.IncaControls.IncaTextBox2();
			this.ChAmount = new com.bratanix.IncaControls.IncaTextBox2();
			this.label7 = new System.Windows.Forms.Label();
			this.Due = new System.Windows.Forms.DateTimePicker();
			this.AddCheque = new OpenNETCF.Windows.Forms.Button2();
			this.Cheques = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.DropCheque = new System.Windows.Forms.MenuItem();
			this.label8 = new System.Windows.Forms.Label();
			this.Total = new System.Windows.Forms.Label();
			this.OK = new OpenNETCF.Windows.Forms.Button2();
			this.Cancel = new OpenNETCF.Windows.Forms.Button2();
			this.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.Header.Location = new System.Drawing.Point(8, 0);
			this.Header.Size = new System.Drawing.Size(56, 16);
			this.Header.Text = "Είσπραξη";
			this.Customer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.Customer.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.Customer.Location = new System.Drawing.Point(64, 0);
			this.Customer.Size = new System.Drawing.Size(152, 16);
			this.label1.Location = new System.Drawing.Point(8, 20);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "Υπόλοιπο";
			this.Balance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.Balance.Location = new System.Drawing.Point(72, 20);
			this.Balance.Size = new System.Drawing.Size(144, 16);
			this.label2.Location = new System.Drawing.Point(8, 40);
			this.label2.Size = new System.Drawing.Size(64, 16);
			this.label2.Text = "Απόδειξη";
			this.Number.Location = new System.Drawing.Point(72, 38);
			this.Number.MaxLength = 20;
			this.Number.Size = new System.Drawing.Size(144, 20);
			this.Number.Text = "";
			this.label3.Location = new System.Drawing.Point(8, 62);
			this.label3.Size = new System.Drawing.Size(64, 16);
			this.label3.Text = "Μετρητά";
			this.Cash.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.NumericDecimal;
			this.Cash.Location = new System.Drawing.Point(72, 60);
			this.Cash.Size = new System.Drawing.Size(80, 20);
			this.Cash.Text = "";
			this.Cash.TextChanged += new System.EventHandler(this.Cash_TextChanged);
			this.label4.Location = new System.Drawing.Point(8, 82);
			this.label4.Size = new System.Drawing.Size(64, 16);
			this.label4.Text = "Επιταγή";
			this.label5.Location = new System.Drawing.Point(72, 82);
			this.label5.Size = new System.Drawing.Size(80, 16);
			this.label5.Text = "Τράπεζα";
			this.label6.Location = new System.Drawing.Point(156, 82);
			this.label6.Size = new System.Drawing.Size(60, 16);
			this.label6.Text = "Ποσό";
			this.DraftNr.Location = new System.Drawing.Point(8, 98);
			this.DraftNr.MaxLength = 20;
			this.DraftNr.Size = new System.Drawing.Size(60, 20);
			this.DraftNr.Text = "";
			this.Bank.Location = new System.Drawing.Point(72, 98);
			this.Bank.MaxLength = 50;
			this.Bank.Size = new System.Drawing.Size(80, 20);
			this.Bank.Text = "";
			this.ChAmount.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.NumericDecimal;
			this.ChAmount.Location = new System.Drawing.Point(156, 98);
			this.ChAmount.Size = new System.Drawing.Size(60, 20);
			this.ChAmount.Text = "";
			this.label7.Location = new System.Drawing.Point(8, 122);
			this.label7.Size = new System.Drawing.Size(36, 16);
			this.label7.Text = "Λήξη";
			this.Due.CustomFormat = "dd-MM-yyyy";
			this.Due.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.Due.Location = new System.Drawing.Point(44, 120);
			this.Due.Size = new System.Drawing.Size(96, 20);
			this.AddCheque.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.AddCheque.Location = new System.Drawing.Point(144, 120);
			this.AddCheque.Size = new System.Drawing.Size(72, 20);
			this.AddCheque.Text = "Προσθήκη";
			this.AddCheque.Click += new System.EventHandler(this.AddCheque_Click);
			this.Cheques.Columns.Add(this.columnHeader1);
			this.Cheques.Columns.Add(this.columnHeader2);
			this.Cheques.Columns.Add(this.columnHeader3);
			this.Cheques.Columns.Add(this.columnHeader4);
			this.Cheques.ContextMenu = this.contextMenu1;
			this.Cheques.FullRowSelect = true;
			this.Cheques.Location = new System.Drawing.Point(8, 144);
			this.Cheques.Size = new System.Drawing.Size(208, 48);
			this.Cheques.View = System.Windows.Forms.View.Details;
			this.Cheques.SelectedIndexChanged += new System.EventHandler(this.Cheques_SelectedIndexChanged);
			this.columnHeader1.Text = "Αριθμός";
			this.columnHeader1.Width = 46;
			this.columnHeader2.Text = "Τράπεζα";
			this.columnHeader2.Width = 50;
			this.columnHeader3.Text = "Ποσό";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader3.Width = 48;
			this.columnHeader4.Text = "Λήξη";
			this.columnHeader4.Width = 56;
			this.contextMenu1.MenuItems.Add(this.DropCheque);
			this.DropCheque.Enabled = false;
			this.DropCheque.Text = "Διαγραφή";
			this.DropCheque.Click += new System.EventHandler(this.DropCheque_Click);
			this.label8.Location = new System.Drawing.Point(8, 194);
			this.label8.Size = new System.Drawing.Size(64, 16);
			this.label8.Text = "Σύνολο";
			this.Total.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.Total.Location = new System.Drawing.Point(72, 194);
			this.Total.Size = new System.Drawing.Size(144, 16);
			this.OK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.OK.Location = new System.Drawing.Point(8, 210);
			this.OK.Size = new System.Drawing.Size(72, 24);
			this.OK.Text = "Εντάξει";
			this.OK.Click += new System.EventHandler(this.OK_Click);
			this.Cancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Cancel.Location = new System.Drawing.Point(144, 210);
			this.Cancel.Size = new System.Drawing.Size(72, 24);
			this.Cancel.Text = "Άκυρο";
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			this.ClientSize = new System.Drawing.Size(234, 264);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.Total);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.Cheques);
			this.Controls.Add(this.AddCheque);
			this.Controls.Add(this.Due);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.ChAmount);
			this.Controls.Add(this.Bank);
			this.Controls.Add(this.DraftNr);
			this.Controls.Add(this.label6);
			this.Controls.Add(this.label5);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.Cash);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.Number);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.Balance);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.Customer);
			this.Controls.Add(this.Header);
			this.Text = "Είσπραξη";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Receipt_Closing);
		}
		#endregion

		public void IncaInit()
		{
			Form1 F = FormHelper.MainForm;

			Customer.Text = F.Customer.Company;
			entypon = F.SelectedReceipt;
			// With a series, the number is its prefix plus the next counter value, e.g. seq "A"
			// with num 41 gives "A42". It is read-only so it matches the counter that UpdateFiles
			// writes back.
			if (entypon != null)
			{
				Number.Text = entypon.seq + (entypon.num + 1).ToString();
				Number.ReadOnly = true;
			}
			OK.TextAlign = Cancel.TextAlign = AddCheque.TextAlign = ContentAlignment2.MiddleCenter;

			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool TB = F[BToolType.Red];
			TB.Handler = new EventHandler(this.Cancel_Click);
			TB.Enabled = true;

			TB = F[BToolType.Green];
			TB.Handler = new EventHandler(this.OK_Click);
			TB.Enabled = true;

			// Stays disabled until a cheque row is selected; Cheques_SelectedIndexChanged enables
			// it.
			TB = F[BToolType.Delete];
			TB.Handler = new EventHandler(this.DropCheque_Click);
			TB.Enabled = false;

			// Rows with G11FDC 0 add and rows with G11FDC 1 subtract, e.g. 100 and 30 give 70. Any
			// database error leaves the balance at 0 rather than blocking the form.
			decimal bal = 0M;
			try
			{
				SqlCeCommand cmd = new SqlCeCommand(@"SELECT SUM(CASE G11FDC WHEN 0 THEN G11VAL WHEN 1 THEN -G11VAL ELSE 0 END)
					FROM G1100 WHERE AGENTID=? AND G11CAT=1 AND G11ACC=?", iFunc.DB);
				cmd.Parameters.Add("AGENTID", SqlDbType.Int).Value = F.AgentID;
				cmd.Parameters.Add("G11ACC", SqlDbType.NVarChar).Value = login;
				object o = cmd.ExecuteScalar();
				cmd.Dispose();
				if (o != null && o != DBNull.Value)
					bal = Convert.ToDecimal(o);
			}
			catch {}
			// Shown without sign; the suffix alone tells a negative sum from a zero or positive
			// one.
			Balance.Text = Math.Abs(bal).ToString(iFunc.CurrFormat) + (bal < 0 ? " Π" : " Χ");
			UpdateTotal();
		}

		#region cheques
		// μια επιταγή: αριθμός, τράπεζα, ποσό, λήξη
		private bool AddPendingCheque()
		{
			decimal amount;
			// Returns false through Error, which shows the message and focuses the field to fix.
			// An empty amount parses as 0 and is rejected as not positive.
			if (DraftNr.Text.Trim().Length == 0)
				return Error("Δώστε τον αριθμό της επιταγής", DraftNr);
			if (Bank.Text.Trim().Length == 0)
				return Error("Δώστε την τράπεζα της επιταγής", Bank);
			if (!ParseAmount(ChAmount.Text, out amount) || amount <= 0M)
				return Error("Το ποσό της επιταγής πρέπει να είναι θετικό", ChAmount);

			object[] ch = new object[] { DraftNr.Text.Trim(), Bank.Text.Trim(), amount, Due.Value.Date };
			ListViewItem li = new ListViewItem(new string[] { (string)ch[0], (string)ch[1],
				amount.ToString(iFunc.PriceFormat), ((DateTime)ch[3]).ToString("dd/MM/yy") });
			li.Tag = ch;
			Cheques.Items.Add(li);
			DraftNr.Text = Bank.Text = ChAmount.Text = string.Empty;
			UpdateTotal();
			return true;
		}

		/// <summary>
		/// True when any cheque field has text, so OK_Click can add a cheque the user typed but did
		/// not add.
		/// </summary>
		private bool PendingCheque
		{
			get { return DraftNr.Text.Trim().Length != 0 || Bank.Text.Trim().Length != 0 || ChAmount.Text.Trim().Length != 0; }
		}

		private void AddCheque_Click(object sender, EventArgs e)
		{
			if (AddPendingCheque())
				DraftNr.Focus();
		}

		private void DropCheque_Click(object sender, EventArgs e)
		{
			// Removes from the last selected index down, so each removal does not shift the
			// positions of those still to be removed.
			for (int i = Cheques.SelectedIndices.Count - 1; i >= 0; i--)
				Cheques.Items.RemoveAt(Cheques.SelectedIndices[i]);
			UpdateTotal();
		}

		private void Cheques_SelectedIndexChanged(object sender, EventArgs e)
		{
			FormHelper.MainForm[BToolType.Delete].Enabled = DropCheque.Enabled = Cheques.SelectedIndices.Count > 0;
		}
		#endregion

		/// <summary>
		/// Empty text counts as a valid 0; other text must parse as a decimal under the current
		/// culture.
		/// </summary>
		private static bool ParseAmount(string s, out decimal d)
		{
			s = s.Trim();
			d = 0M;
			return s.Length == 0 || decimal.TryParse(s, out d);
		}

		private bool Error(string msg, Control c)
		{
			fh.ShowMsg(msg, FormHelper.MainForm.Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
			if (c != null) c.Focus();
			return false;
		}

		private decimal ChequesTotal
		{
			get
			{
				decimal t = 0M;
				foreach (ListViewItem li in Cheques.Items)
					t += (decimal)((object[])li.Tag)[2];
				return t;
			}
		}

		private void UpdateTotal()
		{
			decimal cash;
			// Unparsable cash counts as 0 here for display only; OK_Click rejects it.
			if (!ParseAmount(Cash.Text, out cash)) cash = 0M;
			Total.Text = (cash + ChequesTotal).ToString(iFunc.CurrFormat);
		}

		private void Cash_TextChanged(object sender, EventArgs e)
		{
			UpdateTotal();
		}

		private void OK_Click(object sender, EventArgs e)
		{
			decimal cash, total;
			string number = Number.Text.Trim();

			if (number.Length == 0)
			{
				Error("Δώστε τον αριθμό της απόδειξης", Number);
				return;
			}
			// A half-typed cheque is added before totals are checked; if it is invalid the whole
			// save stops.
			if (PendingCheque && !AddPendingCheque())
				return;
			if (!ParseAmount(Cash.Text, out cash) || cash < 0M)
			{
				Error("Το ποσό των μετρητών δεν είναι σωστό", Cash);
				return;
			}
			total = cash + ChequesTotal;
			// A cheque-only payment is allowed as long as cash plus cheques is above zero.
			if (total <= 0M)
			{
				Error("Δώστε το ποσό της είσπραξης", Cash);
				return;
			}

			int g11row = UpdateFiles(number, total);
			// Zero means UpdateFiles rolled back and already showed the error, so the form stays
			// open.
			if (g11row <= 0)
				return;

			Cursor.Current = Cursors.WaitCursor;
			// The payment is already committed, so send or print errors are only shown and the
			// form still closes with OK.
			try
			{
				if (iFunc.TryImmediateSend)
					FormHelper.MainForm.SendUnsentReceipts(FormHelper.MainForm.ReselID);
				Printer.print_receipt(FormHelper.MainForm, g11row);
			}
			catch (Exception exc)
			{
				iFunc.ExcMessage(exc);
			}
			Cursor.Current = Cursors.Default;
			fh.SetMainResult(DialogResult.OK);
		}

		// G1100 (WEBIO 2), οι επιταγές στο D3200 και ο επόμενος αριθμός της σειράς, σε μία συναλλαγή
		private int UpdateFiles(string number, decimal total)
		{
			int ret = 0;
			DateTime dt = DateTime.Now;
			Exception excToThrow = new Exception("Λάθος στην ενημέρωση της βάσης δεδομένων");
			SqlCeTransaction tx = iFunc.DB.BeginTransaction();
			try
			{
				SqlCeCommand cmd = FormHelper.MainForm.Sql.G11Command;
				cmd.Transaction = tx;
				SqlCeParameterCollection p = cmd.Parameters;
				p["G11IDN"].Value = FormHelper.MainForm.ReselID;
				p["WEBIO"].Value = 2;
				p["G11DAT"].Value = p["G11RFD"].Value = p["G11DUD"].Value = dt;
				p["G11ACC"].Value = login;
				p["G11TYP2"].Value = 200;
				// G11FDC 1 is the value the balance query subtracts, so a 50 payment on a balance
				// of 70 leaves 20.
				p["G11FDC"].Value = 1;
				p["G11RFN1"].Value = number;
				p["G11VAL"].Value = p["G11VAS"].Value = total;
				p["G11VAT"].Value = 0M;
				p["G11COM"].Value = "Είσπραξη";
				if (cmd.ExecuteNonQuery() != 1)
					throw excToThrow;

				cmd = FormHelper.MainForm.Sql.GetLastG11RowCommand;
				cmd.Transaction = tx;
				// The row number read here, through the same transaction, links each cheque line
				// to this payment.
				int g11row = (int)cmd.ExecuteScalar();

				cmd = FormHelper.MainForm.Sql.GetInsertD32LineCommand;
				cmd.Transaction = tx;
				p = cmd.Parameters;
				foreach (ListViewItem li in Cheques.Items)
				{
					object[] ch = (object[])li.Tag;
					p["G11ROW"].Value = g11row;
					p["D32DAT"].Value = dt;
					p["D32DRAFTNR"].Value = ch[0];
					p["D32BANK"].Value = ch[1];
					p["D32AMOUNT"].Value = ch[2];
					p["D32DUE"].Value = ch[3];
					if (cmd.ExecuteNonQuery() != 1)
						throw excToThrow;
				}

				if (entypon != null)
				{
					cmd = FormHelper.MainForm.Sql.UpdateIssueNrCommand;
					cmd.Transaction = tx;
					p = cmd.Parameters;
					p["ISSUENR"].Value = entypon.num + 1;
					p["DOCID"].Value = entypon.docid;
					p["ISSUESEQ"].Value = entypon.seq;
					// The series row must match exactly once; any other count rolls back the
					// payment and its cheques too.
					if (cmd.ExecuteNonQuery() != 1)
						throw excToThrow;
				}

				tx.Commit();
				// Raised only after commit, so the in-memory counter never gets ahead of the
				// database.
				if (entypon != null) entypon.num++;
				ret = g11row;
			}
			catch (Exception exc)
			{
				tx.Rollback();
				iFunc.ExcMessage(exc);
			}
			return ret;
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void Receipt_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Restores the toolbar state pushed in IncaInit.
			BTool.PopState();
		}
	}
}
