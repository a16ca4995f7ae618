/*
 * Lists the agent's stored orders and documents, or its receipts, for one customer or for all of
 * them. IncaInit sets the titles, toolbar handlers and columns, then calls RefreshList, which
 * fills the field dt and the list view in the same row order. Open_Click relies on that order to
 * find the selected id: it reprints a receipt, or opens an Invoice form that refreshes the list
 * when it closes. Info1_Closing saves the column widths and pops the toolbar state that IncaInit
 * pushed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;

using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Πληροφορίες παραστατικών και εισπράξεων
	/// </summary>
	public class Info1 : Form, IIncaForm
	{
		/// <summary>
		/// Only Receipts switches to the receipts query and columns. Orders and IssueCancel list
		/// the same ORDER_MAIN rows; IssueCancel changes only the title and the flag passed to
		/// Invoice.
		/// </summary>
		public enum Infojob
		{
			Orders,
			Receipts,
			IssueCancel
		}

		internal System.Windows.Forms.ListView lv;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label Customer;
		private FormHelper fh;
		private Infojob job;
		private string login;
		private DataTable dt;

		/// <summary>
		/// Λίστα παραγγελιών/παραστατικών ή εισπράξεων
		/// </summary>
		/// <param name="job">Τι θα δείξει</param>
		/// <param name="login">Ο πελάτης, null για όλους τους πελάτες του πωλητή</param>
		public Info1(Infojob job, string login)
		{
			InitializeComponent();
			this.job = job;
			this.login = login;
			fh = new FormHelper(this);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lv = new System.Windows.Forms.ListView();
			this.label2 = new System.Windows.Forms.Label();
			this.Customer = new System.Windows.Forms.Label();
			this.lv.FullRowSelect = true;
			this.lv.Location = new System.Drawing.Point(8, 40);
			this.lv.Size = new System.Drawing.Size(208, 184);
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.ItemActivate += new System.EventHandler(this.Open_Click);
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(8, 0);
			this.label2.Size = new System.Drawing.Size(208, 16);
			this.Customer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.Customer.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.Customer.Location = new System.Drawing.Point(8, 16);
			this.Customer.Size = new System.Drawing.Size(208, 16);
			this.ClientSize = new System.Drawing.Size(232, 256);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.Customer);
			this.Controls.Add(this.label2);
			this.Resize += new System.EventHandler(this.Info1_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Info1_Closing);
		}
		#endregion

		private bool IsReceipts
		{
			get { return job == Infojob.Receipts; }
		}

		public void IncaInit()
		{
			Form1 F = FormHelper.MainForm;

			label2.Text = IsReceipts ? "Εισπράξεις" : job == Infojob.IssueCancel ? "Ακυρωτικά" : "Παραγγελίες/Τιμολογήσεις";
			Customer.Text = login == null ? "Όλοι οι πελάτες" : F.Customer.Company;
			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool TB = F[BToolType.Prev];
			TB.Handler = new EventHandler(this.Prev_Click);
			TB.Enabled = true;

			// άνοιγμα παραστατικού ή επανεκτύπωση απόδειξης
			TB = F[IsReceipts ? BToolType.Print : BToolType.Ok];
			TB.Handler = new EventHandler(this.Open_Click);
			TB.Enabled = true;

			// These lists must match the subitems that RefreshList adds: six for receipts,
			// including the cheque count, and five otherwise.
			string[] cols = IsReceipts ?
				new string[] { "Ημερομηνία", "Αριθμός", "Πελάτης", "Ποσό", "Επιταγές", "Απεστ." } :
				new string[] { "Ημερομηνία", "Παραστατικό", "Πελάτης", "Σύνολο", "Απεστ." };
			foreach (string s in cols)
				lv.Columns.Add(s, 60, HorizontalAlignment.Left);
			iFunc.GetListViewColumnWidths(lv, IsReceipts ? "Info1R" : "Info1");
			RefreshList();
		}

		private void RefreshList()
		{
			// The {0} slot takes the optional customer filter. The ? markers are positional, so
			// parameters are added in query order, AGENTID first and LOGIN second. SENT is
			// non-null only when an ORD_SENT property row exists.
			string sq1 = IsReceipts ?
				@"SELECT g.G11ROW,G11RFD,G11RFN1,COMPANY,G11VAL,COUNT(d.G11ROW) CHEQUES,g.WEBIO FROM G1100 g
					LEFT JOIN ISHOP_MBR m ON (m.AGENTID=g.AGENTID AND LOGIN=G11ACC)
					LEFT JOIN D3200 d ON (d.G11ROW=g.G11ROW)
					WHERE (g.WEBIO=2 OR g.WEBIO=1002) AND g.AGENTID=?{0}
					GROUP BY g.G11ROW,G11RFD,G11RFN1,COMPANY,G11VAL,g.WEBIO ORDER BY G11RFD DESC" :
				@"SELECT om.ORDERID,LOGTIME,DOCID,p1.PVALUE ISSUESEQ,p2.PVALUE ISSUENR,CNAME,GRANDTOTAL,p3.ORDERID SENT
					FROM ORDER_MAIN om LEFT JOIN ORDER_PROP p1 ON (p1.ORDERID=om.ORDERID AND p1.PNAME='ORD_ISSUESEQ')
					LEFT JOIN ORDER_PROP p2 ON (p2.ORDERID=om.ORDERID AND p2.PNAME='ORD_ISSUENR')
					LEFT JOIN ORDER_PROP p3 ON (p3.ORDERID=om.ORDERID AND p3.PNAME='ORD_SENT')
					WHERE STATE<>9999 AND AGENTID=?{0} ORDER BY LOGTIME DESC";
			// Example: for orders with login C1, the filter becomes "AGENTID=? AND MBR_LOGIN=?"
			// and both parameters are bound. With a null login the slot is empty and only AGENTID
			// is added.
			SqlCeCommand com = new SqlCeCommand(String.Format(sq1,
				login == null ? String.Empty : IsReceipts ? " AND G11ACC=?" : " AND MBR_LOGIN=?"), iFunc.DB);
			SqlCeParameterCollection pc = com.Parameters;
			pc.Add("AGENTID", FormHelper.MainForm.AgentID);
			if (login != null) pc.Add("LOGIN", login);
			DataSet ds = new DataSet();
			using (SqlCeDataAdapter da = new SqlCeDataAdapter(com))
				da.Fill(ds);
			com.Dispose();
			dt = ds.Tables[0];

			Cursor.Current = Cursors.WaitCursor;
			lv.BeginUpdate();
			lv.Items.Clear();
			foreach (DataRow r in dt.Rows)
			{
				// For orders, the issue series and number are joined and trimmed, so series A with
				// no number gives "A". When both are empty, the description of the document type
				// for DOCID is shown instead.
				string doc = IsReceipts ? iFunc.Str(r, "G11RFN1") : (iFunc.Str(r, "ISSUESEQ") + " " + iFunc.Str(r, "ISSUENR")).Trim();
				if (doc.Length == 0 && !IsReceipts) doc = iFunc.GetEntypDesc(Convert.ToInt32(r["DOCID"]));
				ListViewItem it = new ListViewItem(Convert.ToDateTime(r[1]).ToString("dd/MM/yyyy HH:mm"));
				it.SubItems.Add(doc);
				it.SubItems.Add(iFunc.Str(r, IsReceipts ? "COMPANY" : "CNAME"));
				it.SubItems.Add(Convert.ToDecimal(r[IsReceipts ? "G11VAL" : "GRANDTOTAL"]).ToString(iFunc.PriceFormat));
				if (IsReceipts) it.SubItems.Add(r["CHEQUES"].ToString());
				// A receipt counts as sent when WEBIO is above 1000, which among the queried
				// values means 1002. An order counts as sent when an ORD_SENT row was joined.
				it.SubItems.Add((IsReceipts ? Convert.ToInt32(r["WEBIO"]) > 1000 : !r.IsNull("SENT")) ? "Ναι" : "Όχι");
				lv.Items.Add(it);
			}
			lv.EndUpdate();
			if (lv.Items.Count > 0) lv.Items[0].Selected = true;
			Cursor.Current = Cursors.Default;
		}

		private void Open_Click(object sender, EventArgs e)
		{
			if (lv.SelectedIndices.Count == 0) return;
			int id = Convert.ToInt32(dt.Rows[lv.SelectedIndices[0]][0]);
			if (IsReceipts)
			{
				Printer.print_receipt(FormHelper.MainForm, id);
				return;
			}
			// προβολή (και επανεκτύπωση) ή ακύρωση
			Invoice inv = new Invoice(id, job == Infojob.IssueCancel);
			inv.InvoiceOnClosed = new EventHandler(DoRefreshList);
			FormHelper.ShowForm(inv);
		}

		private void DoRefreshList(object sender, EventArgs e)
		{
			RefreshList();
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void Info1_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			iFunc.StoreListViewColumnWidths(lv, IsReceipts ? "Info1R" : "Info1");
			BTool.PopState();
		}

		private void Info1_Resize(object sender, System.EventArgs e)
		{
			if (FormHelper.MainForm == null) return;
			int right = FormHelper.MainForm.AbsWidth - lv.Left;
			Customer.Width = label2.Width = right - Customer.Left;
			lv.Width = right - lv.Left;
			lv.Height = FormHelper.MainForm.AbsHeight - 4 - lv.Top;
		}
	}
}
