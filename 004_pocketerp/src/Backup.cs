/*
 * Copies chosen data between its working locations and a backup folder, in one direction fixed
 * when the form is built. The constructor's flag decides which action button shows and whether the
 * check boxes start ticked. IncaInit saves the shared toolbar state and points its Prev and OK
 * tools at this form; Closing pops that state back, so the two must stay paired. Ticking any box
 * enables the visible action button, which runs three independent copy steps and then closes the
 * form.
 */
using System;
using System.Windows.Forms;

using com.bratanix;
using com.bratanix.IncaControls;

using OpenNETCF.Windows.Forms;

namespace pocketerp
{
	public class Backup : Form, IIncaForm
	{
		#region Fields (1) 

			FormHelper		fh;
        /// <summary>
        /// True copies from the backup folder back to the working files, false copies outward; set
        /// once in the constructor before IncaInit reads it.
        /// </summary>
        bool IsRestore = false;

			#endregion Fields 
			#region Constructors (2) 

        public Backup(bool restore)
        {
            //
            // Required for Windows Form Designer support
            //

            InitializeComponent();

            IsRestore = restore;

            fh = new FormHelper(this);

        }

			protected override void Dispose( bool disposing )
			{
				base.Dispose( disposing );
			}

			#endregion Constructors 
			#region Methods (7) 

        public void IncaInit()
        {
            Form1 mf = com.bratanix.FormHelper.MainForm;

            button1.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
            button1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleRight;

            OK.ImageAlign = Restore.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleRight;

            OK.TextAlign =
                Restore.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;

            // Restore is moved onto OK's slot, so both buttons occupy one place and only the one
            // matching IsRestore is shown.
            Restore.Location = OK.Location;

            OK.Visible = !IsRestore; Restore.Visible = IsRestore;

            // Setting a box to true raises CheckStateChanged and enables OK in backup mode; in
            // restore mode the boxes stay unticked, nothing changes, and Restore stays disabled
            // until the user ticks one.
            checkBox1.Checked =
                checkBox2.Checked =
                checkBox3.Checked = !IsRestore;
            
            // Saves the toolbar handlers before they are cleared; Backup_Closing's PopState
            // restores them.
            BTool.PushState();

            BTool.ClearAllHandlers();

            // Prev closes the form and OK runs the same copy routine as the on-form buttons.
            BTool bt = mf[BToolType.Prev];
            bt.Handler = new System.EventHandler(button1_Click);
            bt.Enabled = true;
            bt = mf[BToolType.OK];
            bt.Handler = new System.EventHandler(this.OK_Click);
            bt.Enabled = true;


        }

			private void InitializeComponent()
			{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Backup));
            this.label7 = new System.Windows.Forms.Label();
            this.OK = new OpenNETCF.Windows.Forms.Button2();
            this.button1 = new OpenNETCF.Windows.Forms.Button2();
            this.label1 = new System.Windows.Forms.Label();
            this.PathBox = new com.bratanix.IncaControls.IncaTextBox2();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.Restore = new OpenNETCF.Windows.Forms.Button2();
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
            this.label7.Size = new System.Drawing.Size(224, 16);
            this.label7.Text = "Αντίγραφα ασφαλείας";
            // 
            // OK
            // 
            this.OK.BackColor = System.Drawing.SystemColors.Control;
            this.OK.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.OK.Enabled = false;
            this.OK.Image = ((System.Drawing.Image)(resources.GetObject("OK.Image")));
            this.OK.Location = new System.Drawing.Point(129, 144);
            this.OK.Size = new System.Drawing.Size(87, 23);
            this.OK.Text = "Αποθήκευση";
            this.OK.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // button1
            // 
            this.button1.BackColor = System.Drawing.SystemColors.Control;
            this.button1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
            this.button1.Location = new System.Drawing.Point(9, 144);
            this.button1.Size = new System.Drawing.Size(95, 23);
            this.button1.Text = "Πίσω";
            this.button1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 24);
            this.label1.Size = new System.Drawing.Size(72, 20);
            this.label1.Text = "Διαδρομή";
            // 
            // PathBox
            // 
            this.PathBox.AcceptsTab = true;
            this.PathBox.Location = new System.Drawing.Point(8, 40);
            this.PathBox.ReadOnly = true;
            this.PathBox.Size = new System.Drawing.Size(208, 20);
            this.PathBox.Text = "";
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(16, 64);
            this.checkBox1.Size = new System.Drawing.Size(200, 20);
            this.checkBox1.Text = "Βάση δεδομένων";
            this.checkBox1.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // checkBox2
            // 
            this.checkBox2.Location = new System.Drawing.Point(16, 88);
            this.checkBox2.Size = new System.Drawing.Size(200, 20);
            this.checkBox2.Text = "Ρυθμίσεις";
            this.checkBox2.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // checkBox3
            // 
            this.checkBox3.Location = new System.Drawing.Point(16, 112);
            this.checkBox3.Size = new System.Drawing.Size(200, 20);
            this.checkBox3.Text = "Οδηγίες εκτυπώσεων";
            this.checkBox3.CheckStateChanged += new System.EventHandler(this.checkBox1_CheckStateChanged);
            // 
            // Restore
            // 
            this.Restore.BackColor = System.Drawing.SystemColors.Control;
            this.Restore.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Restore.Enabled = false;
            this.Restore.Image = ((System.Drawing.Image)(resources.GetObject("Restore.Image")));
            this.Restore.Location = new System.Drawing.Point(128, 168);
            this.Restore.Size = new System.Drawing.Size(87, 23);
            this.Restore.Text = "Επαναφορά";
            this.Restore.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
            this.Restore.Click += new System.EventHandler(this.OK_Click);
            // 
            // Backup
            // 
            this.ClientSize = new System.Drawing.Size(234, 208);
            this.Controls.Add(this.Restore);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.checkBox2);
            this.Controls.Add(this.checkBox3);
            this.Controls.Add(this.PathBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label7);
            this.Text = "Backup";
            this.Resize += new System.EventHandler(this.Backup_Resize);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Backup_Closing);
            this.Load += new System.EventHandler(this.Backup_Load);

			} 

        private void Backup_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            BTool.PopState();
        }

        void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        void OK_Click(object sender, EventArgs e)
        {
           
            Cursor.Current = Cursors.WaitCursor;

            try
            {
                
                // Created in both modes, so every backup-side path below has an existing folder.
                if (!System.IO.Directory.Exists(iFunc.BackupPath))
                    System.IO.Directory.CreateDirectory(iFunc.BackupPath);

                string[] data;

                try
                {
                    
                    if (checkBox3.Checked)
                    {
                        // Each backup path is BackupPath joined directly to the file's name, so
                        // BackupPath must end with a separator for the files to land inside the
                        // folder.
                        data = new string[] {
									 string.Format("{0}{1}", iFunc.BackupPath, System.IO.Path.GetFileName(iFunc.InvoiceFlex)),
									 string.Format("{0}{1}", iFunc.BackupPath, System.IO.Path.GetFileName(iFunc.ReceiptFlex)),
									 string.Format("{0}{1}", iFunc.BackupPath, System.IO.Path.GetFileName(iFunc.FlexCodes)),
									 string.Format("{0}{1}", iFunc.BackupPath, System.IO.Path.GetFileName(iFunc.SalesReportFlex)),
									 string.Format("{0}{1}", iFunc.BackupPath, System.IO.Path.GetFileName(iFunc.StockReportFlex))
								 };

                        // Indexes 0 to 4 pair each data entry with the same source file in both
                        // directions, so the two lists must stay in the same order.
                        if (!IsRestore)
                        {

                            System.IO.File.Copy(iFunc.InvoiceFlex, data[0], true);
                            System.IO.File.Copy(iFunc.ReceiptFlex, data[1], true);
                            System.IO.File.Copy(iFunc.FlexCodes, data[2], true);
                            System.IO.File.Copy(iFunc.SalesReportFlex, data[3], true);
                            System.IO.File.Copy(iFunc.StockReportFlex, data[4], true);

                        }
                        else
                        {

                            System.IO.File.Copy(data[0], iFunc.InvoiceFlex, true);
                            System.IO.File.Copy(data[1], iFunc.ReceiptFlex, true);
                            System.IO.File.Copy(data[2], iFunc.FlexCodes, true);
                            System.IO.File.Copy(data[3], iFunc.SalesReportFlex, true);
                            System.IO.File.Copy(data[4], iFunc.StockReportFlex, true);

                        }

                    }

                }
                catch (Exception ex)
                {
                    // A failure is reported and the later steps still run; copies done before the
                    // failing one stay done.
                    iFunc.ExcMessage(ex);
                }


                string source;
                string dest;
                try
                {
                    
                    // Built before the check, so these strings are always assigned before the
                    // database step reuses the variables.
                    source = string.Format("{0}config.txt", iFunc.AppPath);
                    dest = string.Format("{0}config.txt", iFunc.BackupPath);
 
                    if (checkBox2.Checked)
                    {
   
                        if (!IsRestore)
                            System.IO.File.Copy(source, dest, true);
                        else
                            System.IO.File.Copy(dest, source, true);

                    }

                }
                catch (Exception ex)
                {
                    iFunc.ExcMessage(ex);
                }

                            
                try
                {

                    if (checkBox1.Checked)
                    {
                        // close
                        iFunc.DB.Close();

                        source = string.Format("{0}incadb.sdf", iFunc.DBPath);
                        dest = string.Format("{0}incadb.sdf", iFunc.BackupPath);

                        if (!IsRestore)
                            System.IO.File.Copy(source, dest, true);
                        else
                            System.IO.File.Copy(dest, source, true);

                       

                    }

                }
                catch (Exception ex)
                {
                    iFunc.ExcMessage(ex);
                }
                finally
                {
                    // Reopens only when this step closed it, and does so even if the copy failed.
                    if (checkBox1.Checked) iFunc.DB.Open();
                }


            }

            catch (Exception ex)
            {
                iFunc.ExcMessage(ex);
            }
            Cursor.Current = Cursors.Default;

            // Goes through button1_Click to close the form, which fires Closing and pops the
            // toolbar state.
            button1.PerformClick();


        }

        private void Backup_Load(object sender, EventArgs e)
        {
            PathBox.Text = iFunc.BackupPath;
        }

			#endregion Methods 

        /// <summary>
        /// Keeps PathBox's left margin on the right too: with AbsWidth 240 and Left 8, w is 232 and
        /// the width is 224; the action buttons end at x 232.
        /// </summary>
        private void Backup_Resize(object sender, EventArgs e)
        {
            
            if (FormHelper.MainForm == null)
                return;

            int left = PathBox.Left;
            int w = FormHelper.MainForm.AbsWidth - left;

            PathBox.Width = w - PathBox.Left;

            OK.Left = Restore.Left = w - OK.Width;


        }

        private void checkBox1_CheckStateChanged(object sender, EventArgs e)
        {
            // Only the button visible in the current mode is toggled.
            Button2 b = (IsRestore ? Restore : OK);

            b.Enabled = (checkBox1.Checked || checkBox2.Checked || checkBox3.Checked);


        }

        private System.Windows.Forms.Label label7;

        private OpenNETCF.Windows.Forms.Button2 OK;
        private OpenNETCF.Windows.Forms.Button2 button1;

        private System.Windows.Forms.Label label1;
        private com.bratanix.IncaControls.IncaTextBox2 PathBox;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox3;
        private OpenNETCF.Windows.Forms.Button2 Restore;

       

    }
}
