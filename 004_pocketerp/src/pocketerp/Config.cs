/*
 * Shows and edits settings in a two-column grid, with a single editor above it that writes into
 * the selected row. What is edited depends on Case. Case 2 lists the tables in Tables with their
 * last-update dates, edited with a date picker and saved through iFunc.UpdateTimes. Every other
 * case splits the parameters in Params into four DataTables, fills them from config.txt, shows the
 * group Case selects, and on save rewrites config.txt from all four groups. The form takes over
 * the main form's Back and Save toolbar buttons while open and gives them back on closing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using System.IO;

using OpenNETCF.Windows.Forms;

using com.bratanix;
using com.bratanix.IncaControls;


namespace pocketerp
{
	public class Config : System.Windows.Forms.Form, IIncaForm
	{
		private System.Windows.Forms.DataGridTableStyle TblStyle1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn1;
		private System.Windows.Forms.DataGrid dg1;
		private System.Windows.Forms.DataGridTextBoxColumn dataGridTextBoxColumn2;
		private OpenNETCF.Windows.Forms.Button2 OK;
		private OpenNETCF.Windows.Forms.Button2 button1;
		private FormHelper fh;
		private Label label1;
		private IncaTextBox2 PValue;
		private OpenNETCF.Windows.Forms.Button2 buttonEx1;
		private MenuItem Sender;
		private DateTimePicker PValueDate;
		private CheckBox All;
		/// <summary>
		/// Chooses the mode: 2 is table dates; 1, 3 and 4 show dt1, dt2 and dt3; any other value
		/// shows dt4.
		/// </summary>
		private int Case;
		/// <summary>
		/// In Case 2 these names serve as both the key (PNAME) and the caption (PDISP) of each row.
		/// </summary>
		string[] Tables = new string[]
			{
				"AGENTS", "AGENT_MAIN", "RESELPREF", "MENUREP", "ISHOP_MBR", "ISHOP_MBR_PROP", "ISHOP_TPLAN", "ISHOP_DELIVERY",  "ISHOP_CTG", 
				"ISHOP_ITEM", "ISHOP_SUBITEM", "ISHOP_PRICING", "ISSUEDOC", "RESELDOC", "ISHOP_S81", "S8000", "G1100", "D3200", "ISHOP_CPRICE", 
				"ISHOP_DISCOUNT", "ISHOP_QUAPOLICY", "ISHOP_CGDISC", "ISHOP_CUVISIT"
			};
		/// <summary>
		/// Captions are matched to Params and Types by index, so all three arrays must stay in
		/// step; each currently holds 41 entries.
		/// </summary>
		string[] DispPrm = new string[]
			{
				"Κεντρικός Η/Υ", "Εναλλακτική IP διεύθυνση", "Διαδρομή βάσης", "ΕΑΦΔΣΣ", "Διαδρομή αντιγράφων ασφαλείας", "Κωδικοί σχεδίων εκτυπώσεων",
				"Σχέδιο τιμολογίων", "Σχέδιο αποδείξεων", "Θύρα εκτύπωσης", "Αυτόματη αποστολή", "Αυτόματο backorder", "Χρήση LPT", "Οικονομικά στοιχεία Megatron", 
				"Μηδενική ποσότητα επιτρέπεται", "Αυτόματο πληκτρολόγιο", "Συμπίεση συγχρονισμών", "Πλήθος εγγραφών συγχρονισμών", "Ημέρες συγχρονισμού καρτελλών", 
				"Χειροκίνητη ενημέρωση βασικών αρχείων", "Αυτόματη αποστολή πλάνου", "Αυτόματη αποστολή επισκέψεων", "Μη αυτόματη δημιουργία επισκέψεων", 
				"Εκτύπωση δελτίου παραγγελίας", "Δεκτό barcode στην ποσότητα", "Αυτόματη είσοδος", "Όνομα χρήστη", "Κωδικός χρήστη", "Προτεινόμενο έντυπο", 
				"Προτεινόμενη σειρά", "Χρήση PocketHTMLPrint", "Άδεια PocketHTMLPrint", "Καθυστέρηση εκτύπωσης", "Ανύπαρκτοι κωδικοί στην απογραφή", 
				"Μέγιστος αριθμός ειδών στο καλάθι", "Σχέδιο κατάστασης πωλήσεων", "Σχέδιο κατάστασης αποθεμάτων", "Δεκαδικά αξιών", 
				"Χρόνος επικοινωνίας (σε δευτερόλεπτα)", "Μήνας αρχής χρήσης", 
				"Εμφάνιση υπόβαθρου", "RESERVED-Cishop"
			};
		string[] Params = new string[]
			{
				"RemoteDB", "AlternateDB", "DBPath", "Eafdss", "BackupPath", "FlexCodes", "InvoiceFlex",
				"ReceiptFlex", "PrinterSerial", "TryImmediateSend", "AutoBackorder", "UseLPT", "MegatronEcon", "AllowZeroQua", "AutoKeyboard", 
				"Gzip", "RecordChunk", "MinKartDays", "ManualUpdateBasicFiles", "TryImmediateSendPlan", 
				"TryImmediateSendVisits", "NoAutoVisits", "OrderPrinting", "BarcodeQua", "AutoEntry", "UserName", "UserPassword", "ProposedDocID", "ProposedSeq", 
				"PocketHTMLPrint", "PocketHTMLPrintLicense", "InitPrintDelay", "NonExistentCodes", "MaxItemLines", "SalesReportFlex", 
				"StockReportFlex", "PriceDec", "TimeoutPeriod", "FiscalStart", "ShowBackground", "Cishop"
			};
		/// <summary>
		/// A 0 gives free-text input in the editor; any other value gives NumericDecimal input.
		/// </summary>
		int[] Types = new int[]
			{
				0, 0, 0, 0, 0,	0, 0,
				0, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 1, 1, 1, 1, 1, 1,
				1, 1, 0, 0, 1, 0, 1, 0, 
				1, 1, 1, 0, 0, 1,	
				1, 1, 1, 1
			};

		/// <summary>
		/// Indexes into Params that select the group: Idx2 goes to dt2, Idx3 to dt3 and Idx4 to
		/// dt4, checked in that order; indexes in none of them, such as 0 or 12, go to dt1.
		/// </summary>
		int[] Idx2 = new int[] { 9, 10, 13, 19, 20, 21, 22, 24, 25, 26, 27, 28, 33, 36, 39 };
		int[] Idx3 = new int[] { 5, 6, 7, 8, 11, 29, 30, 31, 34, 35 };
		int[] Idx4 = new int[] { 15, 16, 17, 18, 37, 40 };

		/// <summary>
		/// In Case 2 only dt1 is created and the other three stay null.
		/// </summary>
		DataTable dt1 = null;
		DataTable dt2 = null;
		DataTable dt3 = null;
		DataTable dt4 = null;

		/// <summary>
		/// Grid row whose value is loaded into the editor; -1 means none, so the next cell change
		/// loads a row without writing anything back.
		/// </summary>
		int RowEdit = -1;

		public Config(MenuItem sender, int @case)
		{
			InitializeComponent();
			Sender = sender;
			Case = @case;
			fh = new FormHelper(this);
		}

		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Config));
			this.dg1 = new System.Windows.Forms.DataGrid();
			this.TblStyle1 = new System.Windows.Forms.DataGridTableStyle();
			this.dataGridTextBoxColumn1 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.dataGridTextBoxColumn2 = new System.Windows.Forms.DataGridTextBoxColumn();
			this.OK = new OpenNETCF.Windows.Forms.Button2();
			this.button1 = new OpenNETCF.Windows.Forms.Button2();
			this.label1 = new System.Windows.Forms.Label();
			this.PValue = new com.bratanix.IncaControls.IncaTextBox2();
			this.buttonEx1 = new OpenNETCF.Windows.Forms.Button2();
			this.PValueDate = new System.Windows.Forms.DateTimePicker();
			this.All = new System.Windows.Forms.CheckBox();
			// 
			// dg1
			// 
			this.dg1.Location = new System.Drawing.Point(8, 56);
			this.dg1.Size = new System.Drawing.Size(216, 152);
			this.dg1.TableStyles.Add(this.TblStyle1);
			this.dg1.CurrentCellChanged += new System.EventHandler(this.dg1_CurrentCellChanged);
			// 
			// TblStyle1
			// 
			this.TblStyle1.GridColumnStyles.Add(this.dataGridTextBoxColumn1);
			this.TblStyle1.GridColumnStyles.Add(this.dataGridTextBoxColumn2);
			this.TblStyle1.MappingName = "Table";
			// 
			// dataGridTextBoxColumn1
			// 
			this.dataGridTextBoxColumn1.HeaderText = "Παράμετρος";
			this.dataGridTextBoxColumn1.MappingName = "PDISP";
			this.dataGridTextBoxColumn1.NullText = "(null)";
			// 
			// dataGridTextBoxColumn2
			// 
			this.dataGridTextBoxColumn2.HeaderText = "Αξία";
			this.dataGridTextBoxColumn2.MappingName = "PVALUE";
			this.dataGridTextBoxColumn2.NullText = "(null)";
			// 
			// OK
			// 
			this.OK.BackColor = System.Drawing.SystemColors.Control;
			this.OK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.OK.Image = ((System.Drawing.Image)(resources.GetObject("OK.Image")));
			this.OK.Location = new System.Drawing.Point(128, 216);
			this.OK.Size = new System.Drawing.Size(96, 23);
			this.OK.Text = "Αποθήκευση";
			this.OK.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.Control;
			this.button1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
			this.button1.Location = new System.Drawing.Point(8, 216);
			this.button1.Size = new System.Drawing.Size(96, 23);
			this.button1.Text = "Πίσω";
			this.button1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(56, 16);
			this.label1.Text = "Νέα αξία";
			// 
			// PValue
			// 
			this.PValue.AcceptsTab = true;
			this.PValue.Location = new System.Drawing.Point(72, 8);
			this.PValue.Size = new System.Drawing.Size(112, 20);
			this.PValue.Text = "";
			// 
			// buttonEx1
			// 
			this.buttonEx1.BackColor = System.Drawing.SystemColors.Control;
			this.buttonEx1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.buttonEx1.Location = new System.Drawing.Point(192, 8);
			this.buttonEx1.Size = new System.Drawing.Size(32, 20);
			this.buttonEx1.Text = "OK";
			this.buttonEx1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.buttonEx1.Click += new System.EventHandler(this.buttonEx1_Click);
			// 
			// PValueDate
			// 
			this.PValueDate.CustomFormat = "";
			this.PValueDate.Format = System.Windows.Forms.DateTimePickerFormat.Long;
			this.PValueDate.Location = new System.Drawing.Point(24, 248);
			this.PValueDate.Visible = false;
			// 
			// All
			// 
			this.All.Location = new System.Drawing.Point(8, 32);
			this.All.Size = new System.Drawing.Size(216, 20);
			this.All.Text = "Εφαρμογή σε όλα τα αρχεία";
			// 
			// Config
			// 
			this.ClientSize = new System.Drawing.Size(234, 280);
			this.Controls.Add(this.All);
			this.Controls.Add(this.PValueDate);
			this.Controls.Add(this.buttonEx1);
			this.Controls.Add(this.PValue);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.dg1);
			this.Text = "Config";
			this.Resize += new System.EventHandler(this.Config_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.Config_Closing);
			this.Load += new System.EventHandler(this.Config_Load);

		}

		private void Config_Load(object sender, System.EventArgs e)
		{
			if (Case != 2)
			{
				// When the checkbox is hidden, the grid grows upward into its space: 152 + (56 -
				// 32) = 176 high, starting at 32.
				dg1.Height += dg1.Top - All.Top;
				dg1.Top = All.Top;
			}
			All.Visible = Case == 2;
			TblStyle1.GridColumnStyles[0].Width = TblStyle1.GridColumnStyles[1].Width = dg1.ClientRectangle.Width / 2;
			GetData();
		}
		private void GetData()
		{
			int i, j;
			string never = iFunc.NEVER.ToString("dd-MM-yyyy");
			// Creates one table in Case 2 and four otherwise.
			for (i = 0; i < (Case == 2 ? 1 : 4); i++)
			{
				DataTable dt;
				DataColumn k;
				// The table must be named "Table" so that TblStyle1, whose MappingName is "Table",
				// applies to it.
				dt = new DataTable("Table");
				k = new DataColumn("PDISP", typeof(string));
				k.ReadOnly = true;
				k.Unique = true;
				dt.Columns.Add(k);
				k = new DataColumn("PNAME", typeof(string));
				k.ReadOnly = true;
				k.Unique = true;
				dt.Columns.Add(k);
				dt.Columns.Add(new DataColumn("PVALUE", typeof(string)));
				dt.Columns.Add(new DataColumn("PTYPE", typeof(int)));
				if (i == 0) { dt1 = dt; } else if (i == 1) { dt2 = dt; } else if (i == 2) { dt3 = dt; } else { dt4 = dt; }
			}
			// One buffer serves every row, since Rows.Add copies the values into a new row.
			object[] Row = new object[dt1.Columns.Count];
			DataView dv;
			if ((Case == 1) || (Case == 2)) dv = dt1.DefaultView;
			else if (Case == 3) dv = dt2.DefaultView;
			else if (Case == 4) dv = dt3.DefaultView;
			else dv = dt4.DefaultView;
			int n = 0;
			int group = 0;
			string[] names = null;
			string[] captions = null;
			if (Case == 2)
			{
				names = Tables;
				captions = Tables;
				n = Tables.Length;
			}
			else
			{
				names = Params;
				captions = DispPrm;
				n = Params.Length;
			}
			for (i = 0; i < n; i++)
			{
				Row[0] = captions[i];
				Row[1] = names[i];
				if (Case == 2)
				{
					Row[2] = never;
					Row[3] = 2;
					dt1.Rows.Add(Row);
				}
				else
				{
					// Starting with an empty string rather than DBNull lets the later string casts
					// of PVALUE succeed for keys missing from config.txt.
					Row[2] = String.Empty;
					Row[3] = Types[i];
					// For example, index 9 is in Idx2 and goes to dt2, and index 15 is in Idx4 and
					// goes to dt4.
					group = 0;
					for (j = 0; j < Idx2.Length; j++)
						if (i == Idx2[j])
						{
							group = 1;
							break;
						}
					if (group == 0)
					{
						for (j = 0; j < Idx3.Length; j++)
							if (i == Idx3[j])
							{
								group = 2;
								break;
							}
					}
					if (group == 0)
					{
						for (j = 0; j < Idx4.Length; j++)
							if (i == Idx4[j])
							{
								group = 3;
								break;
							}
					}
					if (group == 1) dt2.Rows.Add(Row);
					else if (group == 2) dt3.Rows.Add(Row);
					else if (group == 3) dt4.Rows.Add(Row);
					else dt1.Rows.Add(Row);
				}
			}

			if (Case == 2)
			{
				foreach (String S in Tables)
				{
					foreach (DataRow row in dt1.Rows)
					{
						if (S != (string)row["PNAME"])
						{
							continue;
						}

						// Replaces the placeholder date with the stored last-update date for this
						// table and agent.
						row["PVALUE"] = iFunc.GetLastUpdDate(S, FormHelper.MainForm.AgentID).ToString("dd-MM-yyyy");
						break;
					}
				}
			}
			else
			{
				StreamReader sr = new StreamReader(iFunc.AppPath + "config.txt");
				string S2;
				while ((S2 = sr.ReadLine()) != null)
				{
					S2 = S2.Trim();
					// Splits at the first '=' only, so "a=b=c" gives the name "a" and the value
					// "b=c"; lines without '=' are skipped.
					string[] parts = S2.Split("=".ToCharArray(), 2);
					if (parts.Length < 2) continue;
					string PName = parts[0].Trim();
					string PValue = parts[1].Trim();
					// A name is looked for in all four tables, and names matching no row are
					// ignored; if a name repeats in the file, its last line wins.
					for (i = 0; i < 4; i++)
					{
						DataTable dt;
						if (i == 0) { dt = dt1; }
						else if (i == 1) { dt = dt2; }
						else if (i == 2) { dt = dt3; }
						else { dt = dt4; }
						foreach (DataRow row in dt.Rows)
						{
							if (PName != (string)row["PNAME"]) continue;
							row["PVALUE"] = PValue;
							break;
						}
					}
				}
				sr.Close();
			}
			dg1.DataSource = dv;
		}
		public void IncaInit()
		{
			Form1 MainForm = FormHelper.MainForm;
			button1.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			OK.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			OK.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleRight;

			// Saves the toolbar state so that Config_Closing can restore it with PopState.
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool btB = MainForm[BToolType.Back];
			btB.Handler = new EventHandler(button1_Click);
			btB.Enabled = true;
			btB = MainForm[BToolType.Save];
			btB.Handler = new EventHandler(OK_Click);
			btB.Enabled = true;

			// The date picker sits exactly over the text box, and only the one that Case needs is
			// visible.
			PValueDate.Location = PValue.Location;
			PValueDate.Size = PValue.Size;
			PValue.Visible = (Case != 2);
			PValueDate.Visible = (Case == 2);
			PValueDate.CustomFormat = "dd'-'MM'-'yyyy";
			PValueDate.Format = DateTimePickerFormat.Custom;
			iFunc.GetDataGridColumnWidths(dg1, "Config");
		}
		void button1_Click(object sender, EventArgs e)
		{
			Close();
			// Re-enables the menu item that opened this form.
			Sender.Enabled = true;
		}
		void OK_Click(object sender, EventArgs e)
		{
			String PName, PValue;
			DataView dv = dg1.DataSource as DataView;
			if (Case == 2)
			{
				foreach (DataRowView row in dv)
				{
					PName = (string)row["PNAME"];
					// Each row's date is saved separately; a failure in UpdateTimes is reported
					// and the loop goes on with the next table.
					DateTime PValueDate = DateTime.ParseExact((string)row["PVALUE"], "dd-MM-yyyy", null);
					try { iFunc.UpdateTimes(PName, FormHelper.MainForm.AgentID, PValueDate, null); }
					catch (Exception ex) { iFunc.ExcMessage(ex); continue; }
				}
			}
			else
			{
				// Overwrites config.txt from all four groups, not only the one shown, so only
				// names in Params are written back.
				StreamWriter sw = new StreamWriter(iFunc.AppPath + "config.txt", false);
				foreach (DataTable dt in new DataTable[] { dt1, dt2, dt3, dt4 })
				{
					dv = dt.DefaultView;
					foreach (DataRowView row in dv)
					{
						PName = (string)row["PNAME"];
						PValue = (string)row["PVALUE"];
						// Empty values are left out of the file, so they come back empty on the
						// next load.
						if ((PValue == null) || (PValue.Length == 0)) continue;
						sw.WriteLine("{0}={1}", PName, PValue);
					}
				}
				sw.Close();
				fh.ShowMsg("Για να ισχύσουν οι νέες ρυθμίσεις, επανεκκινήστε την εφαρμογή", FormHelper.MainForm.Text);
			}
			// Closes the form through the Back handler so the menu item is re-enabled as well.
			button1.PerformClick();
		}

		private void dg1_CurrentCellChanged(object sender, System.EventArgs e)
		{
			DataView dv = dg1.DataSource as DataView;
			int typ;
			// Before moving, the editor's current value is written into the row it was loaded
			// from.
			if (RowEdit >= 0)
			{
				if (Case == 2)
				{
					DataRowView row = dv[RowEdit];
					row["PVALUE"] = PValueDate.Value.Date.ToString("dd-MM-yyyy");
				}
				else
					dv[RowEdit]["PVALUE"] = PValue.Text.Trim();
				dg1.Refresh();
			}
			// Loads the new row into the editor only when the row changes; column 1 of the grid is
			// PVALUE.
			if (RowEdit != dg1.CurrentCell.RowNumber)
			{
				RowEdit = dg1.CurrentCell.RowNumber;
				if (Case == 2)
				{
					try
					{
						// If the cell does not parse as dd-MM-yyyy, the picker keeps its previous
						// date.
						PValueDate.Value = DateTime.ParseExact((string)dg1[RowEdit, 1], "dd-MM-yyyy", null);
						PValueDate.Focus();
					}
					catch
					{
					}

				}
				else
				{
					typ = (int)dv[RowEdit]["PTYPE"];
					if (typ == 0) PValue.InputStyle = IncaTextBoxInputStyle.Normal;
					else PValue.InputStyle = IncaTextBoxInputStyle.NumericDecimal;
					PValue.Text = ((string)dg1[RowEdit, 1]).Trim();
					PValue.Focus();
				}
			}
		}

		private void buttonEx1_Click(object sender, System.EventArgs e)
		{
			DataView dv = dg1.DataSource as DataView;
			switch (Case)
			{
				case 1:
				case 3:
				case 4:
				case 5:
					if (RowEdit >= 0)
						dv[RowEdit]["PVALUE"] = PValue.Text.Trim();
					break;
				case 2:
					string s = PValueDate.Value.ToString("dd-MM-yyyy");
					// With All checked, the picked date goes into every table row, not only the
					// selected one.
					if (All.Checked)
					{
						foreach (DataRowView row in dv)
							row["PVALUE"] = s;
					}
					else if (RowEdit >= 0)
						dv[RowEdit]["PVALUE"] = s;
					break;
			}
			// Clearing RowEdit keeps the next cell change from writing the editor back a second
			// time, and lets it reload even the same row.
			RowEdit = -1;
			dg1.Refresh();
		}

		private void Config_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Stores the column widths and hands the toolbar back to its previous state.
			iFunc.StoreDataGridColumnWidths(dg1, "Config");
			BTool.PopState();
		}

		private void Config_Resize(object sender, System.EventArgs e)
		{
			if (FormHelper.MainForm == null) return;
			int left, right, gap;
			left = dg1.Left;
			// The right margin mirrors the left one. For example, with a left of 8 and AbsWidth
			// 240, right is 232, buttonEx1.Left is 200, and PValue is 200 - 8 - 72 = 120 wide,
			// leaving an 8-pixel gap.
			right = FormHelper.MainForm.AbsWidth - left;
			gap = 4;
			buttonEx1.Left = right - buttonEx1.Width;
			PValue.Width = buttonEx1.Left - left - PValue.Left;
			PValueDate.Width = buttonEx1.Left - left - PValueDate.Left;
			dg1.Width = right - dg1.Left;
			OK.Left = right - OK.Width;
			// Both buttons are placed 4 pixels above the bottom, and the grid fills the height
			// down to 4 pixels above them.
			button1.Top = OK.Top = FormHelper.MainForm.AbsHeight - gap - button1.Height;
			dg1.Height = button1.Top - gap - dg1.Top;
		}
	}
}
