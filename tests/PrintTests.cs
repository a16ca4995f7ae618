/*
 * Tests the program's print paths for a saved invoice and for a cash receipt. Each print goes
 * through Print, which rewrites the Eafdss entry of config.txt, reloads the config, runs the print
 * and reads back whatever reached the port file. SaveInvoice writes an invoice straight into
 * ORDER_MAIN, ORDER_LINE and ORDER_PROP. The tests then check the printout line by line against
 * fixed-width string.Format patterns, the signature kept on the fixture's server and in the
 * order's properties, a long invoice running onto a second page, and the refusal when no signing
 * device answers. Print always restores config.txt and deletes the port file, so the next test in
 * the App collection starts from the same state.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;
using com.bratanix;
using pocketerp;
using static AppFixture;

// Printing (job J60): saved documents and receipts go through the shipped flex layouts to the serial printer
// (PrinterSerial 1: the port COM1:, a file in the current directory here), documents signed first (Eafdss).
[Collection("App")]
public class PrintTests
{
	/// <summary>
	/// Shared fixture that xUnit injects for the App collection; it gives access to the database,
	/// the UI thread, the server and message boxes.
	/// </summary>
	readonly AppFixture F;
	public PrintTests(AppFixture f) { F = f; }

	/// <summary>
	/// Two-decimal text of an amount, such as 4.71M to "4.71", to match the amounts as the printout
	/// is expected to write them.
	/// </summary>
	static string F2(decimal d) { return d.ToString("F2"); }

	// Runs a print with config.txt as the fixture wrote it, Eafdss pointed at the given signing device;
	// gives the text that reached the port, or the message the print showed instead
	string Print(string eafdss, Action print, bool refused, out string message)
	{
		// kept is the untouched config text, written back in the finally block.
		string config = Path.Combine(iFunc.AppPath, "config.txt"), kept = File.ReadAllText(config);
		// The port file is cleared first, so a file found later can only come from this print.
		File.Delete(Port);
		try
		{
			// Without RegexOptions.Singleline, '.' stops at the line end, so only the value after
			// each "Eafdss=" is replaced and the rest of the file is left alone.
			File.WriteAllText(config, System.Text.RegularExpressions.Regex.Replace(kept, "Eafdss=.*", "Eafdss=" + eafdss));
			// The running program only sees the new signing device once it reloads the config on
			// its UI thread.
			F.Ui(() => iFunc.LoadConfig());
			print();
			// A refused print is expected to show a message instead of writing, so the message is
			// read rather than waiting for a port file.
			message = refused ? F.Message() : null;
			if (!refused) F.WaitFor(() => File.Exists(Port), "the printout");
			// Fails the test unless the printer reports idle within 30 seconds.
			Assert.True(Printer.IsNotPrinting.WaitOne(30000));
			// Signalled again so the next print finds the printer free even if WaitOne reset the
			// handle.
			Printer.IsNotPrinting.Set();
			// Null when nothing reached the port; the refused cases assert exactly that.
			return File.Exists(Port) ? File.ReadAllText(Port) : null;
		}
		finally
		{
			// Runs even when the print or an assertion throws, so a bad Eafdss value never leaks
			// into other tests.
			File.WriteAllText(config, kept);
			F.Ui(() => iFunc.LoadConfig());
			File.Delete(Port);
		}
	}

	// An invoice (DOCID 2) as the Invoice screen saves it: header, lines, customer and numbering properties
	int SaveInvoice()
	{
		// The header totals agree with the two lines inserted below. 2 × 10 less 10% is 18 and 2 ×
		// 1.5 is 3, so the net is 21; VAT is 18 × 24% = 4.32 plus 3 × 13% = 0.39, giving 4.71 and
		// a grand total of 25.71.
		F.Exec("INSERT INTO ORDER_MAIN (AGENTID,LOGTIME,STATE,MBR_LOGIN,RE_RESELID,CNAME,NETTOTAL,VATTOTAL,GRANDTOTAL,DLVCOST,"
			+ "DOCID,DLVREASON,COMMENT,CREDITDAYS,DISCOUNT,DISCOUNTCALC) VALUES (?,?,4,'PRT01',?,'Καφεκοπτείο Ερμής',21,4.71,25.71,0,2,'ΠΩΛΗΣΗ','',0,0,0)",
			F.Main.AgentID, DateTime.Now, F.Main.ReselID);
		// The new order's id is read back as the largest ORDERID, which is the row just inserted.
		int id = F.Count("SELECT MAX(ORDERID) FROM ORDER_MAIN");
		F.Exec("INSERT INTO ORDER_LINE (ORDERID,ORDLINE,ICODE,ISUBCODE,INAME,QUANTITY,PRICE,DISCOUNT,VATPER,UNIT,CREDITDAYS,SWEIGHT,SVOLUME) "
			+ "VALUES (?,1,'PRT-K','','Καφές φίλτρου',2,10,10,24,'ΤΕΜ',0,0,0)", id);
		F.Exec("INSERT INTO ORDER_LINE (ORDERID,ORDLINE,ICODE,ISUBCODE,INAME,QUANTITY,PRICE,DISCOUNT,VATPER,UNIT,CREDITDAYS,SWEIGHT,SVOLUME) "
			+ "VALUES (?,2,'PRT-Z','','Ζάχαρη',2,1.5,0,13,'ΚΙΛ',0,0,0)", id);
		// Flat name/value pairs; ORD_ISSUESEQ and ORD_ISSUENR supply the document number printed
		// as "Α 345".
		string[] props = { "MBR_LOGIN", "PRT01", "MBR_COMPANY", "Καφεκοπτείο Ερμής", "MBR_ADDR1", "Ερμού 12", "MBR_CITY", "Αθήνα",
			"MBR_ZIP", "10563", "MBR_VATNO", "099999999", "MBR_DOY", "Α' ΑΘΗΝΩΝ", "ORD_ISSUESEQ", "Α", "ORD_ISSUENR", "345" };
		// Steps by two, pairing each name with the value that follows it.
		for (int i = 0; i < props.Length; i += 2)
			F.Exec("INSERT INTO ORDER_PROP (ORDERID,PNAME,PVALUE) VALUES (?,?,?)", id, props[i], props[i + 1]);
		return id;
	}

	[Fact]
	public void SavedInvoicePrintsCustomerLinesTotalsAndServerSignature()
	{
		int id = SaveInvoice();
		// an order id without rows says so and leaves the printer free for the next print
		string message, text = Print(F.Server.Address, () => Printer.print_order(F.Main, id + 1), true, out message);
		Assert.Null(text);
		// The same print with the real id must now succeed and sign the document.
		text = Print(F.Server.Address, () => Printer.print_order(F.Main, id), false, out message);

		// The newest signature on the server must be the one stored on the order and the one
		// printed.
		string sig = (string)F.Server.Query("SELECT SIGNATURE FROM EAFDSS_SIG ORDER BY SIGID DESC LIMIT 1").Rows[0][0];
		Assert.Equal(sig, F.Scalar("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_SIGNATURE'", id));
		// TrimEnd removes trailing padding and any '\r', so the lines can be compared with the
		// exact formatted strings.
		string[] lines = text.Split('\n').Select(l => l.TrimEnd()).ToArray();
		// The printout opens with ESC @, the printer's initialise command.
		Assert.Equal("\x1b@", lines[0]);
		Assert.Equal(string.Format("{0,-40}  ΑΡΙΘΜΟΣ: {1,-6} {2}", "ΤΙΜΟΛΟΓΙΟ ΔΕΛΤΙΟ ΑΠΟΣΤΟΛΗΣ", "Α", 345), lines[2]);
		Assert.Contains("ΕΠΩΝΥΜΙΑ  : Καφεκοπτείο Ερμής", lines);
		Assert.Contains("ΔΙΕΥΘΥΝΣΗ : Ερμού 12", lines);
		// The columns are code, name, quantity with three decimals, price, discount, net amount
		// and VAT rate.
		string item = "{0,-9} {1,-22} {2,10}{3,10}{4,6}{5,11}{6,6}";
		Assert.Contains(string.Format(item, "PRT-K", "Καφές φίλτρου", 2M.ToString("F3"), F2(10), F2(10), F2(18), F2(24)), lines);
		Assert.Contains(string.Format(item, "PRT-Z", "Ζάχαρη", 2M.ToString("F3"), F2(1.5M), F2(0), F2(3), F2(13)), lines);
		// Totals are right-aligned in 14 characters after 40 blank columns.
		Assert.Contains(string.Format("{0,-40}ΦΠΑ                 {1,14}", "", F2(4.71M)), lines);
		Assert.Contains(string.Format("{0,-40}ΣΥΝΟΛΟ              {1,14}", "", F2(25.71M)), lines);
		Assert.Contains(sig, lines);
	}

	[Fact]
	public void ReceiptPrintsItsChequesAndCash()
	{
		// The customer row is removed so the first receipt print has no customer to print.
		F.Exec("DELETE FROM ISHOP_MBR WHERE AGENTID=? AND LOGIN='PRT01'", F.Main.AgentID);
		DateTime now = DateTime.Now, due = now.Date.AddDays(30);
		// The receipt is worth 150 in total, and 'ΑΕ-77' is the number it must print.
		F.Exec("INSERT INTO G1100 (AGENTID,G11IDN,WEBIO,G11DAT,G11CAT,G11ACC,G11TYP2,G11FDC,G11RFD,G11DUD,G11RFN1,G11VAL,G11VAT,G11VAS,G11COM) "
			+ "VALUES (?,0,2,?,1,'PRT01',0,0,?,?,'ΑΕ-77',150,0,0,NULL)", F.Main.AgentID, now, now, now);
		int row = F.Count("SELECT MAX(G11ROW) FROM G1100");
		// without its customer's row the receipt says so and leaves the printer free for the next print
		string message, text = Print(F.Server.Address, () => Printer.print_receipt(F.Main, row), true, out message);
		Assert.Null(text);
		// The doubled quote is SQL's escape for the apostrophe in the tax office name.
		F.Exec("INSERT INTO ISHOP_MBR (AGENTID,LOGIN,RESELID,COMPANY,ADDR1,CITY,ZIP,VATNO,DOY) VALUES (?,'PRT01',?,'Καφεκοπτείο Ερμής','Ερμού 12','Αθήνα','10563','099999999','Α'' ΑΘΗΝΩΝ')",
			F.Main.AgentID, F.Main.ReselID);
		// Two cheques of 60 and 40 against the receipt row.
		F.Exec("INSERT INTO D3200 (AGENTID,WEBIO,G11ROW,D32DAT,D32DRAFTNR,D32BANK,D32AMOUNT,D32DUE) VALUES (?,1,?,?,'A123','ΕΘΝΙΚΗ',60,?)",
			F.Main.AgentID, row, now, due);
		F.Exec("INSERT INTO D3200 (AGENTID,WEBIO,G11ROW,D32DAT,D32DRAFTNR,D32BANK,D32AMOUNT,D32DUE) VALUES (?,1,?,?,'B456','ΠΕΙΡΑΙΩΣ',40,?)",
			F.Main.AgentID, row, now, due);

		text = Print(F.Server.Address, () => Printer.print_receipt(F.Main, row), false, out message);

		string[] lines = text.Split('\n').Select(l => l.TrimEnd()).ToArray();
		Assert.Equal(string.Format("{0,-40}  ΑΡΙΘΜΟΣ: {1}", "ΑΠΟΔΕΙΞΗ ΕΙΣΠΡΑΞΗΣ", "ΑΕ-77"), lines[1]);
		Assert.Contains("ΕΠΩΝΥΜΙΑ  : Καφεκοπτείο Ερμής", lines);
		string d = due.ToShortDateString();
		string line = "{0,3} {1,-10} {2,-20} {3,-14} {4,-10} {5,14}";
		Assert.Contains(string.Format(line, 1, "ΕΠΙΤΑΓΗ", "ΕΘΝΙΚΗ", "A123", d, F2(60)), lines);
		Assert.Contains(string.Format(line, 2, "ΕΠΙΤΑΓΗ", "ΠΕΙΡΑΙΩΣ", "B456", d, F2(40)), lines);
		// The cash line is the remainder of the receipt: 150 - 60 - 40 = 50.
		Assert.Contains(string.Format(line, 3, "ΜΕΤΡΗΤΑ", "", "", "", F2(50)), lines);
		Assert.Contains(string.Format("{0,-40}ΣΥΝΟΛΟ              {1,14}", "", F2(150)), lines);
	}

	[Fact]
	public void InvoiceLongerThanItsPageGoesOnToTheNext()
	{
		int id = SaveInvoice();
		for (int i = 3; i <= 27; i++)
			F.Exec("INSERT INTO ORDER_LINE (ORDERID,ORDLINE,ICODE,ISUBCODE,INAME,QUANTITY,PRICE,DISCOUNT,VATPER,UNIT,CREDITDAYS,SWEIGHT,SVOLUME) "
				+ "VALUES (?,?,?,'','Γάλα',1,1,0,13,'ΤΕΜ',0,0,0)", id, i, "PRT-" + i);

		string message, text = Print(F.Server.Address, () => Printer.print_order(F.Main, id), false, out message);

		string[] lines = text.Split('\n');
		// Expects two pages of 66 lines each; Split returns one extra element after the final
		// '\n'.
		Assert.Equal(2 * 66 + 1, lines.Length);
		Assert.Equal(27, lines.Count(l => l.StartsWith("PRT-")));
		// The total line must fall past the first page.
		Assert.True(Array.FindIndex(lines, l => l.Contains("ΣΥΝΟΛΟ  ")) > 66);
	}

	[Fact]
	public void RefusedSignaturePrintsNothingAndSaysSo()
	{
		int id = SaveInvoice();
		// Binding to port 0 gets a free local port; stopping the listener right away leaves
		// nothing listening there, so the signing request is refused.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		string nobody = "127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();

		string message, text = Print(nobody, () => Printer.print_order(F.Main, id), true, out message);

		Assert.Null(text);
		Assert.StartsWith("Δεν ήταν δυνατή η λήψη ψηφιακής υπογραφής.", message);
		// A refused signature leaves no ORD_SIGNATURE on the order.
		Assert.Null(F.Scalar("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_SIGNATURE'", id));
	}
}
