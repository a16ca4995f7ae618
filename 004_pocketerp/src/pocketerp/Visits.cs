/*
 * Lists the current customer's visits from ISHOP_CUVISIT, with sortable columns, adding through
 * InsPlanOrVisit and deleting selected rows. IncaInit wires the toolbar and loads the list.
 * RefreshList keeps the adapter, DataSet and table in fields, so a column click only re-sorts the
 * cached table, while adds and deletes query the database again. Row positions in the list match
 * dt.DefaultView positions, and both the selection and delete handlers depend on this. The toolbar
 * state pushed in IncaInit is popped in Visits_Closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using System.Text;

using com.bratanix;

namespace pocketerp {
	/// <summary>
	/// Summary description for Visits.
	/// </summary>
	public class Visits : Form, IIncaForm {
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.Label label2;
		private FormHelper fh;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Label Customer;

		/// <summary>
		/// Parallel arrays: index i gives the field name and the type used to format list column i.
		/// colcount is their length.
		/// </summary>
		private string[] colnames = { "VISDAYTIME", "MODREASON", "COMMENT" };
		private Type[] coltypes = { typeof(DateTime), typeof(string), typeof(string) };
		private int colcount;
		/// <summary>
		/// Encodes column*2, plus 1 for descending order. For example, 1 means VISDAYTIME DESC and
		/// 4 means COMMENT ascending.
		/// </summary>
		private int sort;
		private EventHandler OnClosingHandler;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem DropVisit;
		private System.Windows.Forms.MenuItem InsVisit1;
		/// <summary>
		/// True only when the selection is non-empty and every selected row has REASON of 1000 or
		/// more. Otherwise DropVisit_Click shows the longer warnings.
		/// </summary>
		private bool allUnsent=true;
		private SqlCeDataAdapter sda;
		private DataSet ds;
		private DataTable dt;
		private InsPlanOrVisit insvisit;

		public Visits() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			colcount = colnames.Length;
			fh = new FormHelper(this);
			// A single delegate is kept so that each insert form's BoxClosing reloads this list.
			OnClosingHandler = new EventHandler(DoRefreshList);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.label2 = new System.Windows.Forms.Label();
			this.Customer = new System.Windows.Forms.Label();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.InsVisit1 = new System.Windows.Forms.MenuItem();
			this.DropVisit = new System.Windows.Forms.MenuItem();
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.Columns.Add(this.columnHeader3);
			this.lv.FullRowSelect = true;
			this.lv.Location = new System.Drawing.Point(8, 40);
			this.lv.Size = new System.Drawing.Size(208, 184);
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_ColumnClick);
			this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
			this.columnHeader1.Text = "Ημερομηνία";
			this.columnHeader1.Width = 80;
			this.columnHeader2.Text = "Είδος";
			this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader2.Width = 20;
			this.columnHeader3.Text = "Σχόλιο";
			this.columnHeader3.Width = 115;
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(8, 0);
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.Text = "Επισκέψεις";
			this.Customer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
			this.Customer.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.Customer.Location = new System.Drawing.Point(8, 16);
			this.Customer.Size = new System.Drawing.Size(208, 16);
			this.contextMenu1.MenuItems.Add(this.InsVisit1);
			this.contextMenu1.MenuItems.Add(this.DropVisit);
			this.InsVisit1.Text = "Νέα επίσκεψη";
			this.InsVisit1.Click += new System.EventHandler(this.InsVisit_Click);
			this.DropVisit.Text = "Διαγραφή";
			this.ClientSize = new System.Drawing.Size(232, 256);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.Customer);
			this.Controls.Add(this.label2);
			this.Text = "Επιλογή πελάτη";
			this.Resize += new System.EventHandler(this.Visits_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Visits_Closing);
		}
		#endregion
		public void IncaInit() {
			Form1 F = FormHelper.MainForm;

			Customer.Text = F.Customer.Company;
			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool TB = F[BToolType.Prev];
			TB.Handler = new EventHandler(this.Prev_Click);
			TB.Enabled = true;

			TB = F[BToolType.AddNew];
			TB.Handler = new EventHandler(this.InsVisit_Click);
			TB.Enabled = true;

			TB = F[BToolType.Delete];
			TB.Handler = new EventHandler(this.DropVisit_Click);
			// Delete stays disabled until lv_SelectedIndexChanged sees a selection.
			TB.Enabled = false;

			iFunc.GetListViewColumnWidths(lv, "Visits");
			// Sort 1 starts the list on date, descending.
			sort = 1;
			RefreshList(true);
		}
		/// <summary>
		/// Dropping the cached results forces the next RefreshList to query again.
		/// </summary>
		private void ClearDataVars() {
			sda=null;
			ds=null;
			dt = null;
		}
		private void RefreshList(bool bReload) {
			// where is never assigned, so the format inserts an empty string and the filter is
			// only agent and login.
			string where = null;
			if(sda==null || bReload) {
				// MODREASON labels REASON%1000: 0, 1 and 2 get their own text and anything else
				// the last label. For example, REASON 1001 gives the same label as 1.
				string sq1 = String.Format("SELECT *,"+
					"CASE REASON%1000 WHEN 0 THEN 'Επίσκεψη'\r\n\t\t\t\t\tWHEN 1 THEN 'Παραγγελία' WHEN 2 THEN 'Απόδειξη' ELSE 'Άλλο' END MODREASON \r\n\t\t\t\t\t"+
					"FROM ISHOP_CUVISIT WHERE AGENTID=? AND LOGIN=?{0}", (!String.IsNullOrEmpty(where) ? " AND "+where : String.Empty));
				SqlCeCommand com = new SqlCeCommand(sq1, iFunc.DB);
				SqlCeParameterCollection pc = com.Parameters;
				pc.Add("AGENTID",FormHelper.MainForm.AgentID);
				pc.Add("LOGIN",FormHelper.MainForm.Customer.Login);
				sda = new SqlCeDataAdapter(com);
				ds = new DataSet();
				sda.Fill(ds);
				dt = ds.Tables[0];
			}

			Cursor.Current=Cursors.WaitCursor;
			lv.BeginUpdate();
			lv.Items.Clear();
			// For example, sort 3 gives colnames[1] plus " DESC", which is "MODREASON DESC".
			StringBuilder sort_str = new StringBuilder(colnames[sort / 2]);
			if((sort % 2) !=0) sort_str.Append(" DESC");
			dt.DefaultView.Sort = sort_str.ToString();
			string[] a = new string[colcount];
			// Rows are added in DefaultView order, which keeps list index i aligned with
			// dt.DefaultView[i].
			foreach(DataRowView dr in dt.DefaultView) {
				for(int i=0; i<colcount; i++) {
					string fieldname = colnames[i];
					if(coltypes[i]==typeof(string)) a[i]=(string)dr.Row[fieldname];
					else if(coltypes[i]==typeof(int)) a[i]=((int)dr.Row[fieldname]).ToString();
					else if(coltypes[i]==typeof(DateTime)) a[i]=((DateTime)dr.Row[fieldname]).ToString("dd/MM/yyyy HH:mm");
					else a[i]=dr.Row[fieldname].ToString();
				}
				lv.Items.Add(new ListViewItem(a));
			}
			lv.EndUpdate();
			// Selecting the first row raises SelectedIndexChanged, which enables Delete.
			if(lv.Items.Count>0 && lv.SelectedIndices.Count==0) lv.Items[0].Selected=true;
			Cursor.Current=Cursors.Default;
		}

		private void lv_SelectedIndexChanged(object sender, EventArgs e) {
			// One chained assignment sets the toolbar Delete button, the menu item and allUnsent
			// to whether anything is selected.
			allUnsent = FormHelper.MainForm[BToolType.Delete].Enabled = DropVisit.Enabled = lv.SelectedIndices.Count>0;
			foreach(int i in lv.SelectedIndices) {
				if((int)dt.DefaultView[i]["REASON"]<1000) {
					allUnsent=false;
					break;
				}
			}
		}
		private void Prev_Click(object sender, EventArgs e) {
			ClearDataVars();
			fh.SetMainResult(DialogResult.Cancel);
		}
		private void lv_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e) {
			// Clicking the same column flips its direction, and a new column starts ascending.
			// From sort 1, clicking column 0 gives 0 and clicking column 2 gives 4.
			if(sort / 2==e.Column) {
				if(sort % 2==1) sort--;
				else sort++;
			} else sort= e.Column*2;
			// false re-sorts the cached table without querying.
			RefreshList(false);
		}

		private void Visits_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			iFunc.StoreListViewColumnWidths(lv, "Visits");
			BTool.PopState();
		}

		private void InsVisit_Click(object sender, EventArgs e) {
			insvisit = new InsPlanOrVisit(false,FormHelper.MainForm.Customer.Login);
			insvisit.BoxClosing += OnClosingHandler;
			FormHelper.ShowForm(insvisit);
			return;
		}
		private void DropVisit_Click(object sender, EventArgs e) {
			int selcount=lv.SelectedIndices.Count;
			if(selcount<=0) return;
			// Rows that are all at 1000 or above get the plain confirmation. Otherwise a warning
			// worded for one or several rows is shown, with No as the default button.
			if(allUnsent) {
				if(DialogResult.Yes!=IncaGlobal.Confirm("Διαγραφή επισκέψεων")) return;
			} else {
				if(selcount==1) {
					if(DialogResult.Yes!=MessageBox.Show("Η εγγραφή αυτή έχει αποσταλεί στον κεντρικό Η/Υ, και θα πρέπει άμεσα να τη διαγράψετε και απο εκεί με τη βοήθεια του διαχειριστή του συστήματος. Θέλετε "+
						"να διαγραφεί τοπικά;",FormHelper.MainForm.Text,MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)) return;
				} else {
					if(DialogResult.Yes!=MessageBox.Show("Τουλάχιστον μια από τις εγγραφές που επιλέξατε έχει αποσταλεί στον κεντρικό Η/Υ, και θα πρέπει άμεσα να τη διαγράψετε και απο εκεί με τη βοήθεια του διαχειριστή του συστήματος. Θέλετε "+
						"να διαγραφούν τοπικά;",FormHelper.MainForm.Text,MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2)) return;
				}
			}
			bool first=true;
			SqlCeCommand cmd = new SqlCeCommand();
			cmd.Connection = iFunc.DB;
			SqlCeParameterCollection pc = cmd.Parameters;
			// Builds one VISDAYTIME=? term per selected row joined by OR. Parameters are bound in
			// order AGENTID, LOGIN, then VIS plus the index; two selections give "(VISDAYTIME=? OR
			// VISDAYTIME=?)".
			StringBuilder sq = new StringBuilder("DELETE FROM ISHOP_CUVISIT WHERE AGENTID=? AND LOGIN=? AND (");
			pc.Add("AGENTID",FormHelper.MainForm.AgentID);
			pc.Add("LOGIN",FormHelper.MainForm.Customer.Login);
			foreach(int selidx in lv.SelectedIndices) {
				if(first) first=false;
				else sq.Append(" OR ");
				sq.Append("VISDAYTIME=?");
				pc.Add("VIS"+selidx,(DateTime)dt.DefaultView[selidx]["VISDAYTIME"]);
			}
			sq.Append(")");
			cmd.CommandText = sq.ToString();
			try { 
				// The list is reloaded only when rows were removed, and exceptions go to
				// iFunc.ExcMessage.
				if(cmd.ExecuteNonQuery()>0) RefreshList(true);
			} catch(Exception exc) {
				iFunc.ExcMessage(exc);
			}
			return;
		}

		private void DoRefreshList(object sender, EventArgs e) {
			RefreshList(true);
		}

		private void Visits_Resize(object sender, System.EventArgs e) {
			if(FormHelper.MainForm==null) return;
			int bottommargin = 4;
			int left = lv.Left;
			// The right edge mirrors the left margin, and both the customer label and the list
			// stretch to it.
			int right = FormHelper.MainForm.AbsWidth - left;
			Customer.Width = right-Customer.Left;
			lv.Width= right-lv.Left;
			lv.Height = FormHelper.MainForm.AbsHeight-bottommargin-lv.Top;

		}

	}
}
