/*
 * Shows the items recorded against one transaction id and closes again when the toolbar's Prev
 * button is pressed. On load it queries ISHOP_TRANSACT left-joined to ISHOP_ITEM, filtered by that
 * id, the main form's agent and login, and a positive quantity. The matching rows fill a
 * four-column list of code, name, unit and quantity. IncaInit saves the shared toolbar state and
 * the Closing handler restores it, so the two must run as a pair.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;

using com.bratanix;

namespace pocketerp {
	/// <summary>
	/// Summary description for ScannedItems.
	/// </summary>
	public class ScannedItems : Form, IIncaForm {
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private FormHelper fh;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ListView lv;
		private int FTranID;

		/// <summary>
		/// A non-positive FTranID is accepted here, but ScannedItems_Load then closes the form
		/// without querying.
		/// </summary>
		public ScannedItems(int FTranID) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.FTranID = FTranID;
			fh = new FormHelper(this);

		}

		public void IncaInit() {
			Form1 F = FormHelper.MainForm;
			// The current toolbar state is pushed before the handlers are cleared, so that
			// BTool.PopState in ScannedItems_Closing can bring back the calling form's buttons.
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool TB = F[BToolType.Prev];
			TB.Handler = new EventHandler(this.Prev_Click);
			TB.Enabled = true;
			// Widths are read under the key "ScannedItems", which is the same key
			// ScannedItems_Closing stores them under.
			iFunc.GetListViewColumnWidths(lv, "ScannedItems");
		}


		private void Prev_Click(object sender, EventArgs e) {
			this.Close();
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
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.label1 = new System.Windows.Forms.Label();
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.Columns.Add(this.columnHeader4);
			this.lv.Columns.Add(this.columnHeader3);
			this.lv.FullRowSelect = true;
			this.lv.Location = new System.Drawing.Point(8, 24);
			this.lv.Size = new System.Drawing.Size(216, 176);
			this.lv.View = System.Windows.Forms.View.Details;
			this.columnHeader1.Text = "Κωδικός";
			this.columnHeader1.Width = 40;
			this.columnHeader2.Text = "Περιγραφή";
			this.columnHeader2.Width = 120;
			this.columnHeader4.Text = "M/M";
			this.columnHeader4.Width = 35;
			this.columnHeader3.Text = "Ποσότητα";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
			this.columnHeader3.Width = 60;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 0);
			this.label1.Size = new System.Drawing.Size(216, 20);
			this.label1.Text = "Απογραμμένα είδη";
			this.ClientSize = new System.Drawing.Size(234, 208);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lv);
			this.Text = "ScannedItems";
			this.Resize += new System.EventHandler(this.ScannedItems_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ScannedItems_Closing);
			this.Load += new System.EventHandler(this.ScannedItems_Load);

		}
		#endregion

		private void ScannedItems_Closing(object sender, CancelEventArgs e) {
			iFunc.StoreListViewColumnWidths(lv, "ScannedItems");
			BTool.PopState();
		}

		private void ScannedItems_Load(object sender, EventArgs e) {
			if(FTranID<=0) {
				this.Close();
				return;
			}
			// The ? placeholders are bound by position, in the order the parameters are added
			// below: FTRANID, AGENTID, ULOGIN. Because of the LEFT JOIN, a transaction row without
			// a matching item row still appears, with NAME and IUNIT as DBNull.
			SqlCeCommand cmd = new SqlCeCommand("SELECT * FROM ISHOP_TRANSACT itr LEFT JOIN ISHOP_ITEM it\r\n\t\t\t\tON (itr.AGENTID=it.AGENTID AND itr.ICODE=it.CODE) WHERE FTRANID=? AND itr.AGENTID=? \r\n\t\t\t\tAND ULOGIN=? AND IQUA>0",iFunc.DB);
			SqlCeParameterCollection pc = cmd.Parameters;
			pc.Add("FTRANID",FTranID);
			pc.Add("AGENTID",FormHelper.MainForm.AgentID);
			pc.Add("ULOGIN",FormHelper.MainForm.ReselID.ToString());
			DataSet ds = new DataSet();
			SqlCeDataAdapter sda = new SqlCeDataAdapter(cmd);
			sda.Fill(ds);
			if(ds.Tables.Count>0) {
				string[] a=new string[4];
				foreach(DataRow dr in ds.Tables[0].Rows) {
					a[0]=(string)dr["ICODE"];
					object o = dr["NAME"];
					// The is-string test turns a DBNull name or unit from an unmatched join into
					// an empty cell.
					a[1] = o is string ? (string)o : string.Empty;
					o = dr["IUNIT"];
					a[2] = o is string ? (string)o : string.Empty;
					o = dr["IQUA"];
					// Convert.ToInt32 rounds fractional quantities, so a decimal 2.5 shows as "2".
					// A value it cannot convert shows as "?".
					try { a[3]=Convert.ToInt32(o).ToString();}
					catch { a[3]="?";}
					lv.Items.Add(new ListViewItem(a));
				}
			}
		}

		private void ScannedItems_Resize(object sender, EventArgs e) {
			// Layout is skipped while there is no main form to measure against.
			if(FormHelper.MainForm==null) return;
			
			int bottommargin = 4;
			// The margin equals lv.Left on both sides, so with Left 8 and AbsWidth 240 the list is
			// 224 wide.
			lv.Width= FormHelper.MainForm.AbsWidth - (lv.Left << 1);
			// With AbsHeight 268 and Top 24 the list is 268-4-24 = 240 high.
			lv.Height = FormHelper.MainForm.AbsHeight-bottommargin-lv.Top;

		}

	}
}
