using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using OpenNETCF.Windows.Forms;
using System.Xml.Serialization;
using com.bratanix.IncaControls;

namespace pocketerp
{
	/// <summary>
	/// Τιμολόγια
	/// </summary>
	public partial class Invoice : System.Windows.Forms.Form, IIncaForm
	{
        internal Label label1;
        internal Label label11;
        internal Label label26;
        internal TabControl tabControl1;
        internal TabPage tabPage0;
        private IncaTextBox2 CustomerData;
        internal Label label8;
        internal Label label7;
        internal ComboBox DlvReason;
        internal Label ReasonLabel;
        internal ComboBox DocID;
        internal Label DocLabel;
        internal IncaTextBox2 Doy;
        internal Label DoyLabel;
        internal IncaTextBox2 VatNo;
        internal Label VATLabel;
        internal TabPage tabPage1;
        internal IncaTextBox2 Code;
        internal IncaTextBox2 Discount;
        internal IncaTextBox2 Quantity;
        internal Label AvailQua;
        internal Label AvailQuaLabel;
        internal DomainUpDown Subcode;
        internal Button2 buttonEx1;
        internal Button2 button1;
        private TabPage tabPage2;
        private Label TotalLabel;
        private IncaTextBox2 Total;
        internal Label GrandTotalLabel;
        internal Label TotalVATLabel;
        internal IncaTextBox2 GrandTotal;
        internal IncaTextBox2 TotalVAT;
        internal ContextMenu contextMenu1;
        internal MenuItem ChQuaCurr;
        internal MenuItem ChQuaChecked;
        internal MenuItem DelChecked;
        integerUp IQScroll = new integerUp();
        decimalUp DQScroll = new decimalUp();
        integerUp IScroll = new integerUp();
        decimalUp DScroll = new decimalUp();
        private MenuItem menuItem4;
        internal MenuItem Stock;
		private TabPage tabPage3;
		private TabPage tabPage4;
        private Label TelLabel;
        private Label CityLabel;
        internal Label Customer2;
        internal Button2 EmpPolBtn;
        internal Label Customer5;
        internal Label Customer3;
        private Label DlvLabel;
        private ComboBox DlvCb;
        private Label label13;
        private Label TotalLabel2;
        private Label Customer4;
        private Label label4;
        private Label label17;
        private Label DepartLabel;
        private Label CreditLabel;
        private Label label12;
        private Label label19;
        internal Label CustPayWith;
        internal Label CustPayment;
        private Label label25;
        private Label label3;
        private Label label2;
        private IncaTextBox2 Login;
        private IncaTextBox2 DlvAddr2;
        private IncaTextBox2 DlvAddr1;
        private IncaTextBox2 DlvPhone;
        private IncaTextBox2 DlvCity;
        private IncaTextBox2 DlvZip;
        private IncaTextBox2 DlvFax;
        private IncaTextBox2 ItemData;
        private IncaTextBox2 Comments;
        private IncaTextBox2 Depart;
        private IncaTextBox2 CreditDays;
        private IncaTextBox2 tdiscount;
        private IncaTextBox2 DlvCost;
        private IncaTextBox2 tweight;
        private IncaTextBox2 tvolume;
        private Label twLabel;
        private Label tvolLabel;
        private Label tdiscLabel;
        private Label PayLabel;
        private ComboBox Payment;
        private IncaTextBox2 PaymentText;
        private ComboBox DlvMode;
        private IncaTextBox2 DlvModeText;
        private Button2 CancelOrder;
        private Button2 Cancel;
        private Button2 OrdTest;
        private Button2 Finish;
        private ImageList imageList1;
        private ImageList imageList2;
        private Button2 button2;
        private TabPage tabPage5;
        private Button2 ClearSig;
        private Button2 button3;
        private MenuItem menuItem1;
        private MenuItem menuItem2;
        private MenuItem menuItem3;
        private Label Customer;
        private ListView lv;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader5;
        private Signature signature1;
        private ColumnHeader columnHeader7;
        private ColumnHeader columnHeader8;

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Invoice));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage0 = new System.Windows.Forms.TabPage();
            this.CustomerData = new com.bratanix.IncaControls.IncaTextBox2();
            this.button3 = new OpenNETCF.Windows.Forms.Button2();
            this.DlvReason = new System.Windows.Forms.ComboBox();
            this.ReasonLabel = new System.Windows.Forms.Label();
            this.DocID = new System.Windows.Forms.ComboBox();
            this.DocLabel = new System.Windows.Forms.Label();
            this.Doy = new com.bratanix.IncaControls.IncaTextBox2();
            this.DoyLabel = new System.Windows.Forms.Label();
            this.VatNo = new com.bratanix.IncaControls.IncaTextBox2();
            this.VATLabel = new System.Windows.Forms.Label();
            this.Login = new com.bratanix.IncaControls.IncaTextBox2();
            this.label8 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.EmpPolBtn = new OpenNETCF.Windows.Forms.Button2();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.Code = new com.bratanix.IncaControls.IncaTextBox2();
            this.Discount = new com.bratanix.IncaControls.IncaTextBox2();
            this.Quantity = new com.bratanix.IncaControls.IncaTextBox2();
            this.AvailQua = new System.Windows.Forms.Label();
            this.AvailQuaLabel = new System.Windows.Forms.Label();
            this.Subcode = new System.Windows.Forms.DomainUpDown();
            this.label26 = new System.Windows.Forms.Label();
            this.buttonEx1 = new OpenNETCF.Windows.Forms.Button2();
            this.button1 = new OpenNETCF.Windows.Forms.Button2();
            this.label11 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.ItemData = new com.bratanix.IncaControls.IncaTextBox2();
            this.button2 = new OpenNETCF.Windows.Forms.Button2();
            this.label2 = new System.Windows.Forms.Label();
            this.Customer = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.TotalLabel = new System.Windows.Forms.Label();
            this.Total = new com.bratanix.IncaControls.IncaTextBox2();
            this.GrandTotalLabel = new System.Windows.Forms.Label();
            this.TotalVATLabel = new System.Windows.Forms.Label();
            this.GrandTotal = new com.bratanix.IncaControls.IncaTextBox2();
            this.TotalVAT = new com.bratanix.IncaControls.IncaTextBox2();
            this.lv = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader7 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader8 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader6 = new System.Windows.Forms.ColumnHeader();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.ChQuaCurr = new System.Windows.Forms.MenuItem();
            this.ChQuaChecked = new System.Windows.Forms.MenuItem();
            this.DelChecked = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.Stock = new System.Windows.Forms.MenuItem();
            this.Customer5 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.DlvLabel = new System.Windows.Forms.Label();
            this.DlvCb = new System.Windows.Forms.ComboBox();
            this.DlvFax = new com.bratanix.IncaControls.IncaTextBox2();
            this.DlvPhone = new com.bratanix.IncaControls.IncaTextBox2();
            this.TelLabel = new System.Windows.Forms.Label();
            this.DlvCity = new com.bratanix.IncaControls.IncaTextBox2();
            this.CityLabel = new System.Windows.Forms.Label();
            this.DlvZip = new com.bratanix.IncaControls.IncaTextBox2();
            this.DlvAddr2 = new com.bratanix.IncaControls.IncaTextBox2();
            this.DlvAddr1 = new com.bratanix.IncaControls.IncaTextBox2();
            this.Customer2 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.DlvCost = new com.bratanix.IncaControls.IncaTextBox2();
            this.label13 = new System.Windows.Forms.Label();
            this.DlvMode = new System.Windows.Forms.ComboBox();
            this.DlvModeText = new com.bratanix.IncaControls.IncaTextBox2();
            this.tabPage4 = new System.Windows.Forms.TabPage();
            this.Payment = new System.Windows.Forms.ComboBox();
            this.PaymentText = new com.bratanix.IncaControls.IncaTextBox2();
            this.PayLabel = new System.Windows.Forms.Label();
            this.tdiscLabel = new System.Windows.Forms.Label();
            this.Comments = new com.bratanix.IncaControls.IncaTextBox2();
            this.Depart = new com.bratanix.IncaControls.IncaTextBox2();
            this.CreditDays = new com.bratanix.IncaControls.IncaTextBox2();
            this.tdiscount = new com.bratanix.IncaControls.IncaTextBox2();
            this.tweight = new com.bratanix.IncaControls.IncaTextBox2();
            this.tvolume = new com.bratanix.IncaControls.IncaTextBox2();
            this.twLabel = new System.Windows.Forms.Label();
            this.tvolLabel = new System.Windows.Forms.Label();
            this.DepartLabel = new System.Windows.Forms.Label();
            this.CreditLabel = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.Customer3 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.tabPage5 = new System.Windows.Forms.TabPage();
            this.ClearSig = new OpenNETCF.Windows.Forms.Button2();
            this.Customer4 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.signature1 = new OpenNETCF.Windows.Forms.Signature();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.CancelOrder = new OpenNETCF.Windows.Forms.Button2();
            this.Cancel = new OpenNETCF.Windows.Forms.Button2();
            this.OrdTest = new OpenNETCF.Windows.Forms.Button2();
            this.Finish = new OpenNETCF.Windows.Forms.Button2();
            this.imageList2 = new System.Windows.Forms.ImageList();
            this.tabControl1.Controls.Add(this.tabPage0);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Controls.Add(this.tabPage4);
            this.tabControl1.Controls.Add(this.tabPage5);
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(226, 224);
            this.tabControl1.GotFocus += new System.EventHandler(this.tabControl1_GotFocus);
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage0
            // 
            this.tabPage0.Controls.Add(this.CustomerData);
            this.tabPage0.Controls.Add(this.button3);
            this.tabPage0.Controls.Add(this.DlvReason);
            this.tabPage0.Controls.Add(this.ReasonLabel);
            this.tabPage0.Controls.Add(this.DocID);
            this.tabPage0.Controls.Add(this.DocLabel);
            this.tabPage0.Controls.Add(this.Doy);
            this.tabPage0.Controls.Add(this.DoyLabel);
            this.tabPage0.Controls.Add(this.VatNo);
            this.tabPage0.Controls.Add(this.VATLabel);
            this.tabPage0.Controls.Add(this.Login);
            this.tabPage0.Controls.Add(this.label8);
            this.tabPage0.Controls.Add(this.label7);
            this.tabPage0.Location = new System.Drawing.Point(4, 22);
            this.tabPage0.Size = new System.Drawing.Size(218, 198);
            this.tabPage0.Text = "Πελάτης";
            // 
            // CustomerData
            // 
            this.CustomerData.AcceptsTab = true;
            this.CustomerData.BackColor = System.Drawing.Color.White;
            this.CustomerData.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular);
            this.CustomerData.ForeColor = System.Drawing.Color.Gray;
            this.CustomerData.IsLocked = true;
            this.CustomerData.Location = new System.Drawing.Point(0, 40);
            this.CustomerData.Multiline = true;
            this.CustomerData.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.CustomerData.Size = new System.Drawing.Size(216, 80);
            this.CustomerData.Text = "";
            this.CustomerData.TextChanged += new System.EventHandler(this.CustomerData_TextChanged);
            // 
            // button3
            // 
            this.button3.BackColor = System.Drawing.SystemColors.Control;
            this.button3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.button3.Image = ((System.Drawing.Image)(resources.GetObject("button3.Image")));
            this.button3.Location = new System.Drawing.Point(184, 12);
            this.button3.Size = new System.Drawing.Size(24, 24);
            this.button3.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.button3.Click += new System.EventHandler(this.button3_Click);
            // 
            // DlvReason
            // 
            this.DlvReason.Items.Add("ΠΩΛΗΣΗ");
            this.DlvReason.Items.Add("ΕΠΙΔΕΙΞΗ");
            this.DlvReason.Items.Add("ΕΠΙΣΚΕΥΗ");
            this.DlvReason.Items.Add("ΑΝΤΙΚΑΤΑΣΤΑΣΗ");
            this.DlvReason.Items.Add("ΕΠΙΣΤΡΟΦΗ");
            this.DlvReason.Location = new System.Drawing.Point(56, 176);
            this.DlvReason.Size = new System.Drawing.Size(160, 21);
            // 
            // ReasonLabel
            // 
            this.ReasonLabel.Location = new System.Drawing.Point(0, 176);
            this.ReasonLabel.Size = new System.Drawing.Size(56, 20);
            this.ReasonLabel.Text = "Σκοπός";
            // 
            // DocID
            // 
            this.DocID.Items.Add("ΠΑΡΑΓΓΕΛΙΑ");
            this.DocID.Location = new System.Drawing.Point(56, 152);
            this.DocID.Size = new System.Drawing.Size(160, 21);
            this.DocID.SelectedIndexChanged += new System.EventHandler(this.DocID_SelectedIndexChanged);
            // 
            // DocLabel
            // 
            this.DocLabel.Location = new System.Drawing.Point(0, 152);
            this.DocLabel.Size = new System.Drawing.Size(56, 20);
            this.DocLabel.Text = "Εργασία";
            // 
            // Doy
            // 
            this.Doy.AcceptsTab = true;
            this.Doy.BackColor = System.Drawing.Color.White;
            this.Doy.ForeColor = System.Drawing.Color.Gray;
            this.Doy.IsLocked = true;
            this.Doy.Location = new System.Drawing.Point(144, 128);
            this.Doy.Size = new System.Drawing.Size(70, 20);
            this.Doy.Text = "";
            // 
            // DoyLabel
            // 
            this.DoyLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.DoyLabel.Location = new System.Drawing.Point(112, 128);
            this.DoyLabel.Size = new System.Drawing.Size(32, 16);
            this.DoyLabel.Text = "ΔOY";
            // 
            // VatNo
            // 
            this.VatNo.AcceptsTab = true;
            this.VatNo.BackColor = System.Drawing.Color.White;
            this.VatNo.ForeColor = System.Drawing.Color.Gray;
            this.VatNo.IsLocked = true;
            this.VatNo.Location = new System.Drawing.Point(40, 128);
            this.VatNo.Size = new System.Drawing.Size(56, 20);
            this.VatNo.Text = "";
            // 
            // VATLabel
            // 
            this.VATLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.VATLabel.Location = new System.Drawing.Point(0, 128);
            this.VATLabel.Size = new System.Drawing.Size(32, 16);
            this.VATLabel.Text = "ΑΦΜ";
            // 
            // Login
            // 
            this.Login.AcceptsTab = true;
            this.Login.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Caps;
            this.Login.Location = new System.Drawing.Point(64, 16);
            this.Login.MaxLength = 20;
            this.Login.Size = new System.Drawing.Size(112, 20);
            this.Login.Text = "";
            this.Login.TextChanged += new System.EventHandler(this.CustomerChanged);
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(0, 16);
            this.label8.Size = new System.Drawing.Size(64, 16);
            this.label8.Text = "Κωδικός";
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label7.Size = new System.Drawing.Size(100, 16);
            this.label7.Text = "Επιλογή πελάτη";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.EmpPolBtn);
            this.tabPage1.Controls.Add(this.Code);
            this.tabPage1.Controls.Add(this.Discount);
            this.tabPage1.Controls.Add(this.Quantity);
            this.tabPage1.Controls.Add(this.AvailQua);
            this.tabPage1.Controls.Add(this.AvailQuaLabel);
            this.tabPage1.Controls.Add(this.Subcode);
            this.tabPage1.Controls.Add(this.label26);
            this.tabPage1.Controls.Add(this.buttonEx1);
            this.tabPage1.Controls.Add(this.button1);
            this.tabPage1.Controls.Add(this.label11);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.ItemData);
            this.tabPage1.Controls.Add(this.button2);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.Customer);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Location = new System.Drawing.Point(4, 22);
            this.tabPage1.Size = new System.Drawing.Size(218, 198);
            this.tabPage1.Text = "Είδη";
            // 
            // EmpPolBtn
            // 
            this.EmpPolBtn.BackColor = System.Drawing.SystemColors.Control;
            this.EmpPolBtn.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.EmpPolBtn.ImageIndex = 2;
            this.EmpPolBtn.ImageList = this.imageList1;
            this.EmpPolBtn.Location = new System.Drawing.Point(120, 104);
            this.EmpPolBtn.Size = new System.Drawing.Size(24, 24);
            this.EmpPolBtn.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.EmpPolBtn.Visible = false;
            this.EmpPolBtn.Click += new System.EventHandler(this.EmpPolBtn_Click);
            // 
            // imageList1
            // 
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource1"))));
            this.imageList1.Images.Add(((System.Drawing.Image)(resources.GetObject("resource2"))));
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // Code
            // 
            this.Code.AcceptsTab = true;
            this.Code.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Caps;
            this.Code.Location = new System.Drawing.Point(72, 16);
            this.Code.MaxLength = 50;
            this.Code.Size = new System.Drawing.Size(104, 20);
            this.Code.Text = "";
            this.Code.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Code_KeyDown);
            this.Code.TextChanged += new System.EventHandler(this.ItemCodeChanged);
            // 
            // Discount
            // 
            this.Discount.AcceptsTab = true;
            this.Discount.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Numeric;
            this.Discount.Location = new System.Drawing.Point(64, 112);
            this.Discount.MaxLength = 5;
            this.Discount.Size = new System.Drawing.Size(48, 20);
            this.Discount.Text = "";
            // 
            // Quantity
            // 
            this.Quantity.AcceptsTab = true;
            this.Quantity.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Numeric;
            this.Quantity.Location = new System.Drawing.Point(0, 112);
            this.Quantity.MaxLength = 40;
            this.Quantity.Size = new System.Drawing.Size(56, 20);
            this.Quantity.Text = "";
            this.Quantity.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Code_KeyDown);
            this.Quantity.GotFocus += new System.EventHandler(this.Quantity_GotFocus);
            this.Quantity.TextChanged += new System.EventHandler(this.Quantity_TextChanged);
            // 
            // AvailQua
            // 
            this.AvailQua.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.AvailQua.Location = new System.Drawing.Point(104, 80);
            this.AvailQua.Size = new System.Drawing.Size(40, 16);
            this.AvailQua.Visible = false;
            // 
            // AvailQuaLabel
            // 
            this.AvailQuaLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.AvailQuaLabel.Location = new System.Drawing.Point(0, 80);
            this.AvailQuaLabel.Size = new System.Drawing.Size(96, 16);
            this.AvailQuaLabel.Text = "Διαθέσιμη ποσότητα";
            this.AvailQuaLabel.Visible = false;
            // 
            // Subcode
            // 
            this.Subcode.Location = new System.Drawing.Point(0, 56);
            this.Subcode.ReadOnly = true;
            this.Subcode.Size = new System.Drawing.Size(216, 20);
            this.Subcode.TextChanged += new System.EventHandler(this.ItemCodeChanged);
            this.Subcode.SelectedItemChanged += new System.EventHandler(this.ItemCodeChanged);
            // 
            // label26
            // 
            this.label26.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label26.Location = new System.Drawing.Point(0, 40);
            this.label26.Size = new System.Drawing.Size(80, 16);
            this.label26.Text = "Υποκωδικός";
            // 
            // buttonEx1
            // 
            this.buttonEx1.BackColor = System.Drawing.SystemColors.Control;
            this.buttonEx1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.buttonEx1.ImageIndex = 1;
            this.buttonEx1.ImageList = this.imageList1;
            this.buttonEx1.Location = new System.Drawing.Point(184, 108);
            this.buttonEx1.Size = new System.Drawing.Size(24, 24);
            this.buttonEx1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.buttonEx1.Click += new System.EventHandler(this.minus_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.SystemColors.Control;
            this.button1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.button1.ImageIndex = 0;
            this.button1.ImageList = this.imageList1;
            this.button1.Location = new System.Drawing.Point(152, 108);
            this.button1.Size = new System.Drawing.Size(24, 24);
            this.button1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.button1.Click += new System.EventHandler(this.plus_Click);
            // 
            // label11
            // 
            this.label11.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label11.Location = new System.Drawing.Point(64, 96);
            this.label11.Size = new System.Drawing.Size(48, 16);
            this.label11.Text = "Έκπτωση";
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label3.Location = new System.Drawing.Point(0, 96);
            this.label3.Size = new System.Drawing.Size(48, 16);
            this.label3.Text = "Ποσότητα";
            // 
            // ItemData
            // 
            this.ItemData.AcceptsTab = true;
            this.ItemData.BackColor = System.Drawing.Color.White;
            this.ItemData.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.ItemData.ForeColor = System.Drawing.Color.Gray;
            this.ItemData.IsLocked = true;
            this.ItemData.Location = new System.Drawing.Point(0, 136);
            this.ItemData.Multiline = true;
            this.ItemData.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.ItemData.Size = new System.Drawing.Size(216, 56);
            this.ItemData.Text = "";
            // 
            // button2
            // 
            this.button2.BackColor = System.Drawing.SystemColors.Control;
            this.button2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.button2.Image = ((System.Drawing.Image)(resources.GetObject("button2.Image")));
            this.button2.Location = new System.Drawing.Point(184, 16);
            this.button2.Size = new System.Drawing.Size(24, 24);
            this.button2.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.label2.Location = new System.Drawing.Point(0, 16);
            this.label2.Size = new System.Drawing.Size(64, 16);
            this.label2.Text = "Κωδικός";
            // 
            // Customer
            // 
            this.Customer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.Customer.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Customer.Location = new System.Drawing.Point(96, 0);
            this.Customer.Size = new System.Drawing.Size(120, 16);
            this.Customer.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.Text = "Προσθήκη ειδών";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.TotalLabel);
            this.tabPage2.Controls.Add(this.Total);
            this.tabPage2.Controls.Add(this.GrandTotalLabel);
            this.tabPage2.Controls.Add(this.TotalVATLabel);
            this.tabPage2.Controls.Add(this.GrandTotal);
            this.tabPage2.Controls.Add(this.TotalVAT);
            this.tabPage2.Controls.Add(this.lv);
            this.tabPage2.Controls.Add(this.Customer5);
            this.tabPage2.Controls.Add(this.label25);
            this.tabPage2.Location = new System.Drawing.Point(4, 22);
            this.tabPage2.Size = new System.Drawing.Size(218, 198);
            this.tabPage2.Text = "Καλάθι";
            // 
            // TotalLabel
            // 
            this.TotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.TotalLabel.Location = new System.Drawing.Point(8, 144);
            this.TotalLabel.Size = new System.Drawing.Size(64, 24);
            this.TotalLabel.Text = "ΚΑΘΑΡΗ ΑΞΙΑ";
            this.TotalLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // Total
            // 
            this.Total.AcceptsTab = true;
            this.Total.BackColor = System.Drawing.Color.Yellow;
            this.Total.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.Total.IsLocked = true;
            this.Total.Location = new System.Drawing.Point(0, 168);
            this.Total.Multiline = true;
            this.Total.Size = new System.Drawing.Size(64, 20);
            this.Total.Text = "";
            this.Total.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // GrandTotalLabel
            // 
            this.GrandTotalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.GrandTotalLabel.Location = new System.Drawing.Point(152, 152);
            this.GrandTotalLabel.Size = new System.Drawing.Size(56, 16);
            this.GrandTotalLabel.Text = "ΣΥΝΟΛΟ";
            this.GrandTotalLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // TotalVATLabel
            // 
            this.TotalVATLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.TotalVATLabel.Location = new System.Drawing.Point(80, 152);
            this.TotalVATLabel.Size = new System.Drawing.Size(56, 16);
            this.TotalVATLabel.Text = "ΦΠΑ";
            this.TotalVATLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // GrandTotal
            // 
            this.GrandTotal.AcceptsTab = true;
            this.GrandTotal.BackColor = System.Drawing.Color.Yellow;
            this.GrandTotal.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.GrandTotal.IsLocked = true;
            this.GrandTotal.Location = new System.Drawing.Point(144, 168);
            this.GrandTotal.Multiline = true;
            this.GrandTotal.Size = new System.Drawing.Size(64, 20);
            this.GrandTotal.Text = "";
            this.GrandTotal.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // TotalVAT
            // 
            this.TotalVAT.AcceptsTab = true;
            this.TotalVAT.BackColor = System.Drawing.Color.Yellow;
            this.TotalVAT.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.TotalVAT.IsLocked = true;
            this.TotalVAT.Location = new System.Drawing.Point(72, 168);
            this.TotalVAT.Multiline = true;
            this.TotalVAT.Size = new System.Drawing.Size(64, 20);
            this.TotalVAT.Text = "";
            this.TotalVAT.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // lv
            // 
            this.lv.CheckBoxes = true;
            this.lv.Columns.Add(this.columnHeader1);
            this.lv.Columns.Add(this.columnHeader2);
            this.lv.Columns.Add(this.columnHeader3);
            this.lv.Columns.Add(this.columnHeader7);
            this.lv.Columns.Add(this.columnHeader4);
            this.lv.Columns.Add(this.columnHeader5);
            this.lv.Columns.Add(this.columnHeader8);
            this.lv.Columns.Add(this.columnHeader6);
            this.lv.ContextMenu = this.contextMenu1;
            this.lv.FullRowSelect = true;
            this.lv.Location = new System.Drawing.Point(1, 16);
            this.lv.Size = new System.Drawing.Size(207, 128);
            this.lv.View = System.Windows.Forms.View.Details;
            this.lv.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.lv_ColumnClick);
            this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Κωδικός";
            this.columnHeader1.Width = 52;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Περιγραφή";
            this.columnHeader2.Width = 80;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Ποσ.";
            this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader3.Width = 12;
            // 
            // columnHeader7
            // 
            this.columnHeader7.Text = "Τιμή";
            this.columnHeader7.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader7.Width = 49;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "Αξία";
            this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader4.Width = 49;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "Έκπτωση";
            this.columnHeader5.Width = 49;
            // 
            // columnHeader8
            // 
            this.columnHeader8.Text = "Τελ. Αξία";
            this.columnHeader8.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.columnHeader8.Width = 49;
            // 
            // columnHeader6
            // 
            this.columnHeader6.Text = "Υποκωδικός";
            this.columnHeader6.Width = 60;
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.ChQuaCurr);
            this.contextMenu1.MenuItems.Add(this.ChQuaChecked);
            this.contextMenu1.MenuItems.Add(this.DelChecked);
            this.contextMenu1.MenuItems.Add(this.menuItem4);
            this.contextMenu1.MenuItems.Add(this.Stock);
            // 
            // ChQuaCurr
            // 
            this.ChQuaCurr.Text = "Αλλαγή ποσότητας τρέχοντος";
            this.ChQuaCurr.Click += new System.EventHandler(this.ChQuaCurr_Click);
            // 
            // ChQuaChecked
            // 
            this.ChQuaChecked.Text = "Μαζική αλλαγή ποσότητας ";
            this.ChQuaChecked.Click += new System.EventHandler(this.ChQuaCurr_Click);
            // 
            // DelChecked
            // 
            this.DelChecked.Text = "Διαγραφή επιλεγμένων";
            this.DelChecked.Click += new System.EventHandler(this.DelChecked_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Text = "Μαζική Διαγραφή";
            this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
            // 
            // Stock
            // 
            this.Stock.Enabled = false;
            this.Stock.Text = "Εισαγωγή αποθεμάτων";
            this.Stock.Click += new System.EventHandler(this.Stock_Click);
            // 
            // Customer5
            // 
            this.Customer5.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.Customer5.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Customer5.Location = new System.Drawing.Point(96, 0);
            this.Customer5.Size = new System.Drawing.Size(120, 16);
            this.Customer5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label25
            // 
            this.label25.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label25.Size = new System.Drawing.Size(88, 16);
            this.label25.Text = "Καλάθι";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.DlvLabel);
            this.tabPage3.Controls.Add(this.DlvCb);
            this.tabPage3.Controls.Add(this.DlvFax);
            this.tabPage3.Controls.Add(this.DlvPhone);
            this.tabPage3.Controls.Add(this.TelLabel);
            this.tabPage3.Controls.Add(this.DlvCity);
            this.tabPage3.Controls.Add(this.CityLabel);
            this.tabPage3.Controls.Add(this.DlvZip);
            this.tabPage3.Controls.Add(this.DlvAddr2);
            this.tabPage3.Controls.Add(this.DlvAddr1);
            this.tabPage3.Controls.Add(this.Customer2);
            this.tabPage3.Controls.Add(this.label17);
            this.tabPage3.Controls.Add(this.DlvCost);
            this.tabPage3.Controls.Add(this.label13);
            this.tabPage3.Controls.Add(this.DlvMode);
            this.tabPage3.Controls.Add(this.DlvModeText);
            this.tabPage3.Location = new System.Drawing.Point(4, 22);
            this.tabPage3.Size = new System.Drawing.Size(218, 198);
            this.tabPage3.Text = "Παράδοση";
            // 
            // DlvLabel
            // 
            this.DlvLabel.Location = new System.Drawing.Point(8, 152);
            this.DlvLabel.Size = new System.Drawing.Size(128, 20);
            this.DlvLabel.Text = "Παράδοση - Κόστος";
            // 
            // DlvCb
            // 
            this.DlvCb.Items.Add("Ελεύθερη καταχώρηση");
            this.DlvCb.Items.Add("Έδρα πελάτη");
            this.DlvCb.Location = new System.Drawing.Point(8, 16);
            this.DlvCb.Size = new System.Drawing.Size(200, 21);
            this.DlvCb.SelectedIndexChanged += new System.EventHandler(this.DlvCb_SelectedIndexChanged);
            // 
            // DlvFax
            // 
            this.DlvFax.AcceptsTab = true;
            this.DlvFax.Location = new System.Drawing.Point(136, 128);
            this.DlvFax.MaxLength = 20;
            this.DlvFax.Size = new System.Drawing.Size(72, 20);
            this.DlvFax.Text = "";
            // 
            // DlvPhone
            // 
            this.DlvPhone.AcceptsTab = true;
            this.DlvPhone.Location = new System.Drawing.Point(64, 128);
            this.DlvPhone.MaxLength = 20;
            this.DlvPhone.Size = new System.Drawing.Size(72, 20);
            this.DlvPhone.Text = "";
            // 
            // TelLabel
            // 
            this.TelLabel.Location = new System.Drawing.Point(8, 128);
            this.TelLabel.Size = new System.Drawing.Size(56, 20);
            this.TelLabel.Text = "Τηλ.-Φαξ";
            // 
            // DlvCity
            // 
            this.DlvCity.AcceptsTab = true;
            this.DlvCity.Location = new System.Drawing.Point(104, 104);
            this.DlvCity.MaxLength = 20;
            this.DlvCity.Size = new System.Drawing.Size(104, 20);
            this.DlvCity.Text = "";
            // 
            // CityLabel
            // 
            this.CityLabel.Location = new System.Drawing.Point(8, 104);
            this.CityLabel.Size = new System.Drawing.Size(56, 16);
            this.CityLabel.Text = "T.K.-Πόλη";
            // 
            // DlvZip
            // 
            this.DlvZip.AcceptsTab = true;
            this.DlvZip.Location = new System.Drawing.Point(64, 104);
            this.DlvZip.MaxLength = 10;
            this.DlvZip.Size = new System.Drawing.Size(40, 20);
            this.DlvZip.Text = "";
            // 
            // DlvAddr2
            // 
            this.DlvAddr2.AcceptsTab = true;
            this.DlvAddr2.Location = new System.Drawing.Point(8, 76);
            this.DlvAddr2.Size = new System.Drawing.Size(200, 20);
            this.DlvAddr2.Text = "";
            // 
            // DlvAddr1
            // 
            this.DlvAddr1.AcceptsTab = true;
            this.DlvAddr1.Location = new System.Drawing.Point(8, 56);
            this.DlvAddr1.Size = new System.Drawing.Size(200, 20);
            this.DlvAddr1.Text = "";
            // 
            // Customer2
            // 
            this.Customer2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.Customer2.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Customer2.Location = new System.Drawing.Point(112, 0);
            this.Customer2.Size = new System.Drawing.Size(104, 16);
            this.Customer2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label17
            // 
            this.label17.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label17.Size = new System.Drawing.Size(104, 16);
            this.label17.Text = "Στοιχεία παράδοσης";
            // 
            // DlvCost
            // 
            this.DlvCost.AcceptsTab = true;
            this.DlvCost.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Numeric;
            this.DlvCost.Location = new System.Drawing.Point(144, 152);
            this.DlvCost.MaxLength = 7;
            this.DlvCost.Size = new System.Drawing.Size(64, 20);
            this.DlvCost.Text = "";
            this.DlvCost.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.DlvCost_KeyPress);
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 40);
            this.label13.Size = new System.Drawing.Size(216, 16);
            this.label13.Text = "Διεύθυνση";
            // 
            // DlvMode
            // 
            this.DlvMode.Location = new System.Drawing.Point(8, 176);
            this.DlvMode.Size = new System.Drawing.Size(200, 21);
            this.DlvMode.SelectedIndexChanged += new System.EventHandler(this.OnComboSelectedIndexChanged);
            // 
            // DlvModeText
            // 
            this.DlvModeText.AcceptsTab = true;
            this.DlvModeText.IsLocked = true;
            this.DlvModeText.Location = new System.Drawing.Point(8, 176);
            this.DlvModeText.Size = new System.Drawing.Size(200, 20);
            this.DlvModeText.Text = "";
            this.DlvModeText.Visible = false;
            // 
            // tabPage4
            // 
            this.tabPage4.Controls.Add(this.Payment);
            this.tabPage4.Controls.Add(this.PaymentText);
            this.tabPage4.Controls.Add(this.PayLabel);
            this.tabPage4.Controls.Add(this.tdiscLabel);
            this.tabPage4.Controls.Add(this.Comments);
            this.tabPage4.Controls.Add(this.Depart);
            this.tabPage4.Controls.Add(this.CreditDays);
            this.tabPage4.Controls.Add(this.tdiscount);
            this.tabPage4.Controls.Add(this.tweight);
            this.tabPage4.Controls.Add(this.tvolume);
            this.tabPage4.Controls.Add(this.twLabel);
            this.tabPage4.Controls.Add(this.tvolLabel);
            this.tabPage4.Controls.Add(this.DepartLabel);
            this.tabPage4.Controls.Add(this.CreditLabel);
            this.tabPage4.Controls.Add(this.label12);
            this.tabPage4.Controls.Add(this.Customer3);
            this.tabPage4.Controls.Add(this.label19);
            this.tabPage4.Location = new System.Drawing.Point(4, 22);
            this.tabPage4.Size = new System.Drawing.Size(218, 198);
            this.tabPage4.Text = "Άλλα";
            // 
            // Payment
            // 
            this.Payment.Items.Add("ΜΕΤΡΗΤΟΙΣ");
            this.Payment.Items.Add("ΣΕ ΠΙΣΤΩΣΗ");
            this.Payment.Location = new System.Drawing.Point(72, 104);
            this.Payment.Size = new System.Drawing.Size(136, 21);
            this.Payment.SelectedIndexChanged += new System.EventHandler(this.OnComboSelectedIndexChanged);
            // 
            // PaymentText
            // 
            this.PaymentText.AcceptsTab = true;
            this.PaymentText.IsLocked = true;
            this.PaymentText.Location = new System.Drawing.Point(72, 104);
            this.PaymentText.Size = new System.Drawing.Size(136, 20);
            this.PaymentText.Text = "";
            this.PaymentText.Visible = false;
            // 
            // PayLabel
            // 
            this.PayLabel.Location = new System.Drawing.Point(8, 104);
            this.PayLabel.Size = new System.Drawing.Size(56, 26);
            this.PayLabel.Text = "Τρόπος πληρωμής";
            // 
            // tdiscLabel
            // 
            this.tdiscLabel.Location = new System.Drawing.Point(8, 136);
            this.tdiscLabel.Size = new System.Drawing.Size(64, 32);
            this.tdiscLabel.Text = "Γενική Έκπτωση";
            // 
            // Comments
            // 
            this.Comments.AcceptsTab = true;
            this.Comments.Location = new System.Drawing.Point(8, 32);
            this.Comments.MaxLength = 250;
            this.Comments.Multiline = true;
            this.Comments.Size = new System.Drawing.Size(200, 32);
            this.Comments.Text = "";
            // 
            // Depart
            // 
            this.Depart.AcceptsTab = true;
            this.Depart.Location = new System.Drawing.Point(8, 80);
            this.Depart.Size = new System.Drawing.Size(88, 20);
            this.Depart.Text = "ΕΔΡΑ ΜΑΣ";
            // 
            // CreditDays
            // 
            this.CreditDays.AcceptsTab = true;
            this.CreditDays.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Numeric;
            this.CreditDays.Location = new System.Drawing.Point(120, 80);
            this.CreditDays.MaxLength = 4;
            this.CreditDays.Multiline = true;
            this.CreditDays.Size = new System.Drawing.Size(64, 20);
            this.CreditDays.Text = "";
            this.CreditDays.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tdiscount
            // 
            this.tdiscount.AcceptsTab = true;
            this.tdiscount.BackColor = System.Drawing.SystemColors.Window;
            this.tdiscount.InputStyle = com.bratanix.IncaControls.IncaTextBoxInputStyle.Numeric;
            this.tdiscount.Location = new System.Drawing.Point(8, 168);
            this.tdiscount.MaxValue = 99.99;
            this.tdiscount.MaxValueValid = true;
            this.tdiscount.MinValueValid = true;
            this.tdiscount.Multiline = true;
            this.tdiscount.Size = new System.Drawing.Size(64, 20);
            this.tdiscount.Text = "";
            this.tdiscount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tdiscount.TextChanged += new System.EventHandler(this.tdiscount_TextChanged);
            // 
            // tweight
            // 
            this.tweight.AcceptsTab = true;
            this.tweight.BackColor = System.Drawing.Color.Yellow;
            this.tweight.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.tweight.IsLocked = true;
            this.tweight.Location = new System.Drawing.Point(152, 168);
            this.tweight.Multiline = true;
            this.tweight.Size = new System.Drawing.Size(64, 20);
            this.tweight.Text = "";
            this.tweight.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tvolume
            // 
            this.tvolume.AcceptsTab = true;
            this.tvolume.BackColor = System.Drawing.Color.Yellow;
            this.tvolume.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.tvolume.IsLocked = true;
            this.tvolume.Location = new System.Drawing.Point(80, 168);
            this.tvolume.Multiline = true;
            this.tvolume.Size = new System.Drawing.Size(64, 20);
            this.tvolume.Text = "";
            this.tvolume.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // twLabel
            // 
            this.twLabel.Location = new System.Drawing.Point(152, 152);
            this.twLabel.Size = new System.Drawing.Size(48, 16);
            this.twLabel.Text = "Βάρος";
            // 
            // tvolLabel
            // 
            this.tvolLabel.Location = new System.Drawing.Point(80, 152);
            this.tvolLabel.Size = new System.Drawing.Size(48, 16);
            this.tvolLabel.Text = "Όγκος";
            // 
            // DepartLabel
            // 
            this.DepartLabel.Location = new System.Drawing.Point(8, 64);
            this.DepartLabel.Size = new System.Drawing.Size(100, 16);
            this.DepartLabel.Text = "Τόπος αποστολής";
            // 
            // CreditLabel
            // 
            this.CreditLabel.Location = new System.Drawing.Point(112, 64);
            this.CreditLabel.Size = new System.Drawing.Size(104, 16);
            this.CreditLabel.Text = "Ημέρες πίστωσης";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(8, 16);
            this.label12.Size = new System.Drawing.Size(48, 16);
            this.label12.Text = "Σχόλιο";
            // 
            // Customer3
            // 
            this.Customer3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.Customer3.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Customer3.Location = new System.Drawing.Point(96, 0);
            this.Customer3.Size = new System.Drawing.Size(118, 16);
            this.Customer3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label19
            // 
            this.label19.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label19.Size = new System.Drawing.Size(88, 16);
            this.label19.Text = "Άλλα στοιχεία";
            // 
            // tabPage5
            // 
            this.tabPage5.Controls.Add(this.ClearSig);
            this.tabPage5.Controls.Add(this.Customer4);
            this.tabPage5.Controls.Add(this.label4);
            this.tabPage5.Controls.Add(this.signature1);
            this.tabPage5.Location = new System.Drawing.Point(4, 22);
            this.tabPage5.Size = new System.Drawing.Size(218, 198);
            this.tabPage5.Text = "Υπογραφή";
            // 
            // ClearSig
            // 
            this.ClearSig.BackColor = System.Drawing.SystemColors.Control;
            this.ClearSig.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.ClearSig.Location = new System.Drawing.Point(176, 24);
            this.ClearSig.Size = new System.Drawing.Size(32, 20);
            this.ClearSig.Text = "X";
            this.ClearSig.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.ClearSig.Click += new System.EventHandler(this.ClearSig_Click);
            // 
            // Customer4
            // 
            this.Customer4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.Customer4.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Customer4.Location = new System.Drawing.Point(96, 0);
            this.Customer4.Size = new System.Drawing.Size(118, 16);
            this.Customer4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label4
            // 
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point);
            this.label4.Size = new System.Drawing.Size(88, 32);
            this.label4.Text = "Υπογραφή πελάτη";
            // 
            // signature1
            // 
            this.signature1.BackgroundBitmap = null;
            this.signature1.BorderColor = System.Drawing.Color.Black;
            this.signature1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.signature1.Location = new System.Drawing.Point(8, 48);
            this.signature1.Size = new System.Drawing.Size(200, 144);
            this.signature1.Text = "SignatureControl";
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "";
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "";
            // 
            // menuItem3
            // 
            this.menuItem3.Text = "";
            // 
            // CancelOrder
            // 
            this.CancelOrder.BackColor = System.Drawing.SystemColors.Control;
            this.CancelOrder.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.CancelOrder.Image = ((System.Drawing.Image)(resources.GetObject("CancelOrder.Image")));
            this.CancelOrder.Location = new System.Drawing.Point(160, 256);
            this.CancelOrder.Size = new System.Drawing.Size(64, 20);
            this.CancelOrder.Text = "Ακύρωση";
            this.CancelOrder.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.CancelOrder.Visible = false;
            this.CancelOrder.Click += new System.EventHandler(this.CancelOrder_Click);
            // 
            // Cancel
            // 
            this.Cancel.BackColor = System.Drawing.SystemColors.Control;
            this.Cancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Cancel.Image = ((System.Drawing.Image)(resources.GetObject("Cancel.Image")));
            this.Cancel.Location = new System.Drawing.Point(8, 228);
            this.Cancel.Size = new System.Drawing.Size(64, 20);
            this.Cancel.Text = "Πίσω";
            this.Cancel.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // OrdTest
            // 
            this.OrdTest.BackColor = System.Drawing.SystemColors.Control;
            this.OrdTest.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.OrdTest.Image = ((System.Drawing.Image)(resources.GetObject("OrdTest.Image")));
            this.OrdTest.Location = new System.Drawing.Point(84, 228);
            this.OrdTest.Size = new System.Drawing.Size(64, 20);
            this.OrdTest.Text = "Δοκιμή";
            this.OrdTest.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.OrdTest.Click += new System.EventHandler(this.RemoteOrder_Click);
            // 
            // Finish
            // 
            this.Finish.BackColor = System.Drawing.SystemColors.Control;
            this.Finish.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Finish.Image = ((System.Drawing.Image)(resources.GetObject("Finish.Image")));
            this.Finish.Location = new System.Drawing.Point(160, 228);
            this.Finish.Size = new System.Drawing.Size(64, 20);
            this.Finish.Text = "Τέλος";
            this.Finish.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.Finish.Click += new System.EventHandler(this.Finish_Click);
            // 
            // imageList2
            // 
            this.imageList2.ImageSize = new System.Drawing.Size(16, 16);
            // 
            // Invoice
            // 
            this.ClientSize = new System.Drawing.Size(234, 403);
            this.Controls.Add(this.Finish);
            this.Controls.Add(this.OrdTest);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.CancelOrder);
            this.Controls.Add(this.tabControl1);
            this.Text = "Items";
            this.Resize += new System.EventHandler(this.Invoice_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Invoice_Closing);
        }
	}
}
