/*
 * A form that records one customer entry, either a plan entry or a visit, chosen by the
 * constructor flag; that flag also picks the caption, the insert command and which parameters OK
 * fills. IncaInit runs before the form is shown. It saves and clears the shared toolbar handlers,
 * then points the red and green tools at Cancel and OK. Typing a login looks up the customer, and
 * OK is enabled only after a lookup succeeds. OK inserts the row and closes the form. Closing
 * restores the toolbar, may send unsent rows, and raises BoxClosing; Success follows only if rows
 * changed.
 */
using System;
using System.Windows.Forms;
using OpenNETCF.Drawing;
namespace pocketerp {
	using com.bratanix;
	using com.bratanix.IncaControls;
	public class InsPlanOrVisit : System.Windows.Forms.Form, IIncaBox, IIncaForm {
		private FormHelper fh;
		private System.Windows.Forms.Label label2;
		private com.bratanix.IncaControls.IncaTextBox2 Login;
		private OpenNETCF.Windows.Forms.Button2 button3;
		private System.Windows.Forms.Label Customer;
		private OpenNETCF.Windows.Forms.GroupBox line;
		private System.Windows.Forms.Panel panel1;
		private com.bratanix.IncaControls.IncaTextBox2 Comment;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.DateTimePicker dt1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox Reason;
		private System.Windows.Forms.DateTimePicker tm1;
		private bool IsPlan;
		private System.Windows.Forms.Label Header;
		private OpenNETCF.Windows.Forms.Button2 Cancel;
		private OpenNETCF.Windows.Forms.Button2 OK;
		public event EventHandler BoxClosing;
		public event EventHandler Success;

		public InsPlanOrVisit(bool plan) : this(plan, null) { }
		public InsPlanOrVisit(bool plan, string login) {
			InitializeComponent();
			IsPlan = plan;
			fh = new FormHelper(this);
			init_login = login;
			dt1.Value = DateTime.Today;
			const long ticks30minutes = TimeSpan.TicksPerMinute * 30;
			// Integer division truncates the ticks, so the time rounds down to a half hour: 10:47
			// becomes 10:30.
			tm1.Value = new DateTime(DateTime.Now.Ticks / ticks30minutes * ticks30minutes);
			this.Text = Header.Text = plan ? "Εγγραφή στο πλάνο" : "Καταχώριση επίσκεψης";
		}
		/// <summary>
		/// Fixes both date and time and locks both pickers.
		/// </summary>
		public InsPlanOrVisit(bool plan, string login, DateTime dt) : this(plan, login) {
			dt1.Value = tm1.Value = dt;
			dt1.Enabled = tm1.Enabled = false;
		}
		/// <summary>
		/// Fixes only the date; the time keeps its rounded default and stays editable.
		/// </summary>
		public InsPlanOrVisit(bool plan, DateTime dt) : this(plan, null) {
			dt1.Value = dt.Date;
			dt1.Enabled = false;
		}
		protected override void Dispose( bool disposing ) { base.Dispose( disposing ); }
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof (InsPlanOrVisit));
			label2 = new System.Windows.Forms.Label();
			Login = new com.bratanix.IncaControls.IncaTextBox2();
			button3 = new OpenNETCF.Windows.Forms.Button2();
			Customer = new System.Windows.Forms.Label();
			line = new OpenNETCF.Windows.Forms.GroupBox();
			Reason = new System.Windows.Forms.ComboBox();
			panel1 = new System.Windows.Forms.Panel();
			Cancel = new OpenNETCF.Windows.Forms.Button2();
			OK = new OpenNETCF.Windows.Forms.Button2();
			tm1 = new System.Windows.Forms.DateTimePicker();
			Comment = new com.bratanix.IncaControls.IncaTextBox2();
			label3 = new System.Windows.Forms.Label();
			dt1 = new System.Windows.Forms.DateTimePicker();
			label1 = new System.Windows.Forms.Label();
			Header = new System.Windows.Forms.Label();
			label2.Location = new System.Drawing.Point(8, 16);
			label2.Size = new System.Drawing.Size(48, 20);
			label2.Text = "Πελάτης";
			Login.AcceptsTab = true;
			Login.Location = new System.Drawing.Point(72, 16);
			Login.Size = new System.Drawing.Size(104, 20);
			Login.Text = "";
			Login.TextChanged += new System.EventHandler(CustomerChanged);
			button3.BackColor = System.Drawing.SystemColors.Control;
			button3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			button3.Image = ((System.Drawing.Image)(resources.GetObject("button3.Image")));
			button3.Location = new System.Drawing.Point(184, 16);
			button3.Size = new System.Drawing.Size(24, 24);
			button3.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			button3.Click += new System.EventHandler(button3_Click);
			Customer.Font = new System.Drawing.Font("Arial", 8F, System.Drawing.FontStyle.Bold);
			Customer.Location = new System.Drawing.Point(16, 40);
			Customer.Size = new System.Drawing.Size(160, 16);
			line.Location = new System.Drawing.Point(0, 56);
			line.Size = new System.Drawing.Size(2000, 2);
			Reason.Items.Add("Επίσκεψη επί τόπου");
			Reason.Items.Add("Τιμολόγιο");
			Reason.Items.Add("Απόδειξη");
			Reason.Items.Add("Άλλο");
			Reason.Location = new System.Drawing.Point(8, 64);
			Reason.Size = new System.Drawing.Size(208, 21);
			panel1.Controls.Add(Cancel);
			panel1.Controls.Add(OK);
			panel1.Controls.Add(tm1);
			panel1.Controls.Add(Comment);
			panel1.Controls.Add(label3);
			panel1.Controls.Add(dt1);
			panel1.Controls.Add(label1);
			panel1.Location = new System.Drawing.Point(8, 88);
			panel1.Size = new System.Drawing.Size(208, 104);
			Cancel.BackColor = System.Drawing.SystemColors.Control;
			Cancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			Cancel.Image = ((System.Drawing.Image)(resources.GetObject("Cancel.Image")));
			Cancel.Location = new System.Drawing.Point(136, 80);
			Cancel.Size = new System.Drawing.Size(72, 24);
			Cancel.Text = "Άκυρο";
			Cancel.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			Cancel.Click += new System.EventHandler(Cancel_Click);
			OK.BackColor = System.Drawing.SystemColors.Control;
			OK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			OK.Image = ((System.Drawing.Image)(resources.GetObject("OK.Image")));
			OK.Location = new System.Drawing.Point(0, 80);
			OK.Size = new System.Drawing.Size(72, 24);
			OK.Text = "Εντάξει";
			OK.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			OK.Click += new System.EventHandler(OK_Click);
			tm1.CustomFormat = "";
			tm1.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			tm1.Location = new System.Drawing.Point(136, 16);
			tm1.ShowUpDown = true;
			tm1.Size = new System.Drawing.Size(72, 20);
			tm1.Value = new System.DateTime(2006, 5, 10, 10, 0, 0, 0);
			Comment.AcceptsTab = true;
			Comment.Location = new System.Drawing.Point(0, 56);
			Comment.MaxLength = 50;
			Comment.Size = new System.Drawing.Size(208, 20);
			Comment.Text = "";
			label3.Location = new System.Drawing.Point(0, 40);
			label3.Size = new System.Drawing.Size(100, 16);
			label3.Text = "Σχόλιο";
			dt1.CustomFormat = "d-M-yyyy";
			dt1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			dt1.Location = new System.Drawing.Point(0, 16);
			dt1.Size = new System.Drawing.Size(128, 20);
			dt1.Value = new System.DateTime(2006, 3, 17, 9, 0, 0, 0);
			label1.Size = new System.Drawing.Size(112, 16);
			label1.Text = "Ημερομηνία - ώρα";
			Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			Header.Size = new System.Drawing.Size(160, 16);
			Header.Text = "Επιλογή πελάτη";
			BackColor = System.Drawing.SystemColors.Window;
			ClientSize = new System.Drawing.Size(234, 232);
			Controls.Add(Header);
			Controls.Add(panel1);
			Controls.Add(Reason);
			Controls.Add(line);
			Controls.Add(Customer);
			Controls.Add(button3);
			Controls.Add(Login);
			Controls.Add(label2);
			Text = "Εγγραφή στο πλάνο";
			Resize += new System.EventHandler(InsPlanOrVisit_Resize);
			Closing += new System.ComponentModel.CancelEventHandler(InsPlan_Closing);
		}
		#endregion
		#region IIncaBox Members
		/// <summary>
		/// Prepares the form and the shared toolbar for display.
		/// </summary>
		public void IncaInit() {
			var main = FormHelper.MainForm; 
			Reason.SelectedIndex = 0;
			if (IsPlan) {
				// Plans have no reason, so the panel moves up into the combo's place.
				panel1.Top = Reason.Top;
				Reason.Visible = false;
			}
			dt1.CustomFormat = "dd-MM-yyyy";
			tm1.CustomFormat = "HH:mm";
			dt1.Format = tm1.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			tm1.ShowUpDown = true;
			Cancel.ImageAlign = OK.ImageAlign = ContentAlignment2.MiddleLeft;
			Cancel.TextAlign = OK.TextAlign = ContentAlignment2.MiddleRight;

			// The saved state is restored by PopState in InsPlan_Closing. Every path out of this
			// form closes it, so the main toolbar gets its handlers back.
			BTool.PushState();
			BTool.ClearAllHandlers();
			// A preset login can't be edited or browsed. Setting Text triggers CustomerChanged,
			// which looks up the customer.
			if (init_login == null) Login.Text = string.Empty;
			else {
				Login.Text = init_login;
				Login.Enabled = false;
				button3.Visible = false;
			}
				
			BTool bt;
			bt = main[BToolType.Red];
			bt.Handler = new EventHandler(Cancel_Click);
			bt.Enabled = true;
			bt = main[BToolType.Green];
			bt.Handler = new EventHandler(OK_Click);
			// Runs even when Text didn't change, so OK starts disabled until a customer is found.
			UpdateButtons();

			this.Focus();
		}

		public void ShowBox() {
			line.Width = 200;
			FormHelper.ShowLikeBox(FormHelper.MainForm, this);
		}
		#endregion

		#region OnEvents
		protected virtual void OnBoxClosing(EventArgs e) {
			if(BoxClosing != null) BoxClosing(this, e);
		}
		protected virtual void OnSuccess(EventArgs e) {
			if(Success != null) Success(this, e);
		}
		#endregion

		private void InsPlan_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
			BTool.PopState();
			if(IsPlan) {
				if(iFunc.TryImmediateSendPlan) FormHelper.MainForm.SendUnsentPlan();
			} else {
				if(iFunc.TryImmediateSendVisits) FormHelper.MainForm.SendUnsentVisits();
			}
			OnBoxClosing(EventArgs.Empty);
			System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
		}
		private void OK_Click(object sender, System.EventArgs e) {
			try {
				var cm = IsPlan ? FormHelper.MainForm.Sql.InsertToPlanCommand : FormHelper.MainForm.Sql.NewVisitCmd;
				var pc = cm.Parameters;
				if (IsPlan) {
					pc["PLANDATE"].Value = dt1.Value.Date;
					var ts = tm1.Value.TimeOfDay;
					// Stored as an HHMMSS-style integer with zero seconds: 14:30 becomes 143000.
					pc["PLANTIME"].Value = ts.Hours * 10000 + ts.Minutes * 100;
					pc["LOGIN"].Value = Login.Text;
					pc["PLACE"].Value = Comment.Text;
				} else {
					pc["LOGIN"].Value = Login.Text;
					pc["VISDAYTIME"].Value = dt1.Value.Date + tm1.Value.TimeOfDay;
					// Offsets the combo index by 1000, so the second item is stored as 1001.
					pc["REASON"].Value = Reason.SelectedIndex + 1000;
					pc["COMMENT"].Value = Comment.Text;
				}
				pc["LASTUPDATE"].Value = DateTime.Now;
				var i = cm.ExecuteNonQuery();
				// Closes first, so the Closing handler (toolbar restore, optional send,
				// BoxClosing) runs before Success. On an exception the message is shown and the
				// form stays open.
				Cancel.PerformClick();
				if (i > 0) OnSuccess(EventArgs.Empty);
			} catch(Exception ex) {
				iFunc.ExcMessage( ex );
			}
		}
		private void Cancel_Click(object sender, System.EventArgs e) {
			this.Close();
		}
		/// <summary>
		/// prev_cust holds the last text looked up, so unchanged text isn't queried again. Clearing
		/// the text resets the selection and the cache.
		/// </summary>
		private void CustomerChanged(object sender, System.EventArgs e) {
			var b = sender as TextBox;
			string s = string.Empty;
			if (b != null) s = b.Text.Trim();
			if (s.Length == 0) {
				bIsCustomerSelected = false;
				Customer.Text = string.Empty;
				prev_cust = null;
			} else if (s != prev_cust) {
				string r = FormHelper.SelectCustomer(FormHelper.MainForm, s, false);
				bIsCustomerSelected = (r != null);
				if (bIsCustomerSelected) Customer.Text = r;
				else Customer.Text = string.Empty;
				prev_cust = s;
			}
			UpdateButtons();
		}
		private void button3_Click(object sender, System.EventArgs e) {
			FormHelper.MainForm.LoadSCust(Login);
		}
		/// <summary>
		/// Keeps the form's OK button and the main green tool in step.
		/// </summary>
		private void UpdateButtons() { OK.Enabled = FormHelper.MainForm[BToolType.Green].Enabled = bIsCustomerSelected; }
		/// <summary>
		/// Lays controls out against the main form's width, with Reason.Left as the margin on both
		/// sides. For a width of 240 and a margin of 8, Reason and the panel become 224 wide.
		/// </summary>
		private void InsPlanOrVisit_Resize(object sender, System.EventArgs e) {
			if(FormHelper.MainForm == null) return;
			var left = Reason.Left;
			var right = FormHelper.MainForm.AbsWidth - left;
			button3.Left = right - button3.Width;
			Login.Width = button3.Left - left - Login.Left;
			Reason.Width = panel1.Width = FormHelper.MainForm.AbsWidth - (left << 1);
			int panelWidth = panel1.Width;
			tm1.Left = panelWidth - tm1.Width;
			dt1.Width = tm1.Left - left - dt1.Left;
			Comment.Width = panelWidth;
			Cancel.Left = panelWidth - Cancel.Width;
		}
		/// <summary>
		/// Becomes true only when SelectCustomer returns a name.
		/// </summary>
		bool bIsCustomerSelected = false;
		private string prev_cust;
		private string init_login;
	}
}
