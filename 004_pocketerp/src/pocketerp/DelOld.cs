/*
 * Shows a dialog that deletes the current agent's rows dated up to a chosen day from up to six
 * local SQL CE tables, one table per checked box, all inside one transaction. The constructor
 * takes the menu item that opened the dialog: its text becomes the header and the confirmation
 * prompt, and Cancel_Click enables it again. IncaInit sets the default cutoff, saves the toolbar
 * state and routes the main form's OK and Cancel tools here, and closing restores that state. OK
 * runs DoDelete and then closes through the same Cancel path.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using OpenNETCF.Net;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;
using OpenNETCF.Net.NetworkInformation;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Summary description for DelOld.
	/// </summary>
	public class DelOld : System.Windows.Forms.Form, IIncaForm
	{
		private OpenNETCF.Windows.Forms.Button2 Cancel;
		private OpenNETCF.Windows.Forms.Button2 OK;
		private System.Windows.Forms.DateTimePicker UpTo;
		private System.Windows.Forms.Label label1;
		private com.bratanix.FormHelper fh;
        private CheckBox Ord;
        private CheckBox d32;
        private CheckBox s80;
        private CheckBox g11;
        private Label Header;
        private CheckBox Vis;
        private CheckBox Plan;
        private CheckBox Sent;
        private MenuItem m_sender;

		public DelOld(MenuItem sender,bool sent)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            m_sender = sender;
			fh = new com.bratanix.FormHelper(this);
            // The Sent box is disabled in the designer, so its value comes only from this
            // argument; it picks the row filters, the default date and the number of
            // confirmations.
            Sent.Checked = sent;
            Header.Text = sender.Text;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new
                System.Resources.ResourceManager(typeof(DelOld));
            this.Cancel = new OpenNETCF.Windows.Forms.Button2();
            this.OK = new OpenNETCF.Windows.Forms.Button2();
            this.UpTo = new System.Windows.Forms.DateTimePicker();
            this.label1 = new System.Windows.Forms.Label();
            this.Ord = new System.Windows.Forms.CheckBox();
            this.d32 = new System.Windows.Forms.CheckBox();
            this.s80 = new System.Windows.Forms.CheckBox();
            this.g11 = new System.Windows.Forms.CheckBox();
            this.Header = new System.Windows.Forms.Label();
            this.Vis = new System.Windows.Forms.CheckBox();
            this.Plan = new System.Windows.Forms.CheckBox();
            this.Sent = new System.Windows.Forms.CheckBox();
            // 
            // Cancel
            // 
            this.Cancel.BackColor = System.Drawing.SystemColors.Control;
            this.Cancel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Cancel.Image = ((System.Drawing.Image)(resources.GetObject("Cancel.Image")));
            this.Cancel.Location = new System.Drawing.Point(136, 176);
            this.Cancel.Size = new System.Drawing.Size(72, 24);
            this.Cancel.Text = "Άκυρο";
            this.Cancel.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // OK
            // 
            this.OK.BackColor = System.Drawing.SystemColors.Control;
            this.OK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.OK.Image = ((System.Drawing.Image)(resources.GetObject("OK.Image")));
            this.OK.Location = new System.Drawing.Point(16, 176);
            this.OK.Size = new System.Drawing.Size(72, 24);
            this.OK.Text = "Εντάξει";
            this.OK.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // UpTo
            // 
            this.UpTo.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.UpTo.Location = new System.Drawing.Point(80, 152);
            this.UpTo.ShowUpDown = true;
            this.UpTo.Size = new System.Drawing.Size(136, 20);
            this.UpTo.Value = new System.DateTime(1900, 1, 1, 0, 0, 0, 0);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(16, 152);
            this.label1.Size = new System.Drawing.Size(64, 20);
            this.label1.Text = "Έως και";
            // 
            // Ord
            // 
            this.Ord.Location = new System.Drawing.Point(8, 70);
            this.Ord.Size = new System.Drawing.Size(216, 20);
            this.Ord.Text = "Παραγγελίες";
            // 
            // d32
            // 
            this.d32.Location = new System.Drawing.Point(8, 52);
            this.d32.Size = new System.Drawing.Size(216, 20);
            this.d32.Text = "Εισπράξεις";
            // 
            // s80
            // 
            this.s80.Location = new System.Drawing.Point(8, 34);
            this.s80.Size = new System.Drawing.Size(216, 20);
            this.s80.Text = "Καρτέλα αποθήκης";
            // 
            // g11
            // 
            this.g11.Location = new System.Drawing.Point(8, 16);
            this.g11.Size = new System.Drawing.Size(216, 20);
            this.g11.Text = "Καρτέλα λογιστικής";
            // 
            // Header
            // 
            this.Header.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
            this.Header.Size = new System.Drawing.Size(208, 16);
            // 
            // Vis
            // 
            this.Vis.Location = new System.Drawing.Point(8, 88);
            this.Vis.Size = new System.Drawing.Size(216, 20);
            this.Vis.Text = "Επισκέψεις";
            // 
            // Plan
            // 
            this.Plan.Location = new System.Drawing.Point(8, 106);
            this.Plan.Size = new System.Drawing.Size(216, 20);
            this.Plan.Text = "Πλάνο";
            // 
            // Sent
            // 
            this.Sent.Enabled = false;
            this.Sent.Location = new System.Drawing.Point(8, 124);
            this.Sent.Size = new System.Drawing.Size(216, 20);
            this.Sent.Text = "Μόνο απεσταλμένες";
            // 
            // DelOld
            // 
            this.ClientSize = new System.Drawing.Size(234, 208);
            this.Controls.Add(this.Sent);
            this.Controls.Add(this.Plan);
            this.Controls.Add(this.Vis);
            this.Controls.Add(this.Header);
            this.Controls.Add(this.Cancel);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.UpTo);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Ord);
            this.Controls.Add(this.d32);
            this.Controls.Add(this.s80);
            this.Controls.Add(this.g11);
            this.Text = "DelOld";
            this.Resize += new System.EventHandler(this.DelOld_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.DelOld_Closing);
        }

        public void IncaInit()
        {
            Form1 fm = FormHelper.MainForm;
			OK.ImageAlign = Cancel.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			OK.TextAlign = Cancel.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleRight;
            // With Sent unchecked the cutoff starts at 1 Jan 1900, so only rows dated that day or
            // earlier match until the user moves it.
            if (Sent.Checked)
                UpTo.Value = DateTime.Today - new TimeSpan(15, 0, 0, 0);
            else
                UpTo.Value = new DateTime(1900,1,1);
			UpTo.CustomFormat = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
            BTool.PushState();
			BTool.ClearAllHandlers();
			
			BTool t = fm[BToolType.Cancel];
			t.Handler = new EventHandler(Cancel_Click);
			t.Enabled = true;

            t = fm[BToolType.OK];
			t.Handler = new EventHandler(OK_Click);
			t.Enabled = true;
        }

        private void Cancel_Click(object sender,EventArgs e)
		{
			Close();
            m_sender.Enabled = true;
		}

		private void OK_Click(object sender,EventArgs e)
		{
			DoDelete();
			// Closing goes through Cancel so the menu item is enabled again even when DoDelete
			// returned early or failed.
			Cancel.PerformClick();
		}
		private void DelOld_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
            BTool.PopState();
		}

		void DoDelete()
		{
            SqlCeTransaction tr = null;
            int i;
            int confirmations = 1;
            try
            {
                // Deleting unsent rows too asks for confirmation twice, against once when only
                // sent rows are removed.
                if (!Sent.Checked)
                    confirmations++;
                for (i = 0; i < confirmations; i++)
                {
                    if (IncaGlobal.Confirm(Header.Text) != DialogResult.Yes)
                        return;
                }
                Cursor.Current = Cursors.WaitCursor;
                SqlCeCommand cmd = null;
                string wh = string.Empty;

                // These four arrays are parallel: index i gives the table, its date column, its
                // sent filter and its checkbox, so their orders must match.
                string[] tables = { "G1100", "S8000", "D3200", "ORDER_MAIN","ISHOP_CUVISIT","ISHOP_TPLAN" };
                string[] fldDATE = { "G11DAT", "S80DAT", "D32DAT", "LOGTIME","VISDAYTIME","PLANDATE" };
                string[] sentFilters = { "WEBIO>=1000", "WEBIO>1000", "WEBIO>1000", "PNAME='ORD_SENT'","REASON<1000","UNSENT=0" };
                CheckBox[] cbox = { g11, s80, d32, Ord, Vis, Plan };
                int l = tables.Length;

                tr = iFunc.DB.BeginTransaction();
                for (i = 0; i < l; i++)
                {
                    if (!cbox[i].Checked)
                        continue;
                    if (cmd == null)
                    {
                        cmd = new SqlCeCommand();
                        cmd.Connection = iFunc.DB;
                        cmd.Transaction = tr;
                    }
                    if (Sent.Checked)
                        wh = String.Format("AND {0}", sentFilters[i]);
                    // The ORDER_MAIN sent filter is checked in the join with ORDER_PROP, so only
                    // orders that have a matching property row are deleted.
                    if (Sent.Checked&&tables[i]=="ORDER_MAIN")
                    {
                        cmd.CommandText = String.Format(@"DELETE FROM ORDER_MAIN WHERE ORDERID IN
							(SELECT t1.ORDERID FROM ORDER_MAIN t1 LEFT JOIN ORDER_PROP t2
							ON (t1.ORDERID=t2.ORDERID {0}) WHERE t2.ORDERID IS NOT NULL
							AND LOGTIME<? AND t1.AGENTID=?)", wh);
                    }
                    else
                        cmd.CommandText = String.Format(@"DELETE FROM {0} WHERE {1}<? AND AGENTID=? {2}", tables[i], fldDATE[i], wh);
                    // The parameters are added once and reused, which works because every
                    // statement has the same two positional markers, date first and agent second.
                    if (cmd.Parameters.Count == 0)
                    {
                        // The bound is the day after the chosen date, so the whole day is
                        // included: picking 10 March deletes rows before 11 March 00:00.
                        cmd.Parameters.Add("DATEF", UpTo.Value.Date.AddDays(1));
                        cmd.Parameters.Add("AGENTID", FormHelper.MainForm.AgentID);
                    }
                    cmd.ExecuteNonQuery();
                }
                // If no box is checked, cmd stays null and the empty transaction simply commits.
                if (cmd != null)
                    cmd.Dispose();
                tr.Commit();
            }
            catch (Exception e)
            {
                // Rollback undoes deletions from every table already processed, not only the
                // failing one.
                if (tr != null)
                    tr.Rollback();
                iFunc.ExcMessage(e);
            }
            Cursor.Current = Cursors.Default;
        }

        private void DelOld_Resize(object sender, EventArgs e)
        {
            if (FormHelper.MainForm == null)
                return;
            int l = g11.Left;
            // r is the right edge, keeping the left margin on both sides: with left 8 and AbsWidth
            // 240, r is 232 and the boxes get width 224.
            int r = FormHelper.MainForm.AbsWidth - l;
            g11.Width = s80.Width = d32.Width
                = Ord.Width = Vis.Width = this.Plan.Width
                = Sent.Width = r - g11.Left;
            UpTo.Width = r - UpTo.Left;
            OK.Left = l;
            Cancel.Left = r - Cancel.Width;
        }

    }
}
