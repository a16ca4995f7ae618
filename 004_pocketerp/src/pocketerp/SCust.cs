/*
 * A customer-picking form. The user picks a field (code, name, VAT number or all three), a match
 * mode and a text, and a search first counts the matching rows, then loads the details only if
 * there are 200 or fewer. ConstructTable merges the joined rows into one row per customer with
 * three totals, and RefreshList shows that table in the list view sorted by the sort field.
 * Selecting a row copies its code to Helper, and Next_Click passes it to FormHelper.SelectCustomer
 * and into the optional source control. IncaInit wires the toolbar before use, and PretendClose
 * hides the form instead of closing it, running SCust_Closing itself.
 */
namespace pocketerp {
	using System;
	using System.Text;
	using System.Drawing;
	using System.Xml.XPath;
	using System.ComponentModel;
	using System.Data;
	using System.Data.Common;
	using System.Data.SqlServerCe;
	using System.Linq;
	using System.Windows.Forms;
	using Microsoft.Win32;
	
	using OpenNETCF.Windows.Forms;
	using OpenNETCF.Drawing;
	using OpenNETCF.Net;

	using of_license;
	
	using com.bratanix;
	using com.bratanix.IncaControls;

	/// <summary>
	/// Φόρμα επιλογής πελάτη
	/// </summary>
	public class SCust : Form, IIncaForm
	{
		#region σταθερές & προκαθορισμένα
		/// <summary>
		/// Section name under which the list view's column widths are saved on closing and restored
		/// in IncaInit.
		/// </summary>
		private static readonly string IniSection = "SCust";
		/// <summary>
		/// sda, ds and dt hold the last query's results; RefreshList(false) re-sorts dt without
		/// querying again, and ClearDataVars drops them.
		/// </summary>
		private SqlCeDataAdapter sda;
		private DataSet ds;
		private DataTable dt;
		private InsPlanOrVisit insplan;
		#endregion
		#region μεταβλητές
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ListView lv;
		private Label label2;
		private FormHelper fh;
		private Label label3;
		private IncaTextBox2 PropText;
		private DomainUpDown Field;
		private DomainUpDown FieldProperty;
		private ContextMenu contextMenu1;
		private MenuItem menuItem1;
		private Label Helper;
		private Control control = null;
		/// <summary>
		/// Encodes column and direction: the column index is sort / 2, and an odd value means
		/// descending; for example, 3 is column 1 (COMPANY) descending.
		/// </summary>
		private int sort;
		private OpenNETCF.Windows.Forms.Button2 Find;
		/// <summary>
		/// Search text captured from PropText by Find_Click; RefreshList trims it and passes it
		/// through iFunc.PrepareMat before building the LIKE pattern.
		/// </summary>
		private string filter = string.Empty;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader7;
		private MenuItem InsPlan;
		private CheckBox All;
		/// <summary>
		/// Reused by PretendClose to run SCust_Closing and read back whether closing was cancelled.
		/// </summary>
		private System.ComponentModel.CancelEventArgs closingArgs = new CancelEventArgs();
		private ColumnHeader columnHeader8;
		/// <summary>
		/// Held in a field so the same delegate is attached to every InsPlanOrVisit form created by
		/// InsPlan_Click.
		/// </summary>
		private EventHandler OnSuccessHandler;
		#endregion

		/// <summary>
		/// Κατασκευαστής
		/// </summary>
		public SCust() : this(null)
		{}

		/// <summary>
		/// Κατασκευαστής
		/// </summary>
		/// <param name="c">Προαιρετικά, η αρχικώς ενεργή συσκευή επιλογής πελάτη</param>
		public SCust(Control c)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// The setter copies the control's text into PropText, so IncaInit searches at once
			// when that text is not empty.
			SrcControl = c;

			fh = new FormHelper(this);
			All.Checked = false;

			OnSuccessHandler = new EventHandler(OnSuccessfulInsertion);
		}

		/// <summary>
		/// Έλεγχος που ζητάει την επιλογή πελάτη
		/// </summary>
		public Control SrcControl
		{
			get { return control; }
			set
			{
				control = value;
				// A null control clears the search text instead.
				if (value != null)
					PropText.Text = value.Text;
				else
					PropText.Text = String.Empty;
			}
		}

		/// <summary>
		/// Έκθεση πόρων
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SCust));
			this.PropText = new IncaTextBox2();
			this.lv = new ListView();
			this.columnHeader1 = new ColumnHeader();
			this.columnHeader2 = new ColumnHeader();
			this.columnHeader3 = new ColumnHeader();
			this.columnHeader7 = new ColumnHeader();
			this.columnHeader8 = new ColumnHeader();
			this.columnHeader4 = new ColumnHeader();
			this.columnHeader5 = new ColumnHeader();
			this.columnHeader6 = new ColumnHeader();
			this.contextMenu1 = new ContextMenu();
			this.menuItem1 = new MenuItem();
			this.InsPlan = new MenuItem();
			this.label2 = new Label();
			this.label3 = new Label();
			this.Field = new DomainUpDown();
			this.FieldProperty = new DomainUpDown();
			this.Helper = new Label();
			this.Find = new OpenNETCF.Windows.Forms.Button2();
			this.All = new CheckBox();
			// 
			// PropText
			// 
			this.PropText.AcceptsTab = true;
			this.PropText.InputStyle = IncaTextBoxInputStyle.Normal;
			this.PropText.Location = new System.Drawing.Point(104, 48);
			this.PropText.MaxLength = 20;
			this.PropText.Size = new System.Drawing.Size(72, 20);
			this.PropText.Text = "";
			// 
			// lv
			// 
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.Columns.Add(this.columnHeader3);
			this.lv.Columns.Add(this.columnHeader7);
			this.lv.Columns.Add(this.columnHeader8);
			this.lv.Columns.Add(this.columnHeader4);
			this.lv.Columns.Add(this.columnHeader5);
			this.lv.Columns.Add(this.columnHeader6);
			this.lv.ContextMenu = this.contextMenu1;
			this.lv.FullRowSelect = true;
			this.lv.Location = new System.Drawing.Point(8, 72);
			this.lv.Size = new System.Drawing.Size(208, 152);
			this.lv.View = View.Details;
			this.lv.ColumnClick += new ColumnClickEventHandler(this.lv_ColumnClick);
			this.lv.SelectedIndexChanged += new EventHandler(this.lv_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Κωδικός";
			this.columnHeader1.Width = 70;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Επωνυμία";
			this.columnHeader2.Width = 109;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Επάγγελμα";
			this.columnHeader3.Width = 60;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Τελ.Επίσκεψη";
			this.columnHeader7.TextAlign = HorizontalAlignment.Right;
			this.columnHeader7.Width = 60;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Σχόλιο τελ. επίσκεψης";
			this.columnHeader8.Width = 60;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Υπόλοιπο";
			this.columnHeader4.TextAlign = HorizontalAlignment.Right;
			this.columnHeader4.Width = 60;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Τρ.Τζίρος";
			this.columnHeader5.TextAlign = HorizontalAlignment.Right;
			this.columnHeader5.Width = 60;
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Πρ.Τζίρος";
			this.columnHeader6.TextAlign = HorizontalAlignment.Right;
			this.columnHeader6.Width = 60;
			// 
			// contextMenu1
			// 
			this.contextMenu1.MenuItems.Add(this.menuItem1);
			this.contextMenu1.MenuItems.Add(this.InsPlan);
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "Επιλογή";
			this.menuItem1.Click += new EventHandler(this.Next_Click);
			// 
			// InsPlan
			// 
			this.InsPlan.Text = "Εγγραφή στο πλάνο";
			this.InsPlan.Click += new EventHandler(this.InsPlan_Click);
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(8, 0);
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.Text = "Επιλογή πελάτη";
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 24);
			this.label3.Size = new System.Drawing.Size(56, 20);
			this.label3.Text = "Το πεδίο";
			// 
			// Field
			// 
			this.Field.Items.Add("Κωδικός");
			this.Field.Items.Add("Επωνυμία");
			this.Field.Items.Add("ΑΦΜ");
			this.Field.Items.Add("Κωδικός ή επωνυμία ή ΑΦΜ");
			this.Field.Location = new System.Drawing.Point(72, 24);
			this.Field.ReadOnly = true;
			this.Field.Size = new System.Drawing.Size(144, 20);
			// 
			// FieldProperty
			// 
			this.FieldProperty.Items.Add("αρχίζει με");
			this.FieldProperty.Items.Add("περιέχει");
			this.FieldProperty.Location = new System.Drawing.Point(8, 48);
			this.FieldProperty.ReadOnly = true;
			this.FieldProperty.Size = new System.Drawing.Size(88, 20);
			this.FieldProperty.Text = "αρχίζει με";
			// 
			// Helper
			// 
			this.Helper.Location = new System.Drawing.Point(128, 224);
			this.Helper.Visible = false;
			// 
			// Find
			// 
			this.Find.BackColor = System.Drawing.SystemColors.Control;
			this.Find.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Find.Image = ((System.Drawing.Image)(resources.GetObject("Find.Image")));
			this.Find.Location = new System.Drawing.Point(184, 48);
			this.Find.Size = new System.Drawing.Size(32, 23);
			this.Find.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.Find.Click += new EventHandler(this.Find_Click);
			// 
			// All
			// 
			this.All.Location = new System.Drawing.Point(104, 0);
			this.All.Size = new System.Drawing.Size(112, 16);
			this.All.Text = "Όλοι οι πελάτες";
			this.All.CheckStateChanged += new EventHandler(this.All_CheckStateChanged);
			// 
			// SCust
			// 
			this.ClientSize = new System.Drawing.Size(232, 248);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.All);
			this.Controls.Add(this.Find);
			this.Controls.Add(this.Helper);
			this.Controls.Add(this.FieldProperty);
			this.Controls.Add(this.Field);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.PropText);
			this.Text = "Επιλογή πελάτη";
			this.Resize += new EventHandler(this.SCust_Resize);
			this.Closing += new CancelEventHandler(this.SCust_Closing);
		}
		#endregion

		/// <summary>
		/// Προσαρμογή των controls στο μέγεθος της φόρμας
		/// </summary>
		private void SCust_Resize(object sender, EventArgs e)
		{
			// Layout depends on the main form's absolute size, so nothing is moved before the main
			// form exists.
			if (FormHelper.MainForm == null) return;

			int AbsLeft = lv.Left;
			// The list's left offset also serves as the margin, and right edges line up at nWidth;
			// for example, AbsWidth 240 and lv.Left 8 give nWidth 232, so Find.Left is 232 - 32 =
			// 200.
			int nWidth = FormHelper.MainForm.AbsWidth - AbsLeft;

			All.Left = nWidth - All.Width;
			Field.Width = nWidth - Field.Left;
			Find.Left = nWidth - Find.Width;
			PropText.Left = FieldProperty.Right + AbsLeft;
			// AbsLeft << 2 is four margins; with AbsWidth 240, margin 8, FieldProperty 88 and Find
			// 32, the text box gets 240 - 32 - 88 - 32 = 88 pixels.
			PropText.Width = FormHelper.MainForm.AbsWidth - (AbsLeft << 2) - FieldProperty.Width - Find.Width;
			lv.Width = nWidth - lv.Left;
			// The list fills down to AbsHeight, leaving a bottom margin equal to the left one.
			lv.Height = FormHelper.MainForm.AbsHeight - lv.Top - AbsLeft;
		}

		/// <summary>
		/// Επιλέγει τον πελάτη και κλείνει την φόρμα
		/// </summary>
		private void Next_Click(object sender, EventArgs e)
		{
			try
			{
				// Helper holds the code of the selected row; the form is hidden only when
				// SelectCustomer returns non-null, otherwise it stays open.
				if (FormHelper.SelectCustomer(FormHelper.MainForm, Helper.Text) != null)
				{
					string act = null;
					
					ClearDataVars();
					if (control != null)
						act = Helper.Text;
					
					PretendClose();

					// προτείνουμε τον κωδικό πελάτη στο επόμενο control
					if (control != null)
					{
						// The chosen code is written into the source control after the form is
						// hidden, and focus moves there.
						control.Text = act;
						control.Focus();
					}
				}
			}
			catch (Exception ex)
			{
				// Any failure is shown through iFunc.ExcMessage and the form stays open.
				iFunc.ExcMessage(ex);
			}
		}

		private void ClearDataVars()
		{
			sda = null;
			ds = null;
			dt = null;
		}

		/// <summary>
		/// Εμφανίζει τις επιλογές ανάλογα με τις τιμές
		/// που έχει βάλει ο χρήστης
		/// </summary>
		private void Find_Click(object sender, EventArgs e)
		{
			// sort = 2 means column 1 (COMPANY) ascending, so each new search starts sorted by
			// name.
			filter = PropText.Text; // φιλτραρισμένη κατάσταση
			sort = 2; // αλφαβητική ταξινόμηση κατά επωνυμία (στήλη 1)
			
			RefreshList(true);
		}

		/// <summary>
		/// Ανανέωση της λίστας
		/// </summary>
		/// <param name="bReload">True αν επαναλαμβάνεται το ερώτημα</param>
		private void RefreshList(bool bReload)
		{
			// A query runs when forced or when no data is loaded yet; otherwise only the display
			// order of dt changes.
			if (sda == null || bReload)
			{
				// φορμαρισμένο φίλτρο
				string sqlFilter = null;
				// μοτίβο αναζήτησης και πλήθος εμφανίσεών του στο φίλτρο
				string pattern = null;
				int nPatterns = 0;
				
				filter = filter.Trim();
				if (filter.Length != 0)
				{
					iFunc.PrepareMat(ref filter);
					// "starts with" gives filter + "%", "contains" gives "%" + filter + "%"; for
					// example, "ab" becomes "ab%" or "%ab%".
					pattern = (FieldProperty.SelectedIndex == 1 ? "%" : string.Empty) + filter + "%";
					// Field indices 0 to 2 search one column; index 3, the default set by
					// IncaInit, binds the same pattern three times.
					if (Field.SelectedIndex < 3)
					{
						string contextfield;
						if (Field.SelectedIndex == 0)
							contextfield = "m.LOGIN";
						else if (Field.SelectedIndex == 1)
							contextfield = "COMPANY";
						else
							contextfield = "VATNO";

						sqlFilter = String.Format("({0} LIKE ?)", contextfield);
						nPatterns = 1;
					}
					else
					{
						sqlFilter = "(m.LOGIN LIKE ? OR COMPANY LIKE ? OR VATNO LIKE ?)";
						nPatterns = 3;
					}
				}
				if (!All.Checked)
				{
					if (sqlFilter != null && sqlFilter.Length != 0)
						sqlFilter += " AND ";
					// When no text filter exists, sqlFilter is null and the += still yields
					// "(m.RESELID=?)", since C# concatenation treats null as empty.
					sqlFilter += "(m.RESELID=?)";
				}

				// The ? placeholders are positional, so parameters must be added in the order
				// AGENTID, then each pattern, then RESELID, matching the SQL text; the second
				// command repeats that order.
				string sQuery_1 = String.Format("SELECT COUNT(*) FROM ISHOP_MBR m WHERE AGENTID=?{0}", sqlFilter == null || sqlFilter.Length == 0 ? string.Empty : " AND " + sqlFilter);
				SqlCeCommand cmd = new SqlCeCommand(sQuery_1, iFunc.DB);
				SqlCeParameterCollection par = cmd.Parameters;
				par.Add("AGENTID", FormHelper.MainForm.AgentID);
				for (int ip = 0; ip < nPatterns; ip++)
					par.Add("PATTERN" + ip, pattern);
				if (!All.Checked)
					par.Add("RESELID", FormHelper.MainForm.ReselID);
					
				// ελέγχουμε πως το πλήθος των εγγραφών δεν ξεπερνάει το λογικό όριο
				// δηλαδή τις 200. Εαν το ξεπερνάει δεν κάνουμε τίποτε.

				object cnt = cmd.ExecuteScalar();
				cmd.Dispose();
				// A non-integer or null count is taken as 0, so the detailed query still runs.
				int iCnt = cnt != null && cnt != DBNull.Value && cnt is int ? (int) cnt : 0;
				// Above 200 matches the list is emptied and the count is reported; the return
				// leaves sda, ds and dt as they were.
				if (iCnt > 200)
				{
					lv.Items.Clear();
					fh.ShowMsg(
						"Η αναζήτησή σας επέστρεψε περισσότερες από 200 εγγραφές. Πρέπει να την περιορίσετε!",
						String.Format("{0} εγγραφές", iCnt));
					return;
				}
				
				// σχηματίζουμε το ερώτημα
				string sQuery_2 = String.Format(@"SELECT * FROM ISHOP_MBR m LEFT JOIN ISHOP_MBR_PROP p
					ON (m.AGENTID=p.AGENTID AND m.LOGIN=MBR_LOGIN AND GCAT=1) 
					LEFT JOIN ISHOP_CUVISIT v ON (m.AGENTID=v.AGENTID AND m.LOGIN=v.LOGIN)
					WHERE m.AGENTID=?{0} ORDER BY m.LOGIN,VISDAYTIME DESC", (sqlFilter == null || sqlFilter.Length == 0 ? string.Empty : " AND " + sqlFilter));
				
				// Joining the property rows (GCAT=1) and the visits can give several rows per
				// customer; ConstructTable merges them.
				SqlCeCommand sc = new SqlCeCommand(sQuery_2, iFunc.DB);
				par = sc.Parameters;
				par.Add("AGENTID", FormHelper.MainForm.AgentID);
				for (int ip = 0; ip < nPatterns; ip++)
					par.Add("PATTERN" + ip, pattern);
				if (!All.Checked)
					par.Add("RESELID", FormHelper.MainForm.ReselID);

				// παίρνουμε του πίνακα
				sda = new SqlCeDataAdapter(sc);
				ds = new DataSet();
				sda.Fill(ds);
				dt = ConstructTable(ds.Tables[0]);
			}

			// The wait cursor and Refresh paint the screen before the slow fill loop starts.
			Cursor.Current = Cursors.WaitCursor;
			this.Refresh();
			
			lv.BeginUpdate();
			lv.Items.Clear();

			// φτιάχνουμε τον πίνακα από τις γραμμές
			int nColumnCount = dt.Columns.Count;
			string[] colNames = new String[nColumnCount];
			Type[] colTypes = new Type[nColumnCount];
			
			// πάρε τους τύπους των στηλών
			int icol = 0, ni = 0;
			foreach (DataColumn dc in dt.Columns)
			{
				colNames[icol] = dc.ColumnName;
				colTypes[icol] = dc.DataType;
				icol++;
			}

			// σχημάτισε το ταξινομημένο view με βάση τον δείκτη
			// με τον οποίο πρέπει να ταξινομηθούν
			StringBuilder sd = new StringBuilder(colNames[sort / 2]);
			if (sort % 2 != 0)
				sd.Append(" DESC");
			// colNames follow dt's column order, which matches the list view headers; for example,
			// sort 7 gives "VISDAYTIME DESC".
			dt.DefaultView.Sort = sd.ToString();

			string[] LVarray = new String[nColumnCount];			
			foreach (System.Data.DataRowView adataRow in dt.DefaultView)
			{
				icol = 0;
				for (; icol < nColumnCount; icol++)
				{
					// String columns cannot be null because ConstructTable disallows it; decimals
					// use iFunc.CurrFormat, and a missing visit date becomes an empty cell.
					if (colTypes[icol] == typeof(string))
						LVarray[icol] = (string) adataRow.Row[icol];
					else if (colTypes[icol] == typeof(decimal))
						LVarray[icol] = ((decimal) adataRow.Row[icol]).ToString(iFunc.CurrFormat);
					else if (colTypes[icol] == typeof(DateTime))
						LVarray[icol] = adataRow.Row.IsNull(icol) ? string.Empty : ((DateTime) adataRow.Row[icol]).ToShortDateString();
					else
						LVarray[icol] = adataRow.Row[icol].ToString();
				}
				lv.Items.Add(new ListViewItem(LVarray));
				// DoEvents every ten rows keeps the UI responding while a long list loads.
				if ((ni % 10) == 0) Application.DoEvents();
				ni++;
			}
			
			lv.EndUpdate();

			// ανάλογα με το αν υπάρχει επιλεγμένο ανάβει το λίφιτ
			FormHelper.MainForm[BToolType.F8ListI].Enabled = lv.Items.Count > 0;
			// Selecting the first row raises lv_SelectedIndexChanged, which fills Helper and
			// enables the selection tools.
			if (lv.Items.Count > 0 && lv.SelectedIndices.Count == 0)
				lv.Items[0].Selected = true;

			Cursor.Current = Cursors.Default;
		}


		/// <summary>
		/// Εισάγει το SELECT διαρθρωμένο σε στήλες που προσδιορίζουν τα δεδομένα,
		/// ΠΡΟΣΟΧΗ: ΤΑ ΔΕΔΟΜΕΝΑ ΔΙΑΤΕΤΑΓΜΕΝΑ ΤΑΞΙΝΟΜΗΜΕΝΑ ΑΠΟ ΤΟΝ ΠΕΛΑΤΗ
		/// </summary>
		private DataTable ConstructTable(DataTable idt)
		{
			// Sorting by LOGIN puts each customer's rows next to each other, so the loop below can
			// spot a new customer by a change of login.
			DataView dv = idt.DefaultView;
			dv.Sort = "LOGIN";
			DataTable table = new DataTable("Table");
			DataColumn dc = null;

			string[] customerCols = new string[] { "LOGIN", "COMPANY", "JOB", "VISDAYTIME", "COMMENT" };
			string[] amountCols = new string[] { "TRE_XRH_YPOL_A", "TRE_XRH_TZI", "PRO_XRH_TZI" };
			
			// δημιούργησε τις στήλες
			foreach (string colname in customerCols)
			{
				// VISDAYTIME is a DateTime so that sorting is chronological, and it is the only
				// nullable column, for customers without visits; the others default to empty or 0.
				bool bDate = colname == "VISDAYTIME"; // ημερομηνία, για χρονολογική ταξινόμηση
				dc = new DataColumn(colname, bDate ? typeof(DateTime) : typeof(string));
				dc.DefaultValue = bDate ? (object) DBNull.Value : string.Empty;
				dc.AllowDBNull = bDate;
				table.Columns.Add(dc);
			}

			foreach (string colname in amountCols)
			{
				dc = new DataColumn(colname, typeof(decimal));
				dc.DefaultValue = 0M;
				dc.AllowDBNull = false;
				table.Columns.Add(dc);
			}

			// παράμετροι για την αναλυτική επεξεργασία
			string prevLogin = null;
			DataRow dr = null;
			decimal ctz = 0, ptz = 0, ypol = 0;
			
			// βρόχος αποκλειστικής ανάγνωσης
			foreach (DataRowView drv in dv)
			{
				// When the login changes, the previous customer's row gets its totals and is
				// added, and a fresh row is started with zeroed totals.
				string login = iFunc.Str(drv, "LOGIN");
				// αν άλλαξε ο πελάτης
				if (login != prevLogin)
				{
					// συμπλήρωσε το row και φύλαξέ το
					if (dr != null)
					{
						LoadRowValues(dr, ptz, ctz, ypol);
						table.Rows.Add(dr);
					}
					
					// ξεκίνημα νέου πελάτη
					prevLogin = login;
					ypol = ctz = ptz = 0;
					dr = table.NewRow();
					dr["LOGIN"] = login;
					dr["COMPANY"] = iFunc.Str(drv, "COMPANY");
					dr["JOB"] = iFunc.Str(drv, "JOB");
					// Visit date and comment come from the first row of this customer in the view.
					dr["VISDAYTIME"] = drv["VISDAYTIME"];
					dr["COMMENT"] = iFunc.Str(drv, "COMMENT");
				}
				
				// Every joined row is passed to UpdateEconomicMbrProp, which adds to the three
				// running totals through the ref arguments.
				iFunc.UpdateEconomicMbrProp(drv.Row, ref ptz, ref ctz, ref ypol);
			}

			// επισυνάπτουμε το τελευταίο row
			if (dr != null)
			{
				// The last customer has no following change of login, so it is added after the
				// loop; empty input adds no rows.
				LoadRowValues(dr, ptz, ctz, ypol);
				table.Rows.Add(dr);
			}

			table.AcceptChanges();
			return table;
		}

		/// <summary>
		/// ptz, ctz and ypol go to the PRO_XRH_TZI, TRE_XRH_TZI and TRE_XRH_YPOL_A columns
		/// respectively.
		/// </summary>
		private static void LoadRowValues(DataRow r, decimal ptz, decimal ctz, decimal ypol)
		{
			r["PRO_XRH_TZI"] = ptz;
			r["TRE_XRH_TZI"] = ctz;
			r["TRE_XRH_YPOL_A"] = ypol;
		}

		/// <summary>
		/// Απομαγνητοφωνεί το κείμενο του επιλεγμένου item στο Helper
		/// Ενεργοποιεί το Return
		/// </summary>
		private void lv_SelectedIndexChanged(object sender, EventArgs e)
		{
			ListView lv = sender as ListView;
			bool bRowSelected = lv != null && lv.SelectedIndices.Count > 0;
			// The plan menu item, F10 and F8ListI are enabled only while a row is selected; when
			// the selection is cleared, Helper keeps the last code.
			InsPlan.Enabled = FormHelper.MainForm[BToolType.F10].Enabled = FormHelper.MainForm[BToolType.F8ListI].Enabled = bRowSelected;
			if (bRowSelected)
				Helper.Text = lv.Items[lv.SelectedIndices[0]].Text;
		}

		/// <summary>
		/// Escape
		/// </summary>
		private void Prev_Click(object sender, EventArgs e)
		{
			ClearDataVars();
			PretendClose();
		}

		/// <summary>
		/// PretendClose
		/// </summary>
		private void PretendClose()
		{
			// Cancel is reset before each call so a value left from an earlier call cannot block
			// hiding.
			closingArgs.Cancel = false;
			SCust_Closing(this, closingArgs);
			if (!closingArgs.Cancel)
			{
				// The form is hidden rather than closed, and its inputs are reset for the next
				// use; All is cleared after Hide, so its change handler sees the form invisible
				// and skips the search.
				FormHelper.MainForm.Show();
				this.Hide();
				lv.Items.Clear();
				All.Checked = false;
				PropText.Text = String.Empty;
				FormHelper.RemoveForm(this);
			}
		}

		#region sorting
		private void lv_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			// αν ο κωδικός και η τιμή ταξινόμησης προέρχεται από την ίδια
			// στήλη τότε εναλλαγή σειράς ταξινόμησης για αυτή
			if (sort / 2 == e.Column)
			{
				// Clicking the sorted column again flips its direction, and clicking another
				// column sorts it ascending; from sort 2, clicking column 1 gives 3, and clicking
				// column 4 gives 8.
				if (sort % 2 == 1)
					sort--;
				else
					sort++;
			}
			else
				sort = e.Column * 2;

			// Re-sorts the loaded table without querying, unless nothing has been loaded yet.
			RefreshList(false);
		}
		#endregion

		private void SCust_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Saves column widths, then pops the toolbar state pushed in IncaInit.
			iFunc.StoreListViewColumnWidths(lv, IniSection);

			BTool.PopState();
			if (FormHelper.MainForm.IsCE)
				FormHelper.FixForDisplayOnCe(this, false);
		}

		/// <summary>
		/// Any change of All reruns the search, but only while the form is visible, which skips the
		/// resets done in PretendClose.
		/// </summary>
		private void All_CheckStateChanged(object sender, EventArgs e)
		{
			// αναζήτησε αφού αλλάξει η τιμή του flag
			// ανεξάρτητα από την προηγούμενή της, όχι όμως στο κλείσιμο της φόρμας
			if (!Visible)
				return;
			Find_Click(Find, EventArgs.Empty);
		}

		/// <summary>
		/// Εγγραφή στο πλάνο ή επίσκεψης νέου πελάτη
		/// </summary>
		private void InsPlan_Click(object sender, EventArgs e)
		{
			// The entry form receives true and the selected customer's code; OnSuccessHandler is
			// attached to its Success event.
			insplan = new InsPlanOrVisit(true, Helper.Text);
			// για να επιστρέψει τον κωδικό της καταχώρησης
			insplan.Success += OnSuccessHandler;
			FormHelper.ShowForm(insplan);
		}

		private void OnSuccessfulInsertion(object sender, EventArgs e)
		{
		}


		#region IIncaForm Members

		/// <summary>
		/// Ενεργοποίηση της λίστας
		/// </summary>
		public void IncaInit()
		{
			Form1 fm = FormHelper.MainForm;
			
			// κουμπιά του toolbar
			BTool.PushState();
			// The toolbar state is saved before its handlers are cleared; SCust_Closing pops it.
			BTool.ClearAllHandlers();
			BTool tx;
			
			tx = fm[BToolType.F3];
			tx.Handler = new EventHandler(Find_Click);
			tx.Enabled = true;
			
			tx = fm[BToolType.F8ListI];
			tx.Handler = new EventHandler(Next_Click);
			// F8ListI and F10 stay disabled until lv_SelectedIndexChanged sees a selected row.
			tx.Enabled = false; // μόλις διαλέξει ο χρήστης θα ενεργοποιηθεί

			tx = fm[BToolType.F8ListO];
			tx.Handler = new EventHandler(Prev_Click);
			tx.Enabled = true;

			tx = fm[BToolType.F10];
			tx.Handler = new EventHandler(InsPlan_Click);
			tx.Enabled = false; // μόλις διαλέξει ο χρήστης θα ενεργοποιηθεί

			// φόρτωση των control
			PropText.Focus();
			// The last Field item searches code, name and VAT number together.
			Field.SelectedIndex = Field.Items.Count - 1; // εξ ορισμού κωδικός | επωνυμία | ΑΦΜ
			FieldProperty.SelectedIndex = 0; // αρχίζει με | περιέχει

			if (PropText.Text.Length != 0)
				Find_Click(Find, EventArgs.Empty);
			
			// All is set after the first search; if this changes its value while the form is
			// visible, All_CheckStateChanged searches again.
			All.Checked = !fm.SyncCustomer; // ανατροπή της επιλογής της μεθόδου

			// αφαίρεση του melsatix εαν δεν υπάρχει στο παρόν customerinfo
			if (!iFunc.MegatronEcon && lv.Columns.Count > 5)
			{
				// Without iFunc.MegatronEcon the last three columns, the amount columns, are
				// removed; the count guard stops this from repeating on a later IncaInit, because
				// only five columns remain.
				for (int i = 0; i < 3; i++)
					lv.Columns.RemoveAt(lv.Columns.Count - 1);
			}

			// επαναφορά εμφάνισης της λίστας
			iFunc.GetListViewColumnWidths(lv, IniSection);
		}

		#endregion
	}
}
