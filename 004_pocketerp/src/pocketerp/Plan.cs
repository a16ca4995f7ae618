/*
 * Lets the operator browse a monthly calendar and work with one day's plan entries. MakeCalendar
 * writes each month as an HTML file and loads it into the HTML view. Clicking a day raises
 * hv1_Navigating, which parses the link as a day number and fills the list view with that day's
 * rows. Selecting a row sets CurLogin, CurPlanDateTime and unsent and enables the buttons that the
 * OK, drop and visit handlers use. The list items, plands rows and plancust logins share one
 * index, and IncaInit's pushed toolbar state is popped on closing.
 */
using System;
using System.Data.SqlServerCe;
using System.Data;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;

using com.bratanix;

namespace pocketerp {
	/// <summary>
	/// Summary description for Plan.
	/// </summary>
	public class Plan : System.Windows.Forms.Form, IIncaForm {
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label PlanDate;
		private FormHelper fh;
		private HtmlView hv1;
		/// <summary>
		/// Logins of the listed rows in list order, so a selected index maps straight to a login.
		/// </summary>
		private ArrayList plancust;
		private System.Windows.Forms.ContextMenu contextMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem InsVis;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.ListView lv;
		private System.Windows.Forms.MenuItem DropMenuItem;

		/// <summary>
		/// Result of the last day query; row i matches list item i, and it is null when no table
		/// came back.
		/// </summary>
		private DataSet plands;
		/// <summary>
		/// Distinct plan dates for the current agent and reseller, plus every calendar file
		/// written, which are deleted on closing.
		/// </summary>
		ArrayList planDates, calfiles;
		string calendarfile;
		/// <summary>
		/// Zero until the first MakeCalendar call, so PrepareCalendar then starts at today's month
		/// and afterwards keeps the shown month.
		/// </summary>
		int calendarmonth, calendaryear;

		/// <summary>
		/// Built on the first day query; later queries refresh only its parameter values and
		/// connection.
		/// </summary>
		SqlCeCommand plancmd;
		SqlCeParameterCollection planParams;
		string CurLogin = null;
		DateTime CurPlanDateTime;
		/// <summary>
		/// Taken from the selected row's UNSENT flag; picks which confirmation the drop handler
		/// shows.
		/// </summary>
		bool unsent = false;
		/// <summary>
		/// Kept so a deletion can replay the last day navigation and rebuild the list.
		/// </summary>
		WebBrowserNavigatingEventArgs LastNavEvArgs;

		public Plan() {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			fh = new FormHelper(this);
			plancust = new ArrayList();
			calfiles = new ArrayList();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.label7 = new System.Windows.Forms.Label();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.InsVis = new System.Windows.Forms.MenuItem();
            this.DropMenuItem = new System.Windows.Forms.MenuItem();
            this.PlanDate = new System.Windows.Forms.Label();
            this.hv1 = new HtmlView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.lv = new System.Windows.Forms.ListView();
            this.SuspendLayout();
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold);
            this.label7.Location = new System.Drawing.Point(0, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 16);
            this.label7.Text = "Πλάνο χειριστή";
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.Add(this.menuItem1);
            this.contextMenu1.MenuItems.Add(this.InsVis);
            this.contextMenu1.MenuItems.Add(this.DropMenuItem);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "Επιλογή πελάτη";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // InsVis
            // 
            this.InsVis.Text = "Επίσκεψη";
            this.InsVis.Click += new System.EventHandler(this.InsVisit_Click);
            // 
            // DropMenuItem
            // 
            this.DropMenuItem.Text = "Διαγραφή";
            this.DropMenuItem.Click += new System.EventHandler(this.DropMenuItem_Click);
            // 
            // PlanDate
            // 
            this.PlanDate.Font = new System.Drawing.Font("Arial", 7F, System.Drawing.FontStyle.Bold);
            this.PlanDate.Location = new System.Drawing.Point(104, 0);
            this.PlanDate.Name = "PlanDate";
            this.PlanDate.Size = new System.Drawing.Size(128, 16);
            this.PlanDate.Visible = false;
            // 
            // hv1
            // 
            this.hv1.Location = new System.Drawing.Point(0, 16);
            this.hv1.Name = "hv1";
            this.hv1.Size = new System.Drawing.Size(224, 160);
            this.hv1.Url = new System.Uri("about:blank");
            this.hv1.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.hv1_Navigating);
            this.hv1.Navigated += new System.Windows.Forms.WebBrowserNavigatedEventHandler(this.hv1_Navigated);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Ώρα";
            this.columnHeader1.Width = 50;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Πελάτης";
            this.columnHeader2.Width = 120;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Σχόλιο/Τόπος";
            this.columnHeader3.Width = 65;
            // 
            // lv
            // 
            this.lv.Columns.Add(this.columnHeader1);
            this.lv.Columns.Add(this.columnHeader2);
            this.lv.Columns.Add(this.columnHeader3);
            this.lv.ContextMenu = this.contextMenu1;
            this.lv.Enabled = false;
            this.lv.FullRowSelect = true;
            this.lv.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lv.Location = new System.Drawing.Point(0, 176);
            this.lv.Name = "lv";
            this.lv.Size = new System.Drawing.Size(224, 80);
            this.lv.TabIndex = 3;
            this.lv.View = System.Windows.Forms.View.Details;
            this.lv.Visible = false;
            this.lv.EnabledChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
            this.lv.SelectedIndexChanged += new System.EventHandler(this.lv_SelectedIndexChanged);
            // 
            // Plan
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(638, 455);
            this.Controls.Add(this.hv1);
            this.Controls.Add(this.PlanDate);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.lv);
            this.Name = "Plan";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.Plan_Closing);
            this.Resize += new System.EventHandler(this.Plan_Resize);
            this.ResumeLayout(false);

		}
		#endregion

		#region IIncaForm Members

		/// <summary>
		/// Installs this form's handlers over the saved toolbar state, with OK, visit insert and
		/// drop disabled until a row is selected. Plan_Closing restores the pushed state, so the
		/// two must pair.
		/// </summary>
		public void IncaInit() {
			Form1 mf = FormHelper.MainForm;

			BTool.PushState();
			BTool.ClearAllHandlers();

			BTool bt;
			bt = mf[BToolType.Cancel];
			bt.Handler = new EventHandler(Cancel_Click);
			bt.Enabled = true;

			bt = mf[BToolType.OK];
			bt.Handler = new EventHandler(OK_Click);
			bt.Enabled = false;

			bt = mf[BToolType.Back];
			bt.Handler = new EventHandler(Back_Click);
			bt.Enabled = true;

			bt = mf[BToolType.Fore];
			bt.Handler = new EventHandler(Fore_Click);
			bt.Enabled = true;

			bt = mf[BToolType.VisitInsert];
			bt.Handler = new EventHandler(InsVisit_Click);
			bt.Enabled = false;

			bt = mf[BToolType.Drop];
			bt.Handler = new EventHandler(DropMenuItem_Click);
			bt.Enabled = false;

			PrepareCalendar();
			iFunc.GetListViewColumnWidths(lv, "Plan");
			hv1.Focus();
		}

		#endregion

		private void PrepareCalendar() {
			planDates = new ArrayList();
			// GROUP BY returns each plan date once; MakeCalendar matches these against calendar
			// days.
			SqlCeCommand cmd = new SqlCeCommand("SELECT PLANDATE FROM ISHOP_TPLAN \r\n" +
				"\t\t\t\tWHERE AGENTID=? AND RESELID=? GROUP BY PLANDATE", iFunc.DB);
			SqlCeParameterCollection cmdprm = cmd.Parameters;
			cmdprm.Add("AGENTID", SqlDbType.NVarChar).Value = FormHelper.MainForm.AgentID;
			cmdprm.Add("RESELID", SqlDbType.NVarChar).Value = FormHelper.MainForm.ReselID;

			SqlCeDataReader r = cmd.ExecuteReader();
			while (r.Read()) planDates.Add((DateTime)r["PLANDATE"]);
			r.Close();

			MakeCalendar(calendarmonth > 0 ? calendarmonth : DateTime.Today.Month, calendarmonth > 0 ? calendaryear : DateTime.Today.Year);
		}

		private void Plan_Closing(object sender, System.ComponentModel.CancelEventArgs e) {
			iFunc.StoreListViewColumnWidths(lv, "Plan");
			BTool.PopState();
			// Deletes each generated month file; MakeCalendar adds each path only once.
			foreach (string fn in calfiles) if (File.Exists(fn)) File.Delete(fn);
			calfiles.Clear();
		}

		private void Cancel_Click(object sender, System.EventArgs e) {
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void OK_Click(object sender, System.EventArgs e) {
			if (lv.SelectedIndices.Count == 0) return;
			// Closes with OK only when the customer lookup for the selected login returns an
			// object.
			if (null != FormHelper.SelectCustomer(FormHelper.MainForm, (string)plancust[lv.SelectedIndices[0]]))
				fh.SetMainResult(DialogResult.OK);
		}

		private void Back_Click(object sender, EventArgs e) {
			lv.Visible =
				lv.Enabled =
				PlanDate.Visible = false;
			// January steps back to December of the previous year; the list is hidden because it
			// belongs to a day of the old month.
			MakeCalendar(calendarmonth == 1 ? 12 : calendarmonth - 1, calendarmonth == 1 ? calendaryear - 1 : calendaryear);
		}

		private void Fore_Click(object sender, EventArgs e) {
			lv.Visible =
				lv.Enabled =
				PlanDate.Visible = false;
			MakeCalendar(calendarmonth == 12 ? 1 : calendarmonth + 1, calendarmonth == 12 ? calendaryear + 1 : calendaryear);
		}

		private void MakeCalendar(int m, int y) {
			TimeSpan oneDay = new TimeSpan(1, 0, 0, 0);

			// Last day is the first of the next month minus one day: for m = 12 that is 1 January
			// of y + 1, giving 31 December of y.
			DateTime curdate, first, last = new DateTime(m == 12 ? y + 1 : y, m == 12 ? 1 : m + 1, 1) - oneDay;
			first = new DateTime(y, m, 1);
			// The walk then steps back to the previous Sunday, so column 0 is Sunday as in
			// DayNames[0].
			curdate = first;
			calendarmonth = m;
			calendaryear = y;
			while (curdate.DayOfWeek != DayOfWeek.Sunday) curdate -= oneDay;

			DateTimeFormatInfo dti = DateTimeFormatInfo.CurrentInfo;

			// One file per month and year under the application path, overwritten each time that
			// month is shown.
			calendarfile = string.Format("{0}{1}-{2}.htm", iFunc.AppPath, m, y);
			StreamWriter cs = new StreamWriter(calendarfile, false, Encoding.UTF8);
			cs.WriteLine(@"<HTML><HEAD><META HTTP-EQUIV=""Content-Type"" CONTENT=""text/html; charset=UTF-8"">
							<TITLE>Pocket.ERP</TITLE><STYLE>
							.NOTTODAY { color: black; text-decoration: none; }
							.NOTTODAY_APP { color: blue; font-weight: bold; } 
							.TODAY { color: red; text-decoration: none; }
							.TODAY_APP { color:red; font-weight: bold; } 
				</STYLE></HEAD><BODY MARGINHEIGHT=""0"" TOPMARGIN=""0"" BOTTOMMARGIN=""0"">
				<TABLE WIDTH=""100%"" BORDER=""1""><TR ALIGN=""center"">
				<TD COLSPAN=""7"" BGCOLOR=""green""><B><FONT COLOR=""WHITE"">");
			cs.Write(string.Format("{0} {1}</FONT></B></TD></TR>", dti.MonthNames[m - 1], y));

			// Row 0 holds weekday names; up to six week rows follow, stopping once the walk passes
			// the month's last day.
			for (int w = 0; w < 7; w++) {
				if (curdate > last) break;

				if (w == 0) cs.Write(@"<TR ALIGN=""center"" BGCOLOR=""Aqua"">");
				else cs.Write(@"<TR ALIGN=""center"">");

				for (int h = 0; h < 7; h++) {
					if (w == 0) { // first row - days' names
						cs.Write(string.Format("<TD><B>{0}</B></TD>", dti.DayNames[h].Substring(0, 2)));
						continue;
					}

					if (h == 0 || h == 6) cs.Write(@"<TD BGCOLOR=""silver"">");
					else cs.Write("<TD>");
					if (curdate.Month == m) { // the day belongs to this month
						bool istoday = (curdate == DateTime.Today);
						// Matching uses exact DateTime equality, so a plan date with a time part
						// never marks its day.
						bool hasapp = (planDates.IndexOf(curdate) >= 0);
						string style = istoday ?
							hasapp ? "TODAY_APP" : "TODAY" :
							hasapp ? "NOTTODAY_APP" : "NOTTODAY";
						// Days with entries link to their plain number and others to the number
						// prefixed with a minus, which hv1_Navigating does not load as a day.
						cs.Write(string.Format("<A HREF=\"{0}{1}\" CLASS=\"{2}\">{3}</A>", !hasapp ? "-" : string.Empty, curdate.Day, style, curdate.Day));
					} else
						cs.Write("<A HREF=\"0\" CLASS=\"NOTTODAY\">&nbsp;&nbsp;</A>");
					// Cells outside the month still advance the walk, so every column stays
					// aligned.
					curdate += oneDay;
					cs.Write("</TD>");
				}

				cs.WriteLine("</TR>");
			}

			cs.WriteLine("</TABLE></BODY></HTML>");

			cs.Close();

			if (!calfiles.Contains(calendarfile)) calfiles.Add(calendarfile);
			// Navigating to the file's path raises hv1_Navigating, where the path fails to parse
			// as a number, so the list stays hidden until a day is clicked.
			hv1.Navigate(new Uri(calendarfile));
		}

		/// <summary>
		/// Also wired to EnabledChanged, so enabling or disabling the list recomputes the buttons.
		/// With no selection or a disabled list, CurLogin stays null and visit insert is disabled.
		/// </summary>
		private void lv_SelectedIndexChanged(object sender, System.EventArgs e) {
			CurLogin = null;

			int index = lv.SelectedIndices.Count > 0 ? lv.SelectedIndices[0] : -1;

			// OK is left untouched while a visit form is open; insvisit_BoxClosing clears the
			// field.
			if (insvisit == null) FormHelper.MainForm[BToolType.OK].Enabled = lv.Enabled && index >= 0;

			bool isvisit = false;
			DataTable tab = plands == null || plands.Tables.Count == 0 ? null : plands.Tables[0];
			DateTime selecteddate;
			int plantime;
			DateTime last;
			TimeSpan plantimespan;
			if (lv.Enabled && tab != null && index >= 0) {
				unsent = (byte)tab.Rows[index]["UNSENT"] != 0;
				CurLogin = (string)tab.Rows[index]["LOGIN"];
				selecteddate = ((DateTime)tab.Rows[index]["PLANDATE"]).Date;
				plantime = (int)tab.Rows[index]["PLANTIME"];
				last = selecteddate + new TimeSpan(23, 59, 59);
				// Visit insert is offered only when no visit by this login is recorded between the
				// selected day's midnight and 23:59:59.
				isvisit = !FormHelper.MainForm.DidVisit(CurLogin, selecteddate, last);
				// PLANTIME packs hours times 10000 plus minutes times 100: 143000 gives 14 hours
				// and 3000 / 100 = 30 minutes.
				plantimespan = new TimeSpan(plantime / 10000, (plantime % 10000) / 100, 0);
				CurPlanDateTime = selecteddate + plantimespan;
			}

			FormHelper.MainForm[BToolType.Drop].Enabled = DropMenuItem.Enabled = index >= 0;
			FormHelper.MainForm[BToolType.VisitInsert].Enabled = InsVis.Enabled = isvisit;
		}

		private void hv1_Navigating(object sender, System.Windows.Forms.WebBrowserNavigatingEventArgs e) {
			LastNavEvArgs = e;
			bool success = false;

			int dayofmonth;

			try {
				lv.BeginUpdate();
				lv.Items.Clear();
				plancust.Clear();

				// A positive number is a day of the shown month; text that fails to parse throws
				// FormatException, caught below, leaving the list hidden.
				if ((dayofmonth = Convert.ToInt32(e.Url.OriginalString)) > 0) {
					DateTime day = new DateTime(calendaryear, calendarmonth, dayofmonth);

					PlanDate.Text = day.ToShortDateString();

					// The command is built once; later calls only rebind it when iFunc.DB is a
					// different connection.
					if (plancmd == null) {
						plancmd = new SqlCeCommand(@"SELECT * FROM ISHOP_TPLAN t1
							LEFT JOIN ISHOP_MBR t2 ON (t1.AGENTID=t2.AGENTID AND
							t1.LOGIN=t2.LOGIN)
 							WHERE t1.AGENTID=? AND t1.RESELID=? AND PLANDATE=?", iFunc.DB);
						planParams = plancmd.Parameters;
						planParams.Add("AGENTID", SqlDbType.NVarChar);
						planParams.Add("RESELID", SqlDbType.NVarChar);
						planParams.Add("PLANDATE", SqlDbType.DateTime);
					}
					else if (plancmd.Connection != iFunc.DB) plancmd.Connection = iFunc.DB;

					planParams["AGENTID"].Value = FormHelper.MainForm.AgentID;
					planParams["RESELID"].Value = FormHelper.MainForm.ReselID;
					planParams["PLANDATE"].Value = day;
					plands = new DataSet();
					new SqlCeDataAdapter(plancmd).Fill(plands);
					if (plands.Tables.Count == 0) plands = null;
					// Each row adds one list item and one login in the same order, keeping the
					// shared index valid.
					if (plands != null) foreach (DataRow r in plands.Tables[0].Rows) {
						string login = (string)r["LOGIN"];
						int t = (int)r["PLANTIME"];
						// For 93000 this gives " 9:30": hours padded to two characters, minutes
						// zero-filled.
						string s_time = string.Format("{0,2:G}:{1,2:00}", t / 10000, (t % 10000) / 100);
						string s_lname = string.Format("{0} [{1}]", login, iFunc.Str(r, "COMPANY")).Trim();
						string s_place = iFunc.Str(r, "PLACE").Trim();
						string[] row = {s_time, s_lname, s_place};
						lv.Items.Add(new ListViewItem(row));
						plancust.Add(login);
					}
				}

				else if ((dayofmonth = Convert.ToInt32(e.Url.ToString().Substring(1))) > 0) {
				}

				if (lv.Items.Count > 0) success = true;
			} catch (FormatException) {
			} catch (Exception ex) {
				iFunc.ExcMessage(ex);
			} finally {
				lv.EndUpdate();
			}

			// An empty day or a failure hides and disables the list, which through EnabledChanged
			// also disables the row buttons.
			PlanDate.Visible = lv.Visible = lv.Enabled = success;
		}

		/// <summary>
		/// Non-null while a visit form opened from here is showing.
		/// </summary>
		InsPlanOrVisit insvisit;

		private void menuItem1_Click(object sender, System.EventArgs e) {
			OK_Click(sender, e);
		}

		private void DropMenuItem_Click(object sender, System.EventArgs e) {
			DataTable tab = plands == null || plands.Tables.Count == 0 ? null : plands.Tables[0];
			int index = lv.SelectedIndices.Count > 0 ? lv.SelectedIndices[0] : -1;
			if (tab == null || index < 0) return;
			// Unsent entries get a plain confirmation; sent ones get a longer warning with No as
			// the default button.
			if (unsent) {
				if (IncaGlobal.Confirm("Διαγραφή καταχώρισης στο πλάνο.") != DialogResult.Yes) return;
			}
			else {
				if (MessageBox.Show("Η εγγραφή αυτή έχει αποσταλεί στον κεντρικό Η/Υ, και θα πρέπει άμεσα να τη διαγράψετε και απο εκεί με τη βοήθεια του διαχειριστή του συστήματος. Θέλετε να διαγραφεί τοπικά;", FormHelper.MainForm.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes) return;
			}

			SqlCeCommand cmd = FormHelper.MainForm.Sql.DeleteFromPlanCommand;
			SqlCeParameterCollection p = cmd.Parameters;
			DataRow r = tab.Rows[index];
			p["PLANDATE"].Value = r["PLANDATE"];
			p["PLANTIME"].Value = r["PLANTIME"];
			p["LOGIN"].Value = r["LOGIN"];

			try {
				cmd.ExecuteNonQuery();
				// Reloads plan dates and redraws the month so the day's link updates, then replays
				// the last day navigation to rebuild that day's list.
				PrepareCalendar();
				hv1_Navigating(hv1, LastNavEvArgs);
			} catch (Exception ex) {
				iFunc.ExcMessage(ex);
			}
		}

		private void InsVisit_Click(object sender, System.EventArgs e) {
		
			// CurLogin is set only by a valid row selection, so a click with no selection does
			// nothing.
			if (CurLogin != null) {
				insvisit = new InsPlanOrVisit(false, CurLogin, CurPlanDateTime);
				insvisit.BoxClosing += new EventHandler(insvisit_BoxClosing);
				FormHelper.ShowForm(insvisit);
			}
		}

		private void insvisit_Success(object sender, EventArgs e) {
			PrepareCalendar();
		}

		private void insvisit_BoxClosing(object sender, EventArgs e) {
			insvisit = null;
		}

		private void Plan_Resize(object sender, EventArgs e) {
			// Returns early while no main form exists; otherwise the view and list take the main
			// form's width minus one.
			if (FormHelper.MainForm == null) return;
			hv1.Width = 
				lv.Width = FormHelper.MainForm.AbsWidth-1;
		}

		private void hv1_Navigated(object sender, WebBrowserNavigatedEventArgs e) {
			hv1.Invalidate();
		}

	}
}
