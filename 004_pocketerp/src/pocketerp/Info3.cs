/*
 * Shows a stock ledger for one item. The user types an item code, and the code is checked against
 * the database to show the item's name. The main form's level-2 menu selection then picks one of
 * two views from SQL Server CE: the item's individual stock movements (lv2), or one total row per
 * account (lv3). The query runs only when the card button is pressed, and its DataSet is cached so
 * that column clicks re-sort it without querying again. The toolbar state pushed in IncaInit is
 * popped in Info3_Closing, where both lists' column widths are also saved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using OpenNETCF.Drawing;
using com.bratanix;
using com.bratanix.IncaControls;
using w = OpenNETCF.Windows.Forms;

namespace pocketerp
{
	[System.CLSCompliant(false)]
	public class Info3 : Form,IIncaForm
	{
		private System.Windows.Forms.Label Header;
		private w.Button2 ItemButton;
		private w.Button2 KartButton;
		public com.bratanix.IncaControls.IncaTextBox2 Code;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label Item;
		private System.Windows.Forms.ListView lv3;
		private System.Windows.Forms.ColumnHeader columnHeader12;
		private System.Windows.Forms.ColumnHeader columnHeader13;
		private System.Windows.Forms.ColumnHeader columnHeader14;
		private System.Windows.Forms.ColumnHeader columnHeader15;
		private System.Windows.Forms.ListView lv2;
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private System.Windows.Forms.ColumnHeader columnHeader11;
		private com.bratanix.FormHelper fh;
		/// <summary>
		/// Set from the menu selection in IncaInit. Both cannot be true at once. If neither is
		/// true, no list is shown or filled.
		/// </summary>
		private bool stockit, stockit_grp;
		private DataSet StockitDS = null;
		/// <summary>
		/// Sort code: 0 keeps the query order, n sorts ascending by StockitFlds[n-1], and -n sorts
		/// descending. For example, -3 becomes "S80RNU DESC".
		/// </summary>
		private int StockitSort = 0;
		private DataSet StockitGrpDS = null;
		private int StockitGrpSort = 0;
		/// <summary>
		/// prev_code stops a retyped identical code from being looked up again. qds is the numeric
		/// format string used for quantities.
		/// </summary>
		private string prev_code, qds;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Data.SqlServerCe.SqlCeCommand itemCmd;
		private w.Button2 Prev;
		private w.Button2 FindItem;
		private System.Windows.Forms.ColumnHeader columnHeader2;
    /// <summary>
    /// Guards against re-entry, because ItemChanged writes Code.Text, which raises TextChanged
    /// again.
    /// </summary>
    private bool inItemChanged = false;

		public Info3()
		{
			InitializeComponent();
			fh = new com.bratanix.FormHelper(this);
		}
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (itemCmd != null) itemCmd.Dispose();
				if (m_s80rcmd != null) m_s80rcmd.Dispose();
				if (m_s80grcmd != null) m_s80grcmd.Dispose();
			}
			base.Dispose( disposing );
		}
		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Info3));
			this.Header = new System.Windows.Forms.Label();
			this.ItemButton = new w.Button2();
			this.KartButton = new w.Button2();
			this.Code = new com.bratanix.IncaControls.IncaTextBox2();
			this.label8 = new System.Windows.Forms.Label();
			this.Item = new System.Windows.Forms.Label();
			this.lv3 = new System.Windows.Forms.ListView();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
			this.lv2 = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.Prev = new w.Button2();
			this.FindItem = new w.Button2();
			this.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.Header.Size = new System.Drawing.Size(216, 20);
			this.ItemButton.BackColor = System.Drawing.SystemColors.Control;
			this.ItemButton.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.ItemButton.Location = new System.Drawing.Point(152, 64);
			this.ItemButton.Size = new System.Drawing.Size(72, 24);
			this.ItemButton.Text = "Είδος";
			this.ItemButton.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.ItemButton.Visible = false;
			this.ItemButton.Click += new System.EventHandler(this.ItemButton_Click);
			this.KartButton.BackColor = System.Drawing.SystemColors.Control;
			this.KartButton.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.KartButton.Enabled = false;
			this.KartButton.Location = new System.Drawing.Point(152, 48);
			this.KartButton.Size = new System.Drawing.Size(72, 24);
			this.KartButton.Text = "Καρτέλλα";
			this.KartButton.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.KartButton.Click += new System.EventHandler(this.KartButton_Click);
			this.Code.AcceptsTab = true;
			this.Code.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular);
			this.Code.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Normal;
			this.Code.Location = new System.Drawing.Point(64, 24);
			this.Code.Size = new System.Drawing.Size(128, 20);
			this.Code.Text = "";
			this.Code.TextChanged += new System.EventHandler(this.ItemChanged);
			this.label8.Location = new System.Drawing.Point(8, 24);
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.Text = "Είδος";
			this.Item.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.Item.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.Item.Location = new System.Drawing.Point(8, 48);
			this.Item.Size = new System.Drawing.Size(136, 16);
			this.lv3.Columns.Add(this.columnHeader12);
			this.lv3.Columns.Add(this.columnHeader13);
			this.lv3.Columns.Add(this.columnHeader14);
			this.lv3.Columns.Add(this.columnHeader15);
			this.lv3.Location = new System.Drawing.Point(8, 136);
			this.lv3.Size = new System.Drawing.Size(216, 88);
			this.lv3.View = System.Windows.Forms.View.Details;
			this.lv3.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv3_ColumnClick);
			this.columnHeader12.Text = "Πελάτης";
			this.columnHeader12.Width = 39;
			this.columnHeader13.Text = "Επωνυμία";
			this.columnHeader13.Width = 60;
			this.columnHeader14.Text = "Ποσότητα";
			this.columnHeader14.Width = 60;
			this.columnHeader15.Text = "Τελ. Κίν.";
			this.columnHeader15.Width = 60;
			this.lv2.Columns.Add(this.columnHeader6);
			this.lv2.Columns.Add(this.columnHeader1);
			this.lv2.Columns.Add(this.columnHeader7);
			this.lv2.Columns.Add(this.columnHeader8);
			this.lv2.Columns.Add(this.columnHeader9);
			this.lv2.Columns.Add(this.columnHeader2);
			this.lv2.Columns.Add(this.columnHeader10);
			this.lv2.Columns.Add(this.columnHeader11);
			this.lv2.Location = new System.Drawing.Point(8, 72);
			this.lv2.Size = new System.Drawing.Size(216, 152);
			this.lv2.View = System.Windows.Forms.View.Details;
			this.lv2.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv2_ColumnClick);
			this.columnHeader6.Text = "Ημ/νία";
			this.columnHeader6.Width = 60;
			this.columnHeader1.Text = "*";
			this.columnHeader1.Width = 16;
			this.columnHeader7.Text = "Παρ.";
			this.columnHeader7.Width = 35;
			this.columnHeader8.Text = "Πελάτης";
			this.columnHeader8.Width = 39;
			this.columnHeader9.Text = "Επωνυμία";
			this.columnHeader9.Width = 60;
			this.columnHeader2.Text = "Αιτιολογία";
			this.columnHeader2.Width = 60;
			this.columnHeader10.Text = "Ποσότητα";
			this.columnHeader10.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader10.Width = 60;
			this.columnHeader11.Text = "Αξία";
			this.columnHeader11.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader11.Width = 60;
			this.Prev.BackColor = System.Drawing.SystemColors.Control;
			this.Prev.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Prev.Image = (System.Drawing.Image)resources.GetObject("Prev.Image");
			this.Prev.Location = new System.Drawing.Point(80, 232);
			this.Prev.Size = new System.Drawing.Size(72, 24);
			this.Prev.Text = "Πίσω";
			this.Prev.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.Prev.Click += new System.EventHandler(this.Prev_Click);
			this.FindItem.BackColor = System.Drawing.SystemColors.Control;
			this.FindItem.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.FindItem.Image = (System.Drawing.Image)resources.GetObject("FindItem.Image");
			this.FindItem.Location = new System.Drawing.Point(200, 24);
			this.FindItem.Size = new System.Drawing.Size(24, 20);
			this.FindItem.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.FindItem.Click += new System.EventHandler(this.Find_Click);
			this.ClientSize = new System.Drawing.Size(242, 264);
			this.Controls.Add(this.FindItem);
			this.Controls.Add(this.Prev);
			this.Controls.Add(this.lv3);
			this.Controls.Add(this.lv2);
			this.Controls.Add(this.ItemButton);
			this.Controls.Add(this.KartButton);
			this.Controls.Add(this.Code);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.Item);
			this.Controls.Add(this.Header);
			this.Text = "Info3";
			this.Resize += new System.EventHandler(this.Info3_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Info3_Closing);
		}
		#endregion

		#region IIncaForm Members

		/// <summary>
		/// Must run before the form is used: itemCmd, the view flags and qds are all set here, and
		/// ItemChanged depends on itemCmd.
		/// </summary>
		public void IncaInit()
		{
			Form1 F = FormHelper.MainForm;
		
			Prev.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;

			// Paired with BTool.PopState in Info3_Closing. ENTER is mapped to the same handler as
			// the back button.
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool B = F[BToolType.ENTER];
			B.Handler = new EventHandler(Prev_Click);
			B.Enabled = true;

			IsItemSelected = false;

			Header.Text = F.level2MenuSelectionDesc;
			
			itemCmd = iFunc.CreateItemSelectionCommand(F);

			// ItemButton and KartButton share one spot, and the click handlers keep only one of
			// them visible.
			ItemButton.Size = KartButton.Size;
			ItemButton.Location = KartButton.Location;

			stockit = F.level2MenuSelection == "stockit";
			stockit_grp = F.level2MenuSelection == "stockit_grp";

			// lv3 sits exactly over lv2, and only the list for the current menu selection is
			// visible.
			lv3.Location = lv2.Location;
			lv3.Size = lv2.Size;

			lv2.Visible = stockit;
			lv3.Visible = stockit_grp;

			// For example, a QuaDec of 2 gives "F02", so a quantity of 1.5 is shown as "1.50".
			qds = String.Format("F{0:00}", F.QuaDec);

      iFunc.GetListViewColumnWidths(lv2, "Info3_2");
      iFunc.GetListViewColumnWidths(lv3, "Info3_3");

      Code.Focus();
		}
		#endregion

		private void ItemChanged(object sender, System.EventArgs e)
    {
      if (inItemChanged) return;
      inItemChanged = true;
      try
      {
      IncaTextBox2 I = sender as IncaTextBox2;
			string cd = String.Empty;
			if (I != null)
			{
				cd = I.Text.Trim();
				
				// PrepareMat may rewrite cd. Writing it back raises TextChanged, which the
				// inItemChanged guard absorbs.
				iFunc.PrepareMat(ref cd);
				
				I.Text = cd;
			}
			
			// Clearing prev_code means the same code, typed again later, is looked up afresh.
			if (cd.Length == 0)
			{
				IsItemSelected = false;
				Item.Text = String.Empty;
				prev_code = null;
			}
			else if (cd != prev_code)
			{
				// The card button is disabled during the lookup and enabled again only if a row
				// comes back.
				IsItemSelected = false;

				itemCmd.Parameters["CODE"].Value = cd;
				SqlCeDataReader dr = itemCmd.ExecuteReader(System.Data.CommandBehavior.SingleRow);
				if (dr != null)
				{
					if (dr.Read())
					{
						Item.Text = dr["NAME"] as string;
						IsItemSelected = true;
					}
					else
						Item.Text = String.Empty;
					
					dr.Close();
				}
				else
				{
					IsItemSelected = false;
					Item.Text = String.Empty;
				}

				prev_code = cd;
			}
      }
      finally
      {
        inItemChanged = false;
      }
		}

		/// <summary>
		/// Has no backing field; the card button's Enabled state is the selection flag.
		/// </summary>
		public bool IsItemSelected
		{
			get { return KartButton.Enabled; }
			set { KartButton.Enabled = value; }
		}

		private void Find_Click(object sender, System.EventArgs e)
		{
			FormHelper.MainForm.LoadSItem(Code, -1);
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void KartButton_Click(object sender, System.EventArgs e)
		{
			Cursor.Current = Cursors.WaitCursor;

			// Code stays read-only while a list is shown, so the rows always match the code they
			// were queried with.
			fh.SetReadOnly(true, Code);

			KartButton.Visible = false;
			ItemButton.Visible = true;

			if (stockit)
				StockitFillList2(true);
			else if (stockit_grp)
				StockitGrpFillList2(true);

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Entries follow lv2's column order, so a clicked column index maps straight to a sort
		/// field. StockitGrpFlds does the same for lv3.
		/// </summary>
		private static string[] StockitFlds = new string[] {
							    "S80RDA",
							    "SWIO",
							    "S80RNU",
							    "S80ACC",
							    "COMPANY",
							    "S80DES",
							    "S80QUA1",
							    "S80VAL1"
							  };

		private static string[] StockitGrpFlds = new string[] {
									"S80ACC",
									"COMPANY",
									"TQUA",
									"MXDAY"
							  };

		/// <summary>
		/// Returns to entry mode. The cached DataSets are kept, but each new card click replaces
		/// them.
		/// </summary>
		private void ItemButton_Click(object sender, System.EventArgs e)
		{
			lv2.Items.Clear();
			lv3.Items.Clear();

			ItemButton.Visible = false;
			KartButton.Visible = true;
			Code.Focus();
			
			fh.SetReadOnly(false, Code);
		}

		/// <summary>
		/// When newrec is true, the query runs again with the current Code.Text. When it is false,
		/// the cached StockitDS is only re-sorted. A failed Fill is swallowed, which leaves a
		/// DataSet with no tables and so an empty list.
		/// </summary>
		public void StockitFillList2(bool newrec)
		{
			if (newrec)
			{
				s80rcmd.Parameters["S80COD1"].Value = Code.Text;
					
				SqlCeDataAdapter da = new SqlCeDataAdapter(s80rcmd);

				StockitDS = new DataSet();
				try
				{
					da.Fill(StockitDS);
				}
				catch
				{
				}
			}

			DataView dv = null;

			lv2.Items.Clear();
			lv2.BeginUpdate();

			if (StockitDS != null && StockitDS.Tables.Count > 0)
			{
				dv = StockitDS.Tables[0].DefaultView;

				if (StockitSort == 0)
					dv.Sort = null;
				else
					dv.Sort = String.Format("{0} {1}", StockitFlds[Math.Abs(StockitSort) - 1],
								StockitSort < 0 ? "DESC" : String.Empty).Trim();
			}

			if (dv != null)
			{
				string[] arr = null;
				foreach (DataRowView dr in dv)
				{
					// Values are placed in column order. Quantity uses qds and value uses the
					// currency format.
					arr = new string[] {
								((DateTime) dr["S80RDA"]).ToShortDateString(),
								(string) dr["SWIO"],
								iFunc.Str(dr, "S80RNU"),
								((string) dr["S80ACC"]) ,
								iFunc.Str(dr, "COMPANY"),
								iFunc.Str(dr, "S80DES"),
								((decimal) dr["S80QUA1"]).ToString(qds),
								((decimal) dr["S80VAL1"]).ToString(iFunc.CurrFormat)
							  };

					lv2.Items.Add(new ListViewItem(arr));
				}

			}
			lv2.EndUpdate();
		}

		/// <summary>
		/// Same flow as StockitFillList2, using s80grcmd, StockitGrpDS and StockitGrpSort.
		/// </summary>
		public void StockitGrpFillList2(bool newrec)
		{
			if (newrec)
			{
				s80grcmd.Parameters["S80COD1"].Value = Code.Text;
					
				SqlCeDataAdapter da = new SqlCeDataAdapter(s80grcmd);

				StockitGrpDS = new DataSet();
				try
				{
					da.Fill(StockitGrpDS);
				}
				catch
				{
				}
			}

			DataView dv = null;

			lv3.Items.Clear();
			lv3.BeginUpdate();

			if (StockitGrpDS != null && StockitGrpDS.Tables.Count > 0)
			{
				dv = StockitGrpDS.Tables[0].DefaultView;

				if (StockitGrpSort == 0)
					dv.Sort = null;
				else
					dv.Sort = String.Format("{0} {1}", StockitGrpFlds[Math.Abs(StockitGrpSort) - 1],
								StockitGrpSort < 0 ? "DESC" : String.Empty).Trim();
			}

			if (dv != null)
			{
				string[] arr = null;
				foreach (DataRowView dr in dv)
				{
					arr = new string[] {
								iFunc.Str(dr, "S80ACC") ,
								iFunc.Str(dr, "COMPANY"),
								((decimal) dr["TQUA"]).ToString(qds),
								((DateTime) dr["MXDAY"]).ToShortDateString()
							  };

					lv3.Items.Add(new ListViewItem(arr));
				}

			}
			lv3.EndUpdate();
		}

		private void Info3_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (stockit)
				lv2.Focus();
			else if (stockit_grp)
				lv3.Focus();

      // Saved under the same keys that IncaInit reads back.
      iFunc.StoreListViewColumnWidths(lv2, "Info3_2");
      iFunc.StoreListViewColumnWidths(lv3, "Info3_3");

			BTool.PopState();
		}

		private void lv2_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Clicking a new column sorts it ascending, and clicking it again flips the direction.
			// For example, column 2 gives 3, then -3, then 3.
			int sort = e.Column + 1;
			
			if (sort == Math.Abs(StockitSort))
				sort = -StockitSort;
			
			StockitSort = sort;

			StockitFillList2(false);
		}

		private void lv3_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			int sort = e.Column + 1;
			
			if (sort == Math.Abs(StockitGrpSort))
				sort = -StockitGrpSort;
			
			StockitGrpSort = sort;

			StockitGrpFillList2(false);
		}

		private void Info3_Resize(object sender, System.EventArgs e)
		{
			if (FormHelper.MainForm == null)
				return;

			// xsp reuses the list's left margin as the right margin too. For example, with an
			// AbsWidth of 240 and xsp of 8, w is 232 and the lists are 224 wide.
			int ysp = 4;
			int xsp = lv2.Left;
			int w = FormHelper.MainForm.AbsWidth - xsp;

			FindItem.Left = w - FindItem.Width;
			Item.Width = w - KartButton.Width - xsp - Item.Left;
			Code.Width = FindItem.Left - xsp - Code.Left;

			lv3.Width = lv2.Width = FormHelper.MainForm.AbsWidth - (xsp << 1);
			
			ItemButton.Left = KartButton.Left = w - ItemButton.Width;

			// The shift binds more loosely than the minus, so this centres the button: (240-72)>>1
			// gives 84.
			Prev.Left = FormHelper.MainForm.AbsWidth - Prev.Width >> 1;
			Prev.Top = FormHelper.MainForm.AbsHeight - ysp - Prev.Height;

			// The lists stretch down to just above the Prev button.
			lv3.Height = lv2.Height = Prev.Top - ysp - lv2.Top;
		}

		[CLSCompliant(false)]
		public System.Data.SqlServerCe.SqlCeCommand m_s80rcmd = null;

		/// <summary>
		/// Built on first use and then cached. If building fails, the field stays null and the next
		/// access tries again. AGENTID is bound only once, here. SWIO maps WEBIO%1000 to '-' for 1,
		/// '+' for 2 and empty otherwise. Company names come from the left join, so they may be
		/// null.
		/// </summary>
		[CLSCompliant(false)]
		public System.Data.SqlServerCe.SqlCeCommand s80rcmd
		{
			get
			{
				if (m_s80rcmd == null)
					try
					{
						SqlCeCommand cmd = new SqlCeCommand(@"SELECT *,CASE (WEBIO%1000) WHEN 1 THEN '-'
							WHEN 2 THEN '+' ELSE '' END AS SWIO FROM S8000 t1
							LEFT JOIN ISHOP_MBR t2 ON (t1.AGENTID=t2.AGENTID AND S80ACC=LOGIN)
							WHERE t1.AGENTID=? AND S80COD1=? ORDER BY S80RDA,S80RNU,S80RNU1", iFunc.DB);
						SqlCeParameterCollection cp = cmd.Parameters;
						cp.Add("AGENTID", SqlDbType.Int).Value = FormHelper.MainForm.AgentID;
						cp.Add("S80COD1", SqlDbType.NVarChar);

						m_s80rcmd = cmd;
					}
					catch
					{
					}

				return m_s80rcmd;
			}
		}

		[CLSCompliant(false)]
		public System.Data.SqlServerCe.SqlCeCommand m_s80grcmd = null;

		/// <summary>
		/// Cached the same way as s80rcmd. Returns one row per account, with the summed quantity
		/// and the latest S80DAT for the item.
		/// </summary>
		[CLSCompliant(false)]
		public System.Data.SqlServerCe.SqlCeCommand s80grcmd
		{
			get
			{
				if (m_s80grcmd == null)
					try
					{
						SqlCeCommand cmd = new SqlCeCommand(@"SELECT S80ACC, SUM(S80QUA1) TQUA, MAX(S80DAT) MXDAY,
							COMPANY FROM S8000 t1 LEFT JOIN ISHOP_MBR t2 ON (t1.AGENTID=t2.AGENTID AND S80ACC=LOGIN)
							WHERE t1.AGENTID=? AND S80COD1=? GROUP BY S80ACC,COMPANY 
							ORDER BY S80ACC,COMPANY", iFunc.DB);
						SqlCeParameterCollection cp = cmd.Parameters;
						cp.Add("AGENTID", SqlDbType.Int).Value = FormHelper.MainForm.AgentID;
						cp.Add("S80COD1", SqlDbType.NVarChar);

						m_s80grcmd = cmd;
					}
					catch
					{
					}

				return m_s80grcmd;
			}
		}
	}
}
