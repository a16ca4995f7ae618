/*
 * Runs the File menu screens and the screens behind the licence check the way a user would, on the
 * live program of the shared App fixture. Helpers click menu items found by text, tap toolbar
 * buttons once they are enabled, tap list headers through ListView's protected OnColumnClick, and
 * read private controls through Field. Stage3 first makes sure the salesman's data is downloaded,
 * then opens the plan or the personal tasks. PlanCustomer and Personal build on it to reach the
 * customer tasks and the personal screens. Each test returns to the main choice with F.Home in
 * finally, and it restores config.txt, backup folders or changed rows, so the next test starts
 * from the main screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using com.bratanix;
using pocketerp;
using static AppFixture;

// The screens of the File menu (settings, update dates, rebuild, backup) and those behind the licence check (plan,
// customer tasks, visits, ledger, item card, customer and item search, plan entry), as a user runs them
[Collection("App")]
public class ScreensTests
{
	readonly AppFixture F;
	public ScreensTests(AppFixture f) { F = f; }

	// the menu item of the main menu with that text, clicked
	void Menu(string text)
	{
		// Posted instead of run through F.Ui, as later steps wait for the screen or message box
		// the item opens.
		F.Post(() => Find(F.Main.Menu.MenuItems, text).PerformClick());
	}

	/// <summary>
	/// Searches the whole menu tree depth first and returns the first item whose text matches, or
	/// null if none does.
	/// </summary>
	static MenuItem Find(Menu.MenuItemCollection l, string text)
	{
		foreach (MenuItem m in l)
		{
			MenuItem s = m.Text == text ? m : Find(m.MenuItems, text);
			if (s != null) return s;
		}
		return null;
	}

	// a tap on the toolbar button of the tool, once it is enabled
	void Tool(BToolType t)
	{
		// Calls the button's handler directly with the button as sender, as a tap would, but only
		// after it is enabled.
		F.WaitFor(() => F.Main[t].Enabled, t + " enabled");
		F.Post(() => F.Main[t].Handler(F.Main[t].Button, EventArgs.Empty));
	}

	// a tap on the header of that column of the list
	void Header(ListView lv, int col)
	{
		F.Ui(() => typeof(ListView).GetMethod("OnColumnClick", Priv).Invoke(lv, new object[] { new ColumnClickEventArgs(col) }));
	}

	// the customers, items, ledger and stock cards of the salesman, through the program's full download
	void Data()
	{
		// The download is skipped once both the ledger and the items already have rows, so only
		// the first test that needs data pays for it.
		if (F.Count("SELECT COUNT(*) FROM G1100") > 0 && F.Count("SELECT COUNT(*) FROM ISHOP_ITEM") > 0) return;
		F.Post(() => F.Main.DoSync(Form1.SyncEnum.GetKartAll));
		// A message starting with "Μεταφέρθηκαν" marks the end of the download.
		Assert.StartsWith("Μεταφέρθηκαν", F.Message());
	}

	// Stage 3 as MainWorkA opens it for the plan or the personal tasks once the licence check has passed
	void Stage3(string selection)
	{
		Data();
		F.Stage3<Form>(selection, delegate
		{
			if (selection == "plan")
			{
				// UpdatePlan is private, so it is invoked by reflection before the Plan screen is
				// built.
				typeof(Form1).GetMethod("UpdatePlan", Priv).Invoke(F.Main, null);
				return new Plan();
			}
			// Reuses the main form's f3 if it has one, sets it to the first personal page, and
			// stores it back so the program works on the same instance.
			Form3 f3 = Field<Form3>(F.Main, "f3") ?? new Form3();
			f3.State = Form3State.Personal1;
			F.Set("f3", f3);
			return f3;
		});
	}

	// the row of the list with that text in that column
	ListViewItem Row(ListView lv, int col, string text)
	{
		return F.Ui(delegate
		{
			// Runs on the UI thread and returns the first matching row, or null.
			foreach (ListViewItem i in lv.Items)
				if (i.SubItems[col].Text == text) return i;
			return null;
		});
	}

	// From the plan: the first entry of today for C001, chosen ("Επιλογή πελάτη") into the customer tasks
	Form3 PlanCustomer()
	{
		Stage3("plan");
		Plan p = (Plan)F.Top;
		// Following the link with today's day number lists that day's entries.
		F.Ui(() => Field<HtmlView>(p, "hv1").Follow(DateTime.Today.Day.ToString()));
		ListView lv = Field<ListView>(p, "lv");
		ListViewItem it = Row(lv, 1, "C001 [ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.]");
		F.Ui(() => it.Selected = true);
		Tool(BToolType.OK);
		F.WaitFor(() => F.Top is Form3, "the customer tasks");
		return (Form3)F.Top;
	}

	// The config screen of that menu item: its row r (named name) chosen, set() and "buttonEx1"; gives its grid
	DataGrid Setting(string menu, int r, string name, Action<Config> set)
	{
		Menu(menu);
		F.WaitFor(() => F.Top is Config, menu);
		Config c = (Config)F.Top;
		DataGrid g = Field<DataGrid>(c, "dg1");
		F.Ui(delegate
		{
			// Column 1 holds the value and column 0 the setting's name, which is checked against
			// name before editing.
			g.CurrentCell = new DataGridCell(r, 1);
			Assert.Equal(name, g[r, 0]);
			set(c);
			Field<OpenNETCF.Windows.Forms.Button2>(c, "buttonEx1").PerformClick();
		});
		return g;
	}

	[Fact]
	public void SettingIsSavedToConfigAndReadBack()
	{
		// old is written back in finally, so the changed backup path does not affect later tests.
		string cfg = iFunc.AppPath + "config.txt", old = File.ReadAllText(cfg);
		F.MainChoice();
		try
		{
			// The value contains '=', and the saved line must still keep it whole.
			Setting("Βασικές Παράμετροι", 4, "Διαδρομή αντιγράφων ασφαλείας", c => Field<TextBox>(c, "PValue").Text = "/srv/pocket/backup=2026");
			Tool(BToolType.Save);
			Assert.Equal("Για να ισχύσουν οι νέες ρυθμίσεις, επανεκκινήστε την εφαρμογή", F.Message());
			F.WaitFor(() => F.Top is Form2, "the main choice");
			Assert.Contains("BackupPath=/srv/pocket/backup=2026", File.ReadAllLines(cfg));
			// Saving one setting must keep the others, such as the server address.
			Assert.Contains("RemoteDB=" + F.Server.Address, File.ReadAllLines(cfg));
			Menu("Βασικές Παράμετροι");
			F.WaitFor(() => F.Top is Config, "the basic parameters");
			// Row 4 of a freshly opened screen shows the value read back from config.txt.
			Assert.Equal("/srv/pocket/backup=2026", F.Ui(() => Field<DataGrid>(F.Top, "dg1")[4, 1]));
		}
		finally
		{
			F.Home();
			File.WriteAllText(cfg, old);
		}
	}

	[Fact]
	public void UpdateDatesResetTableDate()
	{
		F.MainChoice();
		try
		{
			// Row 8 is ISHOP_CTG; the grid shows the date as dd-MM-yyyy.
			DataGrid g = Setting("Ημ/νίες ενημέρωσης", 8, "ISHOP_CTG", c => Field<DateTimePicker>(c, "PValueDate").Value = new DateTime(2025, 3, 25));
			Assert.Equal("25-03-2025", F.Ui(() => g[8, 1]));
			Tool(BToolType.Save);
			F.WaitFor(() => F.Top is Form2, "the main choice");
			Assert.Equal(new DateTime(2025, 3, 25), iFunc.GetLastUpdDate("ISHOP_CTG", F.Main.AgentID));
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void RebuildKeepsTheData()
	{
		F.MainChoice();
		// Packs three counts into one number. For example, 5 documents, 2 resellers and 3 visits
		// give 5 + 2000 + 3000000 = 3002005. Any change to a count changes the sum as long as the
		// first two stay below 1000.
		string sql = "SELECT (SELECT COUNT(*) FROM ISSUEDOC) + (SELECT COUNT(*) FROM RESELLER) * 1000 + (SELECT COUNT(*) FROM ISHOP_CUVISIT) * 1000000";
		int before = F.Count(sql);
		Menu("Ανακατασκευή βάσης δεδομένων");
		Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
		Thread.Sleep(1000);	// the rebuild runs once the box has closed
		F.WaitFor(() => iFunc.DB.State == System.Data.ConnectionState.Open && F.Top is Form2, "the database again");
		Assert.Equal(before, F.Count(sql));
		// After the rebuild, no file with "incadb-n" in its name is left in the database folder or
		// in its parent.
		Assert.Empty(Directory.GetFiles(Path.GetDirectoryName(F.DbDir), "*incadb-n*"));
		Assert.Empty(Directory.GetFiles(F.DbDir, "*incadb-n*"));
	}

	[Fact]
	public void BackupTakenAndRestored()
	{
		F.MainChoice();
		// The backup folder is deleted in finally, so other tests never find a stale backup.
		string dir = iFunc.BackupPath;
		try
		{
			Menu("Λήψη");
			F.WaitFor(() => F.Top is Backup, "the backup");
			Tool(BToolType.OK);
			F.WaitFor(() => F.Top is Form2, "the main choice");
			Assert.True(File.Exists(Path.Combine(dir, "incadb.sdf")));
			Assert.True(File.Exists(Path.Combine(dir, "config.txt")));
			int n = F.Count("SELECT COUNT(*) FROM ISSUEDOC");
			// The documents are deleted, so only the restore can bring back the n rows.
			F.Exec("DELETE FROM ISSUEDOC");
			Menu("Επαναφορά");
			F.WaitFor(() => F.Top is Backup, "the restore");
			F.Ui(() => Field<CheckBox>(F.Top, "checkBox1").Checked = true);
			Tool(BToolType.OK);
			F.WaitFor(() => F.Top is Form2, "the main choice");
			Assert.Equal(n, F.Count("SELECT COUNT(*) FROM ISSUEDOC"));
		}
		finally
		{
			F.Home();
			Directory.Delete(dir, true);
		}
	}

	[Fact]
	public void RestoreWithoutBackupSaysSo()
	{
		F.MainChoice();
		try
		{
			// Each restore option on its own, with no backup present, must show a message that
			// names the backup path.
			foreach (string c in new[] {"checkBox1", "checkBox2", "checkBox3"})
			{
				Menu("Επαναφορά");
				F.WaitFor(() => F.Top is Backup, "the restore");
				F.Ui(() => Field<CheckBox>(F.Top, c).Checked = true);
				Tool(BToolType.OK);
				Assert.Contains(iFunc.BackupPath, F.Message());
				F.WaitFor(() => F.Top is Form2, "the main choice");
			}
		}
		finally
		{
			F.Home();
			Directory.Delete(iFunc.BackupPath, true);
		}
	}

	[Fact]
	public void PlanShowsPlannedDayAndDeletesEntry()
	{
		Stage3("plan");
		try
		{
			Plan p = (Plan)F.Top;
			HtmlView hv = Field<HtmlView>(p, "hv1");
			// The generated calendar page marks today's day with the TODAY_APP class.
			Assert.Contains("CLASS=\"TODAY_APP\">" + DateTime.Today.Day + "<", File.ReadAllText(hv.Url.LocalPath));
			F.Ui(() => hv.Follow(DateTime.Today.Day.ToString()));
			ListView lv = Field<ListView>(p, "lv");
			ListViewItem it = Row(lv, 1, "C001 [ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.]");
			// PLANTIME 93000 is the 9:30 entry the list shows as " 9:30".
			Assert.Equal(" 9:30", F.Ui(() => it.Text));
			Assert.Equal("Έδρα πελάτη", F.Ui(() => it.SubItems[2].Text));
			F.Ui(() => it.Selected = true);
			Tool(BToolType.Drop);
			// Deleting an entry that has already been sent asks first; the answer given is Yes.
			Assert.StartsWith("Η εγγραφή αυτή έχει αποσταλεί", F.Message(DialogResult.Yes));
			F.WaitFor(() => Row(lv, 1, "C001 [ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.]") == null, "the entry gone");
			Assert.Equal(0, F.Count("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE LOGIN='C001' AND PLANTIME=93000"));
			// an entry of a customer not on the device: its visit box takes no confirm
			string tplan = "INSERT INTO ISHOP_TPLAN (PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE) VALUES (0,1,?,?,?,100000,?,'')";
			// C999 is not among the device's customers, so its row shows an empty name as "C999
			// []".
			F.Exec(tplan, F.Main.AgentID, F.Main.ReselID, DateTime.Today, "C999");
			F.Ui(() => hv.Follow(DateTime.Today.Day.ToString()));
			F.Ui(() => Row(lv, 1, "C999 []").Selected = true);
			Tool(BToolType.VisitInsert);
			F.WaitFor(() => F.Top is InsPlanOrVisit, "the visit box");
			// The Green (confirm) button stays disabled for such a customer.
			Assert.False(F.Ui(() => F.Main[BToolType.Green].Enabled));
			F.Ui(() => F.Top.Close());
			// an entry of the next month deleted there: the calendar stays at that month
			DateTime next = DateTime.Today.AddMonths(1);
			F.Exec(tplan, F.Main.AgentID, F.Main.ReselID, next, "C001");
			// Fore moves the calendar on a month before that month's day is followed.
			Tool(BToolType.Fore);
			F.Ui(() => hv.Follow(next.Day.ToString()));
			F.Ui(() => Row(lv, 1, "C001 [ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.]").Selected = true);
			Tool(BToolType.Drop);
			Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
			F.WaitFor(() => F.Count("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE LOGIN='C001' AND PLANDATE=?", next) == 0, "the entry gone");
			// The page file is named by month and year, so this proves the calendar stayed on next
			// month.
			Assert.EndsWith(next.Month + "-" + next.Year + ".htm", F.Ui(() => hv.Url.LocalPath));
		}
		finally
		{
			// The C999 entry is removed even when the test fails.
			F.Exec("DELETE FROM ISHOP_TPLAN WHERE LOGIN='C999'");
			F.Home();
		}
	}

	[Fact]
	public void NewVisitIsStoredAndSent()
	{
		try
		{
			Form3 f3 = PlanCustomer();
			Assert.Equal("ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.", F.Ui(() => Field<Label>(f3, "Customer").Text));
			F.Ui(() => f3.visitor.Checked = true);
			Tool(BToolType.RIGHT);
			F.WaitFor(() => F.Top is Visits, "the visits");
			Tool(BToolType.AddNew);
			F.WaitFor(() => F.Top is InsPlanOrVisit, "the visit box");
			F.Ui(() => Field<TextBox>(F.Top, "Comment").Text = "Παρουσίαση καταλόγου");
			Tool(BToolType.Green);
			F.WaitFor(() => F.Top is Visits, "the visits");
			Assert.True(F.Count("SELECT REASON FROM ISHOP_CUVISIT WHERE LOGIN='C001' AND COMMENT='Παρουσίαση καταλόγου'") < 1000);
			Assert.Equal(1, F.Server.Query("SELECT * FROM ISHOP_CUVISIT WHERE LOGIN='C001' AND RESELID=10 AND COMMENT='Παρουσίαση καταλόγου'").Rows.Count);
			Assert.NotNull(Row(Field<ListView>(F.Top, "lv"), 2, "Παρουσίαση καταλόγου"));
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void LedgerShowsCustomerEntriesAndBalance()
	{
		try
		{
			Form3 f3 = PlanCustomer();
			F.Ui(() => f3.info.Checked = true);
			Tool(BToolType.RIGHT);
			F.WaitFor(() => F.Top is Form4, "the customer information");
			F.Ui(() => ((Form4)F.Top).account.Checked = true);
			Tool(BToolType.Record4);
			F.WaitFor(() => F.Top is Info2, "the ledger");
			// G11FDC 0 adds the amount and any other value subtracts it. For example, 100 debit
			// and 30 credit give 70, shown as "70.00 Χ" with the Χ suffix; a negative balance
			// shows its absolute value with " Π".
			decimal b = Convert.ToDecimal(F.Scalar("SELECT SUM(CASE G11FDC WHEN 0 THEN G11VAL ELSE -G11VAL END) FROM G1100 WHERE G11CAT=1 AND G11ACC='C001'"));
			Assert.Equal(F.Count("SELECT COUNT(*) FROM G1100 WHERE G11CAT=1 AND G11ACC='C001'"), F.Ui(() => Field<ListView>(F.Top, "lv").Items.Count));
			Assert.Equal(Math.Abs(b).ToString(iFunc.CurrFormat) + (b < 0 ? " Π" : " Χ"), F.Ui(() => Field<TextBox>(F.Top, "Total").Text));
			// the year comparison (the seed's movements of C001 put aside): an item of this year (last year's sums all 0),
			// then one of last year before it (its sums of this year 0)
			F.Exec("UPDATE S8000 SET S80ACC='C001*' WHERE S80ACC='C001'");
			// The seed's own movements for C001 are moved to 'C001*', so only the rows inserted
			// below count; finally puts them back.
			string s80 = "INSERT INTO S8000 (AGENTID,WEBIO,S80CAT,S80ACC,S80COD1,S80NAM,S80DAT,S80QUA1,S80VAL1) VALUES (?,1,1,'C001',?,?,?,?,?)";
			F.Exec(s80, F.Main.AgentID, "0002", "Δοκιμή 2", DateTime.Today, 1.5m, 4.25m);
			Tool(BToolType.OK);
			F.WaitFor(() => F.Top is Form4, "the customer information");
			F.Ui(() => ((Form4)F.Top).stockon_cmp.Checked = true);
			Tool(BToolType.Record4);
			F.WaitFor(() => F.Top is Info2 && Field<ListView>(F.Top, "lv4").Items.Count > 0, "the year comparison");
			ListView lv4 = Field<ListView>(F.Top, "lv4");
			// Reads the texts of the given columns of list row r on the UI thread.
			Func<int, int[], string[]> row = (r, cols) => F.Ui(() => cols.Select(k => lv4.Items[r].SubItems[k].Text).ToArray());
			// q is "F" plus QuaDec as two digits, so a QuaDec of 3 gives "F03".
			string c = iFunc.CurrFormat, q = string.Format("F{0:00}", F.Main.QuaDec);
			Assert.Equal(new[] {"0002", 1.5m.ToString(q), 4.25m.ToString(c), 0m.ToString(c)}, row(0, new[] {0, 2, 3, 5}));
			F.Exec(s80, F.Main.AgentID, "0001", "Δοκιμή 1", DateTime.Today.AddYears(-1), 2m, 3.5m);
			// Checking OneMonth refreshes the list, which must now show last year's item before
			// this year's.
			F.Ui(() => Field<CheckBox>(F.Top, "OneMonth").CheckState = CheckState.Checked);
			Assert.Equal(new[] {"0001", 0m.ToString(c), 3.5m.ToString(c)}, row(0, new[] {0, 3, 5}));
			Assert.Equal(new[] {"0002", 1.5m.ToString(q), 4.25m.ToString(c)}, row(1, new[] {0, 2, 3}));
			// opened without a customer: C001 picked, then another month of the one month
			F.Home();
			// Info2 is opened with no customer, so the customer is typed in Login and loaded with
			// KartButton.
			Form i2 = F.Stage3<Form>("Personal", delegate { F.Main.level2MenuSelection = "stockon_cmp"; return new Info2(null); });
			lv4 = Field<ListView>(i2, "lv4");
			F.Ui(delegate
			{
				Field<TextBox>(i2, "Login").Text = "C001";
				Field<CheckBox>(i2, "OneMonth").Checked = true;
				Field<OpenNETCF.Windows.Forms.Button2>(i2, "KartButton").PerformClick();
			});
			Assert.Equal(2, F.Ui(() => lv4.Items.Count));
			// Moves the combo away from today's month; the list must then be empty.
			F.Ui(() => Field<ComboBox>(i2, "Month").SelectedIndex = DateTime.Today.Month % 12);
			Assert.Equal(0, F.Ui(() => lv4.Items.Count));
		}
		finally
		{
			// Removes the test movements, then renames the seed's rows back to C001.
			F.Exec("DELETE FROM S8000 WHERE S80COD1 IN ('0001','0002')");
			F.Exec("UPDATE S8000 SET S80ACC='C001' WHERE S80ACC='C001*'");
			F.Home();
		}
	}

	// Personal tasks, page 1, with that radio chosen and OK
	Form Personal(Func<Form3, RadioButton> radio)
	{
		Stage3("Personal");
		Form3 f3 = (Form3)F.Top;
		F.Ui(() => radio(f3).Checked = true);
		Tool(BToolType.RIGHT);
		// Func 4 marks that the chosen personal screen has opened.
		F.WaitFor(() => F.Main.Func == 4, "the chosen screen");
		return F.Top;
	}

	[Fact]
	public void ItemCardShowsMovements()
	{
		try
		{
			// a report of the second page checked, then back to the first page
			Form i3 = Personal(delegate(Form3 f)
			{
				// The handlers are called directly, so the item card radio must survive paging to
				// the second page, checking a report there and paging back.
				f.stockit.Checked = true;
				F.Main[BToolType.PEOPLE_NEXT].Handler(null, EventArgs.Empty);
				f.stockreport.Checked = true;
				F.Main[BToolType.PEOPLE_PREV].Handler(null, EventArgs.Empty);
				return f.stockit;
			});
			F.Ui(() => Field<TextBox>(i3, "Code").Text = "D401");
			Assert.Equal("Καθαριστικό τζαμιών 500ml", F.Ui(() => Field<Label>(i3, "Item").Text));
			// the code cleared and given again
			F.Ui(() => Field<TextBox>(i3, "Code").Text = "");
			F.Ui(() => Field<TextBox>(i3, "Code").Text = "D401");
			Assert.Equal("Καθαριστικό τζαμιών 500ml", F.Ui(() => Field<Label>(i3, "Item").Text));
			F.Ui(() => Field<OpenNETCF.Windows.Forms.Button2>(i3, "KartButton").PerformClick());
			ListView lv = Field<ListView>(i3, "lv2");
			// The card lists one row per movement of D401 in S8000, and it must not be empty, so
			// the count check means something.
			Assert.Equal(F.Count("SELECT COUNT(*) FROM S8000 WHERE S80COD1='D401'"), F.Ui(() => lv.Items.Count));
			Assert.True(F.Ui(() => lv.Items.Count) > 0);
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void ItemSearchFindsByBarcode()
	{
		try
		{
			Form i3 = Personal(f => f.stockit);
			F.Set("m_SItem", null);	// the search as first opened: a header tapped before any search
			F.Ui(() => Field<OpenNETCF.Windows.Forms.Button2>(i3, "FindItem").PerformClick());
			F.WaitFor(() => F.Top is SItem, "the item search");
			SItem s = (SItem)F.Top;
			Header(Field<ListView>(s, "lv"), 1);
			F.Ui(delegate
			{
				// Index 2 of the field chooser is the search by barcode.
				Field<DomainUpDown>(s, "Field").SelectedIndex = 2;
				Field<TextBox>(s, "Code").Text = "5201234004019";
			});
			Tool(BToolType.Refresh);
			ListView lv = Field<ListView>(s, "lv");
			// Helper equal to the first row's text means the single match is also the chosen item.
			F.WaitFor(() => lv.Items.Count == 1 && Field<string>(s, "Helper") == lv.Items[0].Text, "the item found and chosen");
			Header(lv, 4);	// the stock column, without a warehouse
			Tool(BToolType.MDSel);
			F.WaitFor(() => F.Top == i3, "the item card");
			Assert.Equal("D401", F.Ui(() => Field<TextBox>(i3, "Code").Text));
		}
		finally
		{
			F.Home();
		}
	}

	// the customer search from the ledger of any customer, with that text in the name
	SCust SearchByName(string name)
	{
		Form i2 = Personal(f => f.account_p);
		F.Set("m_SCust", null);	// the search as first opened: a header tapped before any search
		Tool(BToolType.Add);
		F.WaitFor(() => F.Top is SCust, "the customer search");
		SCust s = (SCust)F.Top;
		Header(Field<ListView>(s, "lv"), 1);
		F.Ui(delegate
		{
			// Index 1 of the field chooser searches by name.
			Field<DomainUpDown>(s, "Field").SelectedIndex = 1;
			Field<TextBox>(s, "PropText").Text = name;
		});
		Tool(BToolType.F3);
		ListView lv = Field<ListView>(s, "lv");
		// The label Helper shows the chosen customer, here the first row found.
		F.WaitFor(() => lv.Items.Count > 0 && Field<Label>(s, "Helper").Text == lv.Items[0].Text, "the customers found and the first chosen");
		return s;
	}

	[Fact]
	public void CustomerSearchFindsByName()
	{
		try
		{
			SCust s = SearchByName("ΚΑΦΕ");
			ListView lv = Field<ListView>(s, "lv");
			Assert.Equal(1, F.Ui(() => lv.Items.Count));
			// Only C002 has ΚΑΦΕ in its name.
			Assert.Equal("C002", F.Ui(() => lv.Items[0].Text));
			Tool(BToolType.F8ListI);
			F.WaitFor(() => F.Top is Info2, "the ledger");
			// F8ListI opens the ledger for the chosen customer.
			Assert.Equal("C002", F.Ui(() => Field<TextBox>(F.Top, "Login").Text));
			Assert.Equal("ΚΑΦΕ ΑΚΡΟΠΟΛΙΣ", F.Ui(() => Field<Label>(F.Top, "Customer").Text));
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void PlanEntryFromCustomerSearchIsStored()
	{
		try
		{
			SearchByName("ΔΕΛΤΑ");
			Tool(BToolType.F10);
			F.WaitFor(() => F.Top is InsPlanOrVisit, "the plan box");
			DateTime d = DateTime.Today.AddDays(10);
			F.Ui(delegate
			{
				Field<DateTimePicker>(F.Top, "dt1").Value = d;
				// The time picker is set 15 hours past midnight of d, which is stored as PLANTIME
				// 150000.
				Field<DateTimePicker>(F.Top, "tm1").Value = d.AddHours(15);
				Field<TextBox>(F.Top, "Comment").Text = "Νέα σειρά χυμών";
			});
			Tool(BToolType.Green);
			F.WaitFor(() => F.Top is SCust, "the customer search");
			// UNSENT 0 locally, together with the row found on the server, shows the entry was
			// sent.
			Assert.Equal(0, F.Count("SELECT UNSENT FROM ISHOP_TPLAN WHERE LOGIN='C004' AND PLANDATE=? AND PLANTIME=150000 AND PLACE='Νέα σειρά χυμών'", d));
			Assert.Equal(1, F.Server.Query("SELECT * FROM ISHOP_TPLAN WHERE LOGIN='C004' AND RESELID=10 AND PLANTIME=150000 AND PLACE='Νέα σειρά χυμών'").Rows.Count);
		}
		finally
		{
			F.Home();
		}
	}
}
