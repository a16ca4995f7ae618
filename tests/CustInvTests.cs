/*
 * Tests customer selection and stock taking through the shared AppFixture `F`. Each test opens a
 * stage-3 screen with `F.Stage3` and works its controls on the UI thread with `F.Ui`, or with
 * `F.Post` where a message box would block. It then checks the local tables with `F.Rows` and the
 * server with `F.Server`, and returns to the start with `F.Home` in `finally`. `Items` seeds the
 * INV9 items that the stock-taking tests look up by code or barcode. `WithConfig` switches
 * settings on only while its action runs.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using com.bratanix;
using pocketerp;
using static AppFixture;

// Customer selection (J35), stock taking (J53) and its scanned-items list (J54). They are behind the licence gate:
// each test leaves the main choice as Form1 does on OK and shows the screen that MainWorkA shows after the check.
[Collection("App")]
public class CustInvTests
{
	readonly AppFixture F;
	public CustInvTests(AppFixture f) { F = f; }

	void Items()
	{
		// Deleting every INV9 item before inserting keeps reruns from adding duplicate items; only
		// codes starting INV9 are touched.
		F.Exec("DELETE FROM ISHOP_ITEM WHERE CODE LIKE 'INV9%'");
		// Each array holds code, name, unit and barcode; INV902 has a different unit so a test can
		// see the unit carried through a barcode lookup.
		foreach (string[] i in new string[][] { new string[] { "INV901", "Μολύβι απογραφής", "ΤΕΜ", "2990000009011" },
			new string[] { "INV902", "Γόμα απογραφής", "ΚΙΒ", "2990000009028" },
			new string[] { "INV903", "Χάρακας απογραφής", "ΤΕΜ", "2990000009035" }, new string[] { "INV904", "Ξύστρα απογραφής", "ΤΕΜ", "2990000009042" } })
			F.Exec("INSERT INTO ISHOP_ITEM (AGENTID, CODE, NAME, UNIT, BARCODE) VALUES (?,?,?,?,?)", F.Main.AgentID, i[0], i[1], i[2], i[3]);
	}

	// config.txt with more lines while a runs; then the values and the file as they were
	void WithConfig(string lines, string undo, Action a)
	{
		// The file is read before any change so it can be written back exactly as it was.
		string cfg = Path.Combine(iFunc.AppPath, "config.txt"), was = File.ReadAllText(cfg);
		try
		{
			File.WriteAllText(cfg, was + "\n" + lines + "\n");
			F.Ui(() => iFunc.LoadConfig());
			a();
		}
		finally
		{
			// The undo lines are loaded so the in-memory settings go back; the last write then
			// restores only the file, without another load.
			File.WriteAllText(cfg, was + "\n" + undo + "\n");
			F.Ui(() => iFunc.LoadConfig());
			File.WriteAllText(cfg, was);
		}
	}

	[Fact]
	public void CustSelectFindsCustomerByNameAndOpensHisTasks()
	{
		// Removing CS901 first leaves exactly one customer with this company name for the search
		// to find.
		F.Exec("DELETE FROM ISHOP_MBR WHERE LOGIN='CS901'");
		F.Exec("INSERT INTO ISHOP_MBR (AGENTID, LOGIN, RESELID, COMPANY, CITY, VATNO, DOY) VALUES (?,?,?,?,?,?,?)",
			F.Main.AgentID, "CS901", F.Main.ReselID, "Βιβλιοπωλείο Κυκλάδων", "Σύρος", "099990001", "Σύρου");
		CustSelect cs = F.Stage3("CustRadio", () => new CustSelect());
		try
		{
			// Find with a fragment of the company in capitals must open the SCust list, and that
			// list must contain the new customer.
			F.Ui(delegate { cs.Login.Text = "ΒΙΒΛΙΟΠΩΛ"; cs.Find.PerformClick(); });
			Assert.IsType<SCust>(F.Top);
			// The toolbar OK handler is called directly with a null sender; it takes the listed
			// customer and returns to `cs`.
			F.Ui(() => F.Main[BToolType.OK].Handler(null, EventArgs.Empty));
			Assert.Same(cs, F.Top);
			Assert.Equal("CS901", F.Ui(() => cs.Login.Text));
			// CustInfo joins company, city, and then the VAT number with the tax office, separated
			// by \r\n.
			Assert.Equal("Βιβλιοπωλείο Κυκλάδων\r\nΣύρος\r\nΑΦΜ 099990001 ΔΟΥ Σύρου", F.Ui(() => cs.CustInfo.Text));
			// Next moves the main choice from 3 to 4 and opens Form3 with that customer as
			// `F.Main.Customer`.
			F.Ui(() => cs.Next.PerformClick());
			Form3 f3 = Assert.IsType<Form3>(F.Top);
			Assert.Equal(Form3State.Customer, f3.State);
			Assert.Equal(4, F.Main.Func);
			Assert.Equal("CS901", F.Main.Customer.Login);
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void CustSelectOkWithoutCustomerSaysSoAndCancelGoesBack()
	{
		CustSelect cs = F.Stage3("CustRadio", () => new CustSelect());
		try
		{
			F.Ui(() => cs.Login.Text = "ΚΑΝΕΝΑΣ");
			// Posted, not run with `F.Ui`, because the click shows a modal box that `F.Message`
			// then reads.
			F.Post(() => cs.Next.PerformClick());
			Assert.Equal("Δεν έχετε επιλέξει πελάτη!", F.Message());
			Assert.Same(cs, F.Top);
			Assert.Equal(3, F.Main.Func);
			F.Ui(() => F.Main[BToolType.Cancel].Handler(null, EventArgs.Empty));
			// Cancel returns to the main choice asynchronously, so the test polls instead of
			// asserting at once.
			F.WaitFor(() => F.Main.Func == 2 && F.Top is Form2, "the main choice");
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void InvFormCountsItemsScannedItemsListsThemUploadMarksSent()
	{
		Items();
		InvForm inv = F.Stage3("Inventory", () => new InvForm());
		try
		{
			// The first item is stored by code and the second by its barcode; the query below
			// finds INV902 with unit ΚΙΒ, so the barcode resolved to the item.
			F.Ui(delegate
			{
				inv.Code.Text = "INV901";
				inv.Quantity.Text = "3";
				inv.Store.PerformClick();
				inv.Code.Text = "2990000009028";
				inv.Quantity.Text = "2";
				inv.Store.PerformClick();
			});
			DataTable t = F.Rows("SELECT ICODE, IUNIT, IQUA, FTRANID, ULOGIN, SENT FROM ISHOP_TRANSACT WHERE ICODE IN ('INV901','INV902') ORDER BY ICODE");
			Assert.Equal(new string[] { "INV901 ΤΕΜ 3", "INV902 ΚΙΒ 2" }, t.Rows.Cast<DataRow>().Select(r => r[0] + " " + r[1] + " " + r[2]));
			// Every count carries this screen's FTranID, the reseller id as ULOGIN, and SENT 0
			// until upload.
			foreach (DataRow r in t.Rows)
				Assert.Equal(inv.FTranID + " " + F.Main.ReselID + " 0", r["FTRANID"] + " " + r["ULOGIN"] + " " + r["SENT"]);

			F.Ui(() => inv.Items.PerformClick());
			ScannedItems si = Assert.IsType<ScannedItems>(F.Top);
			ListView lv = Field<ListView>(si, "lv");
			// Each list row is flattened to code|name|unit|quantity.
			string[] lines = F.Ui(() => lv.Items.Cast<ListViewItem>().Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text))).ToArray());
			Assert.Contains("INV901|Μολύβι απογραφής|ΤΕΜ|3", lines);
			Assert.Contains("INV902|Γόμα απογραφής|ΚΙΒ|2", lines);
			F.Ui(() => F.Main[BToolType.Cancel].Handler(null, EventArgs.Empty));
			Assert.Same(inv, F.Top);

			// Upload is posted and polled until both rows are SENT=1; the server must then hold
			// the quantity 3 for INV901.
			F.Post(() => F.Main.SendUnsentTransactions());
			F.WaitFor(() => F.Rows("SELECT * FROM ISHOP_TRANSACT WHERE ICODE IN ('INV901','INV902') AND SENT=1").Rows.Count == 2, "the counts sent");
			Assert.Equal("3", F.Server.Query("SELECT IQUA FROM ISHOP_TRANSACT WHERE ICODE='INV901' AND RESELID=?", F.Main.ReselID).Rows[0][0].ToString());

			// Leaving and reopening stock taking gives the next transaction id, e.g. 12 then 13.
			F.Ui(() => inv.Prev.PerformClick());
			F.WaitFor(() => F.Main.Func == 2 && F.Top is Form2, "the main choice");
			InvForm next = F.Stage3("Inventory", () => new InvForm());
			Assert.Equal(inv.FTranID + 1, next.FTranID);
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void InvFormUnknownCodeRefusedOrCountedAsNonExistentCodesSays()
	{
		InvForm inv = F.Stage3("Inventory", () => new InvForm());
		try
		{
			F.Ui(delegate { inv.Code.Text = "ΑΓΝ901"; inv.Quantity.Text = "4"; });
			// By default an unknown code is refused with a message and nothing is stored.
			F.Post(() => inv.Store.PerformClick());
			Assert.Equal("Ο κωδικός δεν υπάρχει!", F.Message());
			// With NonExistentCodes=1 the same code and quantity are stored; the empty unit makes
			// the joined text " 4".
			WithConfig("NonExistentCodes=1", "NonExistentCodes=0", delegate
			{
				F.Ui(() => inv.Store.PerformClick());
			});
			DataTable t = F.Rows("SELECT IUNIT, IQUA FROM ISHOP_TRANSACT WHERE ICODE='ΑΓΝ901' AND SENT=0");
			Assert.Equal(1, t.Rows.Count);
			Assert.Equal(" 4", t.Rows[0][0] + " " + t.Rows[0][1]);
		}
		finally
		{
			F.Home();
		}
	}

	[Fact]
	public void InvFormBarcodeInQuantityCountsItemOnceAndFindsNext()
	{
		Items();
		InvForm inv = F.Stage3("Inventory", () => new InvForm());
		try
		{
			// With BarcodeQua=1, a barcode typed as quantity stores INV903 with quantity 1 and
			// loads INV904 into the form with quantity "1".
			WithConfig("BarcodeQua=1", "BarcodeQua=0", delegate
			{
				F.Ui(delegate { inv.Code.Text = "INV903"; inv.Quantity.Text = "2990000009042"; inv.Store.PerformClick(); });
			});
			Assert.Equal("1", F.Rows("SELECT IQUA FROM ISHOP_TRANSACT WHERE ICODE='INV903' AND SENT=0").Rows[0][0].ToString());
			Assert.Equal("INV904 ΤΕΜ\r\nΞύστρα απογραφής|1", F.Ui(() => inv.ItemInfo.Text + "|" + inv.Quantity.Text));
		}
		finally
		{
			F.Home();
		}
	}
}
