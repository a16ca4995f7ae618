/*
 * Shows one of four read-only reports for a single customer, picked by the main form's level-2
 * menu selection: a g1100 ledger with a running Χ/Π balance, a row list from S8000 with a computed
 * discount percentage, per-item quantity totals with the latest date, or a comparison of
 * quantities and values between the current and previous fiscal year. IncaInit fixes the mode,
 * stacks the four list views in one place and shows only the matching one. A customer code typed
 * in Login enables KartButton, whose click runs the mode's lazily built SqlCe command into a
 * cached DataSet and renders it. Column clicks re-sort that cached DataSet without querying again,
 * and Closing saves column widths and pops the toolbar state pushed in IncaInit.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using com.bratanix;

namespace pocketerp {
	[CLSCompliant(false)]
	public class Info2 : System.Windows.Forms.Form, IIncaForm {
		private Label Header;
		public com.bratanix.IncaControls.IncaTextBox2 Login;
		private Label label8;
		private Label Customer;
		private FormHelper fh;
		/// <summary>
		/// Re-entry guard for CustomerChanged, which writes back to Login.Text and so raises
		/// TextChanged again from inside itself.
		/// </summary>
		private bool inCustomerChanged=false;
		private ListView lv;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ColumnHeader columnHeader5;
		private ColumnHeader columnHeader6;
		private ColumnHeader columnHeader7;
		private ColumnHeader columnHeader8;
		private ColumnHeader columnHeader9;
		private ColumnHeader columnHeader10;
		private ColumnHeader columnHeader11;
		private ListView lv2;
		/// <summary>
		/// Last customer code that was looked up, so the same code is not looked up again.
		/// </summary>
		private string prev_cust;
		/// <summary>
		/// The four mode flags each compare against a different selection string, so at most one of
		/// them is true.
		/// </summary>
		private bool stockon;
		private bool account;
		private DataSet StockonDS=null;
		/// <summary>
		/// Sort keys for lv2, in the same order as its columns; a nonzero StockonSort n picks
		/// StockonFlds[|n|-1].
		/// </summary>
		private static string[] StockonFlds = 
			new string[] {"S80RDA","S80RNU","S80COD1","S80NAM","S80DES","S80QUA1","S80VAL1","DISCPERC"};
		/// <summary>
		/// 0 keeps the query order, +n sorts ascending on field n-1, and -n sorts descending on it;
		/// the other *Sort fields follow the same rule.
		/// </summary>
		private int StockonSort=0;
		private bool stockon_grp;
		private static string[] StockonGrpFlds=
			new string[] {"S80COD1","S80NAM","TQUA","MXDAY"};
		private DataSet StockonGrpDS=null;
		private int StockonGrpSort=0;
		private bool stockon_cmp;
		/// <summary>
		/// Subtracted from the first day of the next month to get the last day of the selected
		/// month.
		/// </summary>
		private static readonly TimeSpan oneday = new TimeSpan(1,0,0,0);
		/// <summary>
		/// Matches lv4's column order: current quantity and value, then previous quantity and
		/// value.
		/// </summary>
		private static string[] StockonCmpFlds=
			new string[] {"S80COD1","S80NAM","TQUA1","TVAL1","TQUA2","TVAL2"};
		private DataSet StockonCmpDS=null;
		private int StockonCmpSort=0;
		/// <summary>
		/// Matches lv's five columns; G11FDC is read separately for the balance and is not a sort
		/// key.
		/// </summary>
		private static string[] AccountFlds=
			new string[] {"G11RFD","G11RFN1","G11COM","G11VAL","SFDC"};
		private ListView lv3;
		private ColumnHeader columnHeader12;
		private ColumnHeader columnHeader13;
		private ColumnHeader columnHeader14;
		private DataSet AccountDS=null;
		private int AccountSort=0;
		private OpenNETCF.Windows.Forms.Button2 Prev;
		private OpenNETCF.Windows.Forms.Button2 button3;
		private ColumnHeader columnHeader15;
		private OpenNETCF.Windows.Forms.Button2 CustButton;
		private OpenNETCF.Windows.Forms.Button2 KartButton;
		private com.bratanix.IncaControls.IncaTextBox2 Total;
		private ColumnHeader columnHeader16;
		private ColumnHeader columnHeader17;
		private ColumnHeader columnHeader1;
		/// <summary>
		/// When non-empty, the customer is fixed by the caller: Login is locked and the report
		/// loads right away.
		/// </summary>
		private string dispCustomer;
		/// <summary>
		/// Numeric format for quantities, built from the main form's QuaDec.
		/// </summary>
		private string qds;
		private Label MonthLabel;
		private ComboBox Month;
		private ColumnHeader columnHeader18;
		private ColumnHeader columnHeader19;
		private ColumnHeader columnHeader20;
		private ColumnHeader columnHeader21;
		private ListView lv4;
		private ColumnHeader columnHeader22;
		private ColumnHeader columnHeader23;
		private CheckBox OneMonth;
		/// <summary>
		/// Commands are created on first use by the g11rcmd/s80* properties and disposed in
		/// Dispose.
		/// </summary>
		private SqlCeCommand m_g11rcmd;
		private SqlCeCommand m_s80rcmd;
		private SqlCeCommand m_s80grcmd;
		private SqlCeCommand m_s80cmpcmd;

		public Info2(string customer) {
			InitializeComponent();
			fh=new FormHelper(this);
			// A null customer is treated like an empty one, so later Length checks need no null
			// test.
			dispCustomer=customer==null?string.Empty:customer.Trim();
		}

		/// <summary>
		/// Must be called after construction, once FormHelper.MainForm is available. The
		/// BTool.PushState here pairs with the PopState in Info2_Closing.
		/// </summary>
		public void IncaInit() {
			Form1 form1=FormHelper.MainForm;
			Prev.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool t=form1[BToolType.OK];
			t.Handler=new EventHandler(Prev_Click);
			t.Enabled=true;
			IsCustomerSelected=false;
			Header.Text=form1.level2MenuSelectionDesc;
			CustButton.Size = KartButton.Size;
			CustButton.Location = KartButton.Location;
			this.stockon=form1.level2MenuSelection=="stockon";
			this.stockon_grp=form1.level2MenuSelection=="stockon_grp";
			this.stockon_cmp=form1.level2MenuSelection=="stockon_cmp";
			this.account=form1.level2MenuSelection=="account";
			if (!this.stockon_cmp) {
				// When the month row is hidden, lv moves up into its place. This must happen
				// before the next line, which copies lv's position to the other three lists.
				lv.Top=MonthLabel.Top;	Month.Visible=MonthLabel.Visible=false;
			} else {
				// Setting the index here does not trigger a fill, because
				// Month_SelectedIndexChanged is attached only further down.
				Month.SelectedIndex=DateTime.Today.Month-1;
			}
			lv2.Location=lv3.Location=this.lv4.Location=this.lv.Location;
			lv2.Size=lv3.Size=this.lv4.Size=this.lv.Size;
			this.Prev.Visible=Total.Visible=this.account||this.stockon_cmp;
			this.lv.Visible=this.account;
			this.lv2.Visible=this.stockon;
			this.lv3.Visible=this.stockon_grp;
			OneMonth.Visible=this.lv4.Visible=this.stockon_cmp;
			// With QuaDec 2 this gives "F02", so a quantity of 1.5 shows as "1.50".
			this.qds=String.Format("F{0:00}",form1.QuaDec);
			Login.Focus();
			Refresh();
			if (dispCustomer.Length==0) {
				t=form1[BToolType.Add];
				t.Handler=new EventHandler(button3_Click);
				t.Enabled=true;
			} else {
				button3.Hide();
				Login.ReadOnly=true;
				Login.Text=dispCustomer;
				CustButton.Visible=KartButton.Visible=false;
				// With a fixed customer, the report loads immediately as if KartButton had been
				// pressed.
				KartButton_Click(KartButton,new EventArgs());
			}
			Month.SelectedIndexChanged+=new EventHandler(Month_SelectedIndexChanged);
			iFunc.GetListViewColumnWidths(lv,"Info2");
			iFunc.GetListViewColumnWidths(lv2,"Info2_2");
			iFunc.GetListViewColumnWidths(lv3,"Info2_3");
			iFunc.GetListViewColumnWidths(lv4,"Info2_4");
		}


		/// Clean up any resources being used.
		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (m_g11rcmd!=null) m_g11rcmd.Dispose();
				if (m_s80rcmd!=null) m_s80rcmd.Dispose();
				if (m_s80grcmd!=null) m_s80grcmd.Dispose();
				if (m_s80cmpcmd!=null) m_s80cmpcmd.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer layout. Login.TextChanged drives CustomerChanged, and OneMonth shares the Month
		/// change handler.
		/// </summary>
		void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Info2));
			this.Header = new System.Windows.Forms.Label();
			this.Login = new com.bratanix.IncaControls.IncaTextBox2();
			this.label8 = new System.Windows.Forms.Label();
			this.Customer = new System.Windows.Forms.Label();
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader16 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.lv2 = new System.Windows.Forms.ListView();
			this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader9 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader10 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader11 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader17 = new System.Windows.Forms.ColumnHeader();
			this.lv3 = new System.Windows.Forms.ListView();
			this.columnHeader12 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader13 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader14 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader15 = new System.Windows.Forms.ColumnHeader();
			this.Prev = new OpenNETCF.Windows.Forms.Button2();
			this.button3 = new OpenNETCF.Windows.Forms.Button2();
			this.CustButton = new OpenNETCF.Windows.Forms.Button2();
			this.KartButton = new OpenNETCF.Windows.Forms.Button2();
			this.Total = new com.bratanix.IncaControls.IncaTextBox2();
			this.MonthLabel = new System.Windows.Forms.Label();
			this.Month = new System.Windows.Forms.ComboBox();
			this.lv4 = new System.Windows.Forms.ListView();
			this.columnHeader18 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader19 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader20 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader22 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader21 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader23 = new System.Windows.Forms.ColumnHeader();
			this.OneMonth = new System.Windows.Forms.CheckBox();
			// 
			// Header
			// 
			this.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.Header.Location = new System.Drawing.Point(8, 0);
			this.Header.Size = new System.Drawing.Size(216, 20);
			// 
			// Login
			// 
			this.Login.AcceptsTab = true;
			this.Login.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.Login.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Caps;
			this.Login.Location = new System.Drawing.Point(64, 24);
			this.Login.MaxLength = 20;
			this.Login.Size = new System.Drawing.Size(64, 20);
			this.Login.Text = "";
			this.Login.TextChanged += new EventHandler(this.CustomerChanged);
			// 
			// label8
			// 
			this.label8.Location = new System.Drawing.Point(8, 24);
			this.label8.Size = new System.Drawing.Size(56, 16);
			this.label8.Text = "Πελάτης";
			// 
			// Customer
			// 
			this.Customer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.Customer.ForeColor = System.Drawing.Color.CornflowerBlue;
			this.Customer.Location = new System.Drawing.Point(8, 48);
			this.Customer.Size = new System.Drawing.Size(208, 16);
			// 
			// lv
			// 
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.Columns.Add(this.columnHeader3);
			this.lv.Columns.Add(this.columnHeader16);
			this.lv.Columns.Add(this.columnHeader4);
			this.lv.Columns.Add(this.columnHeader5);
			this.lv.Location = new System.Drawing.Point(8, 96);
			this.lv.Size = new System.Drawing.Size(216, 128);
			this.lv.View = System.Windows.Forms.View.Details;
			this.lv.ColumnClick += new ColumnClickEventHandler(this.lv_ColumnClick);
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Ημ/νία";
			this.columnHeader2.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader2.Width = 60;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Παραστατικό";
			this.columnHeader3.Width = 60;
			// 
			// columnHeader16
			// 
			this.columnHeader16.Text = "Σχόλιο";
			this.columnHeader16.Width = 60;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Ποσό";
			this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader4.Width = 60;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Χ/Π";
			this.columnHeader5.Width = 31;
			// 
			// lv2
			// 
			this.lv2.Columns.Add(this.columnHeader6);
			this.lv2.Columns.Add(this.columnHeader7);
			this.lv2.Columns.Add(this.columnHeader8);
			this.lv2.Columns.Add(this.columnHeader9);
			this.lv2.Columns.Add(this.columnHeader1);
			this.lv2.Columns.Add(this.columnHeader10);
			this.lv2.Columns.Add(this.columnHeader11);
			this.lv2.Columns.Add(this.columnHeader17);
			this.lv2.Location = new System.Drawing.Point(8, 120);
			this.lv2.Size = new System.Drawing.Size(216, 104);
			this.lv2.View = System.Windows.Forms.View.Details;
			this.lv2.ColumnClick += new ColumnClickEventHandler(this.lv2_ColumnClick);
			// 
			// columnHeader6
			// 
			this.columnHeader6.Text = "Ημ/νία";
			this.columnHeader6.Width = 60;
			// 
			// columnHeader7
			// 
			this.columnHeader7.Text = "Παρ.";
			this.columnHeader7.Width = 35;
			// 
			// columnHeader8
			// 
			this.columnHeader8.Text = "Είδος";
			this.columnHeader8.Width = 39;
			// 
			// columnHeader9
			// 
			this.columnHeader9.Text = "Περιγραφή";
			this.columnHeader9.Width = 60;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Σχόλιο";
			this.columnHeader1.Width = 60;
			// 
			// columnHeader10
			// 
			this.columnHeader10.Text = "Ποσότητα";
			this.columnHeader10.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader10.Width = 60;
			// 
			// columnHeader11
			// 
			this.columnHeader11.Text = "Αξία";
			this.columnHeader11.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader11.Width = 60;
			// 
			// columnHeader17
			// 
			this.columnHeader17.Text = "Έκπτωση (%)";
			this.columnHeader17.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader17.Width = 60;
			// 
			// lv3
			// 
			this.lv3.Columns.Add(this.columnHeader12);
			this.lv3.Columns.Add(this.columnHeader13);
			this.lv3.Columns.Add(this.columnHeader14);
			this.lv3.Columns.Add(this.columnHeader15);
			this.lv3.Location = new System.Drawing.Point(8, 144);
			this.lv3.Size = new System.Drawing.Size(216, 80);
			this.lv3.View = System.Windows.Forms.View.Details;
			this.lv3.ColumnClick += new ColumnClickEventHandler(this.lv3_ColumnClick);
			// 
			// columnHeader12
			// 
			this.columnHeader12.Text = "Είδος";
			this.columnHeader12.Width = 39;
			// 
			// columnHeader13
			// 
			this.columnHeader13.Text = "Περιγραφή";
			this.columnHeader13.Width = 60;
			// 
			// columnHeader14
			// 
			this.columnHeader14.Text = "Ποσότητα";
			this.columnHeader14.Width = 60;
			// 
			// columnHeader15
			// 
			this.columnHeader15.Text = "Τελ. Κίν.";
			this.columnHeader15.Width = 60;
			// 
			// Prev
			// 
			this.Prev.BackColor = System.Drawing.SystemColors.Control;
			this.Prev.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Prev.Image = ((System.Drawing.Image)(resources.GetObject("Prev.Image")));
			this.Prev.Location = new System.Drawing.Point(8, 232);
			this.Prev.Size = new System.Drawing.Size(72, 24);
			this.Prev.Text = "Πίσω";
			this.Prev.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.Prev.Click += new EventHandler(this.Prev_Click);
			// 
			// button3
			// 
			this.button3.BackColor = System.Drawing.SystemColors.Control;
			this.button3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button3.Image = ((System.Drawing.Image)(resources.GetObject("button3.Image")));
			this.button3.Location = new System.Drawing.Point(136, 24);
			this.button3.Size = new System.Drawing.Size(24, 20);
			this.button3.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.button3.Click += new EventHandler(this.button3_Click);
			// 
			// CustButton
			// 
			this.CustButton.BackColor = System.Drawing.SystemColors.Control;
			this.CustButton.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.CustButton.Location = new System.Drawing.Point(168, 32);
			this.CustButton.Size = new System.Drawing.Size(56, 24);
			this.CustButton.Text = "Πελάτης";
			this.CustButton.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.CustButton.Visible = false;
			this.CustButton.Click += new EventHandler(this.CustButton_Click);
			// 
			// KartButton
			// 
			this.KartButton.BackColor = System.Drawing.SystemColors.Control;
			this.KartButton.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.KartButton.Enabled = false;
			this.KartButton.Location = new System.Drawing.Point(168, 24);
			this.KartButton.Size = new System.Drawing.Size(56, 24);
			this.KartButton.Text = "Καρτέλλα";
			this.KartButton.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.KartButton.Click += new EventHandler(this.KartButton_Click);
			// 
			// Total
			// 
			this.Total.AcceptsTab = true;
			this.Total.BackColor = System.Drawing.Color.Yellow;
			this.Total.IsLocked = true;
			this.Total.Location = new System.Drawing.Point(128, 232);
			this.Total.Multiline = true;
			this.Total.Size = new System.Drawing.Size(96, 20);
			this.Total.Text = "";
			this.Total.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			// 
			// MonthLabel
			// 
			this.MonthLabel.Location = new System.Drawing.Point(8, 64);
			this.MonthLabel.Size = new System.Drawing.Size(56, 20);
			this.MonthLabel.Text = "Μήνας";
			// 
			// Month
			// 
			this.Month.Items.Add("Ιανουάριος");
			this.Month.Items.Add("Φεβρουάριος");
			this.Month.Items.Add("Μάρτιος");
			this.Month.Items.Add("Απρίλιος");
			this.Month.Items.Add("Μάιος");
			this.Month.Items.Add("Ιούνιος");
			this.Month.Items.Add("Ιούλιος");
			this.Month.Items.Add("Αύγουστος");
			this.Month.Items.Add("Σεπτέμβριος");
			this.Month.Items.Add("Οκτώβριος");
			this.Month.Items.Add("Νοέμβριος");
			this.Month.Items.Add("Δεκέμβριος");
			this.Month.Location = new System.Drawing.Point(64, 64);
			this.Month.Size = new System.Drawing.Size(80, 21);
			// 
			// lv4
			// 
			this.lv4.Columns.Add(this.columnHeader18);
			this.lv4.Columns.Add(this.columnHeader19);
			this.lv4.Columns.Add(this.columnHeader20);
			this.lv4.Columns.Add(this.columnHeader22);
			this.lv4.Columns.Add(this.columnHeader21);
			this.lv4.Columns.Add(this.columnHeader23);
			this.lv4.Location = new System.Drawing.Point(8, 168);
			this.lv4.Size = new System.Drawing.Size(216, 56);
			this.lv4.View = System.Windows.Forms.View.Details;
			this.lv4.ColumnClick += new ColumnClickEventHandler(this.lv4_ColumnClick);
			// 
			// columnHeader18
			// 
			this.columnHeader18.Text = "Είδος";
			this.columnHeader18.Width = 39;
			// 
			// columnHeader19
			// 
			this.columnHeader19.Text = "Περιγραφή";
			this.columnHeader19.Width = 60;
			// 
			// columnHeader20
			// 
			this.columnHeader20.Text = "Ποσότητα τρέχουσας χρήσης";
			this.columnHeader20.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader20.Width = 60;
			// 
			// columnHeader22
			// 
			this.columnHeader22.Text = "Τζίρος τρέχουσας χρήσης";
			this.columnHeader22.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader22.Width = 60;
			// 
			// columnHeader21
			// 
			this.columnHeader21.Text = "Ποσότητα προηγούμενης χρήσης";
			this.columnHeader21.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader21.Width = 60;
			// 
			// columnHeader23
			// 
			this.columnHeader23.Text = "Τζίρος προηγούμενης χρήσης";
			this.columnHeader23.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader23.Width = 60;
			// 
			// OneMonth
			// 
			this.OneMonth.Location = new System.Drawing.Point(160, 64);
			this.OneMonth.Size = new System.Drawing.Size(64, 20);
			this.OneMonth.Text = "Μόνον";
			this.OneMonth.CheckStateChanged += new EventHandler(this.Month_SelectedIndexChanged);
			// 
			// Info2
			// 
			this.ClientSize = new System.Drawing.Size(234, 264);
			this.Controls.Add(this.OneMonth);
			this.Controls.Add(this.lv4);
			this.Controls.Add(this.Month);
			this.Controls.Add(this.MonthLabel);
			this.Controls.Add(this.Total);
			this.Controls.Add(this.KartButton);
			this.Controls.Add(this.CustButton);
			this.Controls.Add(this.button3);
			this.Controls.Add(this.Prev);
			this.Controls.Add(this.lv3);
			this.Controls.Add(this.lv2);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.Login);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.Customer);
			this.Controls.Add(this.Header);
			this.Resize += new EventHandler(this.Info2_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Info2_Closing);

		}

		#endregion
		/// <summary>
		/// Normalises the typed code with iFunc.PrepareMat and writes it back into the box.
		/// Clearing the text drops the selection, while a new code is looked up through
		/// FormHelper.SelectCustomer. The selection state lives in KartButton.Enabled (see
		/// IsCustomerSelected).
		/// </summary>
		private void CustomerChanged(object sender,EventArgs e) {
			if (inCustomerChanged) return;
			inCustomerChanged=true;
			TextBox tb=sender as TextBox;
			string tx=string.Empty;
			if (tb!=null) {
				tx=tb.Text.Trim();
				iFunc.PrepareMat(ref tx);
				tb.Text=tx;
			}

			// A null sender also lands here, because tx stays empty.
			if (tx.Length==0) {
				IsCustomerSelected=false;
				Customer.Text=string.Empty;
			} else if (tx!=prev_cust) {
				// A non-null result counts as found; the company name shown is then read from the
				// main form's Customer.
				IsCustomerSelected=FormHelper.SelectCustomer(FormHelper.MainForm,tx)!=null;
				if (IsCustomerSelected)
					Customer.Text=FormHelper.MainForm.Customer.Company;
				else
					Customer.Text=string.Empty;
				prev_cust=tx;
			}
			inCustomerChanged=false;
		}

		private void button3_Click(object sender,EventArgs e) {
			FormHelper.MainForm.LoadSCust(Login);
		}

		/// <summary>
		/// Locks Login and starts the fill for the current mode with newrec=true, so the data is
		/// queried again for the selected customer. CustButton reappears only when the customer is
		/// not fixed.
		/// </summary>
		private void KartButton_Click(object sender,EventArgs e) {
			fh.SetReadOnly(true,Login);
			KartButton.Hide();
			CustButton.Visible=dispCustomer.Length==0;
			if (account) AccountFillList2(true);
			else if (stockon) StockonFillList2(true);
			else if (stockon_grp) StockonGrpFillList2(true);
			else if (stockon_cmp) StockonCmpFillList2(true);
		}

		/// <summary>
		/// Undoes KartButton_Click: it empties every list and the total and unlocks Login so
		/// another customer can be chosen.
		/// </summary>
		private void CustButton_Click(object sender,EventArgs e) {
			lv.Items.Clear();
			lv2.Items.Clear();
			lv3.Items.Clear();
			this.lv4.Items.Clear();
			Total.Text=string.Empty;
			CustButton.Hide();
			KartButton.Show();
			Login.Focus();
			fh.SetReadOnly(false,Login);
		}

		/// <summary>
		/// No separate field backs this property; KartButton being enabled is the selection state.
		/// </summary>
		public bool IsCustomerSelected {
			get {
				return KartButton.Enabled;
			}
			set {
				KartButton.Enabled=value;
			}
		}

		/// <summary>
		/// When newrec is true, it queries S8000 for the main form's current customer into a new
		/// StockonDS. When false, it only re-sorts and redraws the cached set. If Fill throws, the
		/// message is shown and the list is left empty or partial.
		/// </summary>
		public void StockonFillList2(bool newrec) {
			if (newrec) {
				s80rcmd.Parameters["S80ACC"].Value=FormHelper.MainForm.Customer.Login;
				SqlCeDataAdapter da=new SqlCeDataAdapter(s80rcmd);
				StockonDS=new DataSet();
				try {
					da.Fill(StockonDS);
				} catch (Exception exc) {
					iFunc.ExcMessage(exc);
				}
				da.Dispose();
			}
			DataView dw=null;

			lv2.Items.Clear();
			lv2.BeginUpdate();
			if (StockonDS!=null && StockonDS.Tables.Count>0) {
				dw=StockonDS.Tables[0].DefaultView;
				// For example, StockonSort -3 gives "S80COD1 DESC", and +3 gives "S80COD1 "
				// trimmed to "S80COD1".
				if (StockonSort==0)
					dw.Sort=null;
				else dw.Sort=string.Format("{0} {1}",StockonFlds[Math.Abs(StockonSort)-1],StockonSort<0?"DESC":string.Empty).Trim();
			}
			if (dw!=null) {
				string[] row=null;
				foreach(DataRowView drw in dw) {
					row=new string[] {
						((DateTime)(drw["S80RDA"])).ToShortDateString(),
						(string)(drw["S80RNU"]),
						(string)(drw["S80COD1"]),
						(string)(drw["S80NAM"]),
						(string)(drw["S80DES"]),
						((decimal)(drw["S80QUA1"])).ToString(qds),
						((decimal)(drw["S80VAL1"])).ToString(iFunc.CurrFormat),
						((decimal)(drw["DISCPERC"])).ToString(iFunc.DiscPercFormat)
					};
					lv2.Items.Add(new ListViewItem(row));
				}
			}
			lv2.EndUpdate();
		}

		/// <summary>
		/// Same pattern as StockonFillList2, but it uses the grouped s80grcmd, the StockonGrpDS
		/// cache and lv3.
		/// </summary>
		public void StockonGrpFillList2(bool newrec) {
			if (newrec) {
				s80grcmd.Parameters["S80ACC"].Value=FormHelper.MainForm.Customer.Login;
				SqlCeDataAdapter da=new SqlCeDataAdapter(s80grcmd);
				StockonGrpDS=new DataSet();
				try {
					da.Fill(StockonGrpDS);
				} catch (Exception exc) {
					iFunc.ExcMessage(exc);
				}
				da.Dispose();
			}
			DataView dw=null;

			lv3.Items.Clear();
			lv3.BeginUpdate();
			if (StockonGrpDS!=null && StockonGrpDS.Tables.Count>0) {
				dw=StockonGrpDS.Tables[0].DefaultView;
				if (StockonGrpSort==0)
					dw.Sort=null;
				else dw.Sort=string.Format("{0} {1}",StockonGrpFlds[Math.Abs(StockonGrpSort)-1],StockonGrpSort<0?"DESC":string.Empty).Trim();
			}
			if (dw!=null) {
				string[] row=null;
				foreach(DataRowView drw in dw) {
					row=new string[] {
						(string)(drw["S80COD1"]),
						(string)(drw["S80NAM"]),
						((decimal)(drw["TQUA"])).ToString(qds),
						((DateTime)(drw["MXDAY"])).ToShortDateString()
					};
					lv3.Items.Add(new ListViewItem(row));
				}
			}
			lv3.EndUpdate();
		}

		/// <summary>
		/// Works out two date ranges and binds each one to three positional parameter sets. The
		/// ranges are the current fiscal year (or only the selected month) and the same span one
		/// year earlier. It then fills lv4 and totals the value columns.
		/// </summary>
		public void StockonCmpFillList2(bool newrec) {
			Cursor.Current = Cursors.WaitCursor;
			if (newrec) {
				int year=DateTime.Today.Year;
				int month=DateTime.Today.Month;
				int month1=Month.SelectedIndex+1;
				DateTime fscurr;
				// The fiscal year starts on day 1 of month iFunc.FiscalStart. With FiscalStart 7
				// and today in month 3 of year Y, fscurr is the first of month 7 in Y-1; in month
				// 9 it would be in Y.
				if (month<iFunc.FiscalStart) {
					fscurr = new DateTime(year-1,iFunc.FiscalStart,1);
				} else fscurr = new DateTime(year,iFunc.FiscalStart,1);
				DateTime fsprev = new DateTime(fscurr.Year-1,iFunc.FiscalStart,1);
				// This is the calendar year of the selected month within the current fiscal year.
				// Continuing with fscurr in Y-1, picking month 2 gives Y and picking month 9 gives
				// Y-1.
				year=month1<iFunc.FiscalStart?fscurr.Year+1:fscurr.Year;
				s80cmpcmd.Parameters["CURFROM1"].Value=s80cmpcmd.Parameters["CURFROM2"].Value=s80cmpcmd.Parameters["CURFROM3"].Value=
					this.OneMonth.Checked?new DateTime(year,month1,1):fscurr;
				// Last day of the selected month, found as the first of the next month minus one
				// day. For month 12 of year Y, this is day 1 of month 1 in Y+1 minus a day, which
				// is the last day of month 12 in Y.
				DateTime dt=new DateTime(month1==12?year+1:year,month1==12?1:month1+1,1)-oneday;
				s80cmpcmd.Parameters["CURTO1"].Value=s80cmpcmd.Parameters["CURTO2"].Value=s80cmpcmd.Parameters["CURTO3"].Value=
					 dt;
				// Shifts the same month range one year back for the previous-year columns.
				year--;
				s80cmpcmd.Parameters["PREVFROM1"].Value=s80cmpcmd.Parameters["PREVFROM2"].Value=s80cmpcmd.Parameters["PREVFROM3"].Value=
					this.OneMonth.Checked?new DateTime(year,month1,1):fsprev;
				dt=new DateTime(month1==12?year+1:year,month1==12?1:month1+1,1)-oneday;
				s80cmpcmd.Parameters["PREVTO1"].Value=s80cmpcmd.Parameters["PREVTO2"].Value=s80cmpcmd.Parameters["PREVTO3"].Value=
					 dt;
				s80cmpcmd.Parameters["S80ACC"].Value=FormHelper.MainForm.Customer.Login;
				SqlCeDataAdapter da=new SqlCeDataAdapter(s80cmpcmd);
				StockonCmpDS=new DataSet();
				try {
					da.Fill(StockonCmpDS);
				} catch (Exception exc) {
					iFunc.ExcMessage(exc);
				}
				da.Dispose();
			}
			// tot[0] sums the current-year values and tot[1] the previous-year ones; the Total box
			// shows them as "current (previous)".
			decimal [] tot=new decimal[2];
			decimal[] tval;
			DataView dw=null;

			this.lv4.Items.Clear();
			lv4.BeginUpdate();
			if (StockonCmpDS!=null && StockonCmpDS.Tables.Count>0) {
				dw=StockonCmpDS.Tables[0].DefaultView;
				if (StockonCmpSort==0)
					dw.Sort=null;
				else dw.Sort=string.Format("{0} {1}",StockonCmpFlds[Math.Abs(StockonCmpSort)-1],StockonCmpSort<0?"DESC":string.Empty).Trim();
			}
			if (dw!=null) {
				string[] row=null;
				foreach(DataRowView drw in dw) {
					tval=new decimal[2];
					// Convert.ToDecimal is used instead of a direct cast, whatever numeric type
					// the SUM expressions come back as.
					tval[0]=Convert.ToDecimal(drw["TVAL1"]); tval[1]=Convert.ToDecimal(drw["TVAL2"]);
					tot[0]+=tval[0]; tot[1]+=tval[1];
					row=new string[] {
						(string)(drw["S80COD1"]),
						(string)(drw["S80NAM"]),
						Convert.ToDecimal(drw["TQUA1"]).ToString(qds),
						((tval[0])).ToString(iFunc.CurrFormat),
						Convert.ToDecimal(drw["TQUA2"]).ToString(qds),
						(tval[1]).ToString(iFunc.CurrFormat)
					};
					lv4.Items.Add(new ListViewItem(row));
				}
			}
			lv4.EndUpdate();
			Total.Text=string.Format("{0} ({1})",tot[0].ToString(iFunc.CurrFormat),tot[1].ToString(iFunc.CurrFormat));
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Fills lv from g1100 (querying again when newrec is true) and computes a balance. G11FDC
		/// 0 adds the amount, 1 subtracts it, and any other code is listed but not counted. The
		/// balance covers every row, whatever the sort order.
		/// </summary>
		public void AccountFillList2(bool newrec) {
			if (newrec) {
				g11rcmd.Parameters["G11ACC"].Value=FormHelper.MainForm.Customer.Login;
				SqlCeDataAdapter da=new SqlCeDataAdapter(g11rcmd);
				AccountDS=new DataSet();
				try {
					da.Fill(AccountDS);
				} catch (Exception exc) {
					iFunc.ExcMessage(exc);
				}
				da.Dispose();
			}
			short fdc;
			decimal val;
			decimal total=0;
			DataView dw=null;

			lv.Items.Clear();
			lv.BeginUpdate();
			if (AccountDS!=null && AccountDS.Tables.Count>0) {
				dw=AccountDS.Tables[0].DefaultView;
				if (AccountSort==0)
					dw.Sort=null;
				else dw.Sort=string.Format("{0} {1}",AccountFlds[Math.Abs(AccountSort)-1],AccountSort<0?"DESC":string.Empty).Trim();
			}
			if (dw!=null) {
				string[] row=null;
				foreach(DataRowView drw in dw) {
					fdc=(short)(drw["G11FDC"]);
					val=(decimal)(drw["G11VAL"]);
					if (fdc==0)
						total+=val;
					else if (fdc==1)
						total-=val;
					row=new string[] {
						((DateTime)(drw["G11RFD"])).ToShortDateString(),
						(string)(drw["G11RFN1"]),
						iFunc.Str(drw.Row,"G11COM"),
						val.ToString(iFunc.CurrFormat),
						(string)(drw["SFDC"])
					};
					lv.Items.Add(new ListViewItem(row));
				}
			}
			lv.EndUpdate();
			// For example, 100 with G11FDC 0 and 150 with G11FDC 1 give -50, which is shown as 50
			// in CurrFormat followed by " Π"; zero or a positive balance gets " Χ".
			Total.Text=Math.Abs(total).ToString(iFunc.CurrFormat)+(total<0?" Π":" Χ");
		}

		private void Prev_Click(object sender,EventArgs e) {
			button3.Focus();
			fh.SetMainResult(DialogResult.Cancel);
		}

		/// <summary>
		/// Column widths are stored under the same keys IncaInit reads them from, and PopState
		/// undoes the toolbar PushState from IncaInit.
		/// </summary>
		private void Info2_Closing(object sender,System.ComponentModel.CancelEventArgs e) {
			iFunc.StoreListViewColumnWidths(lv,"Info2");
			iFunc.StoreListViewColumnWidths(lv2,"Info2_2");
			iFunc.StoreListViewColumnWidths(lv3,"Info2_3");
			iFunc.StoreListViewColumnWidths(lv4,"Info2_4");
			BTool.PopState();
		}

		/// <summary>
		/// Clicking a new column sorts ascending on it; clicking the sorted column again flips the
		/// sign. For example, clicking column index 2 gives 3, then -3, then 3 again, and it never
		/// returns to 0. Only the cached data is re-sorted, without a new query.
		/// </summary>
		private void lv4_ColumnClick(object sender,ColumnClickEventArgs e) {
			int spos=e.Column+1;
			if (spos==Math.Abs(StockonCmpSort)) spos=-StockonCmpSort;
			StockonCmpSort=spos;
			StockonCmpFillList2(false);
		}

		/// <summary>
		/// Same toggle as lv4_ColumnClick, applied to StockonSort and lv2.
		/// </summary>
		private void lv2_ColumnClick(object sender,ColumnClickEventArgs e) {
			int spos=e.Column+1;
			if (spos==Math.Abs(StockonSort)) spos=-StockonSort;
			StockonSort=spos;
			StockonFillList2(false);
		}

		/// <summary>
		/// Same toggle, applied to StockonGrpSort and lv3.
		/// </summary>
		private void lv3_ColumnClick(object sender,ColumnClickEventArgs e) {
			int spos=e.Column+1;
			if (spos==Math.Abs(StockonGrpSort)) spos=-StockonGrpSort;
			StockonGrpSort=spos;
			StockonGrpFillList2(false);
		}

		/// <summary>
		/// Same toggle, applied to AccountSort and lv.
		/// </summary>
		private void lv_ColumnClick(object sender,ColumnClickEventArgs e) {
			int spos=e.Column+1;
			if (spos==Math.Abs(AccountSort)) spos=-AccountSort;
			AccountSort=spos;
			AccountFillList2(false);
		}

		/// <summary>
		/// Lays the form out against the main form's AbsWidth/AbsHeight and uses lv.Left as the
		/// margin on both sides. Login shrinks to leave room for whichever button is to its right.
		/// </summary>
		private void Info2_Resize(object sender,EventArgs e) {
			if (FormHelper.MainForm==null) return;	// not until loaded
			int left=lv.Left;
			int width=FormHelper.MainForm.AbsWidth-left;
			int bot_margin=4;
			int height=FormHelper.MainForm.AbsHeight-bot_margin;
			CustButton.Left=KartButton.Left=width-CustButton.Width;
			button3.Left=CustButton.Left-left-button3.Width;
			if (button3.Visible)
				Login.Width=button3.Left-left-Login.Left;
			else if (KartButton.Visible || CustButton.Visible) Login.Width=KartButton.Left-left-Login.Left;
			else Login.Width=width-Login.Left;
			// left<<1 reserves the margin on both sides; with left 8 the lists are AbsWidth-16
			// wide.
			Customer.Width=lv.Width=lv2.Width=lv3.Width=this.lv4.Width=FormHelper.MainForm.AbsWidth-(left<<1);
			OneMonth.Left=width-OneMonth.Width;
			Month.Width=OneMonth.Left-left-Month.Left;
			// Only the comparison mode stretches Total to span from Prev to the list's right edge;
			// the other modes keep its designer width.
			if (this.stockon_cmp)
				Total.Width=this.lv4.Right-(this.Prev.Right+left);
			Total.Left=width-Total.Width;
			Prev.Top=height-Prev.Height;
			Total.Top=height-Total.Height;
			// lv and lv4 stop above the Prev/Total row. lv2 and lv3 run to the bottom, because
			// Prev and Total are hidden in their modes.
			lv.Height=this.lv4.Height=Prev.Top-bot_margin-lv.Top;
			lv2.Height=height-lv2.Top;
			lv3.Height=height-lv3.Top;
		}

		/// <summary>
		/// Triggered by both the Month combo and OneMonth. It re-queries only when a report is
		/// already shown (KartButton hidden); otherwise the new choice applies on the next
		/// KartButton click.
		/// </summary>
		private void Month_SelectedIndexChanged(object sender,EventArgs e) {
			if (KartButton.Visible) return;
			KartButton_Click(this.KartButton,new EventArgs());
		}

		/// <summary>
		/// Built once and cached. AgentID is bound at creation, while G11ACC is set on every fill.
		/// If construction throws, the field stays null and the next access tries again.
		/// </summary>
		public SqlCeCommand g11rcmd {
			get {
				if (m_g11rcmd==null) {
					try {
						SqlCeCommand cmd=new SqlCeCommand(@"SELECT CASE WEBIO WHEN 0 THEN '' ELSE '*' END AS SWEBIO,
							CASE G11FDC WHEN 0 THEN 'Χ' WHEN 1 THEN 'Π' ELSE '' END AS SFDC,* FROM g1100 WHERE AGENTID=? AND G11CAT=1 
							AND G11ACC=? ORDER BY G11RFD,G11FDC",iFunc.DB);
						SqlCeParameterCollection param = cmd.Parameters;
						param.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
						param.Add("G11ACC",SqlDbType.NVarChar);
						m_g11rcmd=cmd;
					} catch {}
				}
				return m_g11rcmd;
			}
		}
		/// <summary>
		/// DISCPERC is (1 - S80VAL1/(S80VAL1+S80VAL5))*100; for example, 90 and 10 give 10. Rows
		/// where the divisor is zero are filtered out by the WHERE clause.
		/// </summary>
		public SqlCeCommand s80rcmd {
			get {
				if (m_s80rcmd==null) {
					try {
						SqlCeCommand cmd=new SqlCeCommand(@"SELECT *,(1.0-(S80VAL1/(S80VAL1+S80VAL5)))*100.0 AS DISCPERC  
							FROM S8000 WHERE AGENTID=? AND S80ACC=? AND (S80VAL1+S80VAL5)<>0 ORDER BY S80RDA,S80RNU,S80RNU1",iFunc.DB);
						SqlCeParameterCollection param = cmd.Parameters;
						param.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
						param.Add("S80ACC",SqlDbType.NVarChar);
						m_s80rcmd=cmd;
					} catch {}
				}
				return m_s80rcmd;
			}
		}
		/// <summary>
		/// Groups S80CAT=1 rows per item, summing the quantity into TQUA and taking the latest
		/// S80DAT as MXDAY.
		/// </summary>
		public SqlCeCommand s80grcmd {
			get {
				if (m_s80grcmd==null) {
					try {
						SqlCeCommand cmd=new SqlCeCommand(@"SELECT s80cod1, SUM(s80qua1) TQUA, MAX(S80DAT) MXDAY,
							S80NAM FROM s8000 WHERE AGENTID=? AND S80CAT=1 AND S80ACC=? GROUP BY S80COD1,S80NAM 
							ORDER BY S80COD1,S80NAM",iFunc.DB);
						SqlCeParameterCollection param = cmd.Parameters;
						param.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
						param.Add("S80ACC",SqlDbType.NVarChar);
						m_s80grcmd=cmd;
					} catch {}
				}
				return m_s80grcmd;
			}
		}

		/// <summary>
		/// The ? markers are positional, so the Add order must match the SQL. That order is: two
		/// current ranges (TQUA1, TVAL1), two previous ranges (TQUA2, TVAL2), AGENTID, S80ACC, and
		/// then the current and previous ranges again for the WHERE filter. This is why each range
		/// is bound three times.
		/// </summary>
		public SqlCeCommand s80cmpcmd {
			get {
				if (m_s80cmpcmd==null) {
					try {
						SqlCeCommand cmd=new SqlCeCommand(@"SELECT s80cod1, s80nam,
							SUM(CASE WHEN s80dat BETWEEN ? AND ? THEN s80qua1 ELSE 0 END) AS TQUA1, 
							SUM(CASE WHEN s80dat BETWEEN ? AND ? THEN s80val1 ELSE 0 END) AS TVAL1, 
							SUM(CASE WHEN s80dat BETWEEN ? AND ? THEN s80qua1 ELSE 0 END) AS TQUA2,
							SUM(CASE WHEN s80dat BETWEEN ? AND ? THEN s80val1 ELSE 0 END) AS TVAL2
							FROM s8000 WHERE AGENTID=? AND S80CAT=1 AND S80ACC=? 
							AND ((s80dat BETWEEN ? AND ?) OR (s80dat BETWEEN ? AND ?))
							GROUP BY S80COD1,S80NAM 
							ORDER BY S80COD1,S80NAM",iFunc.DB);
						SqlCeParameterCollection param = cmd.Parameters;
						param.Add("CURFROM1",SqlDbType.DateTime);
						param.Add("CURTO1",SqlDbType.DateTime);
						param.Add("CURFROM2",SqlDbType.DateTime);
						param.Add("CURTO2",SqlDbType.DateTime);
						param.Add("PREVFROM1",SqlDbType.DateTime);
						param.Add("PREVTO1",SqlDbType.DateTime);
						param.Add("PREVFROM2",SqlDbType.DateTime);
						param.Add("PREVTO2",SqlDbType.DateTime);
						param.Add("AGENTID",SqlDbType.Int).Value=FormHelper.MainForm.AgentID;
						param.Add("S80ACC",SqlDbType.NVarChar);
						param.Add("CURFROM3",SqlDbType.DateTime);
						param.Add("CURTO3",SqlDbType.DateTime);
						param.Add("PREVFROM3",SqlDbType.DateTime);
						param.Add("PREVTO3",SqlDbType.DateTime);
						m_s80cmpcmd=cmd;
					} catch {}
				}
				return m_s80cmpcmd;
			}
		}

	}
}
