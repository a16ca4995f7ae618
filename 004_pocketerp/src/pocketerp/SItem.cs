/*
 * Lets the user pick a stock item and hands its code, plus an optional subcode, back to the
 * control that opened the form. Find first runs a parameterized COUNT and refuses more than 200
 * matches. Otherwise it fills a cached DataSet, which column clicks re-sort without another
 * database query. When wantqua is zero or more, the queries left-join the stock table for that
 * warehouse so stock and expected quantities show, including per-subcode rows in the second list.
 * IncaInit pushes and rebinds the toolbar state, and SItem_Closing, called directly or through
 * PretendClose, pops it, so the two come in pairs.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Data;
using System.Windows.Forms;
using System.Drawing;
using System.Data.SqlServerCe;
using System.Text;
using OpenNETCF.Windows.Forms;
using com.bratanix;
using com.bratanix.IncaControls;

namespace pocketerp
{
	[CLSCompliant(false)]
	public class SItem : System.Windows.Forms.Form, IIncaForm
	{
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private com.bratanix.IncaControls.IncaTextBox2 Code;
		private FormHelper fh;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.DomainUpDown Field;
		private System.Windows.Forms.DomainUpDown FieldProperty;
		private System.Windows.Forms.Control csel;
		/// <summary>
		/// Encodes column and direction as column index times two plus one for descending: 2 is
		/// NAME ascending, 7 is PRICE2 descending, matching the cols array in RefreshList.
		/// </summary>
		private int sort; // συντόμευση sorted + asc + desc
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox Pageno;
		private System.Windows.Forms.ColumnHeader columnHeader5; // αποθήκευση
		/// <summary>
		/// The search text captured when Find runs; RefreshList trims it and passes it through
		/// iFunc.PrepareMat before building the LIKE pattern.
		/// </summary>
		private string filter=string.Empty;
		private OpenNETCF.Windows.Forms.Button2 Find;
		private System.Windows.Forms.ListView lv1; // υποκωδικοί
		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private System.Windows.Forms.ColumnHeader columnHeader9;
		private System.Windows.Forms.ColumnHeader columnHeader10;
		private OpenNETCF.Windows.Forms.Button2 NoSubcodes;
		/// <summary>
		/// Code of the row last selected in lv; Next_Click looks this value up, not the Code
		/// textbox.
		/// </summary>
		private string Helper;
		/// <summary>
		/// Warehouse number used in the stock joins; a negative value drops the stock columns from
		/// every query.
		/// </summary>
		internal int wantqua; // αποθήκη αν wantqua>=0
		private OpenNETCF.Windows.Forms.Button2 Subcodes;
		private System.Windows.Forms.ColumnHeader columnHeader11;
		private System.Windows.Forms.ColumnHeader columnHeader12; // αναμενόμενα
		/// <summary>
		/// These three are dropped together by ClearDataVars, and RefreshList only reuses dt while
		/// sda is non-null and no reload is asked for.
		/// </summary>
		private SqlCeDataAdapter sda; // αν είναι null τότε φέρνουμε ξανά από db
		private System.Data.DataSet ds;
		private System.Data.DataTable dt; // τα αντίγραφα των παραπάνω από την τελευταία αναζήτηση

		/// <summary>
		/// No source control and warehouse -1, so no stock columns and nothing to write the choice
		/// back to.
		/// </summary>
		public SItem() : this(null,-1)
		{
		}

		public SItem(Invoice f,int wantqua) : this((Control)f,wantqua)
		{
		}

		/// <summary>
		/// Adds LISTINCAT&lt;&gt;0 to the item filter; PretendClose resets it to false, so a caller
		/// must set it again for each use.
		/// </summary>
		internal bool CurrentOnly = false; // αν είναι πραγματικά (έλεγχος καταχώρησης) θα πάρει μόνο είδη που είναι ενεργά στην κατηγορία τους

		/// <summary>
		/// Reused by PretendClose to run the closing handler by hand, with Cancel reset before each
		/// call.
		/// </summary>
		private System.ComponentModel.CancelEventArgs closingArgs=new System.ComponentModel.CancelEventArgs();


		public SItem(Control c,int wantqua) : base()
		{
			// Must run before SrcControl is set below, because the setter writes into the Code
			// textbox.
			InitializeComponent();
			Helper=string.Empty;
			fh=new FormHelper(this);
			this.wantqua=wantqua;
			sort=0;
			this.SrcControl=c;
		}

		public Control SrcControl { // ο parent control (invoice ή τ.αγράς) που θα δεχτεί το επιλεγμένο είδος
			get { return csel; }
			// Seeds the search box from the caller, using an Invoice's own Code box, so that
			// IncaInit can start a search at once.
			set { // εδώ θα του περάσουμε το text του συγκεκριμένου control
				csel=value;
				if(value!=null) {
					Invoice inva=value as Invoice;
					if(inva!=null) Code.Text=inva.Code.Text; else Code.Text=value.Text;
				}
			}
		}

		/// <summary>
		/// Hides the form instead of closing it, after running the closing handler to save column
		/// widths and pop the toolbar state, and resets the lists and filters for the next use.
		/// </summary>
		private void PretendClose()
		{
			closingArgs.Cancel=false;
			SItem_Closing(this,closingArgs); // για να σώσει την παρούσα κατάσταση των listviews
			if(!closingArgs.Cancel) {
				FormHelper.MainForm.Show();
				this.Hide();
				CurrentOnly=false; // αφορά στο έλεγχο με ισοζύγιο
				lv.Items.Clear();
				lv1.Items.Clear();
				Helper=Code.Text=string.Empty;
				// Removes every category entry except index 0, the "all" entry, so FillPageno can
				// append again without duplicates: with 5 items it removes 4, 3, 2 and 1.
				int count=Pageno.Items.Count,index=count-1;
				while(index>0) Pageno.Items.RemoveAt(index--);
				FormHelper.RemoveForm(this);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SItem));
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.contextMenu1 = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.Code = new com.bratanix.IncaControls.IncaTextBox2();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.Field = new System.Windows.Forms.DomainUpDown();
			this.FieldProperty = new System.Windows.Forms.DomainUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.Pageno = new System.Windows.Forms.ComboBox();
			this.Find = new OpenNETCF.Windows.Forms.Button2();
			this.lv1 = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.NoSubcodes = new OpenNETCF.Windows.Forms.Button2();
			this.Subcodes = new OpenNETCF.Windows.Forms.Button2();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			// 
			// lv
			// 
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.Columns.Add(this.columnHeader3);
			this.lv.Columns.Add(this.columnHeader4);
			this.lv.Columns.Add(this.columnHeader5);
			this.lv.Columns.Add(this.columnHeader11);
			this.lv.ContextMenu = this.contextMenu1;
			this.lv.FullRowSelect = true;
			this.lv.Location = new System.Drawing.Point(8, 96);
			this.lv.Size = new System.Drawing.Size(216, 128);
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_ColumnClick);
			this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Κωδικός";
			this.columnHeader1.Width = 55;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Επωνυμία";
			this.columnHeader2.Width = 76;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Μ/Μ";
			this.columnHeader3.Width = 20;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Τιμή";
			this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader4.Width = 50;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Απόθεμα";
			this.columnHeader5.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader5.Width = 60;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Επιλογή";
			this.menuItem1.Click += new System.EventHandler(this.Next_Click);
			// 
			// Code
			// 
			this.Code.AcceptsTab = true;
			this.Code.FocusedForeColor = System.Drawing.SystemColors.WindowText;
			this.Code.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Caps;
			this.Code.Location = new System.Drawing.Point(104, 72);
			this.Code.MaxLength = 20;
			this.Code.Size = new System.Drawing.Size(80, 20);
			this.Code.Text = "";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 48);
			this.label1.Size = new System.Drawing.Size(64, 16);
			this.label1.Text = "Το πεδίο";
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.label2.Size = new System.Drawing.Size(88, 16);
			this.label2.Text = "Επιλογή είδους";
			// 
			// Field
			// 
			this.Field.Items.Add("Κωδικός");
			this.Field.Items.Add("Περιγραφή");
			this.Field.Items.Add("Barcode");
			this.Field.Items.Add("Κωδικός ή περιγραφή ή barcode");
			this.Field.Location = new System.Drawing.Point(80, 48);
			this.Field.ReadOnly = true;
			this.Field.Size = new System.Drawing.Size(144, 20);
			this.Field.Text = "Περιγραφή";
			// 
			// FieldProperty
			// 
			this.FieldProperty.Items.Add("αρχίζει με");
			this.FieldProperty.Items.Add("περιέχει");
			this.FieldProperty.Location = new System.Drawing.Point(8, 72);
			this.FieldProperty.ReadOnly = true;
			this.FieldProperty.Size = new System.Drawing.Size(88, 20);
			this.FieldProperty.Text = "αρχίζει με";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 24);
			this.label3.Size = new System.Drawing.Size(64, 20);
			this.label3.Text = "Κατηγορία";
			// 
			// Pageno
			// 
			this.Pageno.Items.Add("Όλες");
			this.Pageno.Location = new System.Drawing.Point(80, 24);
			this.Pageno.Size = new System.Drawing.Size(144, 21);
			// 
			// Find
			// 
			this.Find.BackColor = System.Drawing.SystemColors.Control;
			this.Find.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Find.Image = (System.Drawing.Image)(resources.GetObject("Find.Image"));
			this.Find.Location = new System.Drawing.Point(192, 71);
			this.Find.Size = new System.Drawing.Size(32, 24);
			this.Find.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.Find.Click += new System.EventHandler(this.Find_Click);
			// 
			// lv1
			// 
			this.lv1.Columns.Add(this.columnHeader6);
			this.lv1.Columns.Add(this.columnHeader10);
			this.lv1.Columns.Add(this.columnHeader12);
			this.lv1.Columns.Add(this.columnHeader7);
			this.lv1.Columns.Add(this.columnHeader8);
			this.lv1.Columns.Add(this.columnHeader9);
			this.lv1.FullRowSelect = true;
			this.lv1.Location = new System.Drawing.Point(8, 160);
			this.lv1.Size = new System.Drawing.Size(216, 64);
			this.lv1.View = System.Windows.Forms.View.Details;
			this.lv1.Visible = false;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Υποκωδικός";
			this.columnHeader6.Width = 60;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "Απόθεμα";
			this.columnHeader10.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader10.Width = 60;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Χρώμα";
			this.columnHeader7.Width = 60;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Μέγεθος";
			this.columnHeader8.Width = 60;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Διαστάσεις";
			this.columnHeader9.Width = 60;
			// 
			// NoSubcodes
			// 
			this.NoSubcodes.BackColor = System.Drawing.SystemColors.Control;
			this.NoSubcodes.BorderColor = System.Drawing.Color.Empty;
			this.NoSubcodes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.NoSubcodes.Location = new System.Drawing.Point(8, 232);
			this.NoSubcodes.Size = new System.Drawing.Size(136, 20);
			this.NoSubcodes.Text = "Χωρίς υποκωδικούς";
			this.NoSubcodes.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.NoSubcodes.Visible = false;
			this.NoSubcodes.Click += new System.EventHandler(this.NoSubcodes_Click);
			// 
			// Subcodes
			// 
			this.Subcodes.BackColor = System.Drawing.SystemColors.Control;
			this.Subcodes.BorderColor = System.Drawing.Color.Empty;
			this.Subcodes.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Subcodes.Location = new System.Drawing.Point(8, 232);
			this.Subcodes.Size = new System.Drawing.Size(136, 20);
			this.Subcodes.Text = "Υποκωδικοί";
			this.Subcodes.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.Subcodes.Click += new System.EventHandler(this.Subcodes_Click);
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "Αναμενόμενα";
			this.columnHeader11.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader11.Width = 60;
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "Αναμενόμενα";
			this.columnHeader12.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader12.Width = 60;
			// 
			// SItem
			// 
			this.ClientSize = new System.Drawing.Size(234, 264);
			this.Controls.Add(this.Subcodes);
			this.Controls.Add(this.NoSubcodes);
			this.Controls.Add(this.lv1);
			this.Controls.Add(this.Find);
			this.Controls.Add(this.Pageno);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.FieldProperty);
			this.Controls.Add(this.Field);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.Code);
			this.Controls.Add(this.label1);
			this.Text = "Επιλογή είδους";
			this.Resize += new System.EventHandler(this.SItem_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SItem_Closing);

		}
		#endregion

		#region IIncaForm Members

		/// <summary>
		/// Binds F5/Refresh to Find, select to Next_Click (disabled until rows exist) and unselect
		/// to Prev_Click, on a pushed toolbar state that SItem_Closing pops.
		/// </summary>
		public void IncaInit()
		{
			Form1 MainForm=FormHelper.MainForm;
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool bt=MainForm[BToolType.Refresh];
			bt.Handler=new EventHandler(Find_Click); // να βλέπει και την F5
			bt.Enabled=true;
			bt=MainForm[BToolType.MDSel];
			bt.Handler=new EventHandler(Next_Click);
			bt.Enabled=false;
			bt=MainForm[BToolType.MDUnSel];
			bt.Handler=new EventHandler(Prev_Click);
			bt.Enabled=true;
			Code.Focus();
			// The last Field entry searches code, name and barcode together, overriding the
			// designer's default text.
			Field.SelectedIndex=Field.Items.Count-1;
			FieldProperty.SelectedIndex=0;
			FillPageno(); // για να συμπληρώσει τη λίστα των σελίδων με τα δεδομένα
			if(Code.Text.Length>0) Find_Click(Find,EventArgs.Empty);
			// τώρα τα ανοίγμένα columns πρέπει να πάρουν το αποθηκευμένο μέγεθος
			iFunc.GetListViewColumnWidths(lv,"SItem");
			iFunc.GetListViewColumnWidths(lv1,"SItem_1");
		}

		#endregion

		private void Next_Click(object sender,EventArgs e)
		{
			try {
				// Confirms that Helper names an item of this agent; if the row is missing, nothing
				// is written back and the form stays open.
				SqlCeCommand cmd=new SqlCeCommand("SELECT * FROM ishop_item WHERE AGENTID=? AND CODE=?",iFunc.DB);
				cmd.Parameters.Add("AGENTID",FormHelper.MainForm.AgentID);
				cmd.Parameters.Add("CODE",Helper);
				SqlCeDataReader r=cmd.ExecuteReader(CommandBehavior.SingleRow);
				if(r.Read()) {
					// Drops the cached adapter and tables before leaving, so the next opening
					// queries afresh.
					ClearDataVars(); // για να μη μείνει ο πίνακας κρατημένος
					if(csel!=null) {
						#region InvoiceSpecific
						if(csel is Invoice) {
							Invoice s=csel as Invoice;
							s.Code.Text=Helper;
							// A subcode is passed only while the subcode list is shown and has a
							// selected row.
							if(lv1.Visible && lv1.SelectedIndices.Count>0) s.SubcodeLocator=lv1.Items[lv1.SelectedIndices[0]].Text;
							s.DeeperResult=DialogResult.OK;
						} else csel.Text=Helper;
						#endregion
					}
					// να πάει στο preview mode
					PretendClose();
				}
				r.Close();
			} catch(Exception _x) {iFunc.ExcMessage(_x);}
		}

		private void Find_Click(object sender,System.EventArgs e)
		{
			filter=Code.Text;
			// With sort 2, cols[1] is NAME and 2%2 is 0, so results come back sorted by name
			// ascending.
			sort=2; // φθίνουσα τώρα
			RefreshList(true);
		}

		#region Cached Data Source Vars
		private void ClearDataVars()
		{
			sda=null;
			ds=null;
			dt=null;
		}
		#endregion

		/// <summary>
		/// With bReload false and a cache present, only re-sorts and redraws dt; otherwise rebuilds
		/// the WHERE clause with ? placeholders whose values are kept in filterValues in the same
		/// order as the placeholders.
		/// </summary>
		private void RefreshList(bool bReload) // σύνθεση της lv σύμφωνα με το τρέχον scope
		{
			if(sda==null || bReload) { // φέρε ξανά τις εγγραφές
				#region Filter Formation
				string filterstr=null;
				ArrayList filterValues=new ArrayList(); // οι τιμές των παραμέτρων του φίλτρου με τη σειρά τους
				filter=filter.Trim();
				if(filter.Length>0) {
					iFunc.PrepareMat(ref filter);
					// Starts-with "AB" gives "AB%"; contains gives "%AB%".
					string pattern=string.Format("{0}{1}%",FieldProperty.SelectedIndex==1?"%":string.Empty,filter);
					string columnName;
					if(Field.SelectedIndex<3) {
						if(Field.SelectedIndex==0) columnName="CODE";
						else if(Field.SelectedIndex==1) columnName="NAME";
						else columnName="BARCODE";
						filterstr=string.Format("{0} LIKE ?",columnName);
						filterValues.Add(pattern);
					} else {
						// Field 3 reuses the same pattern for all three columns, so three values
						// are queued; adding a category gives four.
						filterstr="(CODE LIKE ? OR NAME LIKE ? OR BARCODE LIKE ?)";
						filterValues.Add(pattern);
						filterValues.Add(pattern);
						filterValues.Add(pattern);
					}
				}
				StringBuilder sb=new StringBuilder();
				if(filterstr!=null) sb.Append(filterstr);
				// Index 0 is the "all" entry, which adds no PAGENO condition.
				if(Pageno.SelectedIndex>0) { // αν διαλέξει PAGENO>ALL
					if(sb.ToString().Length>0) sb.Append(" AND ");
					sb.Append("PAGENO=?");
					filterValues.Add((Pageno.Items[Pageno.SelectedIndex] as PagenoItem).pageno);
				}
				if(CurrentOnly) { // άμα πρέπει να δει μόνο αυτά της τρέχουσας κατηγορίας
					if(sb.ToString().Length>0) sb.Append(" AND ");
					sb.Append("LISTINCAT<>0");
				}
				filterstr=sb.ToString();
				#endregion
				// The AGENTID placeholder comes first in the text, so its parameter is added
				// before the filter values; the parameters bind by position, not by name.
				string query=string.Format("SELECT COUNT(*) FROM ISHOP_ITEM WHERE AGENTID=?{0}",filterstr!=null && filterstr.Length>0?string.Format(" AND {0}",filterstr):string.Empty);
				SqlCeCommand cmdh=new SqlCeCommand(query,iFunc.DB);
				cmdh.Parameters.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
				for(int k=0;k<filterValues.Count;k++) cmdh.Parameters.Add(string.Format("F{0}",k),filterValues[k]);
				int rows=(int)cmdh.ExecuteScalar();
				cmdh.Dispose();
				// Returns before the adapter is replaced, so lv and any earlier cache stay as they
				// were.
				if(rows>200) {
					MessageBox.Show("Η αναζήτησή σας επέστρεψε περισσότερες από 200 εγγραφές. Πρέπει να την περιορίσετε!",string.Format("{0} εγγραφές",rows));
					return;
				}
				// The LEFT JOIN keeps items without stock rows, and their sums come back null; the
				// warehouse placeholder sits in the ON clause, ahead of AGENTID.
				if(wantqua>=0) // υπολογιζοντι τα αποθέματα
					query=string.Format(
						@"SELECT CODE,NAME,UNIT,PRICE2,PAGENO,SUM(S81QUA1) AS QUASUM,
					SUM(S81SUPQ1) AS SUPQ1SUM FROM ISHOP_ITEM t1 LEFT JOIN ISHOP_S81 t2 ON (t1.AGENTID=t2.AGENTID 
					AND CODE=S81COD1 AND S81WAREHOUSE=?) WHERE t1.AGENTID=?{0} GROUP BY CODE,NAME,UNIT,PRICE2,PAGENO",
						filterstr!=null && filterstr.Length>0?" AND "+filterstr:string.Empty);
				else // τα είδη χωρίς αποθέματα
					query=string.Format(@"SELECT CODE,NAME,UNIT,PRICE2,PAGENO FROM ISHOP_ITEM 
					WHERE AGENTID=?{0}",filterstr!=null && filterstr.Length>0?" AND "+filterstr:string.Empty);
				SqlCeCommand cmd=new SqlCeCommand(query,iFunc.DB);
				// Added first to match the order of the placeholders in the joined query.
				if(wantqua>=0) cmd.Parameters.Add("S81WAREHOUSE",SqlDbType.Int).Value=wantqua;
				cmd.Parameters.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
				for(int k=0;k<filterValues.Count;k++) cmd.Parameters.Add(string.Format("F{0}",k),filterValues[k]);
				sda=new SqlCeDataAdapter(cmd);
				ds=new DataSet();
				sda.Fill(ds);
				dt=ds.Tables[0];
			}
			// This part runs on every call, from the cached dt.
			Cursor.Current=Cursors.WaitCursor;
			this.Refresh(); // να φανούν οι αλλαγές που έκανε το find button
			lv.BeginUpdate();
			lv.Items.Clear();
			#region lv Filling

			// The array order matches the lv columns, so a clicked column index times two maps
			// straight onto sort; without a warehouse dt has no QUASUM or SUPQ1SUM, which is why
			// lv_ColumnClick blocks those columns.
			string[] cols=new string[]{"CODE","NAME","UNIT","PRICE2","QUASUM","SUPQ1SUM"};
			StringBuilder sb2=new StringBuilder(cols[sort/2]);
			if(sort%2!=0) sb2.Append(" DESC");
			dt.DefaultView.Sort=sb2.ToString();
			int i=0;
			string[] rowcol=new string[6];
			foreach(DataRowView dr in dt.DefaultView) {
				{ // πρώτα update με τα στοιχεία του τρέχοντος είδους
					for(int j=0;j<3;j++) rowcol[j]=dr.Row.IsNull(cols[j])?string.Empty:(string)dr.Row[cols[j]];
					// Cast directly, with no null check, unlike the text columns above.
					decimal p=(decimal)dr.Row["PRICE2"];
					rowcol[3]=p.ToString(iFunc.PriceFormat);
					rowcol[4]=(wantqua>=0 && !dr.Row.IsNull(cols[4]))?((decimal)dr.Row["QUASUM"]).ToString("F03"):string.Empty;
					rowcol[5]=(wantqua>=0 && !dr.Row.IsNull(cols[5]))?((decimal)dr.Row["SUPQ1SUM"]).ToString("F03"):string.Empty;
				}
				lv.Items.Add(new ListViewItem(rowcol));
				// Pumps messages on rows 0, 10, 20 and so on, to keep the UI responsive during
				// long fills.
				if(((i++)%10)==0) Application.DoEvents();
			}
			#endregion
			lv.EndUpdate();
			// The select button stays disabled while the list is empty.
			FormHelper.MainForm[BToolType.MDSel].Enabled=lv.Items.Count>0; // on off για τον διπλό κέρσορα
			// Selecting the first row raises SelectedIndexChanged, which sets Helper.
			if(lv.Items.Count>0 && lv.SelectedIndices.Count==0) lv.Items[0].Selected=true;
			Cursor.Current=Cursors.Default;
		}

		/// <summary>
		/// Keeps Helper in step with the selection and reloads the subcode list when it is showing.
		/// </summary>
		private void lv_SelectedIndexChanged(object sender, System.EventArgs e) // να φέρει τους υποκωδικούς πάντα
		{
			ListView l=sender as ListView;
			if(l!=null && l.SelectedIndices.Count>0) Helper=l.Items[l.SelectedIndices[0]].Text;
			if(lv1.Visible) Subcodes_Click(null,null); // ανενημέρωτοι υποκωδικοί
		}

		/// <summary>
		/// Leaves without a choice, writing nothing back to the source control.
		/// </summary>
		private void Prev_Click(object sender,EventArgs e)
		{
			ClearDataVars();
			PretendClose();
		}

		private void lv_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			// Column indexes 4 and 5 are the stock columns, which exist only with a warehouse.
			if(wantqua<0 && e.Column>3) return; // χωρίς αποθήκη δεν υπάρχουν αποθέματα για ταξινόμηση
			// Clicking the current column toggles direction (3 becomes 2); another column starts
			// ascending, so column 3 gives 6, PRICE2 ascending.
			if(sort/2==e.Column) // να αντιστρέψει τη διάταξη
			{
				if(sort%2==1) sort--;
				else sort++;
			} else sort=e.Column*2; // να μπει asc
			RefreshList(false);
		}

		#region Cached Data Source fill
		/// <summary>
		/// Lists each distinct category used by this agent's items, with the title from the
		/// category table or empty when none matches; entries are appended after the "all" entry,
		/// and selection returns to it even after an error.
		/// </summary>
		private void FillPageno()
		{
			SqlCeCommand cmd=new SqlCeCommand(
				@"SELECT t1.PAGENO,TITLE FROM ISHOP_ITEM t1
				LEFT JOIN ISHOP_CTG t2 ON (t1.PAGENO=t2.PAGENO AND t1.AGENTID=t2.AGENTID)
				WHERE t1.AGENTID=? GROUP BY t1.PAGENO,TITLE ORDER BY t1.PAGENO",iFunc.DB);
			cmd.Parameters.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
			SqlCeDataReader r=null;
			try {
				r=cmd.ExecuteReader();
				while(r.Read()) Pageno.Items.Add(new PagenoItem((string)r[0],r.IsDBNull(1)?string.Empty:(string)r[1]));
			} catch(Exception _x) {iFunc.ExcMessage(_x);}
			if(r!=null) r.Close();
			Pageno.SelectedIndex=0;
		}

		private class PagenoItem
		{
			public string pageno;
			public string title;

			public PagenoItem(string p,string t)
			{
				this.pageno=p;
				this.title=t;
			}

			/// <summary>
			/// Builds the combobox text as the trimmed category number, then a space and the
			/// trimmed title when one exists.
			/// </summary>
			public override string ToString()
			{
				StringBuilder sb=new StringBuilder(pageno.Trim());
				string x=title.Trim();
				if(title!=null && x.Length>0) {
					sb.Append(" ");
					sb.Append(x);
				}

				return sb.ToString();
			}
		}
		#endregion

		/// <summary>
		/// The width keys match those IncaInit reads back, and the pop pairs with the push in
		/// IncaInit.
		/// </summary>
		private void SItem_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			iFunc.StoreListViewColumnWidths(lv,"SItem");
			iFunc.StoreListViewColumnWidths(lv1,"SItem_1");
			BTool.PopState();
			if(FormHelper.MainForm.IsCE) FormHelper.FixForDisplayOnCe(this,false);
		}

		/// <summary>
		/// Loads the subcodes of the selected item; the second list is shown and the buttons swap
		/// only when rows come back, otherwise the list is just emptied.
		/// </summary>
		private void Subcodes_Click(object sender, System.EventArgs e)
		{
			int idx=lv.SelectedIndices.Count>0?lv.SelectedIndices[0]:-1;
			if(idx<0) return;
			lv1.BeginUpdate();
			lv1.Items.Clear();
			string query;
			if(wantqua>=0) query=@"SELECT SUBCODE,SUBCOLOR,SUBSIZE,SUBWIDTH,SUBHEIGHT,SUBDEPTH,S81QUA1,S81SUPQ1 FROM ISHOP_SUBITEM t1
				LEFT JOIN ISHOP_S81 t2 ON (t1.AGENTID=t2.AGENTID AND CODE=S81COD1 AND SUBCODE=S81SUBCOD
				AND S81WAREHOUSE=?)	WHERE t1.AGENTID=? AND CODE=?";
			else query=@"SELECT SUBCODE,SUBCOLOR,SUBSIZE,SUBWIDTH,SUBHEIGHT,SUBDEPTH FROM ISHOP_SUBITEM
					WHERE AGENTID=? AND CODE=?";
			SqlCeCommand cmd=new SqlCeCommand(query,iFunc.DB);
			SqlCeParameterCollection pc=cmd.Parameters;
			if(wantqua>=0) pc.Add("S81WAREHOUSE",wantqua);
			pc.Add("AGENTID",FormHelper.MainForm.AgentID);
			pc.Add("CODE",lv.Items[idx].Text);
			SqlCeDataReader r=cmd.ExecuteReader();
			while(r.Read()) {
				// Recreated on every row, so the ordinal lookup runs each time; indexes 5 and 6
				// stay -1 without a warehouse, which blanks the stock cells below.
				int[] iord=new int[]{-1,-1,-1,-1,-1,-1,-1};
				if(iord[0]<0) {
					iord[0]=r.GetOrdinal("SUBCOLOR");
					iord[1]=r.GetOrdinal("SUBSIZE");
					iord[2]=r.GetOrdinal("SUBWIDTH");
					iord[3]=r.GetOrdinal("SUBHEIGHT");
					iord[4]=r.GetOrdinal("SUBDEPTH");
					if(wantqua>=0) {
						iord[5]=r.GetOrdinal("S81QUA1");
						iord[6]=r.GetOrdinal("S81SUPQ1");
					}
				}
				StringBuilder sb=new StringBuilder();
				decimal[] dims={0,0,0};
				// Null or uncastable dimensions stay 0 and are skipped: 10, 0 and 5 give "10 x 5",
				// and 0, 20 and 0 give "20".
				for(int i=0;i<3;i++)
					try {
						if(!r.IsDBNull(iord[2+i])) dims[i]=(decimal)r[iord[2+i]];
					} catch {}
				if(dims[0]!=0) sb.Append(dims[0].ToString());
				if(dims[0]!=0 && (dims[1]!=0 || dims[2]!=0)) sb.Append(" x ");
				if(dims[1]!=0) sb.Append(dims[1].ToString());
				if(dims[1]!=0 && dims[2]!=0) sb.Append(" x ");
				if(dims[2]!=0) sb.Append(dims[2].ToString());
				// The order matches the lv1 columns: subcode, stock, expected, colour, size,
				// dimensions.
				string[] row={(string)r["SUBCODE"],
								 iord[5]>=0 && !r.IsDBNull(iord[5])?((decimal)r["S81QUA1"]).ToString("F03"):string.Empty,
								 iord[6]>=0 && !r.IsDBNull(iord[6])?((decimal)r["S81SUPQ1"]).ToString("F03"):string.Empty,
								 r.IsDBNull(iord[0])?string.Empty:(string)r[iord[0]],	// αν είναι null κόβεται το query
								 r.IsDBNull(iord[1])?string.Empty:(string)r[iord[1]],
								 sb.ToString()};
				lv1.Items.Add(new ListViewItem(row));
			}
			r.Close();
			lv1.EndUpdate();
			if(lv1.Items.Count>0) {
				// Shrinks the main list so that it ends 4 pixels above the subcode list.
				lv.Height=lv1.Top-4-lv.Top;
				lv1.Show();
				Subcodes.Hide();
				NoSubcodes.Show();
			}
		}

		/// <summary>
		/// Hands the subcode list's area back to the main list and swaps the buttons back.
		/// </summary>
		private void NoSubcodes_Click(object sender, System.EventArgs e)
		{
			lv.Height=lv1.Bottom-lv.Top;
			lv1.Hide();
			NoSubcodes.Hide();
			Subcodes.Show();
		}

		/// <summary>
		/// Portrait puts the subcode buttons at the bottom; landscape puts them at the top right
		/// and gives the lists the full height. For example, with Find.Bottom 95 and l 240, lv is
		/// 137 high, lv1 is 68 and lv1.Top is 168.
		/// </summary>
		private void SItem_Resize(object sender, System.EventArgs e)
		{
			if(FormHelper.MainForm==null) return;
			const int cBorder=4;
			int leftBorder=lv.Left,rightBorder=this.ClientRectangle.Right-leftBorder;
			Pageno.Width=rightBorder-Pageno.Left;
			Field.Width=rightBorder-Field.Left;
			Find.Left=rightBorder-Find.Width;
			Code.Width=Find.Left-leftBorder-Code.Left;
			// Shifting left by one doubles the margin, one for each side.
			lv.Width=lv1.Width=FormHelper.MainForm.AbsWidth-(leftBorder<<1);
			Subcodes.Height=NoSubcodes.Height;
			int l;
			if(Form1.isPortrait) {
				Subcodes.Top=NoSubcodes.Top=(FormHelper.MainForm.AbsHeight-cBorder-Subcodes.Height);
				NoSubcodes.Left=Subcodes.Left=leftBorder;
				l=Subcodes.Top;
			} else {
				Subcodes.Top=NoSubcodes.Top=(Pageno.Top-cBorder-Subcodes.Height);
				NoSubcodes.Left=Subcodes.Left=rightBorder-Subcodes.Width;
				l=FormHelper.MainForm.AbsHeight;
			}
			lv.Height=l-Find.Bottom-(cBorder<<1);
			lv1.Height=lv.Height>>1;
			lv1.Top=l-cBorder-lv1.Height;
			if(!lv1.Visible) lv.Height=lv1.Bottom-lv.Top;
			else lv.Height=lv1.Top-cBorder-lv.Top;
		}
	}
}
