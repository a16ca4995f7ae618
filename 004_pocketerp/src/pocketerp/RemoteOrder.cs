/*
 * Shows the requested lines of an order beside the available quantity found for each code in the
 * first table of a DataSet, with one of two headings chosen by the test flag. Show creates and
 * displays the form, then sets the item lines and the data set. Each setter rebuilds the list,
 * which stays empty until both are present. IncaInit saves the toolbar state and points the Change
 * tool at closing the form. Closing stores the column widths and restores the toolbar, and Closed
 * then raises RemoteOrderClosed.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using com.bratanix;

namespace pocketerp
{
	public class RemoteOrder : System.Windows.Forms.Form,IIncaForm
	{
		FormHelper fh;
		private ColumnHeader columnHeader1;
		private ColumnHeader columnHeader2;
		private ColumnHeader columnHeader3;
		private ColumnHeader columnHeader4;
		private ListView lv;
		private ArrayList FItemLines = null;
		private System.Data.DataSet FDataSet = null;
		private System.Windows.Forms.Label TestLabel;
		private System.Windows.Forms.Label NormalLabel;
		public EventHandler RemoteOrderClosed = null;
		private Button2 button1;
		private bool isTest;
		private ColumnHeader columnHeader5;

		public RemoteOrder(bool isTest):base()
		{
			InitializeComponent();

			fh = new FormHelper(this);
			this.isTest = isTest;
		}
	
		
		#region IIncaForm Members

		public void IncaInit()
		{
			Form1 mf = FormHelper.MainForm;
			button1.ImageAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleLeft;
			// This PushState is matched by PopState in RemoteOrder_Closing, so the main form's
			// tool handlers come back when this form closes.
			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool btn = mf[BToolType.Change];
			btn.Handler = new EventHandler(button1_Click);
			btn.Enabled = true;

			// NormalLabel moves to TestLabel's spot, so whichever heading is visible sits at the
			// top.
			NormalLabel.Location = this.TestLabel.Location;
			NormalLabel.Visible = !this.isTest;
			TestLabel.Visible = this.isTest;
			com.bratanix.iFunc.GetListViewColumnWidths(lv,"RemoteOrder");
			this.lv.Focus();
		}


		#endregion

		public static RemoteOrder Show(bool isTest, Form1 mf, System.Collections.ArrayList il, System.Data.DataSet ds)
		{
			RemoteOrder m = new RemoteOrder(isTest);
			FormHelper.ShowForm(m);
			m.SetItemLines(il);
			m.DataSet = ds;
			m.Update();
			return m;
		}




		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(RemoteOrder));
			this.TestLabel = new System.Windows.Forms.Label();
			this.lv = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
			this.NormalLabel = new System.Windows.Forms.Label();
			this.button1 = new OpenNETCF.Windows.Forms.Button2();
			// 
			// TestLabel
			// 
			this.TestLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.TestLabel.Location = new System.Drawing.Point(8, 0);
			this.TestLabel.Size = new System.Drawing.Size(192, 16);
			this.TestLabel.Text = "Δοκιμή παραγγελίας";
			// 
			// lv
			// 
			this.lv.Columns.Add(this.columnHeader1);
			this.lv.Columns.Add(this.columnHeader2);
			this.lv.Columns.Add(this.columnHeader3);
			this.lv.Columns.Add(this.columnHeader4);
			this.lv.Columns.Add(this.columnHeader5);
			this.lv.Location = new System.Drawing.Point(8, 16);
			this.lv.Size = new System.Drawing.Size(216, 200);
			this.lv.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Κωδικός";
			this.columnHeader1.Width = 50;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Περιγραφή";
			this.columnHeader2.Width = 70;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Ζητηθείσα ποσότητα";
			this.columnHeader3.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader3.Width = 60;
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Διαθέσιμη ποσότητα";
			this.columnHeader4.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.columnHeader4.Width = 60;
			// 
			// columnHeader5
			// 
			this.columnHeader5.Text = "Υποκωδικός";
			this.columnHeader5.Width = 60;
			// 
			// NormalLabel
			// 
			this.NormalLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Bold);
			this.NormalLabel.Location = new System.Drawing.Point(8, 248);
			this.NormalLabel.Size = new System.Drawing.Size(192, 16);
			this.NormalLabel.Text = "Αποτελέσματα παραγγελίας";
			// 
			// button1
			// 
			this.button1.BackColor = System.Drawing.SystemColors.Control;
			this.button1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.button1.Image = ((System.Drawing.Image)(resources.GetObject("button1.Image")));
			this.button1.Location = new System.Drawing.Point(80, 224);
			this.button1.Text = "Εντάξει";
			this.button1.TextAlign = OpenNETCF.Drawing.ContentAlignment2.MiddleCenter;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// RemoteOrder
			// 
			this.ClientSize = new System.Drawing.Size(242, 264);
			this.Controls.Add(this.button1);
			this.Controls.Add(this.NormalLabel);
			this.Controls.Add(this.lv);
			this.Controls.Add(this.TestLabel);
			this.Text = "OrdTest";
			this.Resize += new System.EventHandler(this.RemoteOrder_Resize);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RemoteOrder_Closing);
			this.Closed += new System.EventHandler(this.RemoteOrder_Closed);

		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void UpdateList()
		{
			// Returns without touching the list until a data set and at least one item line are
			// present.
			if(this.DataSet == null || ItemLines == null || ItemLines.Count == 0) return;
			System.Data.DataTable dt = null;
			try {
				dt = DataSet.Tables[0];
			} catch {
				return;
			}
			this.lv.BeginUpdate();
			this.lv.Items.Clear();
			foreach(ItemLine il in ItemLines) {
				// Quotes are doubled, so a code such as O'K filters as CODE='O''K', and a null
				// code formats as CODE=''.
				dt.DefaultView.RowFilter = String.Format("CODE='{0}'", il.code == null ? null : il.code.Replace("'", "''"));
				decimal available;
				// A code with no matching row shows 0 available, and otherwise the first match's
				// QUA2 is cast directly to decimal.
				if(dt.DefaultView.Count>0 )
					available = (decimal)this.DataSet.Tables[0].DefaultView[0].Row["QUA2"];
				else 
					available = 0;
				string[] str = {il.code, il.desc, il.qua.ToString("F03"), available.ToString("F03")
				, il.subcode};
				this.lv.Items.Add(new ListViewItem(str));
			}
			this.lv.EndUpdate();
		}

		public System.Collections.ArrayList ItemLines
		{
			get
			{
				return FItemLines;
			}
		}

		public void SetItemLines(ArrayList inlist)
		{
			FItemLines = inlist;
			this.UpdateList();
		}

		public System.Data.DataSet DataSet
		{
			get
			{
				return FDataSet;
			}
			set
			{
				FDataSet = value;
				UpdateList();
			}
		}

		private void RemoteOrder_Closed(object sender, System.EventArgs e)
		{		
			if(this.RemoteOrderClosed != null)
				this.RemoteOrderClosed(null,null);
		}

		private void RemoteOrder_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			com.bratanix.iFunc.StoreListViewColumnWidths(lv,"RemoteOrder");
			BTool.PopState();
		}

		private void RemoteOrder_Resize(object sender, System.EventArgs e)
		{
			if(FormHelper.MainForm == null) return;
			// Keeps a margin of lv.Left on both sides, so with AbsWidth 240 and Left 8 the width
			// is 224.
			this.lv.Width = FormHelper.MainForm.AbsWidth - (lv.Left << 1);
			this.button1.Left = ( FormHelper.MainForm.AbsWidth - this.button1.Width )>> 1;
			// The button sits lv.Left above the bottom, and the list fills the space above it less
			// the same gap.
			this.button1.Top = FormHelper.MainForm.AbsHeight - this.lv.Left - this.button1.Height;
			this.lv.Height = this.button1.Top - this.lv.Left - this.lv.Top;
		}
	}
}
