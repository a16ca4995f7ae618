using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using System.Xml.XPath;

using com.bratanix;
using com.bratanix.ZaltalinControls;

namespace pocketerp
{
	/// <summary>
	/// Summary description for Invoice.
	/// </summary>
	[CLSCompliant(false)]
	public partial class Invoice : Form, IZaltalinForm
	{
		private const string backorder_query = "Θέλετε να μπούν σε backorder οι μη διαθέσιμες ποσότητες;";
		private const string allornothing_query = "Επιτρέπεται μερική εκτέλεση της παραγγελίας;";
		private const string nocomm_str = "Δεν μπόρεσε να αποσταλεί η παραγγελία.";
		private const string nocomm_wantbackorder_query = "Θέλετε να μπει σε backorder;";
		private const string test_failed = "Η δοκιμή απέτυχε";
		private const string cancelorder_failed = "Η ακύρωση της παραγγελίας δεν μπορεί να γίνει!";

		FormHelper fh;
		SqlCeCommand xcmd;
		SqlCeCommand prcmd;
		SqlCeCommand nxcmd;
		string prev_code; string prev_cust; subcode prev_subcode;
		private DataSet itemDS;

		#region components
		private System.Windows.Forms.TabControl tabControl1;
		private TabPage tabPage0;
		private TabPage tabPage1;
		private TabPage tabPage2;
		private TabPage tabPage5;
		private System.Windows.Forms.Label Customer;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem DelChecked;
		public ZaltalinControls.ZaltalinTextBox2 Login;
		private ZaltalinControls.ZaltalinTextBox2 CustomerData;
		private ZaltalinControls.ZaltalinTextBox2 VatNo;
		private ZaltalinControls.ZaltalinTextBox2 Doy;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.ComboBox DlvReason;
		private System.Windows.Forms.Label Customer2;
		private System.Windows.Forms.Label label17;
		private ZaltalinControls.ZaltalinTextBox2 DlvCost;
		private ArrayList FItemLines;
		private ItemLine cil;
		private int ord_creditdays;
		private ZaltalinControls.ZaltalinTextBox2 DlvAddr1;
		private System.Windows.Forms.Label Customer3;
		private System.Windows.Forms.Label label19;
		private ZaltalinControls.ZaltalinTextBox2 CreditDays;
		private ZaltalinControls.ZaltalinTextBox2 Comments;
		private System.Windows.Forms.Label label12;
		private ZaltalinControls.ZaltalinTextBox2 DlvAddr2;
		private ZaltalinControls.ZaltalinTextBox2 DlvZip;
		private ZaltalinControls.ZaltalinTextBox2 DlvCity;
		private ZaltalinControls.ZaltalinTextBox2 DlvPhone;
		private ZaltalinControls.ZaltalinTextBox2 DlvFax;
		private bool isEntyp;
		private Form1.EntypAllowed entypon;
		private object[,] DlvTb;
		private OpenNETCF.Windows.Forms.Button2 EmpPolBtn;

		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.Cursor c1;
		#endregion

		int dispOrder;
		int dispOrderSent;

		int dispDocID;
		int dispNr;
		string dispCancelSeq;
		string dispSeq;
		string dispCustomer;
		private bool CanCancelInvoice;
		private bool AllowCancel;

		#region properties
		ArrayList ItemLines {
			get { return FItemLines; }
		}
		#endregion

		/// <summary>
		/// Constructor of a new invoice
		/// </summary>
		public Invoice() : this(0, false, null) {} // int order, bool allowcancel, string customer

		/// <summary>
		/// Constructor of a new invoice
		/// </summary>
		/// <param name="customer">Customer: code or text</param>
		public Invoice(string customer) : this(0, false, customer) {}

		/// <summary>
		/// Constructor of a new invoice
		/// </summary>
		/// <param name="customer">Customer: code or text</param>
		/// <param name="allowcancel">If true, it allows cancelling a completed invoice</param>
		public Invoice(string customer, bool allowcancel) : this(0, allowcancel, customer) {}

		/// <summary>
		/// Constructor fo an invoice by id
		/// </summary>
		/// <param name="order">Id of invoice</param>
		/// <param name="allowcancel">If true, it allows cancelling a completed invoice</param>
		public Invoice(int order, bool allowcancel) : this(order, allowcancel, null) {}

		private System.Windows.Forms.Label docstr = null;
		private System.Windows.Forms.Label dlvr = null;
		private System.Windows.Forms.Label DocLabel;

		private System.Windows.Forms.ComboBox DlvCb;
		private System.Windows.Forms.ComboBox DocID;
		private System.Windows.Forms.Label label11;
		private OpenNETCF.Windows.Forms.Button2 CancelOrder;
		private OpenNETCF.Windows.Forms.Button2 Cancel;
		private OpenNETCF.Windows.Forms.Button2 OrdTest;
		private OpenNETCF.Windows.Forms.Button2 Finish;
		private OpenNETCF.Windows.Forms.Button2 button3;
		private System.Windows.Forms.Label label25;
		private System.Windows.Forms.Label Customer5;
		private ZaltalinControls.ZaltalinTextBox2 Total;
		private ZaltalinControls.ZaltalinTextBox2 TotalVAT;
		private ZaltalinControls.ZaltalinTextBox2 GrandTotal;
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.ColumnHeader columnHeader5;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label Customer4;
		private OpenNETCF.Windows.Forms.Button2 button2;
		private ZaltalinControls.ZaltalinTextBox2 ItemData;
		private System.Windows.Forms.Label label3;
		private OpenNETCF.Windows.Forms.Button2 button1;
		private ZaltalinControls.ZaltalinTextBox2 Depart;
		private OpenNETCF.Windows.Forms.Button2 buttonEx1;
		private OpenNETCF.Windows.Forms.Signature signature1;
		private System.Windows.Forms.Label label26;
		private System.Windows.Forms.DomainUpDown Subcode;
		private System.Windows.Forms.Label label4;

		private System.Windows.Forms.ColumnHeader columnHeader6;
		private System.Windows.Forms.Label AvailQua;
		private System.Windows.Forms.Label AvailQuaLabel;		
		private ZaltalinControls.ZaltalinTextBox2 Quantity;
		private ZaltalinControls.ZaltalinTextBox2 Discount;
		public ZaltalinControls.ZaltalinTextBox2 Code;
		private ZaltalinControls.ZaltalinTextBox2 tvolume;
		private ZaltalinControls.ZaltalinTextBox2 tweight;
		private ZaltalinControls.ZaltalinTextBox2 tdiscount;
		private Invoice.DataSnapshot InitSnapshot;
		private Invoice.DataSnapshot FinishSnapshot;
		private ZaltalinControls.ZaltalinTextBox2 PaymentText;
		private System.Windows.Forms.ComboBox Payment;
		private System.Windows.Forms.ComboBox DlvMode;
		private ZaltalinControls.ZaltalinTextBox2 DlvModeText;
		private System.Windows.Forms.ColumnHeader columnHeader7;
		private System.Windows.Forms.ColumnHeader columnHeader8;
		private MenuItem ChQuaCurr;
		private MenuItem ChQuaChecked;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TabPage tabPage4;
		private System.Windows.Forms.ImageList imageList1;
		private OpenNETCF.Windows.Forms.Button2 ClearSig;
		private System.Windows.Forms.Label ReasonLabel;
		private System.Windows.Forms.Label DoyLabel;
		private System.Windows.Forms.Label VATLabel;
		private System.Windows.Forms.Label TotalLabel;
		private System.Windows.Forms.Label GrandTotalLabel;
		private System.Windows.Forms.Label TotalVATLabel;
		private System.Windows.Forms.Label tdiscLabel;
		private System.Windows.Forms.Label twLabel;
		private System.Windows.Forms.Label tvolLabel;
		private System.Windows.Forms.Label PayLabel;
		private System.Windows.Forms.Label DepartLabel;
		private System.Windows.Forms.Label CreditLabel;
		private System.Windows.Forms.Label DlvLabel;
		private System.Windows.Forms.Label TelLabel;
		private System.Windows.Forms.Label CityLabel;
		private MenuItem menuItem3;
		private MenuItem menuItem4;
		private MenuItem Stock;
		private ImageList imageList2;
		private ContextMenu CancelMenu;
		private SqlCeCommand lacmd;
		private static SqlCeCommand fpcmd;
		OrderHowTo orderflag;
		private bool bIsCustomerSelected = false;

		private EventHandler m_OnClosed;

		private EventHandler OnSuccessSelectedHandler;
		private EventHandler OnSuccessCurrentHandler;

		Decimal[] Totals=new Decimal[5];
		bool initsnapshotfilled=false;
		bool inhere=false;
		ChQuaBox chquabox;
		string qua_on_enter;
		bool inquachange=false;
		bool came_from_qua=false;

		/// <summary>
		/// Constructor for all of the versions
		/// </summary>
		/// <param name="order">Id of invoice, zero for a new one</param>
		/// <param name="allowcancel">If true, it can cancel a completed invoice</param>
		/// <param name="customer">Code or text of customer, none for no default customer</param>
		public Invoice(int order, bool allowcancel, string customer)
		{
			c1 = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			if (order == 0)
				allowcancel = false;
			AllowCancel = allowcancel;

			// automatic stuff
			InitializeComponent();
			
			// non-automatic stuff
			bIsCustomerSelected = false;

			FItemLines = new ArrayList();

			fh = new FormHelper(this);
			dispOrder = order != 0 ? order : 0;
			dispOrderSent = 0;

			dispCustomer = (customer == null) ? string.Empty : customer.Trim();

			this.DlvTb = new object[,] { {"DLV_ADDR1", DlvAddr1}, {"DLV_ADDR2", DlvAddr2}, 
											{"DLV_ZIP", DlvZip}, {"DLV_CITY", DlvCity}, 
											{"DLV_PHONE", DlvPhone}, {"DLV_FAX", DlvFax}, 
											{"DLV_MODE", DlvModeText}, {"DLV_MODE_ID", DlvMode}, 
											{"ORD_DEPART", Depart}, {"ORD_PAYMENT", PaymentText}, 
											{"ORD_PAYMENT_ID", Payment} };
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}
	}
}
