/*
 * Drives the sync drop-down's handlers by reflection on the logged-in main form and checks the
 * results in both databases: the local one through F's Count, Exec and Scalar, and the server's
 * through F.Server.Query. Download items are checked by comparing each table's count with the
 * server's, checking the summary message and requiring one fresh TBLUPDATES row per table. Upload
 * items are checked by waiting until a local query shows the rows marked sent, then reading the
 * server's copy. Tests add their own marker rows with fixed or time-based keys and delete them
 * afterwards where they would change later counts.
 */
using System;
using System.Windows.Forms;
using Xunit;
using com.bratanix;
using pocketerp;
using static AppFixture;

// The "Συγχρονισμός" drop-down (jobs J18-J34) against the server stand-in. The passed licence check enables
// the drop-down's items (Form1.MainWorkA stage 3); the tests run each item's handler from the logged-in program.
[Collection("App")]
public class SyncTests
{
	readonly AppFixture F;
	public SyncTests(AppFixture f) { F = f; F.MainChoice(); }

	/// <summary>
	/// Year first with 24-hour time and no fractions, so the text compares in time order against
	/// the LASTUPDATE and VISDAYTIME values in the queries.
	/// </summary>
	static string D(DateTime d) { return d.ToString("yyyy-MM-dd HH:mm:ss"); }

	int ServerCount(string sql)
	{
		// Takes the first cell of the first row, so the query must return a row; an aggregate such
		// as COUNT(*) always does.
		return Convert.ToInt32(F.Server.Query(sql).Rows[0][0]);
	}

	// Clicks the drop-down item (SyncMenu_Click) and confirms "Συγχρονισμός δεδομένων"
	void Click(string item)
	{
		// The handler gets the named MenuItem field as its sender, so it can tell which item was
		// chosen. F.Post is used here rather than F.Ui, and the confirmation dialog that follows
		// is answered afterwards by F.Message.
		F.Post(() => typeof(Form1).GetMethod("SyncMenu_Click", Priv).Invoke(F.Main, new object[] { Field<MenuItem>(F.Main, item), EventArgs.Empty }));
	}

	// An upload item: confirms and waits until the sync has ended with the rows marked sent
	void Upload(string item, string marked, params object[] args)
	{
		Click(item);
		// The confirmation is answered Yes, so the sync itself runs.
		Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
		MenuItem sync = Field<MenuItem>(F.Main, "Sync");
		// Waits for two things: the caller's query finding a sent row, and the Sync item being
		// enabled again. The next step then runs only after the sync has ended. The item name is
		// passed as the wait's description.
		F.WaitFor(() => F.Count(marked, args) > 0 && sync.Enabled, item);
		Assert.IsType<Form2>(F.Top);
	}

	string Sync(string item)
	{
		Click(item);
		Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
		// The message after the confirmation is the sync's result, which download tests compare
		// with Summary.
		return F.Message();
	}

	/// <summary>
	/// Summary(5) puts 5 in both places; the two numbers match only when every record was
	/// transferred.
	/// </summary>
	static string Summary(int n) { return string.Format("Μεταφέρθηκαν {0} εγγραφές από {0}", n); }

	// A download item: each "TABLE WHERE ..." has as many rows locally as on the server, all counted in the summary,
	// and the table's TBLUPDATES date is the server's time of this sync
	void Download(string item, params string[] tables)
	{
		// Starts one second early because D drops fractions of a second, so a TBLUPDATES date
		// written in the current second still counts as on or after start.
		string start = D(DateTime.Now.AddSeconds(-1));
		int n = 0;
		foreach (string t in tables)
			n += ServerCount("SELECT COUNT(*) FROM " + t);
		Assert.Equal(Summary(n), Sync(item));
		foreach (string t in tables)
		{
			Assert.Equal(ServerCount("SELECT COUNT(*) FROM " + t), F.Count("SELECT COUNT(*) FROM " + t));
			// t.Split(' ')[0] takes the name before the first space, for example AGENTS from
			// "AGENTS WHERE AGENTID=1". Exactly one TBLUPDATES row for that table must be dated
			// from this sync.
			Assert.Equal(1, F.Count("SELECT COUNT(*) FROM TBLUPDATES WHERE LASTUPDATE>='" + start + "' AND TABLENAME='" + t.Split(' ')[0] + "'"));
		}
		Assert.IsType<Form2>(F.Top);
	}

	[Fact]
	public void BasicFilesDownload()
	{
		Download("GetBasicFiles", "AGENTS WHERE AGENTID=1", "AGENT_MAIN WHERE AGENTID=1", "MENUREP WHERE AGENTID=1",
			"ISSUEDOC WHERE AGENTID=1", "RESELDOC WHERE AGENTID=1 AND RESELID=10");
	}

	[Fact]
	public void CustomersDownloadRemovesOtherSalesmensCustomers()
	{
		// A customer of RESELID 20 and its delivery row stand for another salesman's data, which
		// the download must remove together.
		F.Exec("INSERT INTO ISHOP_MBR (AGENTID,LOGIN,RESELID,COMPANY) VALUES (1,'SYNC20',20,'ΑΛΛΟΥ ΠΩΛΗΤΗ')");
		F.Exec("INSERT INTO ISHOP_DELIVERY (AGENTID,MBR_LOGIN,RESELID) VALUES (1,'SYNC20',0)");
		Download("GetCustomers", "ISHOP_MBR WHERE AGENTID=1 AND RESELID=10");
		Assert.Equal(0, F.Count("SELECT COUNT(*) FROM ISHOP_MBR WHERE RESELID<>10 OR RESELID IS NULL"));
		Assert.Equal(0, F.Count("SELECT COUNT(*) FROM ISHOP_DELIVERY WHERE MBR_LOGIN='SYNC20'"));
	}

	[Fact]
	public void AddressesDownload()
	{
		Download("GetCustomersExtra", "ISHOP_MBR_PROP WHERE AGENTID=1 AND GCAT=1",
			"ISHOP_DELIVERY WHERE AGENTID=1 AND (RESELID IS NULL OR RESELID=0 OR RESELID=10)");
		// One address must arrive with the branch and ZIP the server holds for it.
		Assert.Equal(1, F.Count("SELECT COUNT(*) FROM ISHOP_DELIVERY WHERE MBR_LOGIN='C001' AND RESELID=10 AND BRANCH='Αποθήκη Ρέντη' AND ZIP='18233'"));
	}

	[Fact]
	public void ItemsDownload()
	{
		Download("GetItems", "ISHOP_CTG WHERE AGENTID=1", "ISHOP_ITEM WHERE AGENTID=1", "ISHOP_SUBITEM WHERE AGENTID=1",
			"ISHOP_S81 WHERE AGENTID=1 AND S81WAREHOUSE IN (0,1)", "ISHOP_PRICING WHERE AGENTID=1");
	}

	[Fact]
	public void PricingPolicyDownload()
	{
		Download("GetDiscounts", "ISHOP_CPRICE WHERE AGENTID=1", "ISHOP_DISCOUNT WHERE AGENTID=1",
			"ISHOP_QUAPOLICY WHERE AGENTID=1", "ISHOP_CGDISC WHERE AGENTID=1");
		// The quantity policy must keep its quantity and its decimal price exactly.
		Assert.Equal(1, F.Count("SELECT COUNT(*) FROM ISHOP_QUAPOLICY WHERE ICODE='F100' AND QUA1=24 AND PRICE=0.6"));
	}

	[Fact]
	public void PlanDownloadKeepsUnsentEntries()
	{
		DateTime day = DateTime.Today.AddDays(5);
		// Clears rows left by an earlier run on the same day, so that each insert below gives a
		// single row.
		F.Exec("DELETE FROM ISHOP_TPLAN WHERE LOGIN IN ('C002','C003') AND PLANDATE=?", day);
		// An unsent local entry (PLANID 0, UNSENT 1), which must survive the download.
		F.Exec("INSERT INTO ISHOP_TPLAN (PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE,LASTUPDATE) VALUES (0,1,1,10,?,110000,'C002','Νέο',?)", day, DateTime.Now);
		// A received entry the server does not have. The count comparison and the check after the
		// download require it to be gone.
		F.Exec("INSERT INTO ISHOP_TPLAN (PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE,LASTUPDATE) VALUES (99,0,1,10,?,110000,'C003','Παλιό',?)", day, DateTime.Now);
		Download("GetPlan", "ISHOP_TPLAN WHERE AGENTID=1 AND RESELID=10 AND UNSENT=0 AND PLANDATE>='" + DateTime.Today.ToString("yyyy-MM-dd") + "'");
		Assert.Equal(1, F.Count("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE UNSENT=1 AND LOGIN='C002' AND PLACE='Νέο'"));
		Assert.Equal(0, F.Count("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE PLACE='Παλιό'"));
		// The download keeps the unsent row, so the test removes it itself.
		F.Exec("DELETE FROM ISHOP_TPLAN WHERE UNSENT=1 AND LOGIN='C002' AND PLANDATE=?", day);
	}

	[Fact]
	public void VisitsDownloadKeepsUnsentVisits()
	{
		DateTime t = DateTime.Today.AddHours(7).AddMinutes(1);
		F.Exec("DELETE FROM ISHOP_CUVISIT WHERE LOGIN='C004' AND VISDAYTIME=?", t);
		// REASON 1002 marks the visit as unsent. The download compares only rows with REASON below
		// 1000, so this row may stay, and the next check requires it to.
		F.Exec("INSERT INTO ISHOP_CUVISIT (AGENTID,RESELID,LOGIN,VISDAYTIME,REASON,COMMENT,LASTUPDATE) VALUES (1,10,'C004',?,1002,'Ανεπίδοτη',?)", t, DateTime.Now);
		Download("GetVisits", "ISHOP_CUVISIT WHERE AGENTID=1 AND REASON<1000");
		Assert.Equal(1, F.Count("SELECT COUNT(*) FROM ISHOP_CUVISIT WHERE REASON=1002 AND COMMENT='Ανεπίδοτη'"));
		F.Exec("DELETE FROM ISHOP_CUVISIT WHERE LOGIN='C004' AND VISDAYTIME=?", t);
	}

	// A card download from the start (its TBLUPDATES date reset): all the salesman's entries in pages of
	// RecordChunk; received rows of the window are replaced, unsent rows stay
	void Card(string item, string table, string date, string acc, string unsent)
	{
		// Without its TBLUPDATES row the table is downloaded from the start, rather than from the
		// date of the last sync.
		F.Exec("DELETE FROM TBLUPDATES WHERE TABLENAME='" + table + "'");
		// A received row (WEBIO 1001) of C001 that the server does not have. If the download added
		// rows instead of replacing this one, the local count would be n+1 rather than n.
		F.Exec("INSERT INTO " + table + " (AGENTID,WEBIO," + date + "," + acc + ") VALUES (1,1001,?,'C001')", DateTime.Today);
		// An unsent row (WEBIO 1) marked with SYNCUNSENT, which the download must keep.
		F.Exec("INSERT INTO " + table + " (AGENTID,WEBIO," + date + "," + acc + "," + unsent + ") VALUES (1,1,?,'C001','SYNCUNSENT')", DateTime.Today);
		string mine = " FROM " + table + " WHERE AGENTID=1 AND " + acc + " IN ('C001','C002','C003','C004','C005','C006')";
		int n = ServerCount("SELECT COUNT(*)" + mine);
		// More rows than RecordChunk, so the download has to fetch at least two pages.
		Assert.True(n > iFunc.RecordChunk);
		Assert.Equal(Summary(n), Sync(item));
		// All n local rows of the six customers must be received ones, with WEBIO at or above
		// 1000.
		Assert.Equal(n, F.Count("SELECT COUNT(*)" + mine + " AND WEBIO>=1000"));
		Assert.Equal(1, F.Count("SELECT COUNT(*)" + mine + " AND WEBIO=1 AND " + unsent + "='SYNCUNSENT'"));
		F.Exec("DELETE FROM " + table + " WHERE " + unsent + "='SYNCUNSENT'");
	}

	[Fact]
	public void LedgerCardDownloadOverTwoPages()
	{
		Card("GetG11", "G1100", "G11DAT", "G11ACC", "G11RFN1");
	}

	[Fact]
	public void StockCardDownloadOverTwoPages()
	{
		Card("GetS80", "S8000", "S80DAT", "S80ACC", "S80RNU");
	}

	// An invoice (DOCID 2) of C001 as Invoice.UpdateFiles stores it: its stock-card and ledger rows unsent
	int StoreInvoice(string nr)
	{
		// The current time cut to the minute, used for the order, the card rows and the ledger row
		// alike.
		DateTime now = DateTime.Now.Date.AddHours(DateTime.Now.Hour).AddMinutes(DateTime.Now.Minute);
		F.Exec(@"INSERT INTO ORDER_MAIN (AGENTID,LOGTIME,STATE,MBR_LOGIN,RE_RESELID,CNAME,NETTOTAL,VATTOTAL,GRANDTOTAL,DLVCOST,DOCID,DLVREASON,COMMENT,CREDITDAYS,DISCOUNT,DISCOUNTCALC)
			VALUES (1,?,4,'C001',10,'ΑΛΦΑ ΜΑΡΚΕΤ Ο.Ε.',6.5,1.56,8.06,0,2,'Πώληση','',0,0,0)", now);
		// Reads the new order's id as the highest ORDERID, because the insert gives no id back.
		int id = F.Count("SELECT MAX(ORDERID) FROM ORDER_MAIN");
		F.Exec(@"INSERT INTO ORDER_LINE (ORDERID,ORDLINE,ICODE,ISUBCODE,INAME,QUANTITY,PRICE,DISCOUNT,VATPER,UNIT,CREDITDAYS,SWEIGHT,SVOLUME)
			VALUES (?,1,'F100','','Πορτοκαλάδα 330ml',10,0.65,0,24,'ΤΕΜ',0,3.5,3.3)", id);
		// WEBIO 1 marks the stock-card row as unsent; the ledger row below also has WEBIO 1.
		F.Exec(@"INSERT INTO S8000 (AGENTID,WEBIO,S80COD1,S80SUBCOD,S80DAT,S80QUA1,S80PRI1,S80VAL1,S80VAL3,S80VAL5,S80MCO,S80SLC,S80SMN,S80RNU,S80RNU1,S80RDA,S80DES,S80NAM,S80IDN,S80CAT,S80ACC)
			VALUES (1,1,'F100','',?,10,0.65,6.5,1.56,0,0,1,10,?,1,?,'','Πορτοκαλάδα 330ml',10,1,'C001')", now, nr, now);
		int s80 = F.Count("SELECT MAX(S80ROW) FROM S8000");
		F.Exec(@"INSERT INTO G1100 (AGENTID,G11IDN,WEBIO,G11DAT,G11CAT,G11ACC,G11TYP2,G11FDC,G11RFD,G11DUD,G11RFN1,G11VAL,G11VAT,G11VAS,G11COM)
			VALUES (1,10,1,?,1,'C001',100,0,?,?,?,8.06,1.56,6.5,'')", now, now, now, nr);
		int g11 = F.Count("SELECT MAX(G11ROW) FROM G1100");
		// Name and value pairs, read two at a time by the loop. nr.Substring(3) drops the
		// three-letter series prefix and keeps the digits.
		string[] props = { "MBR_LOGIN", "C001", "S80WEBIO", "1", "ORD_ISSUESEQ", "ΤΔΑ", "ORD_ISSUENR", nr.Substring(3),
			"ORD_S80ROW_00001", s80.ToString(), "G11FDC", "0", "G11RFN1", nr, "G11VAL", "8.06", "ORD_G11ROW", g11.ToString() };
		for (int i = 0; i < props.Length; i += 2)
			F.Exec("INSERT INTO ORDER_PROP (ORDERID,PNAME,PVALUE) VALUES (?,?,?)", id, props[i], props[i + 1]);
		return id;
	}

	[Fact]
	public void OrdersUploadMarksSentWithServerTransid()
	{
		// Time down to hundredths of a second, so each run uses a different document number.
		string nr = "ΤΔΑ" + DateTime.Now.ToString("HHmmssff");
		int id = StoreInvoice(nr);
		Upload("SendOrders", "SELECT COUNT(*) FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_SENT'", id);
		// The server numbers the upload with a TRANSID, which the local ORD_SENT property must
		// then hold.
		int tid = Convert.ToInt32(F.Server.Query("SELECT TRANSID FROM ORDER_MAIN WHERE RESELID=10 AND ORDERID=? AND DOCID=2", id).Rows[0][0]);
		Assert.Equal(tid.ToString(), F.Scalar("SELECT PVALUE FROM ORDER_PROP WHERE ORDERID=? AND PNAME='ORD_SENT'", id));
		Assert.Equal(1, ServerCount("SELECT COUNT(*) FROM ORDER_LINE WHERE TRANSID=" + tid + " AND ICODE='F100' AND QUANTITY=10"));
		// Sending adds 1000 to WEBIO, so the unsent 1 becomes 1001 on both the stock-card and the
		// ledger row.
		Assert.Equal(1001, F.Count("SELECT WEBIO FROM S8000 WHERE S80RNU=?", nr));
		Assert.Equal(1001, F.Count("SELECT WEBIO FROM G1100 WHERE G11RFN1=?", nr));
	}

	[Fact]
	public void ReceiptsUploadMarksSent()
	{
		string nr = "ΑΕΑ" + DateTime.Now.ToString("HHmmssff");
		DateTime now = DateTime.Now.Date.AddHours(DateTime.Now.Hour);
		// A receipt ledger row with WEBIO 2, together with one cheque in D3200 linked to it by
		// G11ROW.
		F.Exec(@"INSERT INTO G1100 (AGENTID,G11IDN,WEBIO,G11DAT,G11CAT,G11ACC,G11TYP2,G11FDC,G11RFD,G11DUD,G11RFN1,G11VAL,G11VAT,G11VAS,G11COM)
			VALUES (1,10,2,?,1,'C002',200,1,?,?,?,150,0,150,'Είσπραξη')", now, now, now, nr);
		int g11 = F.Count("SELECT MAX(G11ROW) FROM G1100");
		F.Exec("INSERT INTO D3200 (AGENTID,WEBIO,G11ROW,D32DAT,D32DRAFTNR,D32BANK,D32AMOUNT,D32DUE) VALUES (1,1,?,?,?,'ΕΘΝΙΚΗ',100,?)", g11, now, nr, now.AddDays(30));
		// The receipt counts as sent when its WEBIO has gone from 2 to 1002.
		Upload("SendReceipts", "SELECT COUNT(*) FROM G1100 WHERE G11ROW=? AND WEBIO=1002", g11);
		Assert.Equal(1001, F.Count("SELECT WEBIO FROM D3200 WHERE G11ROW=?", g11));
		// The server keeps the receipt with the WEBIO it had before sending, and the cheque joined
		// to it.
		Assert.Equal(1, ServerCount("SELECT COUNT(*) FROM G1100 g JOIN D3200 d ON d.G11ROW=g.G11ROW WHERE g.G11RFN1='" + nr + "' AND g.WEBIO=2 AND g.G11VAL=150 AND d.D32AMOUNT=100"));
	}

	[Fact]
	public void PlanUploadMarksSent()
	{
		DateTime day = DateTime.Today.AddDays(3);
		F.Exec("DELETE FROM ISHOP_TPLAN WHERE LOGIN='C005' AND PLANDATE=? AND PLANTIME=161500", day);
		F.Exec("INSERT INTO ISHOP_TPLAN (PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE,LASTUPDATE) VALUES (0,1,1,10,?,161500,'C005','Έδρα',?)", day, DateTime.Now);
		Upload("SendPlan", "SELECT COUNT(*) FROM ISHOP_TPLAN WHERE LOGIN='C005' AND PLANDATE=? AND PLANTIME=161500 AND UNSENT=0", day);
		// The server gives the entry a PLANID above zero and stores it as sent.
		Assert.Equal(1, ServerCount("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE RESELID=10 AND LOGIN='C005' AND PLANTIME=161500 AND UNSENT=0 AND PLANID>0 AND PLACE='Έδρα'"));
	}

	[Fact]
	public void VisitsUploadMarksSentWithTheirReason()
	{
		DateTime t = DateTime.Today.AddHours(8).AddMinutes(17);
		F.Exec("DELETE FROM ISHOP_CUVISIT WHERE LOGIN='C006' AND VISDAYTIME=?", t);
		F.Exec("INSERT INTO ISHOP_CUVISIT (AGENTID,RESELID,LOGIN,VISDAYTIME,REASON,COMMENT,LASTUPDATE) VALUES (1,10,'C006',?,1001,'Παραγγελία',?)", t, DateTime.Now);
		// Sending subtracts 1000 from REASON, so 1001 becomes 1 both locally and on the server.
		Upload("SendVisits", "SELECT COUNT(*) FROM ISHOP_CUVISIT WHERE LOGIN='C006' AND VISDAYTIME=? AND REASON<1000", t);
		Assert.Equal(1, F.Count("SELECT REASON FROM ISHOP_CUVISIT WHERE LOGIN='C006' AND VISDAYTIME=?", t));
		// The server is queried with D(t), the time as formatted text.
		Assert.Equal(1, Convert.ToInt32(F.Server.Query("SELECT REASON FROM ISHOP_CUVISIT WHERE RESELID=10 AND LOGIN='C006' AND VISDAYTIME=?", D(t)).Rows[0][0]));
	}

	[Fact]
	public void InventoryUploadMarksSent()
	{
		// Ticks/10000 is in milliseconds, and % 100000000 keeps the number below 100,000,000, so
		// it fits an int and differs between runs.
		int ftran = (int)(DateTime.Now.Ticks / 10000 % 100000000);
		F.Exec("INSERT INTO ISHOP_TRANSACT (AGENTID,FTRANID,ULOGIN,ICODE,IUNIT,IQUA,SENT) VALUES (1,?,'10','G200','ΤΕΜ',7,0)", ftran);
		// A zero-quantity line, which the check after the upload requires to stay unsent.
		F.Exec("INSERT INTO ISHOP_TRANSACT (AGENTID,FTRANID,ULOGIN,ICODE,IUNIT,IQUA,SENT) VALUES (1,?,'10','G201','ΤΕΜ',0,0)", ftran);
		F.Ui(() => F.Set("isInventory", true));	// as MainWorkA sets it at stage 3 before the check
		try
		{
			Upload("SendAll", "SELECT COUNT(*) FROM ISHOP_TRANSACT WHERE FTRANID=? AND ICODE='G200' AND SENT=1", ftran);
		}
		finally
		{
			// Runs in finally, so the flag is reset even if the upload fails.
			F.Ui(() => F.Set("isInventory", false));
		}
		Assert.Equal(0, F.Count("SELECT SENT FROM ISHOP_TRANSACT WHERE FTRANID=? AND ICODE='G201'", ftran));
		Assert.Equal(1, ServerCount("SELECT COUNT(*) FROM ISHOP_TRANSACT WHERE RESELID=10 AND FTRANID=" + ftran + " AND ICODE='G200' AND IQUA=7"));
		F.Exec("DELETE FROM ISHOP_TRANSACT WHERE FTRANID=?", ftran);
	}

	void StoreUnsentPlan(string login, int time)
	{
		DateTime day = DateTime.Today.AddDays(2);
		F.Exec("DELETE FROM ISHOP_TPLAN WHERE LOGIN=? AND PLANDATE=? AND PLANTIME=?", login, day, time);
		F.Exec("INSERT INTO ISHOP_TPLAN (PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE,LASTUPDATE) VALUES (0,1,1,10,?,?,?,'Γενικός',?)", day, time, login, DateTime.Now);
	}

	[Fact]
	public void GeneralSyncSendsThenDownloads()
	{
		StoreUnsentPlan("C001", 171500);
		Click("GetSendAll");
		// Answering No to the card question runs the general sync without the cards.
		Assert.Equal("Θέλετε συγχρονισμό και των καρτελλών;", F.Message(DialogResult.No));
		Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
		// The back-reference \1 requires both numbers in the summary to be the same.
		Assert.Matches(@"^Μεταφέρθηκαν (\d+) εγγραφές από \1$", F.Message());
		Assert.Equal(1, ServerCount("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE LOGIN='C001' AND PLANTIME=171500 AND PLACE='Γενικός'"));
		// After sending, the download replaces the local entry with the server's copy, which has a
		// PLANID.
		Assert.True(F.Count("SELECT PLANID FROM ISHOP_TPLAN WHERE LOGIN='C001' AND PLANTIME=171500 AND UNSENT=0") > 0);	// the server's copy
	}

	[Fact]
	public void FullDownloadWithCardsRemovesOtherSalesmensCustomers()
	{
		F.Exec("INSERT INTO ISHOP_MBR (AGENTID,LOGIN,RESELID,COMPANY) VALUES (1,'SYNC21',20,'ΑΛΛΟΥ ΠΩΛΗΤΗ')");
		string start = D(DateTime.Now.AddSeconds(-1));
		Click("GetAll");
		// Answering Yes includes the cards in the full download.
		Assert.Equal("Θέλετε συγχρονισμό και των καρτελλών;", F.Message(DialogResult.Yes));
		Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
		Assert.Matches(@"^Μεταφέρθηκαν (\d+) εγγραφές από \1$", F.Message());
		Assert.Equal(0, F.Count("SELECT COUNT(*) FROM ISHOP_MBR WHERE LOGIN='SYNC21'"));
		// 21 tables must have a TBLUPDATES date from this download.
		Assert.Equal(21, F.Count("SELECT COUNT(*) FROM TBLUPDATES WHERE LASTUPDATE>=?", start));
	}

	[Fact]
	public void FullUploadSendsPlanAndVisits()
	{
		StoreUnsentPlan("C002", 172000);
		DateTime t = DateTime.Today.AddHours(9).AddMinutes(3);
		F.Exec("DELETE FROM ISHOP_CUVISIT WHERE LOGIN='C003' AND VISDAYTIME=?", t);
		F.Exec("INSERT INTO ISHOP_CUVISIT (AGENTID,RESELID,LOGIN,VISDAYTIME,REASON,COMMENT,LASTUPDATE) VALUES (1,10,'C003',?,1002,'Είσπραξη',?)", t, DateTime.Now);
		Upload("SendAll", "SELECT COUNT(*) FROM ISHOP_TPLAN WHERE LOGIN='C002' AND PLANTIME=172000 AND UNSENT=0");
		// The visit's REASON goes from 1002 to 2 both locally and on the server.
		Assert.Equal(2, F.Count("SELECT REASON FROM ISHOP_CUVISIT WHERE LOGIN='C003' AND VISDAYTIME=?", t));
		Assert.Equal(2, Convert.ToInt32(F.Server.Query("SELECT REASON FROM ISHOP_CUVISIT WHERE LOGIN='C003' AND VISDAYTIME=?", D(t)).Rows[0][0]));
	}

	[Fact]
	public void DelOldDeletesOnlySentRowsUpToItsDate()
	{
		DateTime[] days = { DateTime.Today.AddDays(-15).AddHours(11), DateTime.Today.AddDays(-14) };	// the default date, the day after
		for (int i = 0; i < 2; i++)
			foreach (int sent in new int[] { 1, 0 })
			{
				DateTime d = days[i];
				// The marker is DELOLD, then sent, then the day index. For example DELOLD10 is the
				// sent row on the default date, and it is the only one meant to be deleted.
				string m = "DELOLD" + sent + i;
				// The ledger uses WEBIO 1002 for a sent row and 2 for an unsent one. The
				// stock-card and cheque rows below use 1001 and 1.
				F.Exec("INSERT INTO G1100 (AGENTID,WEBIO,G11DAT,G11RFN1) VALUES (1,?,?,?)", sent * 1000 + 2, d, m);
				F.Exec("INSERT INTO S8000 (AGENTID,WEBIO,S80DAT,S80RNU) VALUES (1,?,?,?)", sent * 1000 + 1, d, m);
				F.Exec("INSERT INTO D3200 (AGENTID,WEBIO,D32DAT,D32DRAFTNR) VALUES (1,?,?,?)", sent * 1000 + 1, d, m);
				// A sent visit has REASON 0 and an unsent one 1000. A sent plan entry has UNSENT
				// 0.
				F.Exec("INSERT INTO ISHOP_CUVISIT (AGENTID,RESELID,LOGIN,VISDAYTIME,REASON,COMMENT) VALUES (1,10,?,?,?,?)", m, d, 1000 - sent * 1000, m);
				F.Exec("INSERT INTO ISHOP_TPLAN (PLANID,UNSENT,AGENTID,RESELID,PLANDATE,PLANTIME,LOGIN,PLACE) VALUES (0,?,1,10,?,80000,?,?)", 1 - sent, d.Date, m, m);
				F.Exec("INSERT INTO ORDER_MAIN (AGENTID,LOGTIME,STATE,MBR_LOGIN,DOCID,COMMENT) VALUES (1,?,4,'C001',0,?)", d, m);
				// Only the sent order gets an ORD_SENT property.
				if (sent == 1)
					F.Exec("INSERT INTO ORDER_PROP (ORDERID,PNAME,PVALUE) VALUES (?,'ORD_SENT','1')", F.Count("SELECT MAX(ORDERID) FROM ORDER_MAIN"));
			}
		MenuItem del = Field<MenuItem>(F.Main, "DelSent");
		F.Ui(() => typeof(Form1).GetMethod("DelOld_Click", Priv).Invoke(F.Main, new object[] { del, EventArgs.Empty }));
		DelOld f = (DelOld)F.Top;
		F.Ui(delegate
		{
			foreach (string b in new string[] { "g11", "s80", "d32", "Ord", "Vis", "Plan" })
				Field<CheckBox>(f, b).Checked = true;
		});
		F.Post(() => Field<OpenNETCF.Windows.Forms.Button2>(f, "OK").PerformClick());
		Assert.Equal("Είστε βέβαιος/η ;", F.Message(DialogResult.Yes));
		// Waits until Form2 is back on top and DelSent is enabled again.
		F.WaitFor(() => F.Top is Form2 && del.Enabled, "the main choice");
		foreach (string r in new string[] { "G1100 WHERE G11RFN1", "S8000 WHERE S80RNU", "D3200 WHERE D32DRAFTNR", "ISHOP_CUVISIT WHERE COMMENT", "ISHOP_TPLAN WHERE PLACE", "ORDER_MAIN WHERE COMMENT" })
		{
			// Of the four marker rows in each table, only DELOLD10 is both sent and on or before
			// the default date, so three rows remain.
			Assert.Equal(3, F.Count("SELECT COUNT(*) FROM " + r + " LIKE 'DELOLD%'"));
			Assert.Equal(0, F.Count("SELECT COUNT(*) FROM " + r + "='DELOLD10'"));
			F.Exec("DELETE FROM " + r + " LIKE 'DELOLD%'");
		}
	}
}
