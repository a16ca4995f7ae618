using System;
using System.Data;
using System.Linq;
using System.Data.SqlServerCe;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using com.bratanix;
using pocketerp;

// Orders and documents (jobs J38-J43, J45, J58): the Invoice screen as MainWorkA opens it behind the licence gate
// (the customer chosen with FormHelper.SelectCustomer, then FormHelper.ShowForm(new Invoice(login))), on the data
// that the sync menu's "all data" brings from the server stand-in.
[Collection("App")]
public class InvoiceTests
{
	const string Licence = "Πρόβλημα με την άδεια!";
	readonly AppFixture F;
	static bool synced;
	public InvoiceTests(AppFixture f) { F = f; }

	Invoice Open(string customer)
	{
		F.MainChoice();
		if (!synced)
		{
			F.Post(() => F.Main.DoSync(Form1.SyncEnum.GetAll));
			Assert.StartsWith("Μεταφέρθηκαν", F.Message());
			synced = true;
		}
		return F.Ui(() =>
		{
			FormHelper.SelectCustomer(F.Main, customer);
			Invoice i = new Invoice(F.Main.Customer.Login);
			FormHelper.ShowForm(i);
			return i;
		});
	}

	void Add(Invoice inv, string code, string qua)
	{
		F.Ui(() => { inv.Code.Text = code; inv.Quantity.Text = qua; inv.button1.PerformClick(); });
	}

	void Press(BToolType t)
	{
		F.Post(() => F.Main[t].Handler(F.Main, EventArgs.Empty));
	}

	// Answers the message boxes up to the one that contains `last`: Yes where the text contains `yes`, else No
	string Answer(string yes, string last)
	{
		string all = "";
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
		{
			string m = F.Ui(() =>
			{
				foreach (Form f in Application.OpenForms)
					if (f.GetType().Name == "MessageBoxForm")
					{
						string s = f.Text + ": " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
						f.DialogResult = yes != null && s.Contains(yes) ? DialogResult.Yes : DialogResult.No;
						return s;
					}
				return null;
			});
			if (m == null) continue;
			all += m + "\n";
			if (m.Contains(last)) return all;
		}
		throw new TimeoutException("Waiting for " + last + " after " + all);
	}

	static T Field<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}

	DataTable Local(string sql, params object[] args)
	{
		return F.Ui(() =>
		{
			SqlCeCommand cmd = new SqlCeCommand(sql, iFunc.DB);
			foreach (object a in args) cmd.Parameters.Add("P" + cmd.Parameters.Count, a);
			DataSet ds = new DataSet();
			new SqlCeDataAdapter(cmd).Fill(ds);
			return ds.Tables[0];
		});
	}

	int LastOrder(string customer)
	{
		return Convert.ToInt32(Local("SELECT MAX(ORDERID) FROM ORDER_MAIN WHERE MBR_LOGIN=?", customer).Rows[0][0]);
	}

	// "Τέλος" on a new order or document: the screen hands back OK, and the stage after it is the licence gate
	void Finish(string yes)
	{
		Press(BToolType.Ok);
		Answer(yes, Licence);
		F.WaitFor(() => F.Main.Func == 2 && F.Top is Form2, "the main choice");
	}

	[Fact]
	public void OrderOfTwoItemsGetsCustomerPricesAndIsStoredAndSent()
	{
		Invoice inv = Open("C001");
		try
		{
			Add(inv, "A100", "12");
			Add(inv, "B200", "4");
			Finish("backorder");
			int id = LastOrder("C001");
			DataRow m = Local("SELECT * FROM ORDER_MAIN WHERE ORDERID=?", id).Rows[0];
			Assert.Equal(new object[] {0, 4, 13.09m, 3.14m, 16.23m},
				new object[] {m["DOCID"], m["STATE"], m["NETTOTAL"], m["VATTOTAL"], m["GRANDTOTAL"]});
			DataTable l = Local("SELECT ICODE, QUANTITY, PRICE, DISCOUNT, VATPER FROM ORDER_LINE WHERE ORDERID=? ORDER BY ORDLINE", id);
			Assert.Equal(new object[] {"A100", 12m, 0.58m, 2.5m, 24m}, l.Rows[0].ItemArray);
			Assert.Equal(new object[] {"B200", 4m, 1.75m, 10m, 24m}, l.Rows[1].ItemArray);
			DataTable p = Local("SELECT PNAME, PVALUE FROM ORDER_PROP WHERE ORDERID=?", id);
			Assert.Equal("ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.", p.Select("PNAME='MBR_COMPANY'")[0]["PVALUE"]);
			string sent = (string)p.Select("PNAME='ORD_SENT'")[0]["PVALUE"];
			DataRow s = F.Server.Query("SELECT MBR_LOGIN, TODO, GRANDTOTAL FROM ORDER_MAIN WHERE TRANSID=?", int.Parse(sent)).Rows[0];
			Assert.Equal(new object[] {"C001", "Backorder", 16.23m}, s.ItemArray);
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}

	[Fact]
	public void InvoiceTakesNextNumberOfItsSeriesAndMovesStock()
	{
		Invoice inv = Open("C002");
		try
		{
			Form1.EntypAllowed ea = F.Ui(() =>
			{
				foreach (object o in inv.DocID.Items)
					if (o is Form1.EntypAllowed && ((Form1.EntypAllowed)o).docid == 2) inv.DocID.SelectedItem = o;
				return (Form1.EntypAllowed)inv.DocID.SelectedItem;
			});
			int num = ea.num;
			string stock = "SELECT S81QUA1 FROM ISHOP_S81 WHERE S81WAREHOUSE=1 AND S81COD1='C300'";
			decimal q = (decimal)Local(stock).Rows[0][0], sq = (decimal)F.Server.Query(stock).Rows[0][0];
			Add(inv, "C300", "3");
			Finish(null);
			int id = LastOrder("C002");
			Assert.Equal(2, Local("SELECT DOCID FROM ORDER_MAIN WHERE ORDERID=?", id).Rows[0][0]);
			DataTable p = Local("SELECT PNAME, PVALUE FROM ORDER_PROP WHERE ORDERID=?", id);
			Assert.Equal((num + 1).ToString(), p.Select("PNAME='ORD_ISSUENR'")[0]["PVALUE"]);
			Assert.Equal(ea.seq, p.Select("PNAME='ORD_ISSUESEQ'")[0]["PVALUE"]);
			Assert.Equal(num + 1, ea.num);
			Assert.Equal(num + 1, Local("SELECT ISSUENR FROM ISSUEDOCNR WHERE DOCID=2 AND ISSUESEQ=?", ea.seq).Rows[0][0]);
			Assert.Equal(q - 3, Local(stock).Rows[0][0]);
			Assert.Equal(sq - 3, F.Server.Query(stock).Rows[0][0]);
			Assert.Equal(1, Local("SELECT COUNT(*) FROM S8000 WHERE S80RNU=? AND S80COD1='C300'", ea.seq + ea.num).Rows[0][0]);
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}

	[Fact]
	public void QuantityScaleChangesPrice()
	{
		Invoice inv = Open("C002");
		try
		{
			ListView lv = Field<ListView>(inv, "lv");
			Add(inv, "A100", "10");
			Assert.Equal(new[] {"10.00", "0.65", "5.00"}, F.Ui(() => new[] {lv.Items[0].SubItems[2].Text, lv.Items[0].SubItems[3].Text, lv.Items[0].SubItems[5].Text}));
			Add(inv, "A100", "20");
			Assert.Equal(new[] {"30.00", "0.60", "5.00"}, F.Ui(() => new[] {lv.Items[0].SubItems[2].Text, lv.Items[0].SubItems[3].Text, lv.Items[0].SubItems[5].Text}));
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}

	[Fact]
	public void OrderTestShowsAvailableQuantities()
	{
		Invoice inv = Open("C004");
		Form ro = null;
		try
		{
			Add(inv, "A101", "5");
			Add(inv, "D401", "500");
			Press(BToolType.RTest);
			F.WaitFor(() => F.Top is RemoteOrder, "the order test");
			ro = F.Top;
			ListView lv = Field<ListView>(ro, "lv");
			foreach (string c in new[] {"A101", "D401"})
			{
				decimal a = Convert.ToDecimal(F.Server.Query("SELECT S81QUA1 FROM ISHOP_S81 WHERE S81WAREHOUSE=1 AND S81COD1=?", c).Rows[0][0]);
				Assert.Contains(F.Ui(() => lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[0].Text + " " + i.SubItems[3].Text).ToArray()), x => x == c + " " + a.ToString("F03"));
			}
		}
		finally
		{
			if (ro != null) F.Ui(() => ro.Close());
			F.Ui(() => inv.Close());
		}
	}

	[Fact]
	public void CancellingSentOrderCancelsItOnServerAndDeletesIt()
	{
		Invoice inv = Open("C003");
		try
		{
			Add(inv, "C301", "2");
			Finish("backorder");
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
		int id = LastOrder("C003");
		int tid = int.Parse((string)Local("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_SENT'", id).Rows[0][0]);
		inv = F.Ui(() => { Invoice i = new Invoice(id, true); FormHelper.ShowForm(i); return i; });
		Press(BToolType.Ok);
		Answer("Ακύρωση παραγγελίας", "Ακύρωση παραγγελίας");
		F.WaitFor(() => F.Top is Form2, "the main choice");
		Assert.Equal(1, Convert.ToInt32(F.Server.Query("SELECT CANCELED FROM ORDER_MAIN WHERE TRANSID=?", tid).Rows[0][0]));
		Assert.Equal(0, Local("SELECT COUNT(*) FROM ORDER_MAIN WHERE ORDERID=?", id).Rows[0][0]);
	}

	[Fact]
	public void AllOrNothingOrderBeyondStockIsRefusedAndNotStored()
	{
		Invoice inv = Open("C005");
		try
		{
			object n = Local("SELECT COUNT(*) FROM ORDER_MAIN WHERE MBR_LOGIN='C005'").Rows[0][0];
			Add(inv, "D400", "5000");
			Press(BToolType.Ok);
			Assert.Contains("Δεν μπόρεσε να εκτελεστεί ολόκληρη η παραγγελία", Answer(null, "ολόκληρη"));
			Assert.Equal(n, Local("SELECT COUNT(*) FROM ORDER_MAIN WHERE MBR_LOGIN='C005'").Rows[0][0]);
			Assert.Same(inv, F.Top);
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}

	string[] Column(ListView lv, int i)
	{
		return F.Ui(() => lv.Items.Cast<ListViewItem>().Select(x => x.Text + " " + x.SubItems[i].Text).ToArray());
	}

	[Fact]
	public void ChangeQuantityOfCheckedLines()
	{
		Invoice inv = Open("C004");
		try
		{
			ListView lv = Field<ListView>(inv, "lv");
			Add(inv, "A100", "5");
			Add(inv, "B201", "3");
			Add(inv, "C301", "1");
			F.Ui(() => { lv.Items[0].Checked = lv.Items[2].Checked = true; inv.ChQuaChecked.PerformClick(); });
			F.Ui(() => Field<NumericUpDown>(Field<ChQuaBox>(inv, "chquabox"), "Qua").Value = 7.257m);
			Press(BToolType.Ok);
			F.WaitFor(() => lv.Items[0].SubItems[2].Text != "5.00", "the new quantity");
			Assert.Equal(new[] {"A100 7.26", "B201 3.00", "C301 7.26"}, Column(lv, 2));
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}

	[Fact]
	public void PolicyViewShowsScalesOfItem()
	{
		Invoice inv = Open("C002");
		Form pol = null;
		try
		{
			F.Ui(() => { inv.Code.Text = "A100"; inv.EmpPolBtn.PerformClick(); });
			pol = F.Top;
			Assert.IsType<Policies>(pol);
			ListView lv = Field<ListView>(pol, "lv");
			Assert.Equal(new[] {"1.00 0.65", "24.00 0.60", "0.00 0.65", "0.00 0.65"}, Column(lv, 2));
			Assert.Equal(new[] {"1.00 0.00", "24.00 0.00", "0.00 4.00", "0.00 3.00"}, Column(lv, 3));
			Press(BToolType.Cancel);
			F.WaitFor(() => F.Top == inv, "the invoice");
		}
		finally
		{
			F.Ui(() => { if (pol != null) pol.Close(); inv.Close(); });
		}
	}

	[Fact]
	public void StockLoadOnDocumentAddsWarehouseStock()
	{
		Invoice inv = Open("C004");
		try
		{
			Assert.False(F.Ui(() => inv.Stock.Enabled));
			F.Ui(() =>
			{
				foreach (object o in inv.DocID.Items)
					if (o is Form1.EntypAllowed && ((Form1.EntypAllowed)o).docid == 1) inv.DocID.SelectedItem = o;
				inv.Stock.PerformClick();
			});
			DataTable s = Local(@"SELECT S81COD1, S81SUBCOD, S81QUA1 FROM ISHOP_S81 s JOIN ISHOP_ITEM i ON i.CODE=S81COD1
				WHERE S81WAREHOUSE=? AND S81QUA1>0 AND LISTINCAT<>0", F.Main.WarehouseID);
			ListView lv = Field<ListView>(inv, "lv");
			Assert.Equal(s.Rows.Count, F.Ui(() => lv.Items.Count));
			Assert.Contains(s.Rows[0]["S81COD1"] + " " + ((decimal)s.Rows[0]["S81QUA1"]).ToString("F02"), Column(lv, 2));
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}

	[Fact]
	public void DeleteCheckedLines()
	{
		Invoice inv = Open("C004");
		try
		{
			ListView lv = Field<ListView>(inv, "lv");
			Add(inv, "A100", "5");
			Add(inv, "B201", "3");
			F.Ui(() => lv.Items[0].Checked = true);
			F.Post(() => inv.DelChecked.PerformClick());
			Answer("Διαγραφή", "Διαγραφή");
			F.WaitFor(() => lv.Items.Count == 1, "the deletion");
			Assert.Equal(new[] {"B201 3.00"}, Column(lv, 2));
			Assert.Equal("6.71", F.Ui(() => inv.GrandTotal.Text));
		}
		finally
		{
			F.Ui(() => inv.Close());
		}
	}
}
