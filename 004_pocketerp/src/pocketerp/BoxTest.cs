/*
 * Shows a small wait box with a label and a progress bar, driven by a 200 ms timer that callers
 * start with TimerEnable. On each tick it calls the supplied callback if one was given. With no
 * callback and what equal to 1, it advances the bar by one every fifth tick and wraps to the
 * minimum at the maximum.
 */
using System;

namespace pocketerp {
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using OpenNETCF.Diagnostics;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Drawing;
using com.bratanix;

public class BoxTest : System.Windows.Forms.Form, IIncaBox, IIncaForm
	{
		private System.Windows.Forms.Timer timer1;
		private System.Windows.Forms.Label label1;
		private FormHelper fh;
		private int what;
		private OpenNETCF.Windows.Forms.ProgressBar2 pb;
		private EventHandler ev;
		private int counter;
		public BoxTest(int what, EventHandler ev)
		{
			InitializeComponent();
			this.what = what;
			this.ev = ev;
			fh = new FormHelper(this);
		}
		#region Incacontrols implementations
		public void IncaInit()
		{
		}
		#endregion
		public void ShowBox()
		{
			FormHelper.ShowLikeBox(FormHelper.MainForm, this);
		}
		protected override void Dispose( bool disposing )
		{
			base.Dispose (disposing);
		}
		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.timer1 = new System.Windows.Forms.Timer();
			this.pb = new OpenNETCF.Windows.Forms.ProgressBar2();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(16, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(192, 16);
			this.label1.Text = "Παρακαλώ περιμένετε...";
			// 
			// timer1
			// 
			this.timer1.Interval = 200;
			this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
			// 
			// pb
			// 
			this.pb.BarColor = System.Drawing.SystemColors.Highlight;
			this.pb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pb.Location = new System.Drawing.Point(8, 32);
			this.pb.Maximum = 100;
			this.pb.Name = "pb";
			this.pb.ShowValueText = true;
			this.pb.Size = new System.Drawing.Size(208, 24);
			this.pb.Step = 0;
			this.pb.TabIndex = 0;
			// 
			// BoxTest
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.ClientSize = new System.Drawing.Size(236, 75);
			this.Controls.Add(this.pb);
			this.Controls.Add(this.label1);
			this.Name = "BoxTest";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The timer is disabled while the tick runs and re-enabled afterwards, so ticks do not
		/// overlap. In the animated case, 5 ticks × 200 ms = 1 s per step, so a full 0–100 sweep
		/// takes about 100 s.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			try {
				timer1.Enabled = false;
				if (this.ev != null) ev(null, null);
				else {
					if (what == 1) {
						counter++;
						if (counter == 5) {
							pb.Value += 1;
							if (pb.Value >= pb.Maximum)
								pb.Value = pb.Minimum;
							counter = 0;
						}
					}
				}
				this.Update();
				timer1.Enabled = true;
			} catch {
			}
		}
		#region IIncaBox Members

		/// <summary>
		/// The cast truncates, so 42.9 becomes 42.
		/// </summary>
		public void UpdateProgress(double perc)
		{
			this.pb.Value = (int)perc;
		}

		public void TimerEnable(bool en)
		{
			this.timer1.Enabled = en;
		}

		#endregion
	}
}
