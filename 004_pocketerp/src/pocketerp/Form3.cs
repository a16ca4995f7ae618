/*
 * Offers a second-level task choice as radio buttons on three stacked panels: customer tasks, and
 * two pages of personal tasks, with the visible panel picked by a Form3State value. When a radio
 * button becomes checked, SyncRadioChecked writes a short key and the button's caption into
 * level2MenuSelection and level2MenuSelectionDesc on the main form. IncaInit must run when the
 * form is shown. It saves the toolbar state, points toolbar buttons at this form's handlers, shows
 * the right panel, refills the receipt-type list and records the current choice. Closing pops the
 * saved toolbar state, and Prev and Next only set the main form's Result.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using OpenNETCF.Windows.Forms;

using com.bratanix;

namespace pocketerp {
    public class Form3 : System.Windows.Forms.Form, IIncaForm {

        #region Windows Form Designer generated code
        private OpenNETCF.Windows.Forms.Button2 Prev;
        private OpenNETCF.Windows.Forms.Button2 Next;
        private OpenNETCF.Windows.Forms.Button2 NextPage;
        private OpenNETCF.Windows.Forms.Button2 PrevPage;
        internal System.Windows.Forms.RadioButton invoice;
        internal System.Windows.Forms.RadioButton issuecancel;
        internal System.Windows.Forms.RadioButton notes;
        internal System.Windows.Forms.RadioButton visitor ;
        private System.Windows.Forms.ComboBox receiptType;
        internal System.Windows.Forms.RadioButton receipt;
        internal System.Windows.Forms.RadioButton stockit_grp;
        internal System.Windows.Forms.RadioButton stockit;
        internal System.Windows.Forms.RadioButton receipts;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private com.bratanix.FormHelper fh;
        private System.Windows.Forms.Panel PersonalPanel1;
        private System.Windows.Forms.Panel PersonalPanel2;
        private System.Windows.Forms.Panel CustomerPanel;
        internal System.Windows.Forms.RadioButton orders;
        internal System.Windows.Forms.RadioButton stockon_p;
        internal System.Windows.Forms.RadioButton stockon_grp_p;
        internal System.Windows.Forms.RadioButton account_p;
        /// <summary>
        /// Decides which panel ShowState makes visible and which radio buttons SyncRadioChecked
        /// maps to keys; starts as Customer and is changed by the State setter and the page
        /// buttons.
        /// </summary>
        private Form3State m_State = Form3State.Customer;
        private System.Windows.Forms.Label Customer;
        internal System.Windows.Forms.RadioButton info;
        private System.Windows.Forms.Label label3;
        internal System.Windows.Forms.RadioButton salesreport;
        internal System.Windows.Forms.RadioButton stockreport;

        public Form3() {
            
            InitializeComponent();
            fh = new com.bratanix.FormHelper(this);
        }

        protected override void Dispose(bool disposing) {
            
            base.Dispose ( disposing );
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form3));
            this.Prev = new OpenNETCF.Windows.Forms.Button2();
            this.Next = new OpenNETCF.Windows.Forms.Button2();
            this.CustomerPanel = new System.Windows.Forms.Panel();
            this.Customer = new System.Windows.Forms.Label();
            this.info = new System.Windows.Forms.RadioButton();
            this.label2 = new System.Windows.Forms.Label();
            this.visitor = new System.Windows.Forms.RadioButton();
            this.notes = new System.Windows.Forms.RadioButton();
            this.issuecancel = new System.Windows.Forms.RadioButton();
            this.receiptType = new System.Windows.Forms.ComboBox();
            this.receipt = new System.Windows.Forms.RadioButton();
            this.invoice = new System.Windows.Forms.RadioButton();
            this.PersonalPanel1 = new System.Windows.Forms.Panel();
            this.NextPage = new OpenNETCF.Windows.Forms.Button2();
            this.label1 = new System.Windows.Forms.Label();
            this.account_p = new System.Windows.Forms.RadioButton();
            this.stockon_grp_p = new System.Windows.Forms.RadioButton();
            this.stockon_p = new System.Windows.Forms.RadioButton();
            this.stockit_grp = new System.Windows.Forms.RadioButton();
            this.stockit = new System.Windows.Forms.RadioButton();
            this.receipts = new System.Windows.Forms.RadioButton();
            this.orders = new System.Windows.Forms.RadioButton();
            this.PersonalPanel2 = new System.Windows.Forms.Panel();
            this.PrevPage = new OpenNETCF.Windows.Forms.Button2();
            this.label3 = new System.Windows.Forms.Label();
            this.stockreport = new System.Windows.Forms.RadioButton();
            this.salesreport = new System.Windows.Forms.RadioButton();
            this.CustomerPanel.SuspendLayout();
            this.PersonalPanel1.SuspendLayout();
            this.PersonalPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // Prev
            // 
            this.Prev.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Prev.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Prev.Image = ((System.Drawing.Image)(resources.GetObject("Prev.Image")));
            this.Prev.ImageIndex = -1;
            this.Prev.ImageList = null;
            this.Prev.Location = new System.Drawing.Point(24, 208);
            this.Prev.Name = "Prev";
            this.Prev.Size = new System.Drawing.Size(72, 24);
            this.Prev.TabIndex = 4;
            this.Prev.Text = "Πίσω";
            this.Prev.Click += new System.EventHandler(this.Prev_Click);
            // 
            // Next
            // 
            this.Next.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Next.ForeColor = System.Drawing.SystemColors.ControlText;
            this.Next.Image = ((System.Drawing.Image)(resources.GetObject("Next.Image")));
            this.Next.ImageIndex = -1;
            this.Next.ImageList = null;
            this.Next.Location = new System.Drawing.Point(136, 208);
            this.Next.Name = "Next";
            this.Next.Size = new System.Drawing.Size(72, 24);
            this.Next.TabIndex = 3;
            this.Next.Text = "Εντάξει";
            this.Next.Click += new System.EventHandler(this.Next_Click);
            // 
            // CustomerPanel
            // 
            this.CustomerPanel.Controls.Add(this.Customer);
            this.CustomerPanel.Controls.Add(this.info);
            this.CustomerPanel.Controls.Add(this.label2);
            this.CustomerPanel.Controls.Add(this.visitor);
            this.CustomerPanel.Controls.Add(this.notes);
            this.CustomerPanel.Controls.Add(this.issuecancel);
            this.CustomerPanel.Controls.Add(this.receiptType);
            this.CustomerPanel.Controls.Add(this.receipt);
            this.CustomerPanel.Controls.Add(this.invoice);
            this.CustomerPanel.Location = new System.Drawing.Point(0, 280);
            this.CustomerPanel.Name = "CustomerPanel";
            this.CustomerPanel.Size = new System.Drawing.Size(232, 200);
            this.CustomerPanel.Visible = false;
            // 
            // Customer
            // 
            this.Customer.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Bold);
            this.Customer.ForeColor = System.Drawing.Color.CornflowerBlue;
            this.Customer.Location = new System.Drawing.Point(104, 1);
            this.Customer.Name = "Customer";
            this.Customer.Size = new System.Drawing.Size(120, 24);
            this.Customer.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // info
            // 
            this.info.Location = new System.Drawing.Point(8, 120);
            this.info.Name = "info";
            this.info.Size = new System.Drawing.Size(216, 20);
            this.info.TabIndex = 1;
            this.info.Text = "Πληροφορίες";
            this.info.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.info.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // label2
            // 
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.label2.Location = new System.Drawing.Point(4, 1);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            this.label2.Text = "Εργασίες πελάτη";
            // 
            // visitor
            // 
            this.visitor.Location = new System.Drawing.Point(8, 144);
            this.visitor.Name = "visitor";
            this.visitor.Size = new System.Drawing.Size(216, 20);
            this.visitor.TabIndex = 3;
            this.visitor.Text = "Επισκέψεις";
            this.visitor.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.visitor.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // notes
            // 
            this.notes.Enabled = false;
            this.notes.Location = new System.Drawing.Point(8, 168);
            this.notes.Name = "notes";
            this.notes.Size = new System.Drawing.Size(216, 20);
            this.notes.TabIndex = 4;
            this.notes.Text = "Σημειώσεις";
            this.notes.Visible = false;
            this.notes.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.notes.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // issuecancel
            // 
            this.issuecancel.Location = new System.Drawing.Point(8, 96);
            this.issuecancel.Name = "issuecancel";
            this.issuecancel.Size = new System.Drawing.Size(216, 20);
            this.issuecancel.TabIndex = 5;
            this.issuecancel.Text = "Ακυρωτικά";
            this.issuecancel.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.issuecancel.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // receiptType
            // 
            this.receiptType.Items.Add("Χειρόγραφη απόδειξη");
            this.receiptType.Location = new System.Drawing.Point(24, 72);
            this.receiptType.Name = "receiptType";
            this.receiptType.Size = new System.Drawing.Size(200, 23);
            this.receiptType.TabIndex = 6;
            this.receiptType.SelectedIndexChanged += new System.EventHandler(this.receiptType_SelectedIndexChanged);
            // 
            // receipt
            // 
            this.receipt.Location = new System.Drawing.Point(8, 48);
            this.receipt.Name = "receipt";
            this.receipt.Size = new System.Drawing.Size(216, 20);
            this.receipt.TabIndex = 7;
            this.receipt.Text = "Εισπράξεις";
            this.receipt.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.receipt.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // invoice
            // 
            this.invoice.Checked = true;
            this.invoice.Location = new System.Drawing.Point(8, 24);
            this.invoice.Name = "invoice";
            this.invoice.Size = new System.Drawing.Size(216, 20);
            this.invoice.TabIndex = 8;
            this.invoice.Text = "Παραγγελίες / Τιμολόγηση";
            this.invoice.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.invoice.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // PersonalPanel1
            // 
            this.PersonalPanel1.Controls.Add(this.NextPage);
            this.PersonalPanel1.Controls.Add(this.label1);
            this.PersonalPanel1.Controls.Add(this.account_p);
            this.PersonalPanel1.Controls.Add(this.stockon_grp_p);
            this.PersonalPanel1.Controls.Add(this.stockon_p);
            this.PersonalPanel1.Controls.Add(this.stockit_grp);
            this.PersonalPanel1.Controls.Add(this.stockit);
            this.PersonalPanel1.Controls.Add(this.receipts);
            this.PersonalPanel1.Controls.Add(this.orders);
            this.PersonalPanel1.Location = new System.Drawing.Point(0, 0);
            this.PersonalPanel1.Name = "PersonalPanel1";
            this.PersonalPanel1.Size = new System.Drawing.Size(232, 200);
            this.PersonalPanel1.Visible = false;
            // 
            // NextPage
            // 
            this.NextPage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.NextPage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.NextPage.Image = ((System.Drawing.Image)(resources.GetObject("NextPage.Image")));
            this.NextPage.ImageIndex = -1;
            this.NextPage.ImageList = null;
            this.NextPage.Location = new System.Drawing.Point(176, 8);
            this.NextPage.Name = "NextPage";
            this.NextPage.Size = new System.Drawing.Size(40, 24);
            this.NextPage.TabIndex = 0;
            this.NextPage.Click += new System.EventHandler(this.NextPage_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(4, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(148, 20);
            this.label1.Text = "Προσωπικές εργασίες (1)";
            // 
            // account_p
            // 
            this.account_p.Location = new System.Drawing.Point(4, 80);
            this.account_p.Name = "account_p";
            this.account_p.Size = new System.Drawing.Size(216, 20);
            this.account_p.TabIndex = 1;
            this.account_p.Text = "Καρτέλα λογιστικής";
            this.account_p.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.account_p.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // stockon_grp_p
            // 
            this.stockon_grp_p.Location = new System.Drawing.Point(4, 128);
            this.stockon_grp_p.Name = "stockon_grp_p";
            this.stockon_grp_p.Size = new System.Drawing.Size(216, 20);
            this.stockon_grp_p.TabIndex = 2;
            this.stockon_grp_p.Text = "Είδη ανά πελάτη συγκεντρωτικά";
            this.stockon_grp_p.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.stockon_grp_p.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // stockon_p
            // 
            this.stockon_p.Location = new System.Drawing.Point(4, 104);
            this.stockon_p.Name = "stockon_p";
            this.stockon_p.Size = new System.Drawing.Size(216, 20);
            this.stockon_p.TabIndex = 3;
            this.stockon_p.Text = "Είδη ανά πελάτη";
            this.stockon_p.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.stockon_p.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // stockit_grp
            // 
            this.stockit_grp.Location = new System.Drawing.Point(4, 176);
            this.stockit_grp.Name = "stockit_grp";
            this.stockit_grp.Size = new System.Drawing.Size(224, 20);
            this.stockit_grp.TabIndex = 4;
            this.stockit_grp.Text = "Καρτέλα είδους συγκεντρωτική";
            this.stockit_grp.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.stockit_grp.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // stockit
            // 
            this.stockit.Location = new System.Drawing.Point(4, 152);
            this.stockit.Name = "stockit";
            this.stockit.Size = new System.Drawing.Size(224, 20);
            this.stockit.TabIndex = 5;
            this.stockit.Text = "Καρτέλα είδους";
            this.stockit.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.stockit.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // receipts
            // 
            this.receipts.Location = new System.Drawing.Point(4, 56);
            this.receipts.Name = "receipts";
            this.receipts.Size = new System.Drawing.Size(224, 20);
            this.receipts.TabIndex = 6;
            this.receipts.Text = "Εισπράξεις";
            this.receipts.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.receipts.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // orders
            // 
            this.orders.Checked = true;
            this.orders.Location = new System.Drawing.Point(4, 32);
            this.orders.Name = "orders";
            this.orders.Size = new System.Drawing.Size(224, 20);
            this.orders.TabIndex = 7;
            this.orders.Text = "Παραγγελίες/Τιμολογήσεις";
            this.orders.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.orders.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // PersonalPanel2
            // 
            this.PersonalPanel2.Controls.Add(this.PrevPage);
            this.PersonalPanel2.Controls.Add(this.label3);
            this.PersonalPanel2.Controls.Add(this.stockreport);
            this.PersonalPanel2.Controls.Add(this.salesreport);
            this.PersonalPanel2.Location = new System.Drawing.Point(272, 0);
            this.PersonalPanel2.Name = "PersonalPanel2";
            this.PersonalPanel2.Size = new System.Drawing.Size(232, 200);
            this.PersonalPanel2.Visible = false;
            // 
            // PrevPage
            // 
            this.PrevPage.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.PrevPage.ForeColor = System.Drawing.SystemColors.ControlText;
            this.PrevPage.Image = ((System.Drawing.Image)(resources.GetObject("PrevPage.Image")));
            this.PrevPage.ImageIndex = -1;
            this.PrevPage.ImageList = null;
            this.PrevPage.Location = new System.Drawing.Point(176, 8);
            this.PrevPage.Name = "PrevPage";
            this.PrevPage.Size = new System.Drawing.Size(40, 24);
            this.PrevPage.TabIndex = 0;
            this.PrevPage.Click += new System.EventHandler(this.PrevPage_Click);
            // 
            // label3
            // 
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
            this.label3.Location = new System.Drawing.Point(4, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(148, 20);
            this.label3.Text = "Προσωπικές εργασίες (2)";
            // 
            // stockreport
            // 
            this.stockreport.Location = new System.Drawing.Point(4, 56);
            this.stockreport.Name = "stockreport";
            this.stockreport.Size = new System.Drawing.Size(224, 20);
            this.stockreport.TabIndex = 2;
            this.stockreport.Text = "Κατάσταση αποθεμάτων";
            this.stockreport.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.stockreport.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // salesreport
            // 
            this.salesreport.Checked = true;
            this.salesreport.Location = new System.Drawing.Point(4, 32);
            this.salesreport.Name = "salesreport";
            this.salesreport.Size = new System.Drawing.Size(224, 20);
            this.salesreport.TabIndex = 3;
            this.salesreport.Text = "Κατάσταση πωλήσεων";
            this.salesreport.Click += new System.EventHandler(this.radio_CheckedChanged);
            this.salesreport.CheckedChanged += new System.EventHandler(this.radio_CheckedChanged);
            // 
            // Form3
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(638, 488);
            this.Controls.Add(this.PersonalPanel1);
            this.Controls.Add(this.PersonalPanel2);
            this.Controls.Add(this.CustomerPanel);
            this.Controls.Add(this.Next);
            this.Controls.Add(this.Prev);
            this.Name = "Form3";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Form3_Closing);
            this.CustomerPanel.ResumeLayout(false);
            this.PersonalPanel1.ResumeLayout(false);
            this.PersonalPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

       
        /// <summary>
        /// The setter does not call ShowState, so a new value shows on screen only at the next
        /// IncaInit or page-button click.
        /// </summary>
        public Form3State State {
            get { return m_State; }
            set { m_State = value; }
        }

        /// <summary>
        /// Wired to both Click and CheckedChanged of every radio button, so one tap can run
        /// SyncRadioChecked several times, including for the button that was just unchecked; the
        /// result is the same because only a checked button records anything.
        /// </summary>
        private void radio_CheckedChanged(object sender, System.EventArgs e) {
            SyncRadioChecked(sender as System.Windows.Forms.RadioButton);
        }

        private void SyncRadioChecked(System.Windows.Forms.RadioButton rb) {

            string str = string.Empty;
            bool found = false;

            if (m_State == Form3State.Customer) {

                // Runs on every call in Customer state, checked button or not, so the receipt-type
                // combo is enabled exactly while the receipt option is checked.
                receiptType.Enabled = receipt.Checked;
                
                // A button that has just lost its check is skipped, so only the newly checked
                // button overwrites the main form's selection.
                if (rb.Checked) {
                    if (rb == invoice)
                        str = "invoice";
                    else if (rb == receipt)
                        str = "receipt";
                    else if (rb == visitor)
                        str = "visitor";
                    else if (rb == notes)
                        str = "notes";
                    else if (rb == issuecancel)
                        str = "issuecancel";
                    else if (rb == info)
                        str = "info";
                    
                    found = true;
                }
            
            } else if (m_State == Form3State.Personal1) {
                
                if (rb.Checked) {
                    // The keys drop the control names' suffix here: account_p gives "account" and
                    // stockon_p gives "stockon".
                    if (rb == orders)
                        str = "orders";
                    else if (rb == receipts)
                        str = "receipts";
                    else if (rb == account_p)
                        str = "account";
                    else if (rb == stockon_p)
                        str = "stockon";
                    else if (rb == stockon_grp_p)
                        str = "stockon_grp";
                    else if (rb == stockit)
                        str = "stockit";
                    else if (rb == stockit_grp)
                        str = "stockit_grp";
                    
                    found = true;
                }
            
            } else { // Form3State.Personal2
                
                // Any state that is neither Customer nor Personal1 is handled as page two.
                if (rb.Checked) {
                    if (rb == salesreport)
                        str = "salesreport";
                    else if (rb == stockreport)
                        str = "stockreport";
                    
                    found = true;
                }
            }

            // found is set only for a checked button, so calls for unchecked buttons leave the
            // main form's previous selection in place.
            if (found) {
                com.bratanix.FormHelper.MainForm.level2MenuSelection = str;
                com.bratanix.FormHelper.MainForm.level2MenuSelectionDesc = rb.Text;
            }
        }

        /// <summary>
        /// Exactly one panel is visible. The main toolbar's page-forward tool is enabled only on
        /// page one and page-back only on page two, so both are disabled in Customer state.
        /// </summary>
        private void ShowState() {
            CustomerPanel.Visible = (m_State == Form3State.Customer);
            PersonalPanel1.Visible = (m_State == Form3State.Personal1);
            PersonalPanel2.Visible = (m_State == Form3State.Personal2);
            com.bratanix.FormHelper.MainForm[BToolType.PEOPLE_NEXT].Enabled = (m_State == Form3State.Personal1);
            com.bratanix.FormHelper.MainForm[BToolType.PEOPLE_PREV].Enabled = (m_State == Form3State.Personal2);
        }
        public void IncaInit() {
            Form1 mform = com.bratanix.FormHelper.MainForm;
            // The designer places the panels at different positions; this stacks all three at
            // PersonalPanel1's location so whichever is visible fills the same area.
            CustomerPanel.Location = PersonalPanel2.Location = PersonalPanel1.Location;
            Customer.Text = mform.Customer.Company;
            
            Prev.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
            Next.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleRight;
        
            // The toolbar is saved before its handlers are cleared; Form3_Closing holds the
            // matching PopState.
            BTool.PushState();
            BTool.ClearAllHandlers();

            // The toolbar's CLOSE tool acts like the Prev button (Cancel) and RIGHT like Next
            // (OK).
            BTool btool = mform[BToolType.CLOSE];
            btool.Handler = new System.EventHandler(Prev_Click);
            btool.Enabled = true;
            
            btool = mform[BToolType.RIGHT];
            btool.Handler = new System.EventHandler(Next_Click);
            btool.Enabled = true;
            
            // The page tools get handlers but are not enabled here; ShowState enables them
            // according to m_State.
            btool = mform[BToolType.PEOPLE_NEXT];
            btool.Handler = new System.EventHandler(NextPage_Click);
            
            btool = mform[BToolType.PEOPLE_PREV];
            btool.Handler = new System.EventHandler(PrevPage_Click);

            ShowState();
            
            // The list is rebuilt keeping item 0, the fixed handwritten-receipt entry from the
            // designer, and the previous index is kept so the user's choice can survive the
            // rebuild.
            int savedIndex = receiptType.SelectedIndex;
            
            while (receiptType.Items.Count > 1)
                receiptType.Items.RemoveAt(1);

            // CanIssueCancel is reset each time and becomes true only if some allowed document
            // type has the Cancellation docid; only entries with docid 11 are offered as receipt
            // types.
            com.bratanix.FormHelper.MainForm.CanIssueCancel = false;
            foreach (Form1.EntypAllowed e in mform.EntypList) {
                if (e.docid == 11)
                    receiptType.Items.Add(e);
                if (e.docid == (int)P_Type.Cancellation)
                    com.bratanix.FormHelper.MainForm.CanIssueCancel = true;
            }
            
            // The saved index is restored only if still in range, otherwise item 0 is chosen; for
            // example, a saved index of 3 with only two items after the rebuild falls back to 0.
            receiptType.SelectedIndex = ((savedIndex >= 0) && (savedIndex < receiptType.Items.Count)) ? savedIndex : 0;
            
            // Each radio of the current panel is passed through SyncRadioChecked so that the
            // button checked on screen, such as the designer's default invoice, orders or
            // salesreport, is recorded even if the user clicks nothing.
            if (m_State == Form3State.Customer) {
                SyncRadioChecked(invoice);
                SyncRadioChecked(receipt);
                SyncRadioChecked(visitor);
                SyncRadioChecked(notes);
                SyncRadioChecked(issuecancel);
                SyncRadioChecked(info);

            } else if (m_State == Form3State.Personal1) {
                SyncRadioChecked(orders);
                SyncRadioChecked(receipts);
                SyncRadioChecked(account_p);
                SyncRadioChecked(stockon_p);
                SyncRadioChecked(stockon_grp_p);
                SyncRadioChecked(stockit);
                SyncRadioChecked(stockit_grp);

            } else {
                SyncRadioChecked(salesreport);
                SyncRadioChecked(stockreport);
            }

            if (com.bratanix.FormHelper.MainForm.HasSIP)
                com.bratanix.FormHelper.MainForm.iP.Enabled = false;
        }

        /// <summary>
        /// Index 0 (the handwritten entry) and -1 (no selection) give a null SelectedReceipt; any
        /// other index gives the EntypAllowed object added in IncaInit.
        /// </summary>
        private void receiptType_SelectedIndexChanged(object sender, System.EventArgs e) {
            com.bratanix.FormHelper.MainForm.SelectedReceipt = 
                (receiptType.SelectedIndex < 1 ? null : (Form1.EntypAllowed)receiptType.Items[receiptType.SelectedIndex]);
        }

        /// <summary>
        /// Only sets the main form's Result; the form is not closed here.
        /// </summary>
        private void Prev_Click(object sender, System.EventArgs e) {
            com.bratanix.FormHelper.MainForm.Result = System.Windows.Forms.DialogResult.Cancel;
        }

        private void Next_Click(object sender, System.EventArgs e) {
            com.bratanix.FormHelper.MainForm.Result = System.Windows.Forms.DialogResult.OK;
        }

        /// <summary>
        /// Restores the toolbar state pushed in IncaInit.
        /// </summary>
        private void Form3_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
            com.bratanix.BTool.PopState();
        }

        /// <summary>
        /// After switching page, the radios of the newly shown panel are re-synced so the main form
        /// holds page two's checked choice rather than page one's; other controls in the panel are
        /// skipped by the type test.
        /// </summary>
        private void NextPage_Click(object sender, System.EventArgs e) {
            m_State = Form3State.Personal2;
            ShowState();
            foreach (System.Windows.Forms.Control c in PersonalPanel2.Controls) // η επιλογή της σελίδας που εμφανίζεται
                if (c is System.Windows.Forms.RadioButton) SyncRadioChecked((System.Windows.Forms.RadioButton)c);
        }

        private void PrevPage_Click(object sender, System.EventArgs e) {
            m_State = Form3State.Personal1;
            ShowState();
            // Same re-sync as NextPage_Click, for page one's radio buttons.
            foreach (System.Windows.Forms.Control c in PersonalPanel1.Controls) // η επιλογή της σελίδας που εμφανίζεται
                if (c is System.Windows.Forms.RadioButton) SyncRadioChecked((System.Windows.Forms.RadioButton)c);
        }
    }
}
