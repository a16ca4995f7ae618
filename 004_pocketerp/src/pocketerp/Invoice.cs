using System;
using System.Collections;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using System.Xml.XPath;

using com.bratanix;
using com.bratanix.IncaControls;

namespace pocketerp
{
	/// <summary>
	/// Summary description for Invoice.
	/// </summary>
	[CLSCompliant(false)]
	public partial class Invoice : Form, IIncaForm
	{
		private const string backorder_query = "Θέλετε να μπούν σε backorder οι μη διαθέσιμες ποσότητες;";
		private const string allornothing_query = "Επιτρέπεται μερική εκτέλεση της παραγγελίας;";
		private const string nocomm_str = "Δεν μπόρεσε να αποσταλεί η παραγγελία.";
		private const string nocomm_wantbackorder_query = "Θέλετε να μπει σε backorder;";
		private const string test_failed = "Η δοκιμή απέτυχε";
		private const string cancelorder_failed = "Η ακύρωση της παραγγελίας δεν μπορεί να γίνει!";

		FormHelper fh;
		SqlCeCommand itemcmd;
		SqlCeCommand subitemcmd;
		SqlCeCommand barcodecmd;
		string prev_code; string prev_cust; subcode prev_subcode;
		private DataSet itemDS;

		#region components
		private ArrayList FItemLines;
		private ItemLine cil;
		private int ord_creditdays;
		private bool isEntyp;
		private Form1.EntypAllowed entypon;
		private object[,] DlvTb;

		private System.Windows.Forms.Cursor prev_cursor;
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


		private Invoice.DataSnapshot InitSnapshot;
		private Invoice.DataSnapshot FinishSnapshot;
		private ContextMenu CancelMenu;
		private SqlCeCommand stockcmd;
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
			// The cursor in effect before construction is kept in prev_cursor; the wait cursor set
			// on the next line stays until something restores it.
			prev_cursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			// A new invoice (order 0) can never be cancelled, whatever the caller passed for
			// allowcancel.
			if (order == 0)
				allowcancel = false;
			AllowCancel = allowcancel;

			// automatic stuff
			InitializeComponent();
			
			// non-automatic stuff
			bIsCustomerSelected = false;

			FItemLines = new ArrayList();

			fh = new FormHelper(this);
			// Zero marks a new invoice; any other value is the id of an existing one.
			dispOrder = order != 0 ? order : 0;
			dispOrderSent = 0;

			// A null customer is stored as an empty string, so dispCustomer is never null and is
			// always trimmed.
			dispCustomer = (customer == null) ? string.Empty : customer.Trim();

			// Pairs of a column name and the control that shows it. This must run after
			// InitializeComponent, because the controls are still null before it.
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
