/*
 * Main form of a Windows CE application. It moves the user through numbered screens, logs a
 * reseller in against a remote server or the local SQL CE database, and synchronizes local tables
 * with the server. The constructor starts database setup on a thread and builds the toolbar.
 * Form1_Load starts a timer whose first tick sets Func to 1, and each Func assignment calls
 * MainWorkA to show a form. That form sets Result, which runs MainWorkB to step Func forward, back
 * or to exit. DoSync runs one to four stages, pumping messages while an asynchronous stage keeps
 * GSyncWait set.
 */
using System;
using System.IO;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.Globalization;
using System.Data;
using System.Data.SqlServerCe;
using OpenNETCF.Net;
using OpenNETCF.IO;
using OpenNETCF.WindowsCE;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Threading;
using Microsoft.WindowsCE.Forms;
using System.ComponentModel;
using com.bratanix;
using com.bratanix.IncaControls;
using of_license;
using iADO = ServerQueryClient;
namespace pocketerp
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	/// 
	public class Form1 : System.Windows.Forms.Form
	{
		private const bool ADO2 = false;
		private const string LOGIN_FAILURE = "Αποτυχία εισόδου";
		/// <summary>
		/// Prefix for login errors, followed by a space and the stage that failed: 1 when the
		/// server found no matching reseller row, 2 when the basic-files fetch failed, 3 when
		/// writing those files locally failed.
		/// </summary>
		private const string STAGED_LOGIN_FAILURE = "Αποτυχία εισόδου στο στάδιο";

		#region " ADO helpers "
		/// <summary>
		/// Remote login request. Query 0 reads the reseller row matching ID and password, query 1
		/// reads its preferences; BasicFilesUpdate writes both result sets locally, and the field
		/// is cleared when the second login stage ends.
		/// </summary>
		private iADO lAdo;
		/// <summary>
		/// Basic-files fetch started after a successful remote login; left null when the local
		/// AGENTS table has rows and basic files are updated manually, in which case the second
		/// stage runs at once.
		/// </summary>
		private iAdoExt lAdo2;
		#endregion
		#region " Internal properties "
		/// <summary>
		/// Control that started the login; disabled while the login runs and re-enabled when it
		/// fails or after the local check.
		/// </summary>
		private System.Windows.Forms.Control ControlSent;
		internal CustData Customer = new CustData();

		/// <summary>
		/// FReselID comes from the operator ID typed on the login form; FAgentID from the server
		/// reply or the local reseller row; FWarehouseID from the local row, and only a value above
		/// zero makes OnGoLocal load the allowed documents.
		/// </summary>
		private int FAgentID, FReselID, FWarehouseID;
		/// <summary>
		/// Default 3; GetFooterValues replaces it with the QUADECIMAL agent parameter when that
		/// parses as a byte.
		/// </summary>
		internal byte QuaDec = 3;
		/// <summary>
		/// Whitespace-separated percentages that GetFooterValues turns into the eight entries of
		/// PercList.
		/// </summary>
		private string VatData;
		/// <summary>
		/// Text shown in Status on CE or in Footer elsewhere: the device serial at step 1 or below,
		/// later the reseller name and title.
		/// </summary>
		private static string footertext = null;
		/// <summary>
		/// Current screen step. 0 exits, 1 shows Login, 2 shows Form2, and 3 to 6 pick forms from
		/// mainMenuSelection and the radio buttons of Form3 and Form4; read only through Func.
		/// </summary>
		private int FFunc = 1;
		private string FWarehouse;

		internal string ReselName;
		internal string Title;
		internal bool DiscountCalc;
		internal int EmpPol;
		internal ArrayList PercList;
		internal ArrayList EntypList;
		internal Hashtable ReselPref;
		/// <summary>
		/// Compared in MainWorkA against "Inventory", "CustRadio", "plan" and "Personal" to choose
		/// the branch for steps 3 to 5.
		/// </summary>
		internal string mainMenuSelection;
		internal string level2MenuSelection;
		internal string level2MenuSelectionDesc;
		internal EntypAllowed SelectedReceipt;
		/// <summary>
		/// Created anew on every local login; supplies the insert commands for card sync and the
		/// visit count command used by DidVisit.
		/// </summary>
		internal MainCommands Sql;
		internal Microsoft.WindowsCE.Forms.InputPanel iP;

		private Login login;
		private CustSelect CustSelect;
		/// <summary>
		/// Form shown for the current step. MainWorkB removes it and closes it when doDestroy is
		/// set, otherwise only hides it so the same instance can be shown again.
		/// </summary>
		private System.Windows.Forms.Form f;
		private Form2 f2;
		private Form3 f3;
		private Form4 f4;
		/// <summary>
		/// Result the shown form reported; MainWorkB maps OK, No, Abort and anything else to the
		/// next step.
		/// </summary>
		private DialogResult FRet;
		/// <summary>
		/// Set for information and report forms so that an OK from them counts as Cancel and steps
		/// back instead of forward.
		/// </summary>
		private bool noOK;
		/// <summary>
		/// Cleared for forms kept across steps (Login, Form2, CustSelect, Form3, Form4), which are
		/// hidden rather than closed.
		/// </summary>
		private bool doDestroy;
		/// <summary>
		/// Set for invoice and receipt forms, so an OK shows a fresh form at the same step instead
		/// of advancing.
		/// </summary>
		private bool repeat;
		/// <summary>
		/// True once step 3 was entered with the Inventory selection; sync then fetches only items
		/// and sends stock transactions instead of orders, receipts, visits and plan.
		/// </summary>
		private bool isInventory;
		/// <summary>
		/// Read from the SYNC_CUSTOMER agent parameter; when set, customer fetches are limited to
		/// this reseller and other resellers' customers are deleted afterwards.
		/// </summary>
		private bool sync_customer;
		private bool m_HasSIP;
		private bool m_IsCE;
		/// <summary>
		/// Cleared while SetDimensions changes the form size and set again once the new size is in
		/// place.
		/// </summary>
		private bool activeOnResize;
		internal bool CanIssueCancel;

		/// <summary>
		/// Cleared at step 1, so the plan is fetched from the server once per login before the
		/// first Plan form.
		/// </summary>
		private bool plan_updated;
		/// <summary>
		/// Set by UpdateVisits; while it is false, choosing the visitor option fetches visits
		/// before showing the Visits form.
		/// </summary>
		private bool visits_updated;
		/// <summary>
		/// Progress box for the remote login, fed by UpdateProgressOnBoxTest and dropped when the
		/// login finishes.
		/// </summary>
		private BoxTest bt;
		private static OpenNETCF.WindowsCE.SystemInfo systemInfo;
		/// <summary>
		/// Table fetch of the running get stage; OnGetTablesFinish writes its results to the local
		/// database.
		/// </summary>
		private iAdoExt iado;
		/// <summary>
		/// Request for one page of ledger or stock card data; UpdateG11 and UpdateS80 replace it
		/// for every page after the first.
		/// </summary>
		private cISHOP1 getq;
		/// <summary>
		/// Stage DoSync is running; reset_cISHOP1 also reads it to decide which card the request
		/// asks for.
		/// </summary>
		private SyncEnum currentSync;
		/// <summary>
		/// Totals across all stages of one DoSync call, reset at its start and shown by
		/// ShowSummary.
		/// </summary>
		private int GSyncTotal;
		private int GSyncSucc;
		/// <summary>
		/// ID of the order being sent by SendUnsentOrders.
		/// </summary>
		private int OrderLastSent;
		private cISHOP1 rq;
		/// <summary>
		/// Cleared for the send stage of a combined sync so the progress box stays open for the get
		/// stages that follow.
		/// </summary>
		private bool CanCloseBox;
		/// <summary>
		/// Commands built on first use and kept for later calls; each use first points them at
		/// iFunc.DB again if the connection object has changed.
		/// </summary>
		private static SqlCeCommand unsentOrdersCmd;
		private static SqlCeCommand unsentTransactionsCmd;
		private static SqlCeCommand markTransactionsSentCmd;
		private static SqlCeCommand unsentReceiptsCmd;
		private static SqlCeCommand unsentVisitsCmd;
		private SqlCeCommand unsentPlanCmd = null;
		/// <summary>
		/// Runs InitFunc while the constructor builds the controls, so database setup overlaps with
		/// form construction.
		/// </summary>
		private Thread2 InitThread = null;
		/// <summary>
		/// Message returned by iFunc.InitDB, exposed through InitMsg.
		/// </summary>
		private string FInitMsg = null;
		/// <summary>
		/// Completion handlers created once and reused for every G11 or S80 stage.
		/// </summary>
		private EventHandler g11Finished = null;
		private EventHandler s80Finished = null;
		/// <summary>
		/// Set before each asynchronous fetch; DoSync calls Application.DoEvents in a loop until a
		/// completion handler clears it, so the stages run one after another.
		/// </summary>
		private bool GSyncWait = false;
		private ConnectionManager cman = new ConnectionManager();

		/// <summary>
		/// -1 until SetDimensions first runs; then the top of Vsb: the larger of menu and toolbar
		/// height on CE, 0 otherwise.
		/// </summary>
		static int pOuterTop = -1;
		/// <summary>
		/// Culture passed to the Int16 conversions of card rows.
		/// </summary>
		private static CultureInfo ci = CultureInfo.CurrentCulture;
		#endregion
		#region " Controls "
		private System.Windows.Forms.VScrollBar Vsb;
		private System.Windows.Forms.ToolBarButton AppControl;
		private System.Windows.Forms.ContextMenu contextMenu2;
		private System.Windows.Forms.MenuItem EntypNum;
		private System.Windows.Forms.MenuItem GetCustomers;
		private System.Windows.Forms.MenuItem GetItems;
		private System.Windows.Forms.MenuItem SendOrders;
		private System.Windows.Forms.MenuItem SendReceipts;
		private System.Windows.Forms.MenuItem Sync;
		private System.Windows.Forms.ToolBarButton OKButton;
		private System.Windows.Forms.ToolBarButton CancelButton;
		private System.Windows.Forms.ToolBarButton OKSeparator;
		private System.Windows.Forms.ToolBarButton RTestButton;
		private System.Windows.Forms.ToolBarButton toolBarButton2;
		private System.Windows.Forms.ToolBarButton DropButton;
		private System.Windows.Forms.ToolBarButton FindButton;
		private System.Windows.Forms.ToolBarButton MatButton;
		private System.Windows.Forms.ToolBarButton PrintButton;
		private System.Windows.Forms.ToolBarButton BackButton;
		private System.Windows.Forms.ToolBarButton ForeButton;
		private System.Windows.Forms.ToolBarButton LeftButton;
		private System.Windows.Forms.ToolBarButton RightButton;
		private System.Windows.Forms.ToolBarButton TextButton;
		private System.Windows.Forms.MenuItem GetG11;
		private System.Windows.Forms.MenuItem GetS80;
		private System.Windows.Forms.MenuItem DelSent;
		private System.Windows.Forms.ImageList AppImg;
		private System.Windows.Forms.MenuItem GetSendAll;
		private System.Windows.Forms.MenuItem SendAll;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		internal System.Windows.Forms.ToolBar AppBar;
		private System.Windows.Forms.MenuItem GetDiscounts;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem Version;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem GetPlan;
		private System.Windows.Forms.MenuItem GetVisits;
		private System.Windows.Forms.MenuItem SendVisits;
		private System.Windows.Forms.MenuItem GetCustomersExtra;
		private System.Windows.Forms.StatusBar Status;
		private System.Windows.Forms.MenuItem SendPlan;
		private System.Windows.Forms.MenuItem License;
		private System.Windows.Forms.MenuItem BackupCmd;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private OpenNETCF.Windows.Forms.Button2 Footer;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.MenuItem GetBasicFiles;
		private System.Windows.Forms.MenuItem GetAll;
		private System.Windows.Forms.MenuItem ExitMenuItem;
		private System.Windows.Forms.MenuItem menuItem13;
		private System.Windows.Forms.MenuItem GetBackup;
		private System.Windows.Forms.MenuItem RestoreBackup;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Timer timer1;
		#endregion
		#region " ctor "
		public Form1()
		{
			// Started before InitializeComponent, so the database is opened while the UI is built.
			InitThread = new Thread2(new ThreadStart(InitFunc));
			InitThread.Start();

			InitializeComponent();

			pictureBox1.Visible = iFunc.ShowBackground;
			FormHelper.MainForm = this;
			// The toolbar sitting at the form's top marks the CE layout; IsCE then shows the
			// status bar and hides the footer button.
			m_IsCE = AppBar.Top == this.Top;
			Status.Visible = IsCE;
			Footer.Visible = !IsCE;
			this.Refresh();
			// Creating an InputPanel throws where there is no soft input panel; HasSIP records
			// which case applies.
			try
			{
				iP = new InputPanel();
				iP.EnabledChanged += new EventHandler(iP_EnabledChanged);
				m_HasSIP = true;
			}
			catch
			{
				m_HasSIP = false;
			}
			activeOnResize = CanIssueCancel = false;
			EntypList = new ArrayList();

			// The toolbar is hidden while buttons are added; the Func setter shows it again on CE.
			if (IsCE) AppBar.Hide();
			MakeToolBar();

			// Registers each button with its BTool type. The Func setter leaves registered buttons
			// alone and only shows or hides the others, so screens enable these themselves.
			new BTool(LeftButton, BToolType.Left);
			new BTool(RightButton, BToolType.Right);
			new BTool(BackButton, BToolType.Back);
			new BTool(ForeButton, BToolType.Fore);
			new BTool(FindButton, BToolType.Find);
			new BTool(MatButton, BToolType.Mat);
			new BTool(OKButton, BToolType.OK);
			new BTool(CancelButton, BToolType.Cancel);
			new BTool(RTestButton, BToolType.RTest);
			new BTool(TextButton, BToolType.Text);
			new BTool(DropButton, BToolType.Drop);
			new BTool(PrintButton, BToolType.Print);
			BTool.Separator = OKSeparator;

			// Synchronized stack of open forms with this form pushed first; the other main
			// controls are published so child forms can use them.
			MainControls.Forms = Stack.Synchronized(new Stack());
			MainControls.Forms.Push(this);
			MainControls.Menu = mainMenu1;
			MainControls.Toolbar = AppBar;
			MainControls.Footer = Footer;
			MainControls.Status = Status;
			MainControls.Vsb = Vsb;
			MainControls.Ip = iP;

			IncaTextBox2.AppActive = true;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates every toolbar button disabled and hidden, adds them in a fixed order, and sets
		/// their image indexes.
		/// </summary>
		private void MakeToolBar()
		{
			OKSeparator = new ToolBarButton();
			OKSeparator.Enabled = OKSeparator.Visible = false;
			BackButton = new ToolBarButton();
			BackButton.Enabled = BackButton.Visible = false;
			ForeButton = new ToolBarButton();
			ForeButton.Enabled = ForeButton.Visible = false;
			LeftButton = new ToolBarButton();
			LeftButton.Enabled = LeftButton.Visible = false;
			RightButton = new ToolBarButton();
			RightButton.Enabled = RightButton.Visible = false;
			PrintButton = new ToolBarButton();
			PrintButton.Enabled = PrintButton.Visible = false;
			MatButton = new ToolBarButton();
			MatButton.Enabled = MatButton.Visible = false;
			FindButton = new ToolBarButton();
			FindButton.Enabled = FindButton.Visible = false;
			OKButton = new ToolBarButton();
			OKButton.Enabled = OKButton.Visible = false;
			CancelButton = new ToolBarButton();
			CancelButton.Enabled = CancelButton.Visible = false;
			RTestButton = new ToolBarButton();
			RTestButton.Enabled = RTestButton.Visible = false;
			DropButton = new ToolBarButton();
			DropButton.Enabled = DropButton.Visible = false;
			toolBarButton2 = new ToolBarButton();
			toolBarButton2.Enabled = toolBarButton2.Visible = false;
			AppControl = new ToolBarButton();
			AppControl.Enabled = AppControl.Visible = false;
			TextButton = new ToolBarButton();
			TextButton.Enabled = TextButton.Visible = false;

			AppBar.Buttons.Add(OKSeparator);
			AppBar.Buttons.Add(BackButton);
			AppBar.Buttons.Add(ForeButton);
			AppBar.Buttons.Add(LeftButton);
			AppBar.Buttons.Add(RightButton);
			AppBar.Buttons.Add(PrintButton);
			AppBar.Buttons.Add(MatButton);
			AppBar.Buttons.Add(FindButton);
			AppBar.Buttons.Add(OKButton);
			AppBar.Buttons.Add(CancelButton);
			AppBar.Buttons.Add(RTestButton);
			AppBar.Buttons.Add(TextButton);
			AppBar.Buttons.Add(DropButton);
			AppBar.Buttons.Add(toolBarButton2);
			AppBar.Buttons.Add(AppControl);
			AppBar.ImageList = AppImg;
			AppBar.ButtonClick += new ToolBarButtonClickEventHandler(AppBar_ButtonClick);

			// Image indexes point into AppImg in the order its images are added in
			// InitializeComponent.
			OKSeparator.Style = ToolBarButtonStyle.Separator;
			BackButton.ImageIndex = 6;
			ForeButton.ImageIndex = 7;
			LeftButton.ImageIndex = 11;
			RightButton.ImageIndex = 12;
			PrintButton.ImageIndex = 10;
			MatButton.ImageIndex = 9;
			FindButton.ImageIndex = 8;
			OKButton.ImageIndex = 2;
			CancelButton.ImageIndex = 3;
			RTestButton.ImageIndex = 4;
			DropButton.ImageIndex = 5;
			TextButton.ImageIndex = 13;
			toolBarButton2.Style = ToolBarButtonStyle.Separator;
			// The drop-down button opens contextMenu2, which holds document numbering and the sync
			// menus; the Func setter shows it only from step 3 on.
			AppControl.DropDownMenu = contextMenu2;
			AppControl.ImageIndex = 1;
			AppControl.Style = ToolBarButtonStyle.DropDownButton;
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.Vsb = new System.Windows.Forms.VScrollBar();
			this.contextMenu2 = new System.Windows.Forms.ContextMenu();
			this.EntypNum = new System.Windows.Forms.MenuItem();
			this.Sync = new System.Windows.Forms.MenuItem();
			this.GetSendAll = new System.Windows.Forms.MenuItem();
			this.GetAll = new System.Windows.Forms.MenuItem();
			this.SendAll = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.GetBasicFiles = new System.Windows.Forms.MenuItem();
			this.GetCustomers = new System.Windows.Forms.MenuItem();
			this.GetCustomersExtra = new System.Windows.Forms.MenuItem();
			this.GetItems = new System.Windows.Forms.MenuItem();
			this.GetDiscounts = new System.Windows.Forms.MenuItem();
			this.GetPlan = new System.Windows.Forms.MenuItem();
			this.GetVisits = new System.Windows.Forms.MenuItem();
			this.GetG11 = new System.Windows.Forms.MenuItem();
			this.GetS80 = new System.Windows.Forms.MenuItem();
			this.SendOrders = new System.Windows.Forms.MenuItem();
			this.SendReceipts = new System.Windows.Forms.MenuItem();
			this.SendPlan = new System.Windows.Forms.MenuItem();
			this.SendVisits = new System.Windows.Forms.MenuItem();
			this.DelSent = new System.Windows.Forms.MenuItem();
			this.AppImg = new System.Windows.Forms.ImageList();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.Version = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem14 = new System.Windows.Forms.MenuItem();
			this.menuItem12 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.License = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.BackupCmd = new System.Windows.Forms.MenuItem();
			this.GetBackup = new System.Windows.Forms.MenuItem();
			this.menuItem13 = new System.Windows.Forms.MenuItem();
			this.RestoreBackup = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.ExitMenuItem = new System.Windows.Forms.MenuItem();
			this.AppBar = new System.Windows.Forms.ToolBar();
			this.Status = new System.Windows.Forms.StatusBar();
			this.Footer = new OpenNETCF.Windows.Forms.Button2();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.timer1 = new System.Windows.Forms.Timer();
			this.SuspendLayout();
			// 
			// Vsb
			// 
			this.Vsb.LargeChange = 20;
			this.Vsb.Location = new System.Drawing.Point(0, 0);
			this.Vsb.Maximum = 91;
			this.Vsb.Name = "Vsb";
			this.Vsb.Size = new System.Drawing.Size(16, 224);
			this.Vsb.SmallChange = 10;
			this.Vsb.TabIndex = 2;
			this.Vsb.Visible = false;
			this.Vsb.ValueChanged += new System.EventHandler(this.Vsb_ValueChanged);
			// 
			// contextMenu2
			// 
			this.contextMenu2.MenuItems.Add(this.EntypNum);
			this.contextMenu2.MenuItems.Add(this.Sync);
			// 
			// EntypNum
			// 
			this.EntypNum.Text = "Αρίθμηση εντύπων";
			this.EntypNum.Click += new System.EventHandler(this.ChangeEntypNum);
			// 
			// Sync
			// 
			this.Sync.MenuItems.Add(this.GetSendAll);
			this.Sync.MenuItems.Add(this.GetAll);
			this.Sync.MenuItems.Add(this.SendAll);
			this.Sync.MenuItems.Add(this.menuItem2);
			this.Sync.MenuItems.Add(this.DelSent);
			this.Sync.Text = "Συγχρονισμός";
			// 
			// GetSendAll
			// 
			this.GetSendAll.Text = "Γενικός συγχρονισμός";
			this.GetSendAll.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetAll
			// 
			this.GetAll.Text = "Συνολική λήψη";
			this.GetAll.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// SendAll
			// 
			this.SendAll.Text = "Συνολική αποστολή";
			this.SendAll.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.MenuItems.Add(this.GetBasicFiles);
			this.menuItem2.MenuItems.Add(this.GetCustomers);
			this.menuItem2.MenuItems.Add(this.GetCustomersExtra);
			this.menuItem2.MenuItems.Add(this.GetItems);
			this.menuItem2.MenuItems.Add(this.GetDiscounts);
			this.menuItem2.MenuItems.Add(this.GetPlan);
			this.menuItem2.MenuItems.Add(this.GetVisits);
			this.menuItem2.MenuItems.Add(this.GetG11);
			this.menuItem2.MenuItems.Add(this.GetS80);
			this.menuItem2.MenuItems.Add(this.SendOrders);
			this.menuItem2.MenuItems.Add(this.SendReceipts);
			this.menuItem2.MenuItems.Add(this.SendPlan);
			this.menuItem2.MenuItems.Add(this.SendVisits);
			this.menuItem2.Text = "Ειδικοί συγχρονισμοί";
			// 
			// GetBasicFiles
			// 
			this.GetBasicFiles.Text = "Βασικά αρχεία (Λήψη)";
			this.GetBasicFiles.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetCustomers
			// 
			this.GetCustomers.Text = "Πελάτες (Λήψη)";
			this.GetCustomers.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetCustomersExtra
			// 
			this.GetCustomersExtra.Text = "Διευθύνσεις-Πρόσθετα στοιχεία (Λήψη)";
			this.GetCustomersExtra.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetItems
			// 
			this.GetItems.Text = "Είδη-Υποκωδικοί-Τιμές-Αποθέματα (Λήψη)";
			this.GetItems.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetDiscounts
			// 
			this.GetDiscounts.Text = "Τιμολογιακή πολιτική (Λήψη)";
			this.GetDiscounts.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetPlan
			// 
			this.GetPlan.Text = "Πλάνο (Λήψη)";
			this.GetPlan.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetVisits
			// 
			this.GetVisits.Text = "Επισκέψεις (Λήψη)";
			this.GetVisits.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetG11
			// 
			this.GetG11.Text = "Καρτέλα λογιστικής (Λήψη)";
			this.GetG11.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// GetS80
			// 
			this.GetS80.Text = "Καρτέλα αποθήκης (Λήψη)";
			this.GetS80.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// SendOrders
			// 
			this.SendOrders.Text = "Παραγγελίες - Τιμολογήσεις (Αποστολή)";
			this.SendOrders.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// SendReceipts
			// 
			this.SendReceipts.Text = "Εισπράξεις  (Αποστολή)";
			this.SendReceipts.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// SendPlan
			// 
			this.SendPlan.Text = "Πλάνο (Αποστολή)";
			this.SendPlan.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// SendVisits
			// 
			this.SendVisits.Text = "Επισκέψεις (Αποστολή)";
			this.SendVisits.Click += new System.EventHandler(this.SyncMenu_Click);
			// 
			// DelSent
			// 
			this.DelSent.Text = "Διαγραφή απεσταλμένων στοιχείων";
			this.DelSent.Click += new System.EventHandler(this.DelOld_Click);
			// 
			// AppImg
			// 
			this.AppImg.Images.Clear();
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource3"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource4"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource5"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource6"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource7"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource8"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource9"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource10"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource11"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource12"))));
			this.AppImg.Images.Add(((System.Drawing.Image)(resources.GetObject("resource13"))));
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// menuItem1
			// 
			this.menuItem1.MenuItems.Add(this.Version);
			this.menuItem1.MenuItems.Add(this.menuItem6);
			this.menuItem1.MenuItems.Add(this.menuItem5);
			this.menuItem1.MenuItems.Add(this.BackupCmd);
			this.menuItem1.MenuItems.Add(this.menuItem10);
			this.menuItem1.MenuItems.Add(this.menuItem3);
			this.menuItem1.MenuItems.Add(this.menuItem9);
			this.menuItem1.MenuItems.Add(this.ExitMenuItem);
			this.menuItem1.Text = "Αρχείο";
			// 
			// Version
			// 
			this.Version.Enabled = false;
			this.Version.Text = "";
			// 
			// menuItem6
			// 
			this.menuItem6.MenuItems.Add(this.menuItem7);
			this.menuItem6.MenuItems.Add(this.menuItem14);
			this.menuItem6.MenuItems.Add(this.menuItem12);
			this.menuItem6.MenuItems.Add(this.menuItem4);
			this.menuItem6.MenuItems.Add(this.menuItem8);
			this.menuItem6.MenuItems.Add(this.menuItem11);
			this.menuItem6.MenuItems.Add(this.License);
			this.menuItem6.Text = "Ρυθμίσεις";
			// 
			// menuItem7
			// 
			this.menuItem7.Text = "Βασικές Παράμετροι";
			this.menuItem7.Click += new System.EventHandler(this.ShowConfig);
			// 
			// menuItem14
			// 
			this.menuItem14.Text = "Παράμετροι συγχρονισμών";
			this.menuItem14.Click += new System.EventHandler(this.ShowConfig);
			// 
			// menuItem12
			// 
			this.menuItem12.Text = "Παράμετροι εκτυπώσεων";
			this.menuItem12.Click += new System.EventHandler(this.ShowConfig);
			// 
			// menuItem4
			// 
			this.menuItem4.Text = "Ειδικές Παράμετροι";
			this.menuItem4.Click += new System.EventHandler(this.ShowConfig);
			// 
			// menuItem8
			// 
			this.menuItem8.Text = "Ημ/νίες ενημέρωσης";
			this.menuItem8.Click += new System.EventHandler(this.DatesConfig);
			// 
			// menuItem11
			// 
			this.menuItem11.Text = "Ανακατασκευή βάσης δεδομένων";
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// License
			// 
			this.License.Text = "Άδεια";
			this.License.Click += new System.EventHandler(this.License_Click);
			// 
			// menuItem5
			// 
			this.menuItem5.Text = "-";
			// 
			// BackupCmd
			// 
			this.BackupCmd.MenuItems.Add(this.GetBackup);
			this.BackupCmd.MenuItems.Add(this.menuItem13);
			this.BackupCmd.MenuItems.Add(this.RestoreBackup);
			this.BackupCmd.Text = "Αντίγραφα ασφαλείας";
			// 
			// GetBackup
			// 
			this.GetBackup.Text = "Λήψη";
			this.GetBackup.Click += new System.EventHandler(this.BackupCmd_Click);
			// 
			// menuItem13
			// 
			this.menuItem13.Text = "-";
			// 
			// RestoreBackup
			// 
			this.RestoreBackup.Text = "Επαναφορά";
			this.RestoreBackup.Click += new System.EventHandler(this.BackupCmd_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Text = "Λήψη τελευταίας έκδοσης";
			this.menuItem10.Click += new System.EventHandler(this.menuItem10_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Text = "Σύνδεση στο δίκτυο";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem9
			// 
			this.menuItem9.Text = "-";
			// 
			// ExitMenuItem
			// 
			this.ExitMenuItem.Text = "Έξοδος";
			this.ExitMenuItem.Click += new System.EventHandler(this.ExitMenuItem_Click);
			// 
			// AppBar
			// 
			this.AppBar.Name = "AppBar";
			// 
			// Status
			// 
			this.Status.Location = new System.Drawing.Point(0, 271);
			this.Status.Name = "Status";
			this.Status.Size = new System.Drawing.Size(238, 24);
			this.Status.Visible = false;
			// 
			// Footer
			// 
			this.Footer.DisabledBorderColor = System.Drawing.Color.Black;
			this.Footer.DisabledForeColor = System.Drawing.Color.Black;
			this.Footer.Enabled = false;
			this.Footer.Font = new System.Drawing.Font("Tahoma", 7.25F, System.Drawing.FontStyle.Regular);
			this.Footer.ForeColor = System.Drawing.SystemColors.ControlText;
			this.Footer.ImageIndex = -1;
			this.Footer.ImageList = null;
			this.Footer.Location = new System.Drawing.Point(0, 224);
			this.Footer.Name = "Footer";
			this.Footer.Size = new System.Drawing.Size(240, 16);
			this.Footer.TabIndex = 0;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(240, 320);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// timer1
			// 
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// Form1
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.ClientSize = new System.Drawing.Size(238, 295);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.Footer);
			this.Controls.Add(this.Status);
			this.Controls.Add(this.Vsb);
			this.Controls.Add(this.AppBar);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Pocket.ERP";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
		}
		#endregion
		#region " Main work "
		/// <summary>
		/// Chooses the form for the current step from FFunc, mainMenuSelection and the checked
		/// radio buttons, then shows it. The flags set here tell MainWorkB what to do when the form
		/// reports its result.
		/// </summary>
		private void MainWorkA()
		{
			try
			{
				// Defaults for each call: forms are closed after use, OK advances, and the result
				// starts as Cancel.
				noOK = false;
				repeat = false;
				doDestroy = true;
				FRet = DialogResult.Cancel;
				bool b;
				// Steps 1 and 2 disable the License menu and leave inventory mode.
				if (FFunc < 3)
					License.Enabled = isInventory = false;
				if (FFunc == 1)
				{
					plan_updated = false;
					doDestroy = false;
					if (login == null) login = new Login();
					f = login;
				}
				else if (FFunc == 2)
				{
					doDestroy = false;
					if (f2 == null) f2 = new Form2();
					f = f2;
				}
				else if (FFunc == 3)
				{
					License.Enabled = true;
					isInventory = mainMenuSelection == "Inventory";
					// A failed license check returns to step 2; the return stops the code below
					// from showing the previous form again.
					b = LicenseForm(false, isInventory);
					if (b)
					{
						if (isInventory)
						{
							f = new InvForm();
							noOK = true;
						}
						else if (mainMenuSelection == "CustRadio")
						{
							doDestroy = false;
							if (this.CustSelect == null)
								this.CustSelect = new CustSelect();
							f = this.CustSelect;
						}
						else if (mainMenuSelection == "plan")
						{
							// The plan is fetched once per login before the Plan form opens.
							if (!plan_updated) UpdatePlan();
							f = new Plan();
						}
						else if (mainMenuSelection == "Personal")
						{
							doDestroy = false;
							if (f3 == null)
							{
								f3 = new Form3();
								f3.State = Form3State.Personal1;
							}
							f = f3;
							// Personal reuses Form3; if that form was last in Customer state it
							// goes back to Personal1.
							if (f3.State == Form3State.Customer)
								f3.State = Form3State.Personal1;
						}
						// Document numbering, special syncs and deleting sent data are unavailable
						// in inventory mode.
						EntypNum.Enabled = menuItem2.Enabled = DelSent.Enabled = !isInventory;
					}
					else
					{ Func = 2; return; }
				}
				else if (FFunc == 4)
				{
					// Customer and plan paths reuse Form3 in Customer state for the step after
					// selection.
					if (mainMenuSelection == "CustRadio" || mainMenuSelection == "plan")
					{
						doDestroy = false;
						if (f3 == null) f3 = new Form3();
						f3.State = Form3State.Customer;
						f = f3;
					}
					else if (mainMenuSelection == "Personal")
					{
						if (f3.State == Form3State.Personal1)
						{
							// The first checked option wins; if none is checked, f keeps the form
							// assigned at the previous call.
							if (f3.orders.Checked)
							{
								f = new Info1(Info1.Infojob.Orders, null);
								noOK = true;
							}
							else if (f3.receipts.Checked)
							{
								f = new Info1(Info1.Infojob.Receipts, null);
								noOK = true;
							}
							else if (f3.account_p.Checked || f3.stockon_p.Checked || f3.stockon_grp_p.Checked)
							{
								f = new Info2(null);
								noOK = true;
							}
							else if (f3.stockit.Checked || f3.stockit_grp.Checked)
							{
								f = new Info3();
								noOK = true;
							}
						}
						else if (f3.State == Form3State.Personal2)
						{
							if (f3.salesreport.Checked)
							{
								f = new Report1(f3.salesreport.Text, 0);
								noOK = true;
							}
							else if (f3.stockreport.Checked)
							{
								f = new Report1(f3.stockreport.Text, 1);
								noOK = true;
							}
						}
					}
				}
				else if (FFunc == 5)
				{
					if (mainMenuSelection == "CustRadio" || mainMenuSelection == "plan")
					{
						if (f3.invoice.Checked)
						{
							// Invoice and receipt set repeat, so an OK shows another new form at
							// this step for the same customer.
							f = new Invoice(Customer.Login);
							repeat = true;
						}
						else if (f3.receipt.Checked)
						{
							f = new Receipt(Customer.Login);
							repeat = true;
						}
						else if (f3.issuecancel.Checked)
						{
							f = new Info1(Info1.Infojob.IssueCancel, Customer.Login);
							noOK = true;
						}
						else if (f3.visitor.Checked)
						{
							// Visits are fetched from the server only while visits_updated is
							// false.
							if (!visits_updated) UpdateVisits();
							f = new Visits();
							noOK = true;
						}
						else if (!f3.notes.Checked)
						{
							doDestroy = false;
							if (f4 == null) f4 = new Form4();
							f = f4;
						}
					}
				}
				else if (FFunc == 6)
				{
					// Step 6 reads Form4's options; if none of the listed ones is checked, Form4
					// itself is shown again.
					if (f4.orders.Checked)
					{
						f = new Info1(Info1.Infojob.Orders, Customer.Login);
						noOK = true;
					}
					else if (f4.receipts.Checked)
					{
						f = new Info1(Info1.Infojob.Receipts, Customer.Login);
						noOK = true;
					}
					else if (f4.account.Checked || f4.stockon.Checked || f4.stockon_grp.Checked || f4.stockon_cmp.Checked)
					{
						f = new Info2(Customer.Login);
						noOK = true;
					}
					else
					{
						doDestroy = false;
						if (f4 == null) f4 = new Form4();
						f = f4;
					}
				}
				FormHelper.ShowForm(f);
			}
			catch (Exception ex)
			{
				// Any exception is reported and the step stays as it was.
				iFunc.ExcMessage(ex);
			}
		}

		/// <summary>
		/// Runs when a form sets Result: removes and closes or hides the form, then sets Func,
		/// which calls MainWorkA for the next step unless it exits.
		/// </summary>
		private void MainWorkB()
		{
			FormHelper.RemoveForm(f);
			if (FormHelper.MainForm.IsCE)
				FormHelper.FixForDisplayOnCe(f, false);
			if (doDestroy)
			{
				try
				{
					f.Close();
				}
				catch
				{
				}
				finally
				{
					f = null;
				}
			}
			else
				f.Hide();
			// Collects right after a closed form is dropped.
			GC.Collect();
			if (noOK && FRet == DialogResult.OK)
				FRet = DialogResult.Cancel;
			// No exits the application (Func 0).
			if (FRet == DialogResult.No)
				Func = 0;
			else if (FRet == DialogResult.OK)
			{
				// After an OK at login the agent parameters are loaded; if the agent row is
				// missing, repeat keeps the user on the login step.
				if (Func == 1)
				{
					if (!GetFooterValues())
						repeat = true;
				}
				// repeat calls MainWorkA without changing Func, so the same step gets a new form.
				if (!repeat)
					Func += 1;
				else
					MainWorkA();
			}
			else if (FRet == DialogResult.Abort)
				Func = 2;
			else
				Func -= 1;
		}
		#endregion
		#region " Minimize/Exit "
		public bool HideOnDeactivate
		{
			get
			{
				return m_HideOnDeactivate;
			}
			set
			{
				m_HideOnDeactivate = value;
			}
		}
		#endregion
		#region " Internals "
		/// <summary>
		/// Setting Func updates the toolbar and footer, stores the step, then exits at 0 or calls
		/// MainWorkA.
		/// </summary>
		internal int Func
		{
			set
			{
				// At step 2 or above the unregistered buttons are shown; at 1 or below every
				// button is hidden.
				bool show_btns = value > 1;

				if (IsCE) AppBar.Hide();
				foreach (System.Windows.Forms.ToolBarButton tb in AppBar.Buttons)
				{
					if (!show_btns)
						tb.Enabled = tb.Visible = show_btns;
					else
					{
						bool done = false;
						foreach (BTool bt in BTool.All)
						{
							if (tb.Equals(bt.Button))
							{
								done = true;
								break;
							}
						}
						if(!done)
							if (!tb.Equals(BTool.Separator))
								tb.Enabled = tb.Visible = show_btns;
					}
				}
				if (IsCE) AppBar.Show();

				// Overrides the loop, which would show AppControl at step 2, so it appears only
				// from step 3.
				AppControl.Visible = (value > 2);

				// At step 1 or below the footer shows the serial; when leaving step 1 it becomes
				// the reseller name and title.
				if (value <= 1)
					footertext = iFunc.Serial;
				else
				{
					// FFunc still holds the old step here because it is assigned below.
					if (this.FFunc < 2)
					{
						string t1 = this.ReselName.Trim();
						string t2 = this.Title.Trim();

						// Both parts present: "Name, Title"; otherwise the non-empty part alone,
						// e.g. an empty title gives "Name".
						if (t1.Length != 0 && t2.Length != 0)
							footertext = String.Format("{0}, {1}", t1, t2);
						else
							footertext = String.Format("{0} {1}", t1, t2).Trim();
					}
				}
				if(IsCE)
					Status.Text = footertext;
				else
					Footer.Text = footertext;

				// Stored before MainWorkA, which reads FFunc to choose the form.
				FFunc = value;
				if (value == 0)
				{
					// Exit closes the progress box and waits until the printer is no longer
					// printing before ending the application.
					FormHelper.CloseBox();
					Printer.IsNotPrinting.WaitOne();
					Application.Exit();
				}
				else
					this.MainWorkA();
			}
			get { return this.FFunc; }
		}
		internal int AgentID
		{
			get { return FAgentID; }
		}
		internal int ReselID
		{
			get { return FReselID; }
		}

		/// <summary>
		/// Returns false only when AGENTS has no row for AgentID; otherwise loads agent parameters
		/// and builds PercList, then returns true.
		/// </summary>
		private bool GetFooterValues()
		{
			bool ret;
			// A null reader skips the AGENTS check and the method goes on with defaults.
			SqlCeDataReader r = iFunc.Sql1Int("SELECT LPATH FROM AGENTS WHERE AGENTID=?", this.AgentID);

			if (r != null)
			{
				ret = r.Read();
				r.Close();
				if(!ret)
				{
					this.LoginError = "No corresponding AGENTID!";
					return false;
				}
			}
			// Defaults applied before the parameters, so a missing name keeps them; EmpPol and
			// QuaDec keep their earlier values.
			this.DiscountCalc = false;
			this.Title = "";
			this.VatData = "9 19 36 4.5 6 13 22 3";
			r = iFunc.Sql1Int("SELECT PNAME,PVALUE FROM agent_main WHERE AGENTID=?", this.AgentID);
			if (r != null)
			{
				while (r.Read())
				{
					// Parameter names pass through IncaGlobal.Gr2Eng before they are compared with
					// the English names below.
					string PName = IncaGlobal.Gr2Eng((string)r["PNAME"]);
					string PValue = (string)r["PVALUE"];
					if (PName == "TITLE")
						this.Title = PValue;
					else if (PName == "VATDATA")
						this.VatData = PValue;
					else if (PName == "EMPORIKI_POLITIKI")
					{
						// Each value that fails to parse is ignored and leaves the previous
						// setting; DISCOUNTCALC and SYNC_CUSTOMER take 0 as false and any other
						// integer as true.
						try
						{
							this.EmpPol = Convert.ToInt32(PValue.Trim());
						}
						catch {}
					}
					else if (PName == "DISCOUNTCALC")
					{
						try
						{
							this.DiscountCalc = Convert.ToBoolean(int.Parse(PValue.Trim()));
						}
						catch {}
					}
					else if (PName == "QUADECIMAL")
					{
						try
						{
							this.QuaDec = Convert.ToByte(PValue.Trim());
						}
						catch {}
					}
					else if (PName == "SYNC_CUSTOMER")
					{
						try
						{
							sync_customer = Convert.ToBoolean(int.Parse(PValue.Trim()));
						}
						catch {}
					}
				}
				r.Close();
			}
			decimal perc;
			int i=0, d;
			// Splitting on single whitespace characters; an empty entry from doubled spaces fails
			// Decimal.Parse and becomes zero.
			string[] ss = VatData.Split(" \t\r\n".ToCharArray());

			PercList = new ArrayList(8);
			d = ss.Length;
			// PercList always gets eight entries: "19 9" gives 19, 9 and six zeros, and extra
			// values past the eighth are dropped.
			for (; i < 8; i ++)
			{
				try
				{
					if(i < d)
						perc = Decimal.Parse(ss[i]);
					else
						perc = Decimal.Zero;
				}
				catch
				{
					perc = Decimal.Zero;
				}
				PercList.Add(perc);
			}
			return true;
		}

		/// <summary>
		/// When the soft input panel opens, Vsb is shrunk to the space above it and the scrolling
		/// panel is moved so the focused text box is visible; when it closes the layout is restored
		/// and scrolled to the top.
		/// </summary>
		private void iP_EnabledChanged(object sender, System.EventArgs e)
		{
			if (iP.Enabled)
			{
				Vsb.Height =
					(this.IsCE ? Status.Top : AppBar.Top)
					- iP.Bounds.Height;
				Vsb.Enabled = Vsb.Visible = true;
				int oldval = Vsb.Value, d;
				try
				{
					if (IncaTextBox2.FocusedControl != null)
					{
						Control p = IncaTextBox2.FocusedControl;
						// offset adds the Top of the focused control and of each parent up the
						// chain.
						int offset = 0;
						while (p != null)
						{
							offset += p.Top;
							p = p.Parent;
						}
						int pos = offset + IncaTextBox2.FocusedControl.Height;
						Control scr = this.GetScrollingControl();
						if (scr != null)
						{
							// A positive d means the control lies above the visible part, so the
							// panel scrolls up; the formula reverses the pixel-to-value mapping of
							// Vsb_ValueChanged.
							if ((d = -scr.Top - offset) > 0)
							{
								Vsb.Value = (-scr.Top - d - 1)
									* (Vsb.Maximum - Vsb.LargeChange + 1)
									/ (scr.Height - Vsb.Height);
							}
							else
							{
								// Otherwise d is how far the control's bottom lies below the
								// visible part; a positive d scrolls the panel down.
								d = pos - (Vsb.Height - scr.Top);
								if (d > 0)
								{
									Vsb.Value = (-scr.Top + d + 1)
										* (Vsb.Maximum - Vsb.LargeChange + 1)
										/ (scr.Height - Vsb.Height);
								}
							}
						}
						IncaTextBox2.FocusedControl.BringToFront();
					}
				}
				catch
				{
					// Setting Vsb.Value outside its range throws; the old value is kept then.
					Vsb.Value = oldval;
				}
			}
			else
			{
				// With the panel closed, SetDimensions restores the normal sizes and value 0
				// scrolls to the top.
				this.SetDimensions();
				Vsb.Value = 0;
			}
		}
		#endregion
		/// <summary>
		/// Writes the fetched basic files, reseller row and reseller preferences in one transaction
		/// and reloads ReselPref; any failure rolls back all of it and returns false.
		/// </summary>
		private bool BasicFilesUpdate()
		{
			bool ret = false;

			SqlCeCommand cmd;
			SqlCeTransaction tr = null;
			SqlCeDataAdapter da = null;

			try
			{
				tr = iFunc.DB.BeginTransaction();

				if (lAdo2 != null)
				{
					int dummy;
					lAdo2.UpdateAllTables(iFunc.DB, tr, out dummy);
				}

				cmd = new SqlCeCommand();
				cmd.Connection = iFunc.DB;
				cmd.Transaction = tr;

				// Both tables are emptied before the server rows are inserted, so the local copy
				// holds only what the server returned.
				cmd.CommandText = "DELETE FROM RESELLER";
				cmd.ExecuteNonQuery();
				cmd.CommandText = "DELETE FROM RESELPREF";
				cmd.ExecuteNonQuery();

				da = iFunc.CreateAdapter("RESELLER", iFunc.DB, tr);
				da.Update(lAdo[0].DataSet);

				da = iFunc.CreateAdapter("RESELPREF", iFunc.DB, tr);
				// Rows that fail are skipped instead of stopping the preference update.
				da.ContinueUpdateOnError = true;
				da.Update(lAdo[1].DataSet);

				// ReselPref is read back through the same adapter; a failure, such as a duplicate
				// PNAME in Hashtable.Add, leaves it partly filled but still commits.
				try
				{
					DataSet ds = new DataSet();
					da.Fill(ds);
					if (this.ReselPref == null) this.ReselPref = new Hashtable();
					this.ReselPref.Clear();
					foreach (DataRow r in ds.Tables[0].Rows)
						this.ReselPref.Add((string)r["PNAME"], (string)r["PVALUE"]);
				}
				catch
				{
				}

				tr.Commit();
				tr = null;
				ret = true;
			}
			catch
			{
				if (tr != null) tr.Rollback();
			}

			return ret;
		}

		/// <summary>
		/// Fetches this reseller's plan rows synchronously and writes them to the local database
		/// without a transaction, then marks the plan as fetched.
		/// </summary>
		private void UpdatePlan()
		{
			Cursor.Current = Cursors.WaitCursor;
			int iRows;
			iAdoExt x = new iAdoExt(
				iFunc.RemoteDB,
				iFunc.AlternateDB, iFunc.Gzip);

			x.AddTable("ISHOP_TPLAN", this.FAgentID, "RESELID=?", false, "UNSENT=0");
			x.AddExParam(FReselID);
			x.ExecuteSync();
			x.UpdateAllTables(iFunc.DB, null, out iRows);
			plan_updated = true;
			x = null;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Fetches the visit rows synchronously and writes them locally, then marks visits as
		/// fetched for this session.
		/// </summary>
		private void UpdateVisits()
		{
			Cursor.Current = Cursors.WaitCursor;
			int iRows;
			iAdoExt x = new iAdoExt(
				iFunc.RemoteDB,
				iFunc.AlternateDB, iFunc.Gzip);

			x.AddTable("ISHOP_CUVISIT", this.FAgentID, "RESELID=?", false, "REASON<1000");
			x.AddExParam(FReselID);
			x.ExecuteSync();
			x.UpdateAllTables(iFunc.DB, null, out iRows);
			visits_updated = true;
			x = null;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Second login stage: stage 2 fails if the basic-files fetch failed, stage 3 if writing it
		/// fails; otherwise the login is checked locally against the fresh data.
		/// </summary>
		private void OnServerLoginPart2Finish(object sender, EventArgs e)
		{
			int n = 0;
			if (lAdo2 != null && !lAdo2.ret)
				n = 2;
			else if (!BasicFilesUpdate())
				n = 3;
			if (n != 0)
			{
				this.LoginError = STAGED_LOGIN_FAILURE + " " + n;
				if (ControlSent != null)
					ControlSent.Enabled = true;
			}
			else
				OnGoLocal(ControlSent);

			// Both request objects and the box are released whether or not the login succeeded.
			FormHelper.CloseBox();
			bt = null;
			lAdo = lAdo2 = null;
		}

		/// <summary>
		/// First login stage. If the server could not be reached, the login falls back to local
		/// data; if the server returned no matching reseller row, it fails at stage 1 with no local
		/// fallback.
		/// </summary>
		private void OnServerLoginFinish(object sender, EventArgs e)
		{
			bool async2 = false;

			if (!lAdo.ret)
				OnGoLocal(ControlSent);

			else
			{
				try
				{
					if (
						lAdo.nQueries > 0
						&&
						lAdo[0].nRecords == 0
					)
					{
						this.LoginError = STAGED_LOGIN_FAILURE + " 1";
						if (ControlSent != null)
							ControlSent.Enabled = true;
					}
					else
					{
						// The agent ID comes from the reseller row the server returned.
						FAgentID = Convert.ToInt32(lAdo[0][0]["AGENTID"]);
						// Basic files are fetched when the local AGENTS table is empty or they are
						// not updated manually; otherwise the second stage runs at once without a
						// fetch.
						if (iFunc.GetCount(null, "AGENTS") <= 0 || !iFunc.ManualUpdateBasicFiles)
						{
							lAdo2 = new iAdoExt(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Gzip);
							PrepareAdoExtForBasicFilesUpdate(lAdo2);
							lAdo2.ExecuteAsync(this, null, new EventHandler(OnServerLoginPart2Finish));
							async2 = true;
						}
						else
						{
							lAdo2 = null;
							OnServerLoginPart2Finish(null, EventArgs.Empty);
						}

					}
				}
				catch
				{
					// Any failure while reading the reply also falls back to local login.
					OnGoLocal(ControlSent);
				}
			}

			// The box is closed here unless the asynchronous second stage will close it.
			if (!async2)
			{
				FormHelper.CloseBox();
				bt = null;
			}
		}

		/// <summary>
		/// Sends the two login queries asynchronously and shows a progress box; OnServerLoginFinish
		/// continues the login.
		/// </summary>
		private void TryLoginOnServer(string server)
		{
			lAdo = new iADO(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Gzip, iFunc.TimeoutPeriod);

			lAdo.AddQuery("SELECT * FROM RESELLER WHERE RESELID=? AND PASSWD=?");
			lAdo.AddParam(this.FReselID);
			lAdo.AddParam(login.Passwd.Text);

			lAdo.AddQuery("SELECT * FROM RESELPREF WHERE RESELID=?");
			lAdo.AddParam(this.FReselID);

			bt = new BoxTest(1, null);
			bt.IncaInit();
			bt.ShowBox();
			bt.TimerEnable(true);

			lAdo.ExecuteAsync(this, null, new EventHandler(OnServerLoginFinish));
		}

		/// <summary>
		/// Weights the login query as 1/6 and the basic files as 5/6 of the bar: p1 1.0 and p2 0.5
		/// give about 0.583.
		/// </summary>
		internal void UpdateProgressOnBoxTest(object sender, EventArgs e)
		{
			double p1 = 0.0, p2 = 0.0;
			if (lAdo != null) p1 = lAdo.ProgressETotal();
			if (lAdo2 != null) p2 = lAdo2.ProgressETotal();
			if (bt != null) bt.UpdateProgress(p1 * 0.1667 + p2 * 0.8333);
		}

		/// <summary>
		/// Parses the operator ID, then logs in through the server or directly against local data;
		/// a non-numeric ID ends here with its parse message.
		/// </summary>
		internal void OnGoButton(Control c, bool trythenet)
		{
			this.ControlSent = c;
			if (c != null)
				c.Enabled = false;
			try
			{
				FReselID = Int32.Parse(login.OperatorID.Text);
				if (trythenet){
					TryLoginOnServer(iFunc.RemoteDB);
				}
				else
					OnGoLocal(c);
			}
			catch (Exception ex)
			{
				LoginError = ex.Message;
				c.Enabled = true;
			}
		}

		/// <summary>
		/// Checks ID and password against the local reseller table, loads agent, warehouse and
		/// allowed document types, and on success sets Result to OK, which moves to the next step.
		/// </summary>
		private void OnGoLocal(Control c)
		{
			bool b=false;
			LoginError = null;
			try
			{
				Sql = new MainCommands(this);

				SqlCeCommand cmd = new SqlCeCommand(
					@"SELECT t1.AGENTID, RE_NAME, WAREHOUSEID, MENUDES FROM reseller t1 
					LEFT JOIN MENUREP t2 ON (t2.AGENTID=t1.AGENTID AND MENUTYPE=1 AND MENUID=WAREHOUSEID) 
					WHERE RESELID=? AND PASSWD=?", iFunc.DB);
				cmd.Parameters.Add("RESELID", FReselID);
				cmd.Parameters.Add("PASSWD", login.Passwd.Text);
				SqlCeDataReader r = cmd.ExecuteReader(CommandBehavior.SingleRow);
				b = r.Read();
				if(!b)
					LoginError = "Login failed!";
				else
				{
					FAgentID = (int)r["AGENTID"];
					ReselName = iFunc.Str(r, "RE_NAME");
					FWarehouseID = (int)r["WAREHOUSEID"];
					FWarehouse = iFunc.Str(r, "MENUDES");
				}
				r.Close();

				if (b)
				{
					EntypList.Clear();
					// Allowed documents are loaded only when the reseller has a warehouse above
					// zero; otherwise EntypList stays empty.
					if (this.WarehouseID > 0)
					{
						cmd = new SqlCeCommand(@"SELECT * FROM ISSUEDOC t1,RESELDOC t2 
							WHERE t1.ISSUEID=t2.ISSUEID AND t1.AGENTID=t2.AGENTID 
							AND RESELID=? AND t2.AGENTID=? ORDER BY DOCID,ISSUESEQ", iFunc.DB);
						cmd.Parameters.Add("RESELID", FReselID);
						cmd.Parameters.Add("AGENTID", FAgentID);
						r = cmd.ExecuteReader();
						while (r.Read())
						{
							EntypAllowed entyp = new EntypAllowed();
							int docid = (int)r["DOCID"];
							// Only DOCID 1 to 5, 7 and 11 are kept; other rows are skipped.
							if (docid < 1
								|| (docid > 5
									&& docid != 7
									&& docid != 11))
								continue;
							entyp.issueid = (int)r["ISSUEID"];
							entyp.docid = docid;
							entyp.desc = iFunc.GetEntypDesc(docid);
							entyp.seq = iFunc.Str(r, "ISSUESEQ");
							entyp.num = GetEntypNum(entyp.docid, entyp.seq);
							EntypList.Add(entyp);
						}
						r.Close();
					}
				}
				if (b)
					this.Result = DialogResult.OK;
			}
			catch (SqlCeException ex)
			{
				LoginError = ex.Message;
			}
			catch (Exception ex)
			{
				LoginError = ex.Message;
			}
			// The login control is re-enabled on success and on failure alike.
			if (c != null)
				c.Enabled = true;
		}

		/// <summary>
		/// Returns the stored number for the agent, document and sequence. A missing row is created
		/// with 0 and 0 is returned; any error also returns 0.
		/// </summary>
		internal int GetEntypNum(int docid, string seq)
		{
			int n = 0;
			try
			{
				SqlCeCommand cmd = new SqlCeCommand(@"SELECT ISSUENR FROM ISSUEDOCNR WHERE
					AGENTID=? AND DOCID=? AND ISSUESEQ=?", iFunc.DB);
				SqlCeParameterCollection p=cmd.Parameters;
				p.Add("AGENTID", SqlDbType.Int).Value = this.AgentID;
				p.Add("DOCID", SqlDbType.Int).Value = docid;
				p.Add("ISSUESEQ", SqlDbType.NVarChar).Value = seq;
				object o = cmd.ExecuteScalar();
				if (o == null)
					CreateEntypNumRecord(docid, seq);
				else
					n = (int)o;
			}
			catch {}
			return n;
		}
		private void CreateEntypNumRecord(int docid, string seq)
		{
			try
			{
				SqlCeCommand cmd = new SqlCeCommand(@"INSERT INTO ISSUEDOCNR (AGENTID,DOCID,
					ISSUESEQ,ISSUENR) VALUES (?,?,?,0)", iFunc.DB);
				SqlCeParameterCollection p=cmd.Parameters;
				
				p.Add("AGENTID", SqlDbType.Int).Value = this.AgentID;
				p.Add("DOCID", SqlDbType.Int).Value = docid;
				p.Add("ISSUESEQ", SqlDbType.NVarChar).Value = seq;
				cmd.ExecuteNonQuery();
			}
			catch {}
		}

		#region " resize "
		/// <summary>
		/// The first call works out pOuterTop, on CE moves the form up by the caption height, and
		/// calls itself once; later calls fit the form to the working area and place the scrollbar
		/// and footer.
		/// </summary>
		private void SetDimensions()
		{
			int h = OpenNETCF.Windows.Forms.SystemInformation2.CaptionHeight;
			if (pOuterTop < 0)
			{
				if (IsCE)
				{
					this.Top = -h;
					int menuHeight = System.Windows.Forms.SystemInformation.MenuHeight;
					int barHeight = AppBar.Height;
					pOuterTop = menuHeight > barHeight ? menuHeight : barHeight;
				}
				else
					pOuterTop = 0;
				systemInfo = OpenNETCF.WindowsCE.DeviceManagement.SystemInformation;
				this.SetDimensions();
			}
			else
			{
				this.activeOnResize = false;
				int screenWidth, screenHeight, width, height;

				Rectangle wa = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
				screenHeight = Screen.PrimaryScreen.Bounds.Height;
				screenWidth = Screen.PrimaryScreen.Bounds.Width;
				// Width is one less than the working area unless the area is wider than the
				// screen, which gives the full screen width.
				width = wa.Width > screenWidth ? screenWidth : wa.Width - 1;

				this.Width = width;
				height = wa.Height > screenHeight ?
					screenHeight
					: wa.Height + (this.IsCE ? h + (systemInfo.ProcessorLevel == 8 ? h : 0) : -1);
				this.Height = height;

				this.activeOnResize = true;

				Vsb.Top = pOuterTop;
				Vsb.Left = ClientRectangle.Right - Vsb.Width;
				Vsb.Height = (this.IsCE ? Status.Top : Footer.Top)
					- Vsb.Top;
				Control scr = this.GetScrollingControl();
				// The scrollbar is shown only when the scrolling panel is taller than the screen.
				bool enablevsb = scr != null && scr.Height > Screen.PrimaryScreen.Bounds.Height;
				Vsb.Enabled = enablevsb;
				Vsb.Visible = enablevsb;

				if (!this.IsCE)
				{
					Footer.Top = AppBar.Top - Footer.Height;
					Footer.Width = this.Width;
				}
			}
		}

		/// <summary>
		/// Shows the assembly version, sizes the form, puts the serial in the footer ("Emulator"
		/// when blank) and starts the timer that opens step 1.
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			Version.Text = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			this.SetDimensions();
			string t = iFunc.Serial.Trim().Length==0 ? "Emulator" : iFunc.Serial;
			if(this.IsCE)
				this.Status.Text = t;
			else
				Footer.Text = t;
			timer1.Enabled = true;
			LoadFinished = true;
		}
		#endregion
		/// <summary>
		/// Runs the license check and returns whether it passed; any exception counts as passed.
		/// </summary>
		private bool LicenseForm(bool show_always, bool inventory)
		{
			MainMenu m = this.Menu;
			bool b;
			try
			{
				b = Convert.ToBoolean(
					cOF_LICENSE.show_form(
						show_always,
						1,
						this.Text +
						(inventory ? " Inventory" : ""),
						"1.0",
						this.Menu,
						null
					)
				);
			}
			catch
			{
				b = true;
			}
			// The form's menu is saved before the call and restored after it.
			this.Menu = m;
			if (!show_always)
				if (!b)
					MessageBox.Show("Πρόβλημα με την άδεια!", "Λάθος");
			return b;
		}
		/// <summary>
		/// The scrolling panel is the first child of Vsb's parent when that child is a Panel; null
		/// otherwise.
		/// </summary>
		public Control GetScrollingControl()
		{
			Control c, vsp = Vsb.Parent;

			if (vsp != null)
				if (vsp.Controls.Count >= 1)
					if ((c = vsp.Controls[0]) is Panel)
						return c;
			return null;
		}
		/// <summary>
		/// Maps the scrollbar value to the panel's offset. With Maximum 91 and LargeChange 20 the
		/// range is 0 to 72; a 500-pixel panel in a 224-pixel bar at value 36 moves up (276 × 36 /
		/// 72) = 138 pixels.
		/// </summary>
		private void Vsb_ValueChanged(object sender, System.EventArgs e)
		{
			Control scr = this.GetScrollingControl();

			if (scr != null)
			{
				int d = (scr.Height - Vsb.Height) * Vsb.Value
					/ (Vsb.Maximum - Vsb.LargeChange + 1);
				scr.Top = -d;
			}
		}
		internal int WarehouseID
		{
			get { return FWarehouseID; }
		}
		internal string Warehouse
		{
			get
			{
				return FWarehouse;
			}
		}

		/// <summary>
		/// Setting the result immediately runs MainWorkB, which closes the form and changes the
		/// step.
		/// </summary>
		internal DialogResult Result
		{
			get
			{
				return FRet;
			}
			set
			{
				FRet = value;
				MainWorkB();
			}
		}
		#region " Control shifter "
		/// <summary>
		/// Reads and writes the login form's error label; the label is visible only for a non-blank
		/// message.
		/// </summary>
		internal string LoginError
		{
			get
			{
				return login.ErrorMsg.Text;
			}
			set
			{
				login.ErrorMsg.Text = value;
				login.ErrorMsg.Visible =
					value != null &&
					value.Trim().Length != 0;
			}
		}
		/// <summary>
		/// Runs DoSync only after the user answers Yes to the sync confirmation.
		/// </summary>
		private SyncEnum SyncOption
		{
			set
			{
				if (IncaGlobal.Confirm("Συγχρονισμός δεδομένων") != DialogResult.Yes)
					return;
				DoSync(value);
			}
		}

        /// <summary>
        /// Adds the agent, parameter, menu and document tables, plus this reseller's document rows.
        /// </summary>
        private void PrepareAdoExtForBasicFilesUpdate(iAdoExt iado)
		{
			iado.AddTable("AGENTS", FAgentID);
			iado.AddTable("AGENT_MAIN", FAgentID);
			iado.AddTable("MENUREP", FAgentID);
			iado.AddTable("ISSUEDOC", FAgentID);
			iado.AddTable("RESELDOC", this.FAgentID, "RESELID=?");
			iado.AddExParam(FReselID);
		}

		/// <summary>
		/// Deletes deliveries, plan rows, customer prices and then customers belonging to other
		/// resellers or to none. Customers go last because the earlier deletes select by their
		/// logins. Without a transaction given, it uses and commits its own.
		/// </summary>
		private void DeleteOtherResellersCustomers(SqlCeTransaction tr)
		{
			SqlCeCommand cmd;
			SqlCeTransaction ow = tr == null ? iFunc.DB.BeginTransaction() : tr;

			try
			{
				string othersFrom = "FROM ISHOP_MBR WHERE AGENTID=" + this.AgentID.ToString() + " AND (RESELID IS NULL OR RESELID<>" + this.ReselID.ToString() + ")";
				string othersLogins = "SELECT LOGIN " + othersFrom;
				string sql = "DELETE FROM ISHOP_DELIVERY WHERE AGENTID=" + this.AgentID.ToString() + " AND MBR_LOGIN IN (" + othersLogins + ")";
				cmd = new SqlCeCommand(sql, iFunc.DB, ow);
				cmd.ExecuteNonQuery();

				sql = "DELETE FROM ISHOP_TPLAN WHERE AGENTID=" + this.AgentID.ToString() + " AND ((RESELID IS NULL OR RESELID<>" + this.ReselID.ToString()
					+ ") OR LOGIN IN (" + othersLogins + "))";
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();

				sql = "DELETE FROM ISHOP_CPRICE WHERE AGENTID=" + this.AgentID.ToString() + " AND MBR_LOGIN IN (" + othersLogins + ")";
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();

				sql = "DELETE " + othersFrom;
				cmd.CommandText = sql;
				cmd.ExecuteNonQuery();
				if(tr == null)
					ow.Commit();
			}
			catch (Exception ex)
			{
				// Errors are shown, and only a transaction opened here is rolled back.
				iFunc.ExcMessage(ex);
				if(tr == null)
				{
					try
					{
						ow.Rollback();
					}
					catch
					{
					}
				}
			}
		}

		private void ShowSummary(int done, int total)
		{
			MessageBox.Show(String.Format("Μεταφέρθηκαν {0} εγγραφές από {1}", done, total), this.Text);
		}

		/// <summary>
		/// Replaces downloaded stock card rows from KartDate on with all pages of the server reply
		/// in one transaction; returns rows written and sets total to written plus failed.
		/// </summary>
		private int UpdateS80(out int total)
		{
			int ret = 0, err = 0;

			total = 0;

			SqlCeTransaction tr = null;

			try
			{
				// Nothing is written unless the first page request succeeded.
				if (!getq.ret
					|| getq.nQueries <= 0
					|| !getq[0].Ret) throw new Exception();
				tr = iFunc.DB.BeginTransaction();

				int i, j, d;
				object o;
				string[] fields = {
									"WEBIO",
									"S80COD1",
									"S80SUBCOD",
									"S80DAT",
									"S80QUA1",
									"S80PRI1",
									"S80VAL1",
									"S80VAL3",
									"S80VAL5",
									"S80MCO",
									"S80SLC",
									"S80SMN",
									"S80RNU",
									"S80RNU1",
									"S80RDA",
									"S80DES",
									"S80NAM",
									"S80IDN",
									"S80CAT",
									"S80ACC",
								};
				// Conversion per field in the same order: 0 Int32, 1 Int16, 2 DateTime, 3 string,
				// 4 decimal.
				int[] types = {
									1, 3, 3, 2, 4, 4, 4, 4, 4, 1,
									1, 0, 3, 1, 2, 3, 3, 0, 1, 3
								};

				// Downloaded rows are those whose WEBIO was raised by 1000; only they are removed,
				// and locally created rows stay.
				SqlCeCommand cmd = new SqlCeCommand(
					"DELETE FROM S8000 WHERE WEBIO>=1000 AND S80DAT>=?", iFunc.DB, tr);
				cmd.Parameters.Add("S80DAT", SqlDbType.DateTime).Value = this.getq.KartDate;
				cmd.ExecuteNonQuery();

				cmd = Sql.S80Command;
				cmd.Transaction = tr;
				SqlCeParameterCollection prs = cmd.Parameters;
				SqlCeParameter p;

				d = fields.Length;
				DataTable dt = null;

				iQuery q = getq[0];
				q.SetChunk(iFunc.RecordChunk);
				int totalpages = q.Ret ? q.nPages : 0;

				for (j = 0; j < totalpages; j++)
				{
					// Each page after the first is a new request, tried up to three times with 400
					// ms waits; a page that still fails stops the loop and the earlier pages are
					// committed.
					if (j > 0)
					{
						GC.Collect();
						this.getq = this.reset_cISHOP1(j + 1);
						int tries = 0;
						do
						{
							if (tries > 0)
								Thread.Sleep(400);
							getq.ExecuteSync();
							if (getq.nQueries <= 0)
							{
								q = null;
								break;
							}
							q = getq[0];
							tries++;
						} while (!q.Ret && tries < 3);
						if (q == null || !q.Ret)
							break;
					}

					dt=q.DataSet.Tables[0];
					foreach (DataRow r in dt.Rows)
					{
						// A row that fails conversion or insert is counted in err and skipped.
						try
						{
							for (i = 0; i < d; i++)
							{
								p = prs[fields[i]];
								o = r[fields[i]];
								switch (types[i])
								{
									case 0:
										p.Value = Convert.ToInt32(o);
										break;
									case 1:
										p.Value = Convert.ToInt16(o, ci);
										break;
									case 2:
										p.Value = Convert.ToDateTime(o);
										break;
									case 3:
										p.Value = Convert.ToString(o);
										break;
									case 4:
										p.Value = Convert.ToDecimal(o);
										break;
								}
								// WEBIO is stored raised by 1000 to mark the row as downloaded: 1
								// becomes 1001.
								if (i == 0)
									p.Value = (Int16)p.Value + 1000;
							}
							cmd.ExecuteNonQuery();
							ret++;
						}
						catch
						{
							err++;
						}
					}
				}
				if (tr != null)
					tr.Commit();
			}
			catch
			{
				// Any other failure rolls back every page, reports the error and returns 0
				// written; total then counts rows that failed.
				if (tr != null)
				{
					try
					{
						tr.Rollback();
						ret = 0;
					}
					catch {}
				}
				System.Windows.Forms.MessageBox.Show("Ο συγχρονισμός απέτυχε", "ΛΑΘΟΣ", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				ret = 0;
			}
			total = ret + err;
			return ret;
		}
		

		/// <summary>
		/// Same paging, retry and transaction rules as UpdateS80, for ledger card rows in G1100.
		/// </summary>
		private int UpdateG11(out int total)
		{
			int ret = 0, err = 0;

			total = 0;

			SqlCeTransaction tr = null;
			DateTime earliest = DateTime.Today;

			try
			{
				if (!getq.ret
					|| getq.nQueries <= 0
					|| !getq[0].Ret) throw new Exception();
				tr = iFunc.DB.BeginTransaction();

				object o;
				SqlCeParameter p;

				string[] fields = {
									   "G11IDN",
									   "WEBIO",
									   "G11DAT",
									   "G11ACC",
									   "G11TYP2",
									   "G11FDC",
									   "G11RFN1",
									   "G11RFD",
									   "G11DUD",
									   "G11VAL",
									   "G11VAT",
									   "G11VAS",
									   "G11COM",
								   };
				int[] types = {
									0, 1, 2, 3, 1, 1, 3, 2, 2, 4, 4, 4, 3
								};

				SqlCeCommand cmd = new SqlCeCommand(
					"DELETE FROM G1100 WHERE WEBIO>=1000 AND G11DAT>=?", iFunc.DB, tr);
				cmd.Parameters.Add("G11DAT", SqlDbType.DateTime).Value = this.getq.KartDate;
				cmd.ExecuteNonQuery();

				cmd = Sql.G11Command;
				cmd.Transaction = tr;
				SqlCeParameterCollection prs = cmd.Parameters;

				int i, j, d;

				d = fields.Length;
				DataTable dt=null;

				iQuery q = getq[0];
				q.SetChunk(iFunc.RecordChunk);
				int totalpages = q.Ret ? q.nPages : 0;
				for (j = 0; q.Ret && j < totalpages; j++)
				{
					if (j > 0)
					{
						GC.Collect();
						this.getq = this.reset_cISHOP1(j + 1);
						int tries = 0;
						do
						{
							if (tries > 0)
								Thread.Sleep(400);
							getq.ExecuteSync();
							if (getq.nQueries <= 0)
							{
								q = null;
								break;
							}
							q = getq[0];
							tries++;
						} while (!q.Ret && tries < 3);
						if (q == null || !q.Ret)
							break;
					}
					dt=q.DataSet.Tables[0];
					foreach (DataRow r in dt.Rows)
					{
						try
						{
							for (i = 0; i < d; i++)
							{
								p = prs[fields[i]];
								o = r[fields[i]];
								switch (types[i])
								{
									case 0:
										p.Value = Convert.ToInt32(o);
										break;
									case 1:
										p.Value = Convert.ToInt16(o, ci);
										break;
									case 2:
										p.Value = Convert.ToDateTime(o);
										break;
									case 3:
										p.Value = Convert.ToString(o);
										break;
									case 4:
										p.Value = Convert.ToDecimal(o);
										break;
								}
								// Here WEBIO is the second field and is raised by 1000 the same
								// way.
								if (i == 1)
									p.Value = (Int16)p.Value + 1000;
								if (i == 2)
								{
									DateTime d1 = (DateTime)p.Value;
									if(d1 < earliest)
										earliest = d1;
								}
							}
							cmd.ExecuteNonQuery();
							ret++;
						}
						catch
						{
							err++;
						}
					}
				}
				if (tr != null)
					tr.Commit();
			}
			catch
			{
				if (tr != null)
				{
					try
					{
						tr.Rollback();
						ret = 0;
					}
					catch {}
				}
				System.Windows.Forms.MessageBox.Show("Ο συγχρονισμός απέτυχε", "ΛΑΘΟΣ", MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				ret = 0;
			}
			total = ret + err;
			return ret;
		}

		/// <summary>
		/// Closes the box unless the last stage kept it open, and re-enables Sync and Exit.
		/// </summary>
		private void SyncEndJobs()
		{
			if (CanCloseBox) FormHelper.CloseBox();
			Cursor.Current = Cursors.Default;
			Sync.Enabled = ExitMenuItem.Enabled = true;
		}

		/// <summary>
		/// Runs the requested sync in up to four stages. GetSendAll sends everything, then GetAll;
		/// GetSendKartAll sends, then GetKartAll, G11 and S80; GetKartAll skips the send stage;
		/// anything else runs one stage.
		/// </summary>
		internal void DoSync(SyncEnum requested)
		{
			bool any = false;

			ExitMenuItem.Enabled = Sync.Enabled = false;

			GSyncTotal = GSyncSucc = 0;
			GSyncWait = false;

			Cursor.Current = Cursors.WaitCursor;

			// This local box shadows the field of the same name.
			BoxTest bt = new BoxTest(1, null);
			bt.IncaInit();
			bt.ShowBox();
			bt.TimerEnable(true);

			for (int i = 0; i < 4; i++)
			{
				Sync.Enabled = ExitMenuItem.Enabled = false;
				CanCloseBox = true;
				if (requested == SyncEnum.GetSendAll)
				{
					if (i == 0)
					{
						currentSync = SyncEnum.SendAll;
						// The box stays open after sending because get stages follow.
						this.CanCloseBox = false;
					}
					else
						if (i == 1)
							currentSync = SyncEnum.GetAll;
						else
							break;
				}
				else if (requested == SyncEnum.GetSendKartAll || requested == SyncEnum.GetKartAll)
				{
					if (i == 0)
					{
						if (requested != SyncEnum.GetKartAll)
						{
							currentSync = SyncEnum.SendAll;
							this.CanCloseBox = false;
						}
						else
							continue;
					}
					else
						if (i == 1)
							currentSync = SyncEnum.GetKartAll;
						else if (i == 2)
							currentSync = SyncEnum.GetG11;
						else
							currentSync = SyncEnum.GetS80;
				}
				else
					if (i == 0)
				{
					currentSync = requested;
				}
				else
					break;
				switch(this.currentSync)
				{
					case SyncEnum.SendOrders:
					case SyncEnum.SendReceipts:
					case SyncEnum.SendVisits:
					case SyncEnum.SendPlan:
					case SyncEnum.SendAll:
						#region " Send orders"
						{
							try
							{
								// Inventory mode sends only stock transactions.
								if (!this.isInventory)
								{
									if (currentSync == SyncEnum.SendOrders
										||
										currentSync == SyncEnum.SendAll)
										this.SendUnsentOrders(this.ReselID);
									if (currentSync == SyncEnum.SendReceipts
										||
										currentSync == SyncEnum.SendAll)
										this.SendUnsentReceipts(this.ReselID);
									if (currentSync == SyncEnum.SendVisits
										||
										currentSync == SyncEnum.SendAll)
										this.SendUnsentVisits(this.ReselID);
									if (currentSync == SyncEnum.SendPlan
										||
										currentSync == SyncEnum.SendAll)
										this.SendUnsentPlan(this.ReselID);
								}
								else
									this.SendUnsentTransactions();
							}
							catch (Exception ex)
							{
								iFunc.ExcMessage(ex);
							}
							finally
							{
								// Runs after each send stage whether or not it failed; these
								// stages are synchronous, so GSyncWait stays false.
								OnSendSyncFinish(null, null);
							}
							break;
						}
						#endregion
					case SyncEnum.GetCustomers:
					case SyncEnum.GetItems:
					case SyncEnum.GetDiscounts:
					case SyncEnum.GetPlan:
					case SyncEnum.GetVisits:
					case SyncEnum.GetCustomersExtra:
					case SyncEnum.GetBasicFiles:
					case SyncEnum.GetAll:
					case SyncEnum.GetKartAll:
						#region " Get orders"
						{
							any = true;
							// Builds one fetch holding every table the stage needs and runs it
							// asynchronously; OnGetTablesFinish writes the result.
							iado = new iAdoExt(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Gzip);
							if (!isInventory)
							{
								if (currentSync == SyncEnum.GetBasicFiles
									||
									currentSync == SyncEnum.GetAll
									||
									currentSync == SyncEnum.GetKartAll)
								{
									this.PrepareAdoExtForBasicFilesUpdate(iado);
								}


								if (currentSync == SyncEnum.GetCustomers
									||
									currentSync == SyncEnum.GetAll
									||
									currentSync == SyncEnum.GetKartAll)
								{
									// With sync_customer set, only this reseller's customers are
									// fetched.
									if (sync_customer)
									{
										iado.AddTable("ISHOP_MBR", FAgentID, "RESELID=?");
										iado.AddExParam(FReselID);
									}
									else
									{
										iado.AddTable("ISHOP_MBR", FAgentID);
									}
								}

								if (currentSync == SyncEnum.GetCustomersExtra
									||
									currentSync == SyncEnum.GetAll
									||
									currentSync == SyncEnum.GetKartAll)
								{
									iado.AddTable("ISHOP_MBR_PROP", FAgentID, "GCAT=1");
									iado.AddTable("ISHOP_DELIVERY", FAgentID, "(RESELID IS NULL OR RESELID=0 OR RESELID=?)");
									iado.AddExParam(FReselID);
								}

								if (currentSync == SyncEnum.GetPlan
									||
									currentSync == SyncEnum.GetAll
									||
									currentSync == SyncEnum.GetKartAll)
								{
									iado.AddTable("ISHOP_TPLAN", this.FAgentID,
										"RESELID=? AND PLANDATE>=?", false,
										"UNSENT=0");
									iado.AddExParam(FReselID);
									// The plan fetch starts from today's date, passed as a
									// formatted string.
									iado.AddExParam(
										DateTime.Today.ToString("yyyy-MM-dd HH:mm:ss")
									);
								}

								if (
										currentSync == SyncEnum.GetVisits
										||
										currentSync == SyncEnum.GetAll
										||
										currentSync == SyncEnum.GetKartAll
									)
									iado.AddTable("ISHOP_CUVISIT", this.FAgentID, null, false, "REASON<1000");

								if (currentSync == SyncEnum.GetItems
									||
									currentSync == SyncEnum.GetAll
									||
									currentSync == SyncEnum.GetKartAll)
								{
									iado.AddTable("ISHOP_CTG", this.FAgentID);
									iado.AddTable("ISHOP_ITEM", this.FAgentID);
									iado.AddTable("ISHOP_SUBITEM", FAgentID);
									iado.AddTable("ISHOP_S81", FAgentID, "(S81WAREHOUSE=? OR S81WAREHOUSE=0)");
									iado.AddExParam(WarehouseID);
									iado.AddTable("ISHOP_PRICING", this.FAgentID);
								}

								if (currentSync == SyncEnum.GetDiscounts
									||
									currentSync == SyncEnum.GetAll
									||
									currentSync == SyncEnum.GetKartAll)
								{
									iado.AddTable("ISHOP_CPRICE", this.FAgentID);
									iado.AddTable("ISHOP_DISCOUNT", this.FAgentID);
									iado.AddTable("ISHOP_QUAPOLICY", this.FAgentID);
                                    iado.AddTable("ISHOP_CGDISC", FAgentID);
								}
							}
							else
								iado.AddTable("ISHOP_ITEM", FAgentID);
							iado.QueryNo = 0;
							this.GSyncWait = true;
							iado.ExecuteAsync(this, null, new EventHandler(OnGetTablesFinish));
							break;
						}
						#endregion
					case SyncEnum.GetG11:
					case SyncEnum.GetS80:
						#region " Get details"
						{
							any = true;
							// Fetches the first page; the handler chosen from currentSync writes
							// it and fetches the rest.
							getq = reset_cISHOP1(1);

							if (g11Finished == null)
								g11Finished = new EventHandler(OnGetG11Finish);
							if (s80Finished == null)
								s80Finished = new EventHandler(OnGetS80Finish);
							this.GSyncWait = true;
							getq.ExecuteAsync(this, null,
								currentSync == SyncEnum.GetG11 ? g11Finished : s80Finished);
							break;
						}
						#endregion
				}
				while(GSyncWait) Application.DoEvents();
			}
			SyncEndJobs();
			if (any) ShowSummary(GSyncSucc, GSyncTotal);
		}


		/// <summary>
		/// Builds a request for one page of the card chosen by currentSync, starting at the last
		/// local update date minus MinKartDays: a last update on day 20 with MinKartDays 3 asks
		/// from day 17.
		/// </summary>
		private cISHOP1 reset_cISHOP1(int reqpage)
		{
			cISHOP1 x =
				new cISHOP1(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Cishop, iFunc.Gzip, iFunc.TimeoutPeriod);

			x.ResellerId = this.ReselID;
			x.ToDo = currentSync == SyncEnum.GetG11 ? OrderHowTo.GetGLKartela : OrderHowTo.GetStockKartela;
			x.PageSize = iFunc.RecordChunk;
			x.RequestedPage = reqpage;
			DateTime kartDate = iFunc.GetLastUpdDate(currentSync == SyncEnum.GetG11 ? "G1100":"S8000", this.AgentID);
			if (iFunc.MinKartDays > 0)
			{
				TimeSpan ts = new TimeSpan(iFunc.MinKartDays,0,0,0);
				kartDate -= ts;
			}
			x.SetKartDate(kartDate);
			return x;
		}
		
		/// <summary>
		/// Maps the clicked menu item to a sync option. For the two overall items the user chooses
		/// whether cards are included; inventory mode always includes them, and No is the default
		/// button.
		/// </summary>
		private void SyncMenu_Click(object sender, System.EventArgs e)
		{
			bool sendToo = sender.Equals(GetSendAll);
			if (sendToo || sender.Equals(GetAll))
			{
				DialogResult dr;
				if (!isInventory)
					dr = MessageBox.Show(
						"Θέλετε συγχρονισμό και των καρτελλών;",
						this.Text,
						MessageBoxButtons.YesNo,
						MessageBoxIcon.Question,
						MessageBoxDefaultButton.Button2);
				else
					dr = DialogResult.Yes;
				if (dr == DialogResult.Yes)
				{
					if (sendToo)
						SyncOption = SyncEnum.GetSendKartAll;
					else
						SyncOption = SyncEnum.GetKartAll;
				}
				else
				{
					if (sendToo)
						SyncOption = SyncEnum.GetSendAll;
					else
						SyncOption = SyncEnum.GetAll;
				}
			}
			else if (sender.Equals(SendAll))
				SyncOption = SyncEnum.SendAll;
			else if (sender.Equals(GetBasicFiles))
				SyncOption = SyncEnum.GetBasicFiles;
			else if (sender.Equals(GetCustomers))
				SyncOption = SyncEnum.GetCustomers;
			else if (sender.Equals(GetCustomersExtra))
				SyncOption = SyncEnum.GetCustomersExtra;
			else if (sender.Equals(GetItems))
				SyncOption = SyncEnum.GetItems;
			else if (sender.Equals(GetDiscounts))
				SyncOption = SyncEnum.GetDiscounts;
			else if (sender.Equals(GetPlan))
				SyncOption = SyncEnum.GetPlan;
			else if (sender.Equals(GetG11))
				SyncOption = SyncEnum.GetG11;
			else if (sender.Equals(GetS80))
				SyncOption = SyncEnum.GetS80;
			else if (sender.Equals(GetVisits))
				SyncOption = SyncEnum.GetVisits;
			else if (sender.Equals(SendOrders))
				SyncOption = SyncEnum.SendOrders;
			else if (sender.Equals(SendReceipts))
				SyncOption = SyncEnum.SendReceipts;
			else if (sender.Equals(SendVisits))
				SyncOption = SyncEnum.SendVisits;
			else if (sender.Equals(SendPlan))
				SyncOption = SyncEnum.SendPlan;
		}

		/// <summary>
		/// Invokes the handler of the BTool that owns the clicked button on the form's thread;
		/// buttons without a handler do nothing.
		/// </summary>
		private void AppBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			foreach (BTool bt in BTool.All)
			{
				if (e.Button.Equals(bt.Button))
				{
					if (bt.Handler != null)
						base.Invoke(bt.Handler);
					break;
				}
			}
		}
		/// <summary>
		/// Closes the box when allowed and re-enables Sync after a send stage.
		/// </summary>
		private void OnSendSyncFinish(Object o, EventArgs e)
		{
			if (CanCloseBox) FormHelper.CloseBox();
			Cursor.Current = Cursors.Default;
			Sync.Enabled = true;
		}

		/// <summary>
		/// Sends each order that has no ORD_SENT property and whose state is not 9999 as its own
		/// request; failures are reported per order and the loop goes on.
		/// </summary>
		internal void SendUnsentOrders(int ReselID)
		{
			if (unsentOrdersCmd == null)
			{
				unsentOrdersCmd = new SqlCeCommand(
					@"SELECT t1.ORDERID,DOCID FROM ORDER_MAIN t1 LEFT JOIN
					ORDER_PROP t2 ON (t1.ORDERID=t2.ORDERID AND PNAME='ORD_SENT')
					WHERE t2.ORDERID IS NULL AND STATE<>9999", iFunc.DB);
			}
			else
				if (unsentOrdersCmd.Connection != iFunc.DB)
				unsentOrdersCmd.Connection = iFunc.DB;
			SqlCeDataReader r = unsentOrdersCmd.ExecuteReader();
			while (r.Read())
			{
				OrderLastSent = (int)r[0];
				DataSet x = iFunc.MakeOrderDataSet(null, OrderLastSent);
				if (x != null)
				{
					try
					{
						rq = new cISHOP1(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Cishop, iFunc.Gzip, iFunc.TimeoutPeriod);
						rq.ResellerId = ReselID;
						rq.AddDataSet(x);

						// An order document is sent as a backorder, any other document as
						// invoicing.
						rq.ToDo = (int)r["DOCID"] == (int)P_Type.Order
							? OrderHowTo.Backorder : OrderHowTo.Invoicing;

						rq.ExecuteSync();

						if (rq.ret && rq.nQueries > 0 && rq[0].Ret)
						{
							// An order is marked sent only when the server returns a transaction
							// ID above zero.
							if (rq.TransactionId > 0)
								iFunc.MarkOrderAsSent(null, OrderLastSent, rq.TransactionId);
						}
					}
					catch(Exception ex)
					{
						iFunc.ExcMessage(ex);
					}
				}
			}
			r.Close();
		}

		/// <summary>
		/// Sends every unsent transaction with quantity above zero in one request and marks them
		/// all sent on success.
		/// </summary>
		internal void SendUnsentTransactions()
		{
			if (unsentTransactionsCmd == null)
			{
				unsentTransactionsCmd = new SqlCeCommand("SELECT * FROM ISHOP_TRANSACT WHERE AGENTID=? AND SENT=0 AND IQUA>0", iFunc.DB);
				unsentTransactionsCmd.Parameters.Add("AGENTID", SqlDbType.Int);
			}
			else
				if (unsentTransactionsCmd.Connection != iFunc.DB)
				unsentTransactionsCmd.Connection = iFunc.DB;
			unsentTransactionsCmd.Parameters["AGENTID"].Value = this.AgentID;
			DataSet x = new DataSet();
			SqlCeDataAdapter da = new SqlCeDataAdapter(unsentTransactionsCmd);

			da.Fill(x);

			rq = new cISHOP1(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Cishop, iFunc.Gzip, iFunc.TimeoutPeriod);
			rq.ResellerId = ReselID;
			rq.AddDataSet(x);
			rq.ToDo = OrderHowTo.Transactions;
			rq.ExecuteSync();

			if (rq.ret && rq.nQueries > 0 && rq[0].Ret)
			{
				if (markTransactionsSentCmd == null)
				{
					markTransactionsSentCmd = new SqlCeCommand("UPDATE ISHOP_TRANSACT SET SENT=1 WHERE AGENTID=? AND SENT=0 AND IQUA>0", iFunc.DB);
					markTransactionsSentCmd.Parameters.Add("AGENTID", SqlDbType.Int);
				}
				else
					if (markTransactionsSentCmd.Connection != iFunc.DB)
					markTransactionsSentCmd.Connection = iFunc.DB;
				markTransactionsSentCmd.Parameters["AGENTID"].Value = this.AgentID;
				// Warns when the number of rows marked sent differs from the number sent.
				if (markTransactionsSentCmd.ExecuteNonQuery() != x.Tables[0].Rows.Count)
					MessageBox.Show("Δεν ενημερώθηκαν όλες οι εγγραφές ως απεσταλμένες", this.Text);
			}
			else
				MessageBox.Show("Η αποστολή απογραφής δεν πέτυχε", this.Text);
		}

		/// <summary>
		/// Sends each receipt row with WEBIO 2 for this agent separately and marks it sent when the
		/// server accepts it.
		/// </summary>
		internal void SendUnsentReceipts(int ReselID)
		{
			if (unsentReceiptsCmd == null)
			{
				unsentReceiptsCmd = new SqlCeCommand(
					@"SELECT t1.G11ROW FROM G1100 t1 LEFT JOIN D3200 t2
					ON (t1.G11ROW=t2.G11ROW) WHERE t1.WEBIO=2 AND t1.AGENTID=? GROUP BY t1.G11ROW", iFunc.DB);
				unsentReceiptsCmd.Parameters.Add("AGENTID", SqlDbType.Int);
			}
			else
				if (unsentReceiptsCmd.Connection != iFunc.DB)
				unsentReceiptsCmd.Connection = iFunc.DB;
			unsentReceiptsCmd.Parameters["AGENTID"].Value = this.AgentID;
			SqlCeDataReader r = unsentReceiptsCmd.ExecuteReader();
			while (r.Read())
			{
				int g11Row = (int)r[0];
				DataSet x = iFunc.MakeReceiptDataSet(null, g11Row);
				if (x != null)
				{
					rq = new cISHOP1(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Cishop, iFunc.Gzip, iFunc.TimeoutPeriod);
					rq.ResellerId = ReselID;
					rq.AddDataSet(x);
					rq.ToDo = OrderHowTo.Receipt;
					rq.ExecuteSync();
					if (rq.ret && rq.nQueries > 0 && rq[0].Ret)
						iFunc.MarkReceiptAsSent(null, g11Row);
				}
			}
			r.Close();
		}

		internal void SendUnsentVisits()
		{
			this.SendUnsentVisits(this.ReselID);
		}

		/// <summary>
		/// Sends this reseller's visits changed since today minus MinKartDays, or flagged with
		/// REASON 1000 or more, and marks them sent when accepted.
		/// </summary>
		internal void SendUnsentVisits(int ReselID)
		{
			SqlCeParameterCollection p;
			if (unsentVisitsCmd == null)
			{
				unsentVisitsCmd = new SqlCeCommand(
					"SELECT * FROM ISHOP_CUVISIT WHERE AGENTID=? AND RESELID=? AND (LASTUPDATE>=? OR REASON>=1000)", iFunc.DB);
				p = unsentVisitsCmd.Parameters;
				p.Add("AGENTID", SqlDbType.Int);
				p.Add("RESELID", SqlDbType.Int);
				p.Add("LASTUPDATE", SqlDbType.DateTime);
			}
			else
				if (unsentVisitsCmd.Connection != iFunc.DB)
				unsentVisitsCmd.Connection = iFunc.DB;
			try
			{
				DataSet x = new DataSet();
				TimeSpan ts = new TimeSpan(iFunc.MinKartDays, 0, 0, 0);

				int i;

				string i_table_name = "ISHOP_CUVISIT";
				x.Tables.Add(i_table_name);

				p = unsentVisitsCmd.Parameters;
				p["AGENTID"].Value = FAgentID;
				p["RESELID"].Value = ReselID;
				p["LASTUPDATE"].Value = DateTime.Today - ts;

				SqlCeDataAdapter da = new SqlCeDataAdapter(unsentVisitsCmd);
				da.FillSchema(x, SchemaType.Mapped, i_table_name);
				da.Fill(x, i_table_name);
				if (x.Tables.Count > 0)
				{
					foreach (DataRow r in x.Tables[0].Rows)
					{
						r.BeginEdit();
						// The flag is removed before sending: REASON 1003 is sent as 3.
						i = (int)r["REASON"];
						if (i >= 1000)
							r["REASON"] = i - 1000;
					}
					// Accepting the edits leaves the rows unchanged in the DataSet that is sent.
					x.Tables[0].AcceptChanges();
				}


				rq = new cISHOP1(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Cishop, iFunc.Gzip, iFunc.TimeoutPeriod);
				rq.ResellerId = ReselID;
				rq.AddDataSet(x);
				rq.ToDo = OrderHowTo.Visit;
				rq.ExecuteSync();
				if (rq.ret && rq.nQueries > 0 && rq[0] != null && rq[0].Ret)
					iFunc.MarkVisitsAsSent(x.Tables[0]);
			}
			catch (Exception ex)
			{
				iFunc.ExcMessage(ex);
			}
		}

		internal void SendUnsentPlan()
		{
			this.SendUnsentPlan(ReselID);
		}

		/// <summary>
		/// Sends plan rows changed since today minus MinKartDays or marked UNSENT=1, and marks them
		/// sent when accepted.
		/// </summary>
		internal void SendUnsentPlan(int ReselID)
		{
			SqlCeParameterCollection p;
			if (unsentPlanCmd == null)
			{
				unsentPlanCmd = new SqlCeCommand(
					"SELECT * FROM ISHOP_TPLAN WHERE AGENTID=? AND RESELID=? AND (LASTUPDATE>=? OR UNSENT=1)", iFunc.DB);
				p = unsentPlanCmd.Parameters;
				p.Add("AGENTID", SqlDbType.Int);
				p.Add("RESELID", SqlDbType.Int);
				p.Add("LASTUPDATE", SqlDbType.DateTime);
			}
			else
				if (unsentPlanCmd.Connection != iFunc.DB)
				unsentPlanCmd.Connection = iFunc.DB;
			try
			{
				DataSet x = new DataSet();
				TimeSpan ts = new TimeSpan(iFunc.MinKartDays, 0, 0, 0);

				string i_table_name = "ISHOP_TPLAN";
				x.Tables.Add(i_table_name);

				p = unsentPlanCmd.Parameters;
				p["AGENTID"].Value = FAgentID;
				p["RESELID"].Value = ReselID;
				p["LASTUPDATE"].Value = DateTime.Today - ts;

				SqlCeDataAdapter da = new SqlCeDataAdapter(unsentPlanCmd);
				da.FillSchema(x, SchemaType.Mapped, i_table_name);
				da.Fill(x, i_table_name);

				rq = new cISHOP1(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Cishop, iFunc.Gzip, iFunc.TimeoutPeriod);
				rq.ResellerId = ReselID;
				rq.AddDataSet(x);
				rq.ToDo = OrderHowTo.Plan;
				rq.ExecuteSync();
				
				if (rq.ret && rq.nQueries > 0 && rq[0] != null && rq[0].Ret)
					iFunc.MarkPlanAsSent(x.Tables[0]);
			}
			catch (Exception ex)
			{
				iFunc.ExcMessage(ex);
			}
		}

		#endregion
		#region " Order nums "
		
		/// <summary>
		/// Disables the menu item and hands it to the numbering form.
		/// </summary>
		private void ChangeEntypNum(object sender, System.EventArgs e)
		{
			MenuItem m = sender as MenuItem;
			m.Enabled = false;
			ChEntNum c = new ChEntNum(m);
			FormHelper.ShowForm(c);
		}

		#endregion
		#region " Exit handling "
		/// <summary>
		/// Step 0 closes the box, waits for printing and exits.
		/// </summary>
		private void ExitMenuItem_Click(object sender, System.EventArgs e)
		{
			this.Func = 0;
		}
		#endregion
		#region " Customer selector "
		private SCust m_SCust;
		/// <summary>
		/// Created on first use and reused for every customer search.
		/// </summary>
		internal SCust SCust
		{
			get
			{
				if (m_SCust == null)
					m_SCust = new SCust();
				return m_SCust;
			}
		}
		internal void LoadSCust(Control c)
		{
			this.SCust.SrcControl = c;
			FormHelper.ShowForm(this.SCust);
		}
		#endregion
		#region " Item selector "
		private SItem m_SItem;
		internal SItem SItem
		{
			get
			{
				if (m_SItem == null)
					m_SItem = new SItem();
				return m_SItem;
			}
		}
		/// <summary>
		/// Sets CurrentOnly and then opens the item selector like the two-argument overload.
		/// </summary>
		internal void LoadSItem(Control c, int wantqua, bool curronly)
		{
			this.SItem.CurrentOnly = curronly;
			this.LoadSItem(c, wantqua);
		}
		internal void LoadSItem(Control c, int wantqua)
		{
			this.SItem.wantqua = wantqua;
			this.SItem.SrcControl = c;
			FormHelper.ShowForm(this.SItem);
		}
		#endregion
		#region " Toolbox impl. "
		internal BTool this[BToolType typ]
		{
			get { return BTool.All[typ]; }
		}
		#endregion
		internal bool SyncCustomer { get { return sync_customer; } }
		internal bool IsCE { get { return m_IsCE; } }
		internal bool HasSIP { get { return m_HasSIP; } }
		/// <summary>
		/// A square screen also counts as portrait.
		/// </summary>
		internal static bool isPortrait
		{
			get { return Screen.PrimaryScreen.Bounds.Width <= Screen.PrimaryScreen.Bounds.Height; }
		}

		/// <summary>
		/// True only for square screens under 320 pixels: 240×240 is small, 320×320 is not.
		/// </summary>
		internal static bool isSmallBox
		{
			get
			{
				int x = Screen.PrimaryScreen.Bounds.Width;
				int y = Screen.PrimaryScreen.Bounds.Height;
				return y == x && y < 320;
			}
		}
		
		#region " Connect to net "
		/// <summary>
		/// Asks for a network connection synchronously; errors are ignored.
		/// </summary>
		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			try
			{
				this.cman.Connect(false, ConnectionMode.Synchronous);
			}
			catch
			{
			}
		}
		#endregion
		#region " Edit config "
		/// <summary>
		/// Opens configuration page 1 by default, 3, 4 or 5 for the special, print and sync items;
		/// page 2 opens through DatesConfig.
		/// </summary>
		private void ShowConfig(object sender, System.EventArgs e)
		{
			MenuItem mi2 = sender as MenuItem;
			mi2.Enabled = false;
			int n = 1;
			if (sender == menuItem4)
				n = 3;
			else if (sender == menuItem12)
				n = 4;
			else if (sender == menuItem14)
				n = 5;
			Config cfg = new Config(mi2, n);
			FormHelper.ShowForm(cfg);
		}
		/// <summary>
		/// The dates page needs a logged-in agent; otherwise the user is asked to log in first.
		/// </summary>
		private void DatesConfig(object sender, System.EventArgs e)
		{
			if (this.AgentID > 0)
			{
				MenuItem mi2 = sender as MenuItem;
				mi2.Enabled = false;
				Config cfg = new Config(mi2, 2);
				FormHelper.ShowForm(cfg);
			}
			else
				MessageBox.Show("Παρακαλώ κάντε πρώτα login!", this.Text);
		}
		#endregion
		internal bool DidVisitToday(string login)
		{
			// Covers today from 00:00:00 to 23:59:59.
			return this.DidVisit(login, DateTime.Today, DateTime.Today + new TimeSpan(23, 59, 59));
		}
		/// <summary>
		/// True when the visit count between the two times is above zero; a null or empty login, a
		/// null result or an unconvertible count gives false.
		/// </summary>
		internal bool DidVisit(string login, DateTime from, DateTime to)
		{
			int n = 0;
			object o = null;
			if(login != null && login.Length != 0)
			{
				SqlCeCommand cmd = this.Sql.VisitCountCmd;
				SqlCeParameterCollection p = cmd.Parameters;
				p["LOGIN"].Value = login;
				p["DATE_1"].Value = from;
				p["DATE_2"].Value = to;
				o = cmd.ExecuteScalar();
				if (o != null && o != DBNull.Value)
				{
					try
					{
						n = Convert.ToInt32(o);
					}
					catch {}
				}
			}
			return n > 0;
		}

		/// <summary>
		/// Loads the configuration, creates the database folder if needed, opens or creates
		/// incadb.sdf with its message, and deletes the previous error log.
		/// </summary>
		private void InitFunc()
		{
			iFunc.LoadConfig();

			string path = iFunc.DBPath;
			if(!Directory.Exists(path))
				Directory.CreateDirectory(path);
			iFunc.InitDB(path + "incadb.sdf", out this.FInitMsg);
			File.Delete(iFunc.AppPath + "errorlog.txt");
		}

		/// <summary>
		/// Runs InitFunc, then waits until the login form exists and accepts error messages before
		/// clearing InitThread.
		/// </summary>
		private void InitFuncFromThread()
		{
			this.InitFunc();
			while(login==null || !login.CanSetErrorMsg)
				Thread.Sleep(50);
			this.InitThread=null;
		}
		private void License_Click(object sender, System.EventArgs e)
		{
			License.Enabled = false;
			LicenseForm(true, this.isInventory);
			License.Enabled = true;
		}

		/// <summary>
		/// Opens the backup form in restore mode for the restore item; bk_Closing re-enables the
		/// menu when it closes.
		/// </summary>
		private void BackupCmd_Click(object sender, EventArgs e)
		{
			BackupCmd.Enabled = false;
			Backup b = new Backup(sender.Equals(this.RestoreBackup));
			b.Closing += new CancelEventHandler(bk_Closing);
			FormHelper.ShowForm(b);
		}

		/// <summary>
		/// After confirmation, downloads the installer cab into the application folder, runs it and
		/// exits; on failure the error is shown and the application keeps running.
		/// </summary>
		private void menuItem10_Click(object sender, EventArgs e)
		{
			if (MessageBox.Show(
				"Μόλις ολοκληρωθεί η λήψη της τελευταίας έκδοσης, η εφαρμογή θα κλείσει. Αν έχετε εργασίες που δεν έχετε σώσει, επιλέξτε 'Όχι'. Είστε βέβαιος/η ότι θέλετε να συνεχίσετε;",
				this.Text,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Asterisk,
				MessageBoxDefaultButton.Button2
			) != DialogResult.Yes)
				return;
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				string cabUrl=new string(Encoding.UTF8.GetChars(IncaGlobal.URL_Encode("http://updates.example/ftp/pocket.erp/cab/2/PocketERP.CAB")));
				
				iFormSend download = new iFormSend(
					string.Format(
						"http://updates.example/ishop/mycab.php?MYCAB={0}",
						cabUrl),
					null);
				download.UseCompression = iFunc.Gzip;
				download.OutputFile = iFunc.AppPath + "PocketERP.CAB";
				if (File.Exists(download.OutputFile))
				{
					// An existing file has its attributes cleared so the delete is not blocked by
					// a read-only flag.
					FileHelper.SetAttributes(download.OutputFile, FileAttributes.Normal);
					File.Delete(download.OutputFile);
				}
				// A null result means the download failed; its message becomes the exception shown
				// below.
				if (download.Execute() == null) throw new Exception(download.message);
				Process p=new Process();
				p.StartInfo=new ProcessStartInfo(download.OutputFile, string.Empty);
				p.Start();

				Application.Exit();
			}
			catch (Exception ex)
			{
				iFunc.ExcMessage(ex);
			}
			Cursor.Current = Cursors.Default;
		}

		private void menuItem11_Click(object sender, EventArgs e)
		{
			iFunc.RepairDB();
		}
		public string InitMsg
		{
			get { return this.FInitMsg; }
		}
		/// <summary>
		/// Usable height: down to the status bar minus the toolbar height on CE, otherwise down to
		/// the footer.
		/// </summary>
		public int AbsHeight
		{
			get
			{
				if (IsCE) return Status.Top - AppBar.Height;
				else return Footer.Top;
			}
		}
		public int AbsWidth
		{
			get
			{
				return this.Width
					- SystemInformation2.VerticalScrollBarWidth;
			}
		}
		/// <summary>
		/// A document type the reseller may issue, listed in EntypList; shows as "sequence
		/// description", or just the description when the sequence is empty.
		/// </summary>
		public class EntypAllowed
		{
			public string desc, seq;
			public int issueid, docid, num;
			public override string ToString()
			{
				return (seq + " " + desc).Trim();
			}
		}
		/// <summary>
		/// Writes the fetched tables, prunes other resellers' customers after a customer fetch when
		/// sync_customer is set, adds to the totals and releases DoSync's wait loop.
		/// </summary>
		private void OnGetTablesFinish(Object o, System.EventArgs e)
		{
			int total;
			
			int done = iado.UpdateAllTables(iFunc.DB, null, out total);
			if (this.currentSync == SyncEnum.GetCustomers || currentSync == SyncEnum.GetAll || currentSync == SyncEnum.GetKartAll)
			{
				if(sync_customer)
					this.DeleteOtherResellersCustomers(null);
			}

			this.GSyncTotal += total;
			this.GSyncSucc += done;

			this.GSyncWait = false;
		}

		/// <summary>
		/// Writes the ledger card pages and records the server time as the last update only when at
		/// least one row was written; then releases DoSync's wait loop.
		/// </summary>
		private void OnGetG11Finish(Object o, System.EventArgs e)
		{
			int total;
			int done = UpdateG11(out total);
			if (done > 0 && getq[0] != null)
				iFunc.UpdateTimes("G1100", this.AgentID, getq[0].ServerTime, null);
			this.GSyncTotal += total;
			this.GSyncSucc += done;

			this.GSyncWait = false;
		}

		/// <summary>
		/// Same as the G11 handler for stock card pages in S8000.
		/// </summary>
		private void OnGetS80Finish(Object o, System.EventArgs e)
		{
			int done,total;
			done = UpdateS80(out total);
			if (done > 0 && getq[0] != null)
				iFunc.UpdateTimes("S8000", this.AgentID, getq[0].ServerTime, null);
			this.GSyncTotal += total;
			this.GSyncSucc += done;

			this.GSyncWait = false;
		}

		private void bk_Closing(object sender, CancelEventArgs e)
		{
			BackupCmd.Enabled = true;
		}

		/// <summary>
		/// Polls until Form1_Load has finished, then stops and disposes the timer and opens step 1.
		/// </summary>
		private void timer1_Tick(object sender, EventArgs e)
		{
			if (LoadFinished)
			{
				timer1.Enabled = false;
				this.timer1.Dispose();
				Func = 1;
				Cursor.Current = Cursors.Default;
			}
		}

		private void DelOld_Click(object sender, EventArgs e)
		{
			MenuItem mi2 = sender as MenuItem;
			mi2.Enabled = false;
			DelOld del = new DelOld(mi2, sender == DelSent);
			FormHelper.ShowForm(del);
		}
		#region " Implementations "
		/// <summary>
		/// Provides properties of the main windows
		///	of the application
		/// </summary>
		public readonly MainControlsClass MainControls = new MainControlsClass();

		/// <summary>
		/// Stacks main form controls
		/// </summary>
		public class MainControlsClass
		{
			/// <summary>
			/// The visual forms that are forms
			/// </summary>
			public System.Collections.Stack Forms;
			/// <summary>
			/// MainMenu of the main form
			/// </summary>
			public System.Windows.Forms.MainMenu Menu;
			/// <summary>
			/// Toolbar of the main form
			/// </summary>
			public System.Windows.Forms.ToolBar Toolbar;
			/// <summary>
			/// Footer of the main form
			/// </summary>
			public OpenNETCF.Windows.Forms.Button2 Footer;
			/// <summary>
			/// Status bar of the main form
			/// </summary>
			public System.Windows.Forms.StatusBar Status;
			/// <summary>
			/// Vertical scrollbar of the main form
			/// </summary>
			public System.Windows.Forms.VScrollBar Vsb;
			/// <summary>
			/// Soft input panel of the main form
			/// </summary>
			public Microsoft.WindowsCE.Forms.InputPanel Ip;
		}

		/// <summary>
		/// The combined values are sums of the single ones: GetAll 1987 = 1+2+64+128+256+512+1024,
		/// GetKartAll adds 16 and 32 for 2035, SendAll 6156 = 4+8+2048+4096, and GetSendAll and
		/// GetSendKartAll are 8143 and 8191. DoSync compares them as whole values.
		/// </summary>
		internal enum SyncEnum : int
		{
			GetCustomers = 1,
			GetItems = 2,
			SendOrders = 4,
			SendReceipts = 8,
			SendAll = 6156,
			GetG11 = 16,
			GetS80 = 32,
			GetDiscounts = 64,
			GetPlan = 128,
			GetVisits = 256,
			GetCustomersExtra = 512,
			GetBasicFiles = 1024,
			GetAll = 1987,
			SendVisits = 2048,
			SendPlan = 4096,
			GetSendAll = 8143,
			GetKartAll = 2035,
			GetSendKartAll = 8191,
		}
		#endregion

		#region Implementation
		/// <summary>
		/// Set at the end of Form1_Load and polled by timer1_Tick.
		/// </summary>
		private bool LoadFinished = false;
		private bool m_HideOnDeactivate = true;
		#endregion
	}
}
