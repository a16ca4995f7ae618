/*
 * Tests the stored-document and receipt lists, the reports and document numbering. Rows are
 * written through Form1's own insert commands in `F.Main.Sql`, or with plain inserts, and screens
 * are opened with `FormHelper.ShowForm` as Form1 opens them. Each test starts from the main choice
 * (`F.MainChoice`) and closes back to Form2 in `finally`. Results are read from the ListView rows
 * or from what `Print` finds in the port file, which is cleared before and after each print.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using Xunit;
using com.bratanix;
using pocketerp;

// Lists of stored documents and receipts, reports and document numbering (jobs J17, J45, J48, J50, J52).
// Each screen is opened as Form1 opens it after the licence check; the stored rows are written in the program's
// shape with its own commands (MainCommands, as Invoice.UpdateFiles and the receipts do).
[Collection("App")]
public class ListsTests
{
	readonly AppFixture F;
	public ListsTests(AppFixture f) { F = f; }

	void Customer(string login, string company)
	{
		// RESELID is fixed at 10 here, unlike the fixture's reseller.
		F.Exec("INSERT INTO ISHOP_MBR (AGENTID,LOGIN,RESELID,COMPANY) VALUES (?,?,10,?)", F.Main.AgentID, login, company);
	}

	// ORDER_MAIN and ORDER_PROP rows as Invoice.UpdateFiles writes them
	int Order(string login, int docid, DateTime t, decimal total, params string[] props)
	{
		return F.Ui(delegate
		{
			SqlCeCommand cmd = F.Main.Sql.OrderMainInsertCommand;
			// With no transaction the insert runs on its own and commits at once.
			cmd.Transaction = null;
			SqlCeParameterCollection p = cmd.Parameters;
			// Parameters not set here keep whatever values the shared command last held.
			p["LOGTIME"].Value = t;
			p["STATE"].Value = 4;
			p["MBR_LOGIN"].Value = login;
			p["CNAME"].Value = "Πελάτης " + login;
			// Net and grand total both equal `total` and the other amounts are zero, so lists show
			// exactly the amount given.
			p["NETTOTAL"].Value = p["GRANDTOTAL"].Value = total;
			p["VATTOTAL"].Value = p["DLVCOST"].Value = p["DISCOUNT"].Value = 0m;
			p["DOCID"].Value = docid;
			p["DLVREASON"].Value = p["COMMENT"].Value = string.Empty;
			p["CREDITDAYS"].Value = p["DISCOUNTCALC"].Value = 0;
			cmd.ExecuteNonQuery();
			// The newest ORDERID is taken as the row just inserted and used for its properties.
			int id = Convert.ToInt32(new SqlCeCommand("SELECT MAX(ORDERID) FROM ORDER_MAIN", iFunc.DB).ExecuteScalar());
			cmd = F.Main.Sql.OrderPropInsertCommand;
			cmd.Transaction = null;
			cmd.Parameters["ORDERID"].Value = id;
			// `props` holds name and value pairs, each stored as one ORDER_PROP row of the order.
			for (int i = 0; i < props.Length; i += 2)
			{
				cmd.Parameters["PNAME"].Value = props[i];
				cmd.Parameters["PVALUE"].Value = props[i + 1];
				cmd.ExecuteNonQuery();
			}
			return id;
		});
	}

	// a G1100 receipt (WEBIO 2) with its D3200 cheques, as the Receipt screen stores it
	int Receipt(string login, string nr, decimal amount, params decimal[] cheques)
	{
		return F.Ui(delegate
		{
			SqlCeCommand cmd = F.Main.Sql.G11Command;
			cmd.Transaction = null;
			SqlCeParameterCollection p = cmd.Parameters;
			p["G11IDN"].Value = F.Main.ReselID;
			p["WEBIO"].Value = 2;
			p["G11DAT"].Value = p["G11RFD"].Value = p["G11DUD"].Value = DateTime.Now;
			p["G11ACC"].Value = login;
			p["G11TYP2"].Value = 100;
			p["G11FDC"].Value = 1;
			p["G11RFN1"].Value = nr;
			p["G11VAL"].Value = amount;
			p["G11VAT"].Value = p["G11VAS"].Value = 0m;
			p["G11COM"].Value = DBNull.Value;
			cmd.ExecuteNonQuery();
			// The newest G11ROW is taken as the receipt just inserted; one D3200 line per cheque
			// amount points to it, with draft number "E" plus the amount, e.g. "E40".
			int row = Convert.ToInt32(new SqlCeCommand("SELECT MAX(G11ROW) FROM G1100", iFunc.DB).ExecuteScalar());
			cmd = F.Main.Sql.GetInsertD32LineCommand;
			cmd.Transaction = null;
			foreach (decimal c in cheques)
			{
				p = cmd.Parameters;
				p["G11ROW"].Value = row;
				p["D32DAT"].Value = p["D32DUE"].Value = DateTime.Now;
				p["D32DRAFTNR"].Value = "E" + c;
				p["D32BANK"].Value = "ΤΡΑΠΕΖΑ";
				p["D32AMOUNT"].Value = c;
				cmd.ExecuteNonQuery();
			}
			return row;
		});
	}

	T Show<T>(Func<T> make) where T : Form
	{
		// The cast throws if ShowForm leaves any other form on top.
		F.Ui(() => FormHelper.ShowForm(make()));
		return (T)F.Top;
	}

	string[][] Rows(ListView lv)
	{
		return F.Ui(() => lv.Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray());
	}

	// presses a toolbar button that prints; gives what reached the serial printer of the config (COM1:, a file here)
	string Print(BToolType t)
	{
		File.Delete(AppFixture.Port);
		try
		{
			F.Ui(() => F.Main[t].Handler(null, EventArgs.Empty));
			return F.Printout();
		}
		finally
		{
			File.Delete(AppFixture.Port);
		}
	}

	// the user's tap: that row alone is selected
	void Select(ListView lv, Func<ListViewItem, bool> which)
	{
		// Every row's Selected is set, so only the rows `which` accepts stay selected.
		F.Ui(delegate { foreach (ListViewItem i in lv.Items) i.Selected = which(i); });
	}

	void Close(Form f, Form back)
	{
		F.Ui(() => f.Close());
		// Closing is followed by polling until the given screen is on top again.
		F.WaitFor(() => F.Top == back, "the screen below");
	}

	[Fact]
	public void Info1ListsCustomersOrdersAndOpensOne()
	{
		Form2 f2 = F.MainChoice();
		Customer("L11O", "ΛΙΣΤΕΣ ΠΕΛΑΤΗΣ");
		int order = Order("L11O", 0, new DateTime(2002, 2, 1, 10, 0, 0), 12.5m);
		// The type-2 order carries series, number and ORD_SENT; the plain order has none of these,
		// which gives the list's "ΠΑΡΑΓΓΕΛΙΑ" and "Όχι".
		int doc = Order("L11O", 2, new DateTime(2002, 2, 2, 10, 0, 0), 30m, "ORD_ISSUESEQ", "ΤΔΑ", "ORD_ISSUENR", "41", "ORD_SENT", "77");
		// lines without stored weight and volume take them from their items
		F.Exec("DELETE FROM ISHOP_ITEM WHERE CODE LIKE 'L11%'");
		F.Exec("INSERT INTO ISHOP_ITEM (AGENTID, CODE, SWEIGHT, SVOLUME) VALUES (?,'L11A',1.5,0.25), (?,'L11B',2,0.5)", F.Main.AgentID, F.Main.AgentID);
		F.Exec("INSERT INTO ORDER_LINE (ORDERID, ORDLINE, ICODE, ISUBCODE, QUANTITY, PRICE, DISCOUNT, VATPER) VALUES (?,1,'L11A','',2,10,0,24), (?,2,'L11B','',1,10,0,24)", doc, doc);
		Order("L11P", 0, new DateTime(2002, 2, 3, 10, 0, 0), 5m);
		// Info1 takes the login of the customer selected here; L11P's order must not be listed.
		F.Ui(() => FormHelper.SelectCustomer(F.Main, "L11O"));
		Info1 info = Show(() => new Info1(Info1.Infojob.Orders, F.Main.Customer.Login));
		try
		{
			string[][] rows = Rows(info.lv);
			Assert.Equal(2, rows.Length);
			// The later order comes first, showing series and number, name, total in PriceFormat
			// and "Ναι" for sent.
			Assert.Equal(new[] { "02/02/2002 10:00", "ΤΔΑ 41", "Πελάτης L11O", 30m.ToString(iFunc.PriceFormat), "Ναι" }, rows[0]);
			Assert.Equal(new[] { "ΠΑΡΑΓΓΕΛΙΑ", "Όχι" }, new[] { rows[1][1], rows[1][4] });
			Select(info.lv, i => i.Index == 0);
			F.Ui(() => F.Main[BToolType.Ok].Handler(null, EventArgs.Empty));
			F.WaitFor(() => F.Top is Invoice, "the document in the Invoice");
			// Totals come from the items: weight 1.5×2 + 2×1 = 5.000 and volume 0.25×2 + 0.5×1 =
			// 1.000; they are read before the print and close, and asserted after.
			string[] totals = F.Ui(() => new[] { AppFixture.Field<Control>(F.Top, "tweight").Text, AppFixture.Field<Control>(F.Top, "tvolume").Text });
			Assert.Contains("ΑΡΙΘΜΟΣ: ΤΔΑ    41", Print(BToolType.Print));
			Close(F.Top, info);
			Assert.Equal(new[] { "5.000", "1.000" }, totals);
		}
		finally
		{
			Close(info, f2);
		}
	}

	[Fact]
	public void Info1ListsReceiptsOfAllCustomersAndReprintsOne()
	{
		Form2 f2 = F.MainChoice();
		Customer("L11R", "ΕΙΣΠΡΑΞΕΙΣ ΠΕΛΑΤΗΣ");
		// Receipt 901 has two cheques and stays unsent; 902 and the receipt without a number are
		// marked sent.
		Receipt("L11R", "ΑΕΑ 901", 100m, 40m, 25m);
		int sent = Receipt("L11R", "ΑΕΑ 902", 60m);
		F.Ui(() => iFunc.MarkReceiptAsSent(null, sent));
		int nonr = Receipt("L11R", "", 10m);	// a receipt without a number
		F.Ui(() => iFunc.MarkReceiptAsSent(null, nonr));
		Info1 info = Show(() => new Info1(Info1.Infojob.Receipts, null));
		try
		{
			// The list shows every customer, so rows are filtered on the company column; ordering
			// by number puts the empty one first.
			string[][] rows = Rows(info.lv).Where(r => r[2] == "ΕΙΣΠΡΑΞΕΙΣ ΠΕΛΑΤΗΣ").OrderBy(r => r[1]).ToArray();
			Assert.Equal(3, rows.Length);
			Assert.Equal(new[] { "", 10m.ToString(iFunc.PriceFormat) }, new[] { rows[0][1], rows[0][3] });
			// Column 4 counts the cheques and column 5 shows whether the receipt was sent.
			Assert.Equal(new[] { "ΑΕΑ 901", 100m.ToString(iFunc.PriceFormat), "2", "Όχι" }, new[] { rows[1][1], rows[1][3], rows[1][4], rows[1][5] });
			Assert.Equal(new[] { "ΑΕΑ 902", "0", "Ναι" }, new[] { rows[2][1], rows[2][4], rows[2][5] });
			Select(info.lv, i => i.SubItems[1].Text == "ΑΕΑ 901");
			Assert.Contains("ΑΕΑ 901", Print(BToolType.Print));
		}
		finally
		{
			Close(info, f2);
		}
	}

	[Fact]
	public void SalesReportPrintsTheInvoicesOfTheRange()
	{
		Form2 f2 = F.MainChoice();
		Customer("L11S", "ΑΝΑΦΟΡΑ ΠΕΛΑΤΗΣ");
		// Days go 10, 11 and 20 with totals 10, 20 and 30 and numbers 9101 to 9103; the range 10
		// to 11 below takes only the first two.
		for (int i = 1; i <= 3; i++)
			Order("L11S", 2, new DateTime(2003, 5, i < 3 ? 9 + i : 20, 12, 0, 0), 10m * i, "ORD_ISSUESEQ", "ΤΔΑ", "ORD_ISSUENR", "910" + i);
		Report1 r = Show(() => new Report1("Κατάσταση πωλήσεων", 0));
		try
		{
			// A range with no documents gives a message box instead of a print.
			F.Ui(delegate { r.From.Value = new DateTime(1990, 1, 1); r.To.Value = new DateTime(1990, 1, 2); });
			F.Press(BToolType.Print);
			Assert.Equal("Δεν υπάρχουν παραστατικά στο διάστημα αυτό", F.Message());
			F.Ui(delegate { r.From.Value = new DateTime(2003, 5, 10); r.To.Value = new DateTime(2003, 5, 11); });
			string[] lines = Print(BToolType.Print).Split('\n').Where(l => l.Contains("ΑΝΑΦΟΡΑ ΠΕΛΑΤΗΣ")).ToArray();
			Assert.Equal(2, lines.Length);
			Assert.StartsWith("ΤΔΑ  9101", lines[0]);
			Assert.StartsWith("ΤΔΑ  9102", lines[1]);
		}
		finally
		{
			Close(r, f2);
		}
	}

	[Fact]
	public void StockReportLeavesOutCancelledDocuments()
	{
		Form2 f2 = F.MainChoice();
		F.Exec("DELETE FROM ISHOP_S81 WHERE S81COD1='L11K'");
		// L11K starts with 20 in the user's warehouse.
		F.Exec("INSERT INTO ISHOP_S81 (AGENTID,S81WAREHOUSE,S81COD1,S81SUBCOD,S81QUA1) VALUES (?,?,'L11K','',20)", F.Main.AgentID, F.Main.WarehouseID);
		DateTime t = new DateTime(2004, 6, 10, 12, 0, 0);
		int kept = Order("L11S", 2, t, 3m), cancelled = Order("L11S", 2, t, 5m), import = Order("L11S", 3, t, 4m);
		// Type 5 with ORD_CANCELED_ORDERID marks `cancelled` as cancelled; its line carries -5.
		int cancel = Order("L11S", 5, t, -5m, "ORD_CANCELED_ORDERID", cancelled.ToString());
		foreach (int[] l in new[] { new[] { kept, 3 }, new[] { cancelled, 5 }, new[] { import, 4 }, new[] { cancel, -5 } })
			F.Exec("INSERT INTO ORDER_LINE (ORDERID,ORDLINE,ICODE,ISUBCODE,INAME,QUANTITY,PRICE,DISCOUNT,VATPER,UNIT,CREDITDAYS,SWEIGHT,SVOLUME) "
				+ "VALUES (?,1,'L11K','','Είδος',?,1,0,24,'ΤΕΜ',0,0,0)", l[0], l[1]);
		Report1 r = Show(() => new Report1("Κατάσταση αποθεμάτων", 1));
		try
		{
			F.Ui(delegate { r.From.Value = r.To.Value = t.Date; });
			string line = Print(BToolType.Print).Split('\n').Single(l => l.StartsWith("L11K "));
			// The three numbers after the code must be 4 (the type-3 line), 3 (the kept document,
			// with the cancelled 5 and its -5 left out) and the stock of 20.
			Assert.Equal(new[] { 4m, 3m, 20m }.Select(d => d.ToString("F2")), line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(3));
		}
		finally
		{
			Close(r, f2);
		}
	}

	[Fact]
	public void ChEntNumSetsTheNextNumberTheNextDocumentTakes()
	{
		Form2 f2 = F.MainChoice();
		MenuItem m = AppFixture.Field<MenuItem>(F.Main, "EntypNum");
		bool enabled = F.Ui(() => m.Enabled);
		// The type-7 entry is taken from EntypList, with its position, which must match its row in
		// ChEntNum; its number is saved for the restore.
		Form1.EntypAllowed ez = F.Ui(() => F.Main.EntypList.Cast<Form1.EntypAllowed>().First(e => e.docid == 7));
		int idx = F.Ui(() => F.Main.EntypList.IndexOf(ez)), old = ez.num;
		F.Ui(() => m.PerformClick());
		ChEntNum c = (ChEntNum)F.Top;
		try
		{
			// The menu item stays disabled while ChEntNum is open and is enabled again on Cancel.
			Assert.False(F.Ui(() => m.Enabled));
			Assert.Equal(new[] { ez.ToString(), (old + 1).ToString() }, Rows(c.lv)[idx]);
			Select(c.lv, i => i.Index == idx);
			// Setting 501 as next number must store 500: in the entry in memory and in ISSUEDOCNR.
			F.Ui(delegate { c.Next.Text = "501"; c.Change.PerformClick(); });
			Assert.Equal("501", Rows(c.lv)[idx][1]);
			// the Invoice numbers the document entypon.num + 1; a new login reads GetEntypNum
			Assert.Equal(501, ez.num + 1);
			Assert.Equal(501, F.Ui(() => F.Main.GetEntypNum(7, ez.seq)) + 1);
			F.Ui(() => c.Cancel.PerformClick());
			F.WaitFor(() => F.Top == f2, "the main choice");
			Assert.True(F.Ui(() => m.Enabled));
		}
		finally
		{
			// The stored number, the entry, the menu state and the screen are put back so later
			// documents number as before.
			F.Exec("UPDATE ISSUEDOCNR SET ISSUENR=? WHERE AGENTID=? AND DOCID=7 AND ISSUESEQ=?", old, F.Main.AgentID, ez.seq);
			F.Ui(delegate { ez.num = old; m.Enabled = enabled; if (F.Top == c) c.Close(); });
		}
	}
}
