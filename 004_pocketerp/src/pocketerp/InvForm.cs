/*
 * Records stock counts: the user enters an item code or barcode and then a quantity, and each
 * entry is inserted into ISHOP_TRANSACT under the count number FTranID with SENT 0. IncaInit
 * installs the toolbar handlers and calls FindCount, which picks that number. FindItem resolves
 * the typed code into icode and iunit. Code_TextChanged clears icode so that an edited code is
 * looked up again, and Store_Click inserts through a command that is built on first use.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using com.bratanix;
using com.bratanix.IncaControls;

namespace pocketerp
{
	/// <summary>
	/// Απογραφή
	/// </summary>
	public class InvForm : System.Windows.Forms.Form, IIncaForm
	{
		private FormHelper fh;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		internal IncaTextBox2 Code;
		internal IncaTextBox2 Quantity;
		internal System.Windows.Forms.Label ItemInfo;
		internal System.Windows.Forms.Label LastMsg;
		internal OpenNETCF.Windows.Forms.Button2 Store;
		internal OpenNETCF.Windows.Forms.Button2 Items;
		internal OpenNETCF.Windows.Forms.Button2 Prev;
		private SqlCeCommand inscmd;
		private string icode, iunit;
		/// <summary>
		/// Filled in when an item is found and the box is empty, and used for the item stored first
		/// when a barcode lands in the quantity box.
		/// </summary>
		private const string qua_on_enter = "1";
		/// <summary>
		/// Η τρέχουσα απογραφή: του πωλητή με ανεπίδοτες εγγραφές, αλλιώς νέα
		/// </summary>
		internal int FTranID;

		public InvForm()
		{
			InitializeComponent();
			fh = new FormHelper(this);
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.Code = new IncaTextBox2();
			this.Quantity = new IncaTextBox2();
			this.ItemInfo = new System.Windows.Forms.Label();
			this.LastMsg = new System.Windows.Forms.Label();
			this.Store = new OpenNETCF.Windows.Forms.Button2();
			this.Items = new OpenNETCF.Windows.Forms.Button2();
			this.Prev = new OpenNETCF.Windows.Forms.Button2();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Size = new System.Drawing.Size(224, 20);
			this.label1.Text = "Απογραφή";
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 36);
			this.label2.Size = new System.Drawing.Size(64, 20);
			this.label2.Text = "Κωδικός";
			// 
			// Code
			// 
			this.Code.Location = new System.Drawing.Point(72, 36);
			this.Code.MaxLength = 40;
			this.Code.Name = "Code";
			this.Code.Size = new System.Drawing.Size(152, 20);
			this.Code.TabIndex = 0;
			this.Code.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Code_KeyPress);
			this.Code.TextChanged += new System.EventHandler(this.Code_TextChanged);
			// 
			// ItemInfo
			// 
			this.ItemInfo.Location = new System.Drawing.Point(8, 60);
			this.ItemInfo.Size = new System.Drawing.Size(224, 32);
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 96);
			this.label3.Size = new System.Drawing.Size(64, 20);
			this.label3.Text = "Ποσότητα";
			// 
			// Quantity
			// 
			this.Quantity.InputStyle = IncaTextBoxInputStyle.Numeric;
			this.Quantity.Location = new System.Drawing.Point(72, 96);
			this.Quantity.MaxLength = 40;
			this.Quantity.Name = "Quantity";
			this.Quantity.Size = new System.Drawing.Size(72, 20);
			this.Quantity.TabIndex = 1;
			this.Quantity.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Quantity_KeyPress);
			// 
			// Store
			// 
			this.Store.Location = new System.Drawing.Point(152, 94);
			this.Store.Name = "Store";
			this.Store.Size = new System.Drawing.Size(72, 24);
			this.Store.TabIndex = 2;
			this.Store.Text = "Καταχώριση";
			this.Store.Click += new System.EventHandler(this.Store_Click);
			// 
			// LastMsg
			// 
			this.LastMsg.Location = new System.Drawing.Point(8, 124);
			this.LastMsg.Size = new System.Drawing.Size(224, 32);
			// 
			// Items
			// 
			this.Items.Location = new System.Drawing.Point(144, 164);
			this.Items.Name = "Items";
			this.Items.Size = new System.Drawing.Size(72, 24);
			this.Items.TabIndex = 3;
			this.Items.Text = "Είδη";
			this.Items.Click += new System.EventHandler(this.Items_Click);
			// 
			// Prev
			// 
			this.Prev.Location = new System.Drawing.Point(32, 164);
			this.Prev.Name = "Prev";
			this.Prev.Size = new System.Drawing.Size(72, 24);
			this.Prev.TabIndex = 4;
			this.Prev.Text = "Τέλος";
			this.Prev.Click += new System.EventHandler(this.Prev_Click);
			// 
			// InvForm
			// 
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.Prev);
			this.Controls.Add(this.Items);
			this.Controls.Add(this.LastMsg);
			this.Controls.Add(this.Store);
			this.Controls.Add(this.Quantity);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.ItemInfo);
			this.Controls.Add(this.Code);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Name = "InvForm";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.InvForm_Closing);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Η απογραφή συνεχίζεται όσο έχει ανεπίδοτες εγγραφές· μετά την αποστολή ξεκινά νέα
		/// </summary>
		private void FindCount()
		{
			Form1 mf = FormHelper.MainForm;
			// The highest count comes first and, within it, SENT ascending, so an unsent row comes
			// first if there is one. Rows (5,1) and (5,0) give 5, only (5,1) gives 6, and no rows
			// give 1.
			SqlCeCommand cmd = new SqlCeCommand("SELECT FTRANID, SENT FROM ISHOP_TRANSACT WHERE AGENTID=? AND ULOGIN=? ORDER BY FTRANID DESC, SENT", iFunc.DB);
			cmd.Parameters.Add("AGENTID", mf.AgentID);
			cmd.Parameters.Add("ULOGIN", mf.ReselID.ToString());
			FTranID = 1;
			SqlCeDataReader r = cmd.ExecuteReader();
			if (r.Read())
				FTranID = Convert.ToInt32(r["FTRANID"]) + (Convert.ToInt32(r["SENT"]) == 0 ? 0 : 1);
			r.Close();
			label1.Text = string.Format("Απογραφή {0}", FTranID);
		}

		/// <summary>
		/// Βρίσκει το είδος από κωδικό ή barcode· ανύπαρκτος κωδικός κατά NonExistentCodes
		/// </summary>
		private bool FindItem()
		{
			string s = Code.Text.Trim();
			icode = null;
			ItemInfo.Text = string.Empty;
			if (s.Length == 0)
				return false;
			// The shared item command matches either column, so the same text is bound to CODE and
			// BARCODE; only the first row is read.
			SqlCeCommand cmd = FormHelper.MainForm.Sql.InvCmd;
			cmd.Parameters["CODE"].Value = s;
			cmd.Parameters["BARCODE"].Value = s;
			SqlCeDataReader r = cmd.ExecuteReader(CommandBehavior.SingleRow);
			if (r.Read())
			{
				icode = iFunc.Str(r, "CODE");
				iunit = iFunc.Str(r, "UNIT");
				ItemInfo.Text = string.Format("{0} {1}\r\n{2}", icode, iunit, iFunc.Str(r, "NAME"));
			}
			r.Close();
			if (icode == null)
			{
				// An unknown code is kept as typed only when NonExistentCodes is nonzero and the
				// code fits the 20 characters of the ICODE insert parameter.
				if (iFunc.NonExistentCodes == 0 || s.Length > 20)
				{
					fh.ShowMsg("Ο κωδικός δεν υπάρχει!", Text);
					Code.Focus();
					Code.SelectAll();
					return false;
				}
				icode = s;
				iunit = string.Empty;
				ItemInfo.Text = "Ανύπαρκτος κωδικός";
			}
			if (Quantity.Text.Trim().Length == 0)
				Quantity.Text = qua_on_enter;
			Quantity.Focus();
			Quantity.SelectAll();
			return true;
		}

		private void Code_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				FindItem();
			}
		}

		/// <summary>
		/// Any edit forgets the found item, so Store_Click looks the code up again instead of
		/// storing the previous one.
		/// </summary>
		private void Code_TextChanged(object sender, EventArgs e)
		{
			icode = null;
		}

		private void Quantity_KeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == '\r')
			{
				e.Handled = true;
				Store_Click(Store, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Καταχωρεί την ποσότητα του είδους στην τρέχουσα απογραφή
		/// </summary>
		private void Store_Click(object sender, EventArgs e)
		{
			if (icode == null && !FindItem())
				return;
			string qs = Quantity.Text.Trim();
			int q = 0;
			// An empty box leaves q at 0, which leads to the request for a quantity below. Text
			// that does not parse as an int becomes -1.
			if (qs.Length != 0 && !int.TryParse(qs, out q))
				q = -1;
			// Example: code A1 is found and the quantity text 5201234567890 overflows int, so q is
			// -1. The quantity is reset to 1 and the recursive call stores A1 with 1 and clears
			// the fields. The scanned text is then put in Code and looked up.
			if (iFunc.BarcodeQua && (q < 0 || q > 99999))
			{
				// barcode στην ποσότητα: το είδος με την αρχική ποσότητα, και το νέο είδος
				Quantity.Text = qua_on_enter;
				Store_Click(sender, e);
				Code.Text = qs;
				FindItem();
				return;
			}
			if (q <= 0)
			{
				fh.ShowMsg("Δώστε ποσότητα!", Text);
				Quantity.Focus();
				Quantity.SelectAll();
				return;
			}
			Form1 mf = FormHelper.MainForm;
			// AGENTID, FTRANID and ULOGIN are bound once, when the command is built, so every
			// later entry on this form goes to the count number held at that moment.
			if (inscmd == null)
			{
				inscmd = new SqlCeCommand("INSERT INTO ISHOP_TRANSACT (AGENTID,FTRANID,ULOGIN,ICODE,IUNIT,IQUA,SENT) VALUES (?,?,?,?,?,?,0)", iFunc.DB);
				SqlCeParameterCollection p = inscmd.Parameters;
				p.Add("AGENTID", mf.AgentID);
				p.Add("FTRANID", FTranID);
				p.Add("ULOGIN", mf.ReselID.ToString());
				p.Add("ICODE", SqlDbType.NVarChar, 20);
				p.Add("IUNIT", SqlDbType.NVarChar, 10);
				p.Add("IQUA", SqlDbType.Int);
			}
			inscmd.Parameters["ICODE"].Value = icode;
			inscmd.Parameters["IUNIT"].Value = iunit;
			inscmd.Parameters["IQUA"].Value = q;
			try
			{
				inscmd.ExecuteNonQuery();
				LastMsg.Text = string.Format("{0}: {1} {2}", icode, q, iunit);
				icode = null;
				Code.Text = Quantity.Text = ItemInfo.Text = string.Empty;
				Code.Focus();
			}
			catch (Exception ex)
			{
				iFunc.ExcMessage(ex);
			}
		}

		private void Items_Click(object sender, EventArgs e)
		{
			FormHelper.ShowForm(new ScannedItems(FTranID));
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void InvForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			BTool.PopState();
		}

		public void IncaInit()
		{
			Form1 mf = FormHelper.MainForm;
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool t = mf[BToolType.Cancel];
			t.Handler = new EventHandler(Prev_Click);
			t.Enabled = true;
			t = mf[BToolType.OK];
			t.Handler = new EventHandler(Store_Click);
			t.Enabled = true;
			t = mf[BToolType.Mat];
			t.Handler = new EventHandler(Items_Click);
			t.Enabled = true;
			FindCount();
			Code.Focus();
		}
	}
}
