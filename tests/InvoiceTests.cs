/*
 * Tests orders, documents, cancellations and order-screen tools through the Invoice screen,
 * reached from the customer's tasks. `Open` syncs all data only when the customer or the quantity
 * policies are missing, then opens the chosen task with `F.Task`. Lines are added through `Add`,
 * and `Finish` stores them, with `Answer` replying to each message box. Results are checked in the
 * local ORDER_ tables, stock tables and printout, and on the server through `F.Server`. Each test
 * ends in `Back`, which cancels out to the main choice.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using com.bratanix;
using pocketerp;
using static AppFixture;

// Orders and documents (jobs J38-J43, J45, J58) on the seed's customers and items as the sync menu's "all data"
// brings them: from the main choice to the customer's tasks (stage 4) as after the licence check and the customer
// selection, then "Παραγγελίες / Τιμολόγηση" (or "Ακυρωτικά") and OK, and MainWorkA opens the screen at stage 5.
[Collection("App")]
public class InvoiceTests
{
	readonly AppFixture F;
	public InvoiceTests(AppFixture f) { F = f; }

	// Answers the message boxes (Yes where caption or text contains `yes`, else No) until done holds; gives their texts
	string Answer(string yes, Func<string, bool> done)
	{
		// `all` gathers "caption: text" of every box answered, so `done` can test on what was seen
		// and a timeout can report it.
		string all = "";
		// Polls every 50 ms for up to 30 s; `done` is checked before looking for a box, so a
		// condition already met returns without answering anything.
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
		{
			if (F.Ui(() => done(all))) return all;
			all += F.Ui(() =>
			{
				Form f = Box();
				// With no box open, nothing is added and the loop waits.
				if (f == null) return "";
				string s = f.Text + ": " + BoxText(f);
				// Setting DialogResult closes the modal box with that answer; with `yes` null
				// every box gets No. For example, `yes` "backorder" answers Yes to any box whose
				// caption or text contains it.
				f.DialogResult = yes != null && s.Contains(yes) ? DialogResult.Yes : DialogResult.No;
				return s + "\n";
			});
		}
		throw new TimeoutException("Message boxes: " + all);
	}

	// The customer's tasks with the seed's data, task chosen and OK
	T Open<T>(string customer, Action<Form3> task) where T : Form
	{
		// The full sync runs only on a database lacking the customer or any ISHOP_QUAPOLICY row.
		// It is posted because it ends in a message box, whose text must start with
		// "Μεταφέρθηκαν".
		if (F.Count("SELECT COUNT(*) FROM ISHOP_MBR WHERE LOGIN=?", customer) == 0 || F.Count("SELECT COUNT(*) FROM ISHOP_QUAPOLICY") == 0)
		{
			F.MainChoice();
			F.Post(() => F.Main.DoSync(Form1.SyncEnum.GetAll));
			Assert.StartsWith("Μεταφέρθηκαν", F.Message());
		}
		return F.Task<T>(customer, task);
	}

	Invoice Open(string customer) { return Open<Invoice>(customer, f3 => f3.invoice.Checked = true); }

	// "Πίσω" (confirming the loss of the changes) up to the customer's tasks, and back from there to the main choice
	void Back()
	{
		// From an Invoice, Cancel asks to discard the changes; the box containing "Ακύρωση" is
		// answered Yes and the test waits for Form3.
		if (F.Top is Invoice)
		{
			F.Press(BToolType.Cancel);
			Answer("Ακύρωση", s => F.Top is Form3);
		}
		F.Press(BToolType.Cancel);
		// Cancel on Form3 raises a box that is answered No, and its text must hold the asserted
		// message before the main choice returns.
		Assert.Contains("Πρόβλημα με την άδεια!", Answer(null, s => F.Main.Func == 2 && F.Top is Form2));
	}

	// Adds the items (code, quantity, ...) one by one; gives the lines
	ListView Add(Invoice inv, params string[] items)
	{
		// Items come in code and quantity pairs, so `i` steps by two; button1 adds each line.
		for (int i = 0; i < items.Length; i += 2)
			F.Ui(() => { inv.Code.Text = items[i]; inv.Quantity.Text = items[i + 1]; inv.button1.PerformClick(); });
		return Field<ListView>(inv, "lv");
	}

	// "Τέλος": answers the questions, then the screen hands back OK and MainWorkA opens a fresh one
	Invoice Finish(Invoice inv, string yes)
	{
		F.Press(BToolType.Ok);
		// Done only when an Invoice other than `inv` is on top, because after storing, MainWorkA
		// opens a fresh screen; callers must use the returned screen.
		Answer(yes, s => F.Top is Invoice && F.Top != inv);
		return (Invoice)F.Top;
	}

	int LastOrder(string customer)
	{
		// The highest ORDERID of the customer is taken as the order just stored; `Convert.ToInt32`
		// throws if the customer has no order.
		return Convert.ToInt32(F.Scalar("SELECT MAX(ORDERID) FROM ORDER_MAIN WHERE MBR_LOGIN=?", customer));
	}

	string[] Column(ListView lv, int i)
	{
		// Gives "code subitem" per row, with `i` choosing the column.
		return F.Ui(() => lv.Items.Cast<ListViewItem>().Select(x => x.Text + " " + x.SubItems[i].Text).ToArray());
	}

	[Fact]
	public void OrderOfTwoItemsGetsCustomerPricesAndIsStoredAndSent()
	{
		Invoice inv = Open("C001");
		try
		{
			Add(inv, "F100", "12", "G200", "4");
			inv = Finish(inv, "backorder");
			Assert.Equal("C001", F.Ui(() => Field<TextBox>(inv, "Login").Text));
			int id = LastOrder("C001");
			DataRow m = F.Rows("SELECT * FROM ORDER_MAIN WHERE ORDERID=?", id).Rows[0];
			// These totals agree with the lines: 12×0.58 less 2.5% = 6.786, and 4×1.75 less 10% =
			// 6.30. Net is 13.086, shown as 13.09, VAT at 24% is 3.14, and grand total is 16.23.
			Assert.Equal(new object[] {0, 4, 13.09m, 3.14m, 16.23m},
				new object[] {m["DOCID"], m["STATE"], m["NETTOTAL"], m["VATTOTAL"], m["GRANDTOTAL"]});
			DataTable l = F.Rows("SELECT ICODE, QUANTITY, PRICE, DISCOUNT, VATPER FROM ORDER_LINE WHERE ORDERID=? ORDER BY ORDLINE", id);
			Assert.Equal(new object[] {"F100", 12m, 0.58m, 2.5m, 24m}, l.Rows[0].ItemArray);
			Assert.Equal(new object[] {"G200", 4m, 1.75m, 10m, 24m}, l.Rows[1].ItemArray);
			DataTable p = F.Rows("SELECT PNAME, PVALUE FROM ORDER_PROP WHERE ORDERID=?", id);
			Assert.Equal("ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.", p.Select("PNAME='MBR_COMPANY'")[0]["PVALUE"]);
			// ORD_SENT holds, as text, the server's TRANSID for the sent order.
			string sent = (string)p.Select("PNAME='ORD_SENT'")[0]["PVALUE"];
			DataRow s = F.Server.Query("SELECT MBR_LOGIN, TODO, GRANDTOTAL FROM ORDER_MAIN WHERE TRANSID=?", int.Parse(sent)).Rows[0];
			Assert.Equal(new object[] {"C001", "Backorder", 16.23m}, s.ItemArray);
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void InvoiceTakesNextNumberOfItsSeriesMovesStockAndIsPrinted()
	{
		Invoice inv = Open("C002");
		try
		{
			// Selects the series entry of document type 2; its `num` is the last number issued, so
			// the document must take `num + 1`.
			Form1.EntypAllowed ea = F.Ui(() =>
			{
				foreach (object o in inv.DocID.Items)
					if (o is Form1.EntypAllowed && ((Form1.EntypAllowed)o).docid == 2) inv.DocID.SelectedItem = o;
				return (Form1.EntypAllowed)inv.DocID.SelectedItem;
			});
			int num = ea.num;
			string stock = "SELECT S81QUA1 FROM ISHOP_S81 WHERE S81WAREHOUSE=1 AND S81COD1='C300'";
			// Stock of C300 is read both locally and on the server before the document, so each
			// drop can be checked.
			decimal q = (decimal)F.Scalar(stock), sq = (decimal)F.Server.Query(stock).Rows[0][0];
			Add(inv, "C300", "3", "C301", "2");
			// The port file is removed so the printout holds only this document.
			File.Delete(Port);
			Finish(inv, null);
			// The series is left-aligned in six characters. For example, series ΤΔΑ with num 40
			// prints "ΑΡΙΘΜΟΣ: ΤΔΑ    41".
			Assert.Contains(string.Format("ΑΡΙΘΜΟΣ: {0,-6} {1}", ea.seq, num + 1), F.Printout());
			int id = LastOrder("C002");
			Assert.Equal(2, F.Scalar("SELECT DOCID FROM ORDER_MAIN WHERE ORDERID=?", id));
			DataTable p = F.Rows("SELECT PNAME, PVALUE FROM ORDER_PROP WHERE ORDERID=?", id);
			Assert.Equal((num + 1).ToString(), p.Select("PNAME='ORD_ISSUENR'")[0]["PVALUE"]);
			Assert.Equal(ea.seq, p.Select("PNAME='ORD_ISSUESEQ'")[0]["PVALUE"]);
			Assert.Equal(num + 1, F.Scalar("SELECT ISSUENR FROM ISSUEDOCNR WHERE DOCID=2 AND ISSUESEQ=?", ea.seq));
			Assert.Equal(q - 3, F.Scalar(stock));
			Assert.Equal(sq - 3, F.Server.Query(stock).Rows[0][0]);
			// The movement's S80RNU is the series followed by the number, e.g. "ΤΔΑ41".
			Assert.Equal(1, F.Scalar("SELECT COUNT(*) FROM S8000 WHERE S80RNU=? AND S80COD1='C300'", ea.seq + (num + 1)));
			// Each line's ORD_S80ROW_ property, numbered 00001 and up, points to its stock
			// movement row (WEBIO above 1000), in line order.
			Assert.Equal(new object[] {"C300", "C301"}, new[] {"00001", "00002"}.Select(n => F.Scalar("SELECT S80COD1 FROM S8000 WHERE WEBIO>1000 AND S80ROW=?",
				int.Parse((string)p.Select("PNAME='ORD_S80ROW_" + n + "'")[0]["PVALUE"]))).ToArray());
		}
		finally
		{
			File.Delete(Port);
			Back();
		}
	}

	[Fact]
	public void QuantityScaleChangesPrice()
	{
		Invoice inv = Open("C002");
		try
		{
			// Adding F100 again adds to the same line. With 10 the price is 0.65; with 10 + 20 =
			// 30, which passes the scale at 24, it becomes 0.60.
			ListView lv = Add(inv, "F100", "10");
			Assert.Equal(new[] {"F100 0.65"}, Column(lv, 3));
			Add(inv, "F100", "20");
			Assert.Equal(new[] {"F100 0.60"}, Column(lv, 3));
			Assert.Equal(new[] {"F100 30.00"}, Column(lv, 2));
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void OrderTestShowsAvailableQuantities()
	{
		Invoice inv = Open("C004");
		try
		{
			Add(inv, "F101", "5", "D401", "500");
			// The order test opens RemoteOrder; its column 3 must show each code's server stock in
			// warehouse 1 with three decimals.
			F.Press(BToolType.RTest);
			F.WaitFor(() => F.Top is RemoteOrder, "the order test");
			ListView lv = Field<ListView>(F.Top, "lv");
			foreach (string c in new[] {"F101", "D401"})
			{
				decimal a = Convert.ToDecimal(F.Server.Query("SELECT S81QUA1 FROM ISHOP_S81 WHERE S81WAREHOUSE=1 AND S81COD1=?", c).Rows[0][0]);
				Assert.Contains(c + " " + a.ToString("F03"), Column(lv, 3));
			}
			F.Ui(() => F.Top.Close());
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void CancellingSentOrderCancelsItOnServerAndDeletesIt()
	{
		// Set-up outside `try`: an order is stored, sent and left, so that it can be cancelled
		// from the issue-cancel task.
		Invoice inv = Open("C003");
		Add(inv, "C301", "2");
		Finish(inv, "backorder");
		Back();
		int id = LastOrder("C003");
		int tid = int.Parse((string)F.Scalar("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_SENT'", id));
		Open<Info1>("C003", f3 => f3.issuecancel.Checked = true);
		try
		{
			F.Ui(() => ((Info1)F.Top).lv.Items[0].Selected = true);
			F.Press(BToolType.Ok);
			F.WaitFor(() => F.Top is Invoice, "the order");
			Assert.Equal(new[] {"C301 2.00"}, Column(Field<ListView>(F.Top, "lv"), 2));
			F.Press(BToolType.Ok);
			// Storing the opened order asks to cancel it; Yes returns to Info1, after which the
			// server marks it CANCELED and the local copy is gone.
			Answer("Ακύρωση παραγγελίας", s => F.Top is Info1);
			Assert.Equal(1, Convert.ToInt32(F.Server.Query("SELECT CANCELED FROM ORDER_MAIN WHERE TRANSID=?", tid).Rows[0][0]));
			Assert.Equal(0, F.Scalar("SELECT COUNT(*) FROM ORDER_MAIN WHERE ORDERID=?", id));
		}
		finally
		{
			// Info1 is not an Invoice, so `Back` gives only the second Cancel.
			F.Press(BToolType.Cancel);
			F.WaitFor(() => F.Top is Form3, "the customer's tasks");
			Back();
		}
	}

	[Fact]
	public void AllOrNothingOrderBeyondStockIsRefusedAndNotStored()
	{
		Invoice inv = Open("C005");
		try
		{
			// The boxed count is kept as returned so the later Equal compares the same type.
			object n = F.Scalar("SELECT COUNT(*) FROM ORDER_MAIN WHERE MBR_LOGIN='C005'");
			Add(inv, "D400", "5000");
			F.Press(BToolType.Ok);
			// Every box is answered No until the refusal appears; the order count must not change.
			Answer(null, s => s.Contains("Δεν μπόρεσε να εκτελεστεί ολόκληρη η παραγγελία"));
			Assert.Equal(n, F.Scalar("SELECT COUNT(*) FROM ORDER_MAIN WHERE MBR_LOGIN='C005'"));
			Assert.Same(inv, F.Top);
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void ChangeQuantityOfCheckedLines()
	{
		Invoice inv = Open("C004");
		try
		{
			ListView lv = Add(inv, "F100", "5", "G201", "3", "C301", "1");
			int n = F.Ui(() => inv.Controls.Count);
			F.Set("m_IsCE", false);	// the box as on the desktop: the screen's controls into a disabled panel, the box's beside it
			try
			{
				F.Ui(() => { lv.Items[0].Checked = lv.Items[2].Checked = true; inv.ChQuaChecked.PerformClick(); });
				NumericUpDown qua = Field<NumericUpDown>(Field<ChQuaBox>(inv, "chquabox"), "Qua");
				Assert.Equal(3, F.Ui(() => inv.Controls.Count));
				Assert.True(F.Ui(() => qua.Visible));
				// The value 7.257 shows as 7.26 on both checked lines, while the unchecked G201
				// keeps 3.00.
				F.Ui(() => qua.Value = 7.257m);
				F.Press(BToolType.Ok);
				// The list updates after OK asynchronously, so the test polls for the change.
				F.WaitFor(() => lv.Items[0].SubItems[2].Text != "5.00", "the new quantity");
				Assert.Equal(n, F.Ui(() => inv.Controls.Count));
			}
			finally
			{
				F.Set("m_IsCE", true);
			}
			Assert.Equal(new[] {"F100 7.26", "G201 3.00", "C301 7.26"}, Column(lv, 2));
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void PolicyViewShowsScalesOfItem()
	{
		Invoice inv = Open("C002");
		try
		{
			F.Ui(() => { inv.Code.Text = "F100"; inv.EmpPolBtn.PerformClick(); });
			Assert.IsType<Policies>(F.Top);
			ListView lv = Field<ListView>(F.Top, "lv");
			// F100's scales for C002: from 1 at 0.65 and from 24 at 0.60, the same prices
			// QuantityScaleChangesPrice sees.
			Assert.Equal(new[] {"1.00 0.65", "24.00 0.60", "0.00 0.65", "0.00 0.65"}, Column(lv, 2));
			Assert.Equal(new[] {"1.00 0.00", "24.00 0.00", "0.00 4.00", "0.00 3.00"}, Column(lv, 3));
		}
		finally
		{
			// Cancel only if Policies is still open, so `Back` starts from the invoice even after
			// a failed assert.
			if (F.Top is Policies) F.Press(BToolType.Cancel);
			F.WaitFor(() => F.Top == inv, "the invoice");
			Back();
		}
	}

	[Fact]
	public void StockLoadOnDocumentAddsWarehouseStock()
	{
		Invoice inv = Open("C004");
		try
		{
			// Stock stays disabled until a type-1 document is chosen; its load must give one line
			// per warehouse row with positive stock whose item has a nonzero LISTINCAT.
			Assert.False(F.Ui(() => inv.Stock.Enabled));
			F.Ui(() =>
			{
				foreach (object o in inv.DocID.Items)
					if (o is Form1.EntypAllowed && ((Form1.EntypAllowed)o).docid == 1) inv.DocID.SelectedItem = o;
				inv.Stock.PerformClick();
			});
			DataTable s = F.Rows(@"SELECT S81COD1, S81QUA1 FROM ISHOP_S81 s JOIN ISHOP_ITEM i ON i.CODE=S81COD1
				WHERE S81WAREHOUSE=? AND S81QUA1>0 AND LISTINCAT<>0", F.Main.WarehouseID);
			ListView lv = Field<ListView>(inv, "lv");
			Assert.Equal(s.Rows.Count, F.Ui(() => lv.Items.Count));
			Assert.Contains(s.Rows[0][0] + " " + ((decimal)s.Rows[0][1]).ToString("F02"), Column(lv, 2));
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void DeleteCheckedLines()
	{
		Invoice inv = Open("C004");
		try
		{
			ListView lv = Add(inv, "F100", "5", "G201", "3");
			F.Ui(() => lv.Items[0].Checked = true);
			// Posted because deleting asks for confirmation; the box containing Διαγραφή is
			// answered Yes until one line remains, and the total is recomputed for G201 alone.
			F.Post(() => inv.DelChecked.PerformClick());
			Answer("Διαγραφή", s => lv.Items.Count == 1);
			Assert.Equal(new[] {"G201 3.00"}, Column(lv, 2));
			Assert.Equal("6.71", F.Ui(() => inv.GrandTotal.Text));
		}
		finally
		{
			Back();
		}
	}
}
