/*
 * Manages a stack of full-screen forms that share the main form's menu, toolbar, footer, status
 * bar and scroll bar, along with one modal "box" overlay. ShowForm sizes a form to the main form,
 * wraps its controls in a panel, pushes it on MainForm.MainControls.Forms and shows it through
 * DoShow. DoShow moves the shared bars onto that form and hides the other stacked forms. Closing a
 * form runs RemoveForm, which drops it and shows the new top. While a ShowLikeBox box is up,
 * ShowForm and RemoveForm only record a form in BoxData.formafterclose, and CloseBox shows that
 * form after the box is gone. Most static members dereference MainForm, so it must be set first.
 */
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections;
using System.Net.Sockets;
using System.Data;
using System.Data.SqlServerCe;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.Windows.Forms;
using Microsoft.Win32;
using OpenNETCF.Windows.Forms;
using OpenNETCF.Logging;
using com.bratanix.IncaControls;
using pocketerp;

namespace com.bratanix
{
	public class FormHelper
	{
		private Form container;
		/// <summary>
		/// Menu height plus two pixels; FixForDisplayOnCe shifts controls by this amount on CE.
		/// </summary>
		private static int heightdiff = SystemInformation.MenuHeight+2;
		internal static Form1 MainForm; 
	

		/// <summary>
		/// The box currently shown by ShowLikeBox. While it is non-null, further ShowLikeBox calls
		/// return without effect, and CloseBox resets it to null.
		/// </summary>
		private static BoxData boxdata = null;
		
		/// <summary>
		/// Shared result set of SelectCustomer; its tables are cleared and refilled on each call,
		/// so earlier results are replaced.
		/// </summary>
		public static DataSet CustDS = null;

		/// <summary>
		/// Gives the wrapped form the main form's caption when both exist.
		/// </summary>
		public FormHelper(Form form)
		{
			container = form;
			if(MainForm != null && container != null)
				container.Text = MainForm.Text;
		}

		/// <summary>
		/// Saves what ShowLikeBox changes on a form (border style, size, location, parent) so
		/// CloseBox can restore it, and holds the panels it builds.
		/// </summary>
		private class BoxData
		{
			public Panel MFPanel, BoxPanel;
			public Form1 main;
			public Form form;
			public FormBorderStyle style;
			/// <summary>
			/// Form that ShowForm or RemoveForm asked to show while a box was up; CloseBox shows it
			/// and then resets this field.
			/// </summary>
			public static Form formafterclose = null;
			public static BoxData boxshown = null;

			public System.Drawing.Size size;
			public System.Drawing.Point location;
			public Control parent;
			public Form CEForm;

			public BoxData(Form1 mf, Form f)
			{
				this.main = mf;

				if (f != null)
				{
					this.form = f;
					this.parent = f.Parent;
					this.size = f.Size;
					this.location = f.Location;
					this.style = f.FormBorderStyle;
				}
			}
		}

		/// <summary>
		/// Returns c when it has focus, else the direct child whose subtree holds the focus (not
		/// the focused control itself), else null; the recursion walks the whole tree.
		/// </summary>
		public static Control ContainsFocus(Control c)
		{
			Control ret = null;

			if (c.Focused) ret = c;
			else
			{
				foreach (Control cc in c.Controls)
				{
					if (ContainsFocus(cc) != null)
					{
						ret = cc;
						break;
					}
				}
			}
			return ret;
		}

		public static void RemoveForm(Form f)
		{
			if (f == null) return;
			Form1 mf = MainForm;
			Form top = null;
			int forms;
			lock(mf.MainControls.Forms.SyncRoot)
			{
				top = null;
				forms = mf.MainControls.Forms.Count;
				if (forms > 0)
				{
					// When f is on top, a pop is enough.
					if (mf.MainControls.Forms.Peek() == f)
					{
						mf.MainControls.Forms.Pop();
						--forms;
					}
					else
					{
						if (forms > 0)
						{
							// ToArray lists the stack top first, so walking from the last index
							// pushes the bottom first and keeps the order. Every copy of f is
							// dropped, and forms is reduced for each one.
							object[] os = null;
							Stack ts = Stack.Synchronized(new Stack());
							os = mf.MainControls.Forms.ToArray();

							for (int i = forms - 1; i >= 0; --i)
							{
								if (os[i] != f)
									ts.Push(os[i]);
								else
									--forms;
							}
							mf.MainControls.Forms = ts;
						}
					}
				}
				if (forms > 0)
				{
					top = mf.MainControls.Forms.Peek() as Form;
					DoShow(top);
				}
				// With a box open, the new top is remembered so CloseBox shows it again after it
				// restores the box's host.
				if (BoxData.boxshown != null)
					BoxData.formafterclose = top;
			}
		}

		public static void ShowForm(Form f)
		{
			if (f == null) return;
			// While a box is open the form is not shown now; CloseBox shows it after closing the
			// box, and only the last such request is kept.
			if(BoxData.boxshown != null)
			{
				BoxData.formafterclose = f;
				return;
			}

			Form1 mf = MainForm;
			
			f.StartPosition = FormStartPosition.Manual;
			// The form covers the main form's client area; Top is clamped at 0 so the form never
			// starts above the screen.
			f.ClientSize = mf.ClientSize;
			f.Location = new Point(mf.Left, Math.Max(mf.Top, 0));
			

			// PrepareForm must wrap the controls before StandardActions shifts them, so that the
			// CE shift moves only the wrapping panel.
			PrepareForm(f);
			mf.MainControls.Forms.Push(f);
			
			StandardActions(mf,f);
			DoShow(f);

			IIncaForm iif = f as IIncaForm;
			if (iif != null)
				iif.IncaInit();

			// Closing the form removes it from the stack and shows the form below it.
			f.Closing += new System.ComponentModel.CancelEventHandler(f_Closing);
		}

		private static void DoShow(Form f)
		{
			// The shared bars have a single parent, so they follow the shown form; the other
			// stacked forms are then hidden so only f is visible.
			SendControlsToForm(f);
			f.Show();
			f.Activate();
			
			Form gf;
			foreach(object o in MainForm.MainControls.Forms.ToArray())
			{
				gf = o as Form;
				if (gf == null || gf == f)
					continue;
				gf.Hide();
			}
			
			f.Refresh();
		}

		private static void f_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			Form f = sender as Form;
			// A cancelled close keeps the form on the stack.
			if(f != null && !e.Cancel)
				RemoveForm(f);
		}

		private static void SendControlsToForm(Form f)
		{
			Form1 mf = MainForm; 
			
			f.Menu = mf.MainControls.Menu;
			ToolBar bar = mf.MainControls.Toolbar;
			OpenNETCF.Windows.Forms.Button2 footer = mf.MainControls.Footer;
			StatusBar stat = mf.MainControls.Status;
			VScrollBar vsb = mf.MainControls.Vsb;

			bar.Parent = footer.Parent = stat.Parent = vsb.Parent = f; // bars are sent in the form because of resizing
		}

		public static void PrepareForm(Form f)
		{
			if (f == null) return;
			Form1 mf = MainForm;
			// Skips forms that already hold exactly one Panel, so calling this twice does not nest
			// panels.
			if (f.Controls.Count != 1 || !(f.Controls[0] is Panel))
			{
				Panel p = new Panel();
				// Iterates over a copy because reparenting removes each control from f.Controls.
				foreach(Control c in new ArrayList(f.Controls))
					c.Parent = p;
				p.Top = p.Left = 0;
				// The panel leaves room for the scroll bar on the right and ends at the status bar
				// top on CE or at the footer top elsewhere.
				p.Width = f.ClientRectangle.Width - mf.MainControls.Vsb.Width;
				p.Height = mf.IsCE ? mf.MainControls.Status.Top : mf.MainControls.Footer.Top;
				p.Parent = f;
			}
		}

		private static void AppBarClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			ToolBar tb = sender as ToolBar;
			Form f = tb != null ? tb.Parent as Form : null;
			if (f != null)
			{
				// Only a Yes answer sets the form's DialogResult to No.
				if (DialogResult.Yes == IncaGlobal.Confirm("Έξοδος"))
				{
					f.DialogResult = DialogResult.No;
				}
			}
		}

		public void SetReadOnly(bool b, params TextBox[] ltb)
		{
			foreach(TextBox t in ltb)
			{
				t.ReadOnly = b;
				if(FormHelper.MainForm != null
					&& t.Equals(IncaTextBox2.FocusedControl) )
				{
					FormHelper.MainForm.Focus();
					t.Focus();
				}
			}
		}

		public static void SetVisible(bool b, params Control[] lc)
		{
			foreach(Control c in lc)
				c.Visible = b;
		}
		public void SetMainResult(DialogResult ret)
		{
			// Hands the result back by showing the main form, hiding the wrapped form and storing
			// ret in MainForm.Result.
			this.container.DialogResult = ret;
			MainForm.Show();
			container.Hide();
			MainForm.Result = ret;
		}

		private static Rectangle ComputeBoxDimensions(Form f)
		{
			// Width and Height here collect the greatest Right and Bottom, not true sizes.
			// Starting X and Y at 10000 and Width and Height at -10000 lets the first visible
			// control set all four. For example, controls spanning Left 5 to Right 100 and Left 10
			// to Right 200 give X 5 and Width 200. With no visible control, the starting values
			// are returned.
			Rectangle ret = new Rectangle(10000,10000, -10000, -10000);
			f.Show();
			f.BringToFront();
			foreach(Control c in f.Controls)
			{
				if(!c.Visible)
					continue;
				if(c.Left < ret.Left)
					ret.X = c.Left;
				if(c.Top < ret.Top)
					ret.Y = c.Top;
				if(c.Right > ret.Width)
					ret.Width = c.Right;
				if(c.Bottom  > ret.Height)
					ret.Height = c.Bottom;
			}
			f.Hide();
			return ret;
		}

		/// <summary>
		/// The (-10000, -10000) point tells the other overload to centre the box on the top form.
		/// </summary>
		public static void ShowLikeBox(Form1 mf, Form f) { ShowLikeBox(mf, f, new Point(-10000, -10000)); }

		public static void ShowLikeBox(Form1 mf, Form f, System.Drawing.Point location)
		{	
			// Only one box can be shown at a time.
			if(mf == null || f == null || boxdata != null)
				return;

			Form topForm = mf.MainControls.Forms.Peek() as Form;
			if (topForm == null)
				topForm = mf;

			boxdata = new BoxData(mf, f);
			BoxData.boxshown = boxdata;

			// compute minimum dimensions to hold control
			Rectangle r = ComputeBoxDimensions(f);
			// Adds the left and top margins back plus room for the frame: 2 extra pixels of width
			// and 21 of height. These match the caption label at y 1 (18 high) and the content at
			// y 20. For example, X 5, Width 200, Y 4 and Height 150 give a 207 by 175 box.
			Size s = new System.Drawing.Size(r.Width+r.Left+2, r.Height+r.Top+21);
			
			// On CE the real form is shown as a centred caption-only window, and the form beneath
			// is disabled until CloseBox re-enables it.
			if (mf.IsCE)
			{
				boxdata.CEForm = topForm;
				f.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow; // caption without image
				f.Size = s;
				f.Left = (Screen.PrimaryScreen.WorkingArea.Width - f.Width)/2;
				f.Top = (Screen.PrimaryScreen.WorkingArea.Height - f.Height)/2;
				f.MaximizeBox = f.MinimizeBox = f.ControlBox = false;
				topForm.Enabled = false;
				f.Show();
				return;
			}

			// create formless pseudoform and send everything there
			Panel MFPanel = new Panel();
			boxdata.MFPanel = MFPanel;
			MFPanel.Size = topForm.Size;
			MFPanel.Location = new System.Drawing.Point(0,0);
			foreach(Control c in new ArrayList(topForm.Controls))
			{
				if(c.Equals(MFPanel))
					continue;
				if(c is ToolBar)
					continue;

				c.Parent = MFPanel;		
			}
			MFPanel.Parent = topForm;
			MFPanel.Show();
			MFPanel.BringToFront();
			MFPanel.Update();

			Panel BoxPanel = new Panel();	// constructed as a new panel with two controls : a label and the former
			boxdata.BoxPanel = BoxPanel;
			BoxPanel.BackColor = SystemColors.ActiveCaption;
			BoxPanel.Size = s;
			// Both coordinates at the sentinel mean centre; any other point is used as given.
			if(location.X <= -10000 && location.Y <= -10000)
				BoxPanel.Location =
					new System.Drawing.Point((topForm.Size.Width - BoxPanel.Size.Width)/2, (topForm.Size.Height - BoxPanel.Size.Height)/2);
			else
				BoxPanel.Location = location;
			BoxPanel.Parent = topForm;
			Label l = new Label();
			l.ForeColor = SystemColors.ActiveCaptionText;
			l.Location = new System.Drawing.Point(1,1);
			l.Size = new Size(r.Width+r.Left, 18);
			l.Font = new Font(l.Font.Name,l.Font.Size, FontStyle.Bold);
			l.Text = f.Text;
			l.Parent = BoxPanel;
			f.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			f.Size = new Size(r.Width+r.Left, r.Height+r.Top);
			f.Location = new System.Drawing.Point(1,20);
			Panel p = null;
			// p starts null, so SendControls creates a panel matching f's new size and its
			// location (1, 20), then moves f's controls into it.
			SendControls(f, ref p);
			p.Parent = BoxPanel;
			p.Show();
			BoxPanel.Show();
			BoxPanel.BringToFront();
			BoxPanel.Update();
			BoxPanel.Focus();

			MFPanel.Enabled = false;
		}

		/// <summary>
		/// When dst is null, a new panel with src's size and location is created and returned
		/// through ref.
		/// </summary>
		private static void SendControls(Control src, ref Panel dst)
		{
			if(dst == null)
			{
				dst = new Panel();
				dst.Size = src.Size;
				dst.Location = src.Location;
			}
			foreach(Control c in new ArrayList(src.Controls))
				c.Parent = dst;
		}

		public static void CloseBox()
		{
			if (boxdata == null)
				return;
			
			// Cleared first so that the ShowForm call below shows the deferred form instead of
			// deferring it again.
			BoxData.boxshown = null;
			Form1 f = boxdata.main;

			Form parent = null;
			if(!f.IsCE)
				parent = boxdata.MFPanel.Parent as Form;
			else parent = boxdata.CEForm;
			if(parent == null)
				parent = f;
			Form box = boxdata.form;
			box.Hide();
			
			// Restores the form's saved border, size, location and parent before closing it.
			if(!f.IsCE)
			{
				box.FormBorderStyle = boxdata.style;
				box.Size = boxdata.size;
				box.Location = boxdata.location;
				box.Parent = boxdata.parent;
			}

			box.Close();
			
			if(f.IsCE)
			{
				parent.Enabled = true;
				parent.BringToFront();
			}
			else
			{
				boxdata.BoxPanel.Dispose();
			
				boxdata.MFPanel.Enabled = true;
				// Puts the top form's controls back from MFPanel, then removes and disposes the
				// panel.
				foreach(Control c in new ArrayList(boxdata.MFPanel.Controls))
					c.Parent = parent;
				parent.Controls.Remove(boxdata.MFPanel);
				boxdata.MFPanel.Dispose();
			}

			if(BoxData.formafterclose != null)
			{
				// A form already on the stack only needs showing; a new one goes through ShowForm
				// to be pushed.
				if(f.MainControls.Forms.Contains(BoxData.formafterclose))
					DoShow(BoxData.formafterclose);
				else
					ShowForm(BoxData.formafterclose);
				BoxData.formafterclose = null;
			}
			parent.Refresh();
			
			boxdata = null;
		}

		public static string SelectCustomer(Form1 mf, string login) { return SelectCustomer(mf, login, true); }

		public static string SelectCustomer(Form1 mf, string login, bool normal)
		{
			// A null login gives null without touching the database.
			if (login == null)
				return null;
			string code = null;

			DateTime last_dt = iFunc.NEVER;
			SqlCeDataAdapter da;
			SqlCeCommand cmd;
			
			cmd = mf.Sql.LastVisitCmd;
			cmd.Parameters["LOGIN"].Value = login;

			// Any failure reading the last visit leaves last_dt at iFunc.NEVER.
			try 
			{ 
				object o = cmd.ExecuteScalar(); 
				if (o != null && o != DBNull.Value && o is DateTime)
					last_dt = (DateTime)o;
			}
			catch {}

			cmd = mf.Sql.CustomerSelectionCommand;

			cmd.Parameters["LOGIN"].Value = login;

			da = new SqlCeDataAdapter(cmd);

			if(CustDS == null)
				CustDS = new DataSet();
			CustDS.Tables.Clear();

			da.Fill(CustDS);
			// When normal is true, the rows are loaded into mf.Customer and the code it gives is
			// returned, and the customer is cleared when there are no rows. Otherwise only the
			// first row's COMPANY is returned and mf.Customer is untouched. Without rows the
			// result is null.
			if (normal)
			{
				if (CustDS.Tables.Count >= 1 && CustDS.Tables[0].Rows.Count >= 1)
					code = mf.Customer.UpdateFrom(CustDS.Tables[0].Rows, last_dt);
				else mf.Customer.Clear();
			}
			else
			{
				if (CustDS.Tables.Count >= 1 && CustDS.Tables[0].Rows.Count >= 1)
					code = iFunc.Str(CustDS.Tables[0].Rows[0], "COMPANY");
			}
			return code;
		}

		#region Dialog Functions

		public DialogResult ShowMsg(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defButton)
		{
			DialogResult ret;
			Form1 mf = MainForm;
			bool hideOnDeactivate = false;
			// HideOnDeactivate is switched off while the message box is up and restored only if it
			// was on.
			if(mf != null)
			{
				hideOnDeactivate = mf.HideOnDeactivate;
				if(hideOnDeactivate)
					mf.HideOnDeactivate = false;
			}
			ret = MessageBox.Show(text, caption, buttons, icon, defButton);
			if(mf != null && hideOnDeactivate)
				mf.HideOnDeactivate = true;
			return ret;
		}

		public DialogResult ShowMsg(string text, string caption)
		{
			return ShowMsg(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);
		}

		public DialogResult ShowMsg(string text)
		{
			return ShowMsg(text, string.Empty);
		}

		#endregion

		public static void FixForDisplayOnCe(Form f) { FixForDisplayOnCe(f, true); }

		public static void FixForDisplayOnCe(Form f, bool add)
		{
			// When add is true, every direct child moves down by heightdiff; when false, it moves
			// back up. Calls are not idempotent, so each call shifts again.
			int shift = add ? heightdiff : -heightdiff;
			foreach(Control c in f.Controls)
				c.Top += shift;
		}

		public static void StandardActions(Form1 f1, Form f)
		{
			if (f1.IsCE)
				FixForDisplayOnCe(f);

			// The input panel is set only when iFunc.AutoKeyboard is on.
			if (iFunc.AutoKeyboard)
			    IncaTextBox2.SetSIP(f, f1.iP);
		}
	}
}
