using System;
using System.IO;
using Xunit;
using com.bratanix;
using pocketerp;

// Receipts (job J44): customer tasks "Εισπράξεις" → Receipt, behind the licence check
[Collection("App")]
public class ReceiptTests
{
	readonly AppFixture F;
	public ReceiptTests(AppFixture f) { F = f; }

	/// <summary>
	/// Port is the fixture's printer file, so the printout can be deleted and read here.
	/// </summary>
	const string Cust = "R901", Port = AppFixture.Port;

	// A customer of our own in the local files; from the main choice to stage 4 as after the licence check and the
	// customer selection (Form3, the customer's tasks), then "Εισπράξεις" with the receipt type (DOCID 11 series or
	// handwritten) and OK: MainWorkA opens the receipt at stage 5
	Receipt Open(bool series)
	{
		// The customer is inserted only once; the tests of this class share it.
		if (F.Count("SELECT COUNT(*) FROM ISHOP_MBR WHERE LOGIN=?", Cust) == 0)
			F.Exec("INSERT INTO ISHOP_MBR (AGENTID, LOGIN, RESELID, COMPANY) VALUES (?, ?, ?, 'ΠΕΛΑΤΗΣ ΕΙΣΠΡΑΞΕΩΝ')",
				F.Main.AgentID, Cust, F.Main.ReselID);
		return F.Task<Receipt>(Cust, delegate(Form3 f3)
		{
			f3.receipt.Checked = true;
			// Null selects the handwritten type; with series set, the first DOCID 11 entry is
			// chosen instead.
			F.Main.SelectedReceipt = null;
			foreach (Form1.EntypAllowed e in F.Main.EntypList)
				if (series && e.docid == 11) { F.Main.SelectedReceipt = e; break; }
		});
	}

	// Cancel on the receipt, back from the customer's tasks to stage 3, where the licence check refuses
	void Back()
	{
		// This leaves the test at the main choice whatever it did, because the licence check
		// refuses on the way back.
		F.Ui(() => ((Receipt)F.Top).Cancel.PerformClick());
		F.WaitFor(() => F.Top is Form3, "the customer's tasks");
		F.Press(BToolType.Cancel);
		Assert.Equal("Πρόβλημα με την άδεια!", F.Message());
		F.WaitFor(() => F.Main.Func == 2 && F.Top is Form2, "the main choice");
	}

	[Fact]
	public void CashAndChequeStoredNumberedAndSent()
	{
		// This row is an earlier entry of 300 for the customer, against which the receipt's
		// balance is shown.
		F.Exec("INSERT INTO G1100 (AGENTID, G11IDN, WEBIO, G11DAT, G11CAT, G11ACC, G11FDC, G11RFN1, G11VAL) VALUES (?, 0, 1001, ?, 1, ?, 0, 'ΤΔ-R901', 300)",
			F.Main.AgentID, DateTime.Today, Cust);
		Receipt r = Open(true);
		try
		{
			Form1.EntypAllowed s = F.Main.SelectedReceipt;
			// The receipt number expected is the series followed by the next number.
			string nr = s.seq + (s.num + 1);
			Assert.Equal(nr, F.Ui(() => r.Number.Text));
			F.Ui(delegate
			{
				r.Cash.Text = "50";
				r.DraftNr.Text = "88001";
				r.Bank.Text = "ΕΘΝΙΚΗ";
				r.ChAmount.Text = "120";
				r.Due.Value = DateTime.Today.AddDays(30);
				r.AddCheque.PerformClick();
			});
			// The port file is cleared, so the printout read next is this receipt's.
			File.Delete(Port);
			F.Post(() => r.OK.PerformClick());
			// After OK the receipt is saved and printed, and a fresh receipt opens.
			F.WaitFor(() => F.Top is Receipt && F.Top != r, "the next receipt");
			Assert.Contains("ΑΡΙΘΜΟΣ: " + nr, F.Printout());
			File.Delete(Port);
			Receipt r2 = (Receipt)F.Top;
			// The same expression now gives the number after nr, because the save advanced s.num.
			// The ISSUEDOCNR check below ties s.num to the stored number.
			Assert.Equal(s.seq + (s.num + 1), F.Ui(() => r2.Number.Text));
			// The balance is 300 - 170 = 130, shown with " Χ".
			Assert.Equal((130M).ToString(iFunc.CurrFormat) + " Χ", F.Ui(() => r2.Balance.Text));

			// The receipt stores 50 cash + 120 cheque = 170 under the number it showed.
			int row = F.Count("SELECT G11ROW FROM G1100 WHERE G11ACC=? AND G11RFN1=? AND G11VAL=170 AND WEBIO=1002", Cust, nr);
			Assert.Equal(1001, F.Count("SELECT WEBIO FROM D3200 WHERE G11ROW=? AND D32DRAFTNR='88001' AND D32AMOUNT=120", row));
			Assert.Equal(s.num, F.Count("SELECT ISSUENR FROM ISSUEDOCNR WHERE DOCID=11 AND ISSUESEQ=?", s.seq));

			// The server holds the receipt with exactly one cheque.
			var t = F.Server.Query(@"SELECT G11VAL, D32BANK, D32AMOUNT FROM G1100 g JOIN D3200 d ON d.G11ROW=g.G11ROW
				WHERE G11ACC=? AND G11RFN1=?", Cust, nr);
			Assert.Equal(1, t.Rows.Count);
			Assert.Equal(170M, Convert.ToDecimal(t.Rows[0][0]));
			Assert.Equal("ΕΘΝΙΚΗ", t.Rows[0][1]);
			Assert.Equal(120M, Convert.ToDecimal(t.Rows[0][2]));
		}
		finally
		{
			Back();
		}
	}

	[Fact]
	public void EmptyAmountRefusedStoresNothing()
	{
		Receipt r = Open(false);
		try
		{
			int before = F.Count("SELECT COUNT(*) FROM G1100 WHERE G11ACC=?", Cust);
			// A handwritten number without any amount isolates the amount check.
			F.Ui(() => r.Number.Text = "Χ-1507");
			F.Post(() => r.OK.PerformClick());
			Assert.Equal("Δώστε το ποσό της είσπραξης", F.Message());
			// A refused OK keeps the same receipt open.
			Assert.Same(r, F.Top);
			Assert.Equal(before, F.Count("SELECT COUNT(*) FROM G1100 WHERE G11ACC=?", Cust));
		}
		finally
		{
			Back();
		}
	}
}
