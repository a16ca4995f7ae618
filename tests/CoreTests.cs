/*
 * Tests library parts without the running program: URL encoding, Greek letter conversion and code
 * pages, the iFlex report writer, the BTool toolbar state stack, and the HTTP clients. The HTTP
 * clients talk to a one-shot local HttpListener from Serve(). The async client tests create a Form
 * and read its Handle, so the window exists for the client's callbacks. They then pump messages
 * with Pump() until their callback sets done.
 */
using System;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using com.bratanix;
using com.bratanix.IncaControls;
using Xunit;

public class CoreTests
{
	[Fact]
	public void UrlEncodeGreekAndReservedBytes()
	{
		// Letters and digits stay as they are. Space, &, +, =, / and % become escapes, and each
		// Greek letter gives two escapes, one per UTF-8 byte.
		Assert.Equal("%CE%9A%CE%B1%CF%86%CE%AD%CF%82%20%26%201%2B1%3D2%2F%25aZ09",
			Encoding.ASCII.GetString(IncaGlobal.URL_Encode("Καφές & 1+1=2/%aZ09")));
	}

	[Fact]
	public void Gr2EngAndBack()
	{
		// Greek capitals that look Latin (as typed on a Greek keyboard) become Latin; others stay
		Assert.Equal("TITLE KAΦEΣ o", IncaGlobal.Gr2Eng("ΤΙΤLΕ ΚΑΦΕΣ ο"));
		// The reverse turns the Latin look-alikes K, A, E and o into Greek letters. Φ and Σ were
		// Greek already and stay.
		Assert.Equal("ΚΑΦΕΣ ο", IncaGlobal.Eng2Gr("KAΦEΣ o"));
	}

	[Fact]
	public void GreekEncodingsRoundTrip()
	{
		const string s = "Καλημέρα ΣΩΤΗΡΗ, άέήίόύώ ϊϋ ΪΫ Άρτα Έδεσσα Ήπειρος Ίος Όλυμπος Ύδρα Ώρα 12,50";
		G437Encoding g437 = new G437Encoding();
		G928Encoding g928 = new G928Encoding();
		// The round trip covers letters with tonos and dialytika, capitals included.
		Assert.Equal(s, g437.GetString(g437.GetBytes(s)));
		// Only the 928 encoding is checked with the euro sign.
		Assert.Equal(s + " €", g928.GetString(g928.GetBytes(s + " €")));
		// code page 737 and ISO 8859-7 bytes
		Assert.Equal(new byte[] { 0x91, 0x97, 0xA9, 0xAA, 0xE0, 0xEE }, g437.GetBytes("ΣΩσςωΌ"));
		Assert.Equal(new byte[] { 0xD3, 0xD9, 0xF3, 0xF2, 0xF9, 0xBC }, g928.GetBytes("ΣΩσςωΌ"));
		// the alternate mode shows bytes 1-31 as symbols
		g437.Alt = g928.Alt = true;
		// In Alt mode ☺, ○ and ◙ map to bytes 1, 9 and 10, while \r still gives 13.
		Assert.Equal(new byte[] { 1, 9, 10, 13 }, g928.GetBytes("☺○◙\r"));
		Assert.Equal("☺○◙", g928.GetString(new byte[] { 1, 9, 10 }));
		Assert.Equal(new byte[] { 1, 9, 13 }, g437.GetBytes("☺○\r"));
		AltEncoding alt = new AltEncoding();
		alt.Alt = true;
		Assert.Equal("○", alt.GetString(alt.GetBytes("○")));
	}

	/// <summary>
	/// Uses only the base class's CtlByte and CtlChar, so the last check shows those control-symbol
	/// helpers round-trip on their own.
	/// </summary>
	class AltEncoding : ZaltalinEncodingBase
	{
		protected override byte FromUnicode(char c) { return CtlByte(c); }
		protected override char ToUnicode(byte b) { return CtlChar(b); }
	}

	[Fact]
	public void FlexTurnsLayoutAndDataIntoPrinterText()
	{
		string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		Directory.CreateDirectory(dir);
		string flex = Path.Combine(dir, "inv.xml"), data = Path.Combine(dir, "data.xml"),
			codes = Path.Combine(dir, "codes.xml"), output = Path.Combine(dir, "out.txt");
		// Code 27 maps to bytes 27 64, so the fixed line @027 prints as ESC @, the first expected
		// line.
		File.WriteAllText(codes, "<codes><code x=\"27\" b=\"27 64\"/></codes>");
		// Worked layout: the name goes at row 2, column 10, after "ΠΕΛΑΤΗΣ:" and a space. Each
		// quantity is right-aligned in columns 12 to 17 with two decimals and added to accumulator
		// 1. The footer prints that sum, 2.5 + 1 = 3.50.
		string layout = "<flex><header><fixedlines>\n@027\nΠΕΛΑΤΗΣ:\n</fixedlines>"
			+ "<spec><field>custName</field><row>2</row><col>10</col><width>12</width></spec></header>"
			+ "<line max=\"3\"><spec><field>item/Desc</field><row>1</row><col>1</col><width>10</width></spec>"
			+ "<spec><field>item/Quantity</field><row>1</row><col>12</col><width>6</width><num>1</num><dec>2</dec><accidx>1</accidx></spec></line>"
			+ "<reportfooter><fixedlines>ΣΥΝΟΛΟ</fixedlines>"
			+ "<spec><field>##ACC1</field><row>1</row><col>12</col><width>6</width><num>1</num><dec>2</dec></spec></reportfooter></flex>";
		File.WriteAllText(flex, layout);
		File.WriteAllText(data, "<order><custName>Παπαδόπουλος</custName>"
			+ "<item><Desc>Καφές</Desc><Quantity>2.5</Quantity></item>"
			+ "<item><Desc>Ζάχαρη</Desc><Quantity>1</Quantity></item></order>");

		iFlex f = new iFlex();
		f.CodesFile = codes;
		Assert.True(f.ProcessFile(flex, data, output));
		// The output is read as code page 1253, so Greek text compares as written.
		string[] lines = File.ReadAllLines(output, Encoding.GetEncoding(1253));

		Assert.Equal(new string[] { "\x1b@", "ΠΕΛΑΤΗΣ: Παπαδόπουλος", "Καφές        2.50", "Ζάχαρη       1.00",
			"", "ΣΥΝΟΛΟ       3.50" }, new ArraySegment<string>(lines, 0, 6));
		// The single page comes out as exactly 66 lines.
		Assert.Equal(66, lines.Length);

		// without a max every line goes on the one page
		File.WriteAllText(flex, layout.Replace("<line max=\"3\">", "<line>"));
		// Runs on a task with a 20 s wait, so a run that never ends fails the test instead of
		// hanging it.
		Task<bool> run = Task.Run(() => f.ProcessFile(flex, data, output));
		Assert.True(run.Wait(20000) && run.Result);
		lines = File.ReadAllLines(output, Encoding.GetEncoding(1253));
		// Without a max the footer follows the two item lines directly.
		Assert.Equal(new string[] { "Καφές        2.50", "Ζάχαρη       1.00", "ΣΥΝΟΛΟ       3.50" }, new ArraySegment<string>(lines, 2, 3));

		// without data the report ends after its first page, with a max or without
		File.WriteAllText(data, "<order><custName>Παπαδόπουλος</custName></order>");
		foreach (string l in new[] { layout.Replace("<line max=\"3\">", "<line>"), layout })
		{
			File.WriteAllText(flex, l);
			run = Task.Run(() => f.ProcessFile(flex, data, output));
			Assert.True(run.Wait(20000) && run.Result);
			// With no items, accumulator 1 stays zero and the footer still prints.
			Assert.Contains("ΣΥΝΟΛΟ       0.00", File.ReadAllLines(output, Encoding.GetEncoding(1253)));
		}

		// keyed lines, one a page; the second has no quantity
		File.WriteAllText(flex, layout.Replace("max=\"3\"", "max=\"1\""));
		File.WriteAllText(data, "<order><FlexInstructions><FILine keyField=\"item\"/></FlexInstructions><custName>Παπαδόπουλος</custName>"
			+ "<item><Desc>Καφές</Desc><Quantity>2.5</Quantity></item><item><Desc>Ζάχαρη</Desc></item></order>");
		Assert.True(f.ProcessFile(flex, data, output));
		lines = File.ReadAllLines(output, Encoding.GetEncoding(1253));
		// Deletes the folder before the last assertion, so a failure leaves no files behind.
		Directory.Delete(dir, true);
		// The second page starts at index 66 with ESC @ and the customer line, so index 68 is its
		// item. The missing quantity leaves only padding, and the total keeps only the first
		// item's 2.50.
		Assert.Equal(new string[] { "Ζάχαρη", "ΣΥΝΟΛΟ       2.50" }, new string[] { lines[68].TrimEnd(), lines[69] });
	}

	/// <summary>
	/// NoInlining keeps this BTool unreachable once the method returns, so GC.Collect can finalize
	/// it while a newer OK tool is registered.
	/// </summary>
	[MethodImpl(MethodImplOptions.NoInlining)]
	static void RegisterOldTool()
	{
		new BTool(new ToolBarButton(), BToolType.OK);
	}

	[Fact]
	public void BToolPopStateRestoresHandlers()
	{
		ToolBar bar = new ToolBar();
		ToolBarButton okButton = new ToolBarButton(), cancelButton = new ToolBarButton();
		bar.Buttons.Add(okButton);
		bar.Buttons.Add(cancelButton);
		RegisterOldTool();
		BTool ok = new BTool(okButton, BToolType.OK), cancel = new BTool(cancelButton, BToolType.Cancel);
		// the replaced tool's finalizer must not unregister its successor
		GC.Collect();
		GC.WaitForPendingFinalizers();
		Assert.Same(ok, BTool.All[BToolType.OK]);

		EventHandler main = delegate { };
		ok.Handler = main;
		ok.Enabled = true;
		cancel.Handler = null;

		// a form's IncaInit takes over the toolbar, its Closing gives it back
		BTool.PushState();
		BTool.ClearAllHandlers();
		BTool.All[BToolType.Save].Handler = delegate { };
		cancel.Handler = delegate { };
		cancel.Enabled = true;
		BTool.PopState();

		Assert.Same(main, ok.Handler);
		Assert.True(ok.Enabled);
		// Cancel had no handler and was never enabled before the push, and PopState must bring
		// that back.
		Assert.Null(cancel.Handler);
		Assert.False(cancel.Enabled);
	}

	/// <summary>
	/// One record with six typed fields. &amp;amp; is the XML escape that must read back as a plain
	/// &amp;.
	/// </summary>
	const string Answer = "<?xml version=\"1.0\" encoding=\"UTF-8\"?><root><query><ret>1</ret><srvtime>2008-03-14 10:22:05</srvtime>"
		+ "<fields total=\"6\"><fx0><name>logtime</name><type>datetime</type><max_length>19</max_length><meta>D</meta></fx0>"
		+ "<fx1><name>AGENTID</name><type>int</type><max_length>11</max_length><meta>I</meta></fx1>"
		+ "<fx2><name>QUA2</name><type>decimal</type><max_length>18</max_length><meta>N</meta></fx2>"
		+ "<fx3><name>PLANTIME</name><type>time</type><max_length>8</max_length><meta>T</meta></fx3>"
		+ "<fx4><name>LASTUPDATE</name><type>timestamp</type><max_length>14</max_length><meta>T</meta></fx4>"
		+ "<fx5><name>RE_NAME</name><type>varchar</type><max_length>40</max_length><meta>C</meta></fx5></fields>"
		+ "<records total=\"1\" totalpages=\"1\"><rec><fx0>2008-03-14 10:22:05</fx0><fx1>5</fx1><fx2>2.50</fx2>"
		+ "<fx3>09:30:15</fx3><fx4>20080314102205</fx4><fx5>Παπαδόπουλος &amp; Σια</fx5></rec></records></query></root>";

	// answers the first request with the answer, on a free port of 127.0.0.1; seen gets its path and body
	static HttpListener Serve(string answer, out string server, Action<string, string> seen = null)
	{
		// Port 0 lets the system pick a free port. The TcpListener is stopped so the HttpListener
		// can bind that port.
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		server = "127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		HttpListener l = new HttpListener();
		l.Prefixes.Add("http://" + server + "/");
		l.Start();
		// Only one BeginGetContext is queued, so only the first request gets an answer.
		l.BeginGetContext(delegate (IAsyncResult ar)
		{
			HttpListenerContext c = l.EndGetContext(ar);
			string body = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
			if (seen != null) seen(c.Request.Url.AbsolutePath, body);
			byte[] b = Encoding.UTF8.GetBytes(answer);
			c.Response.ContentType = "text/xml";
			c.Response.OutputStream.Write(b, 0, b.Length);
			c.Response.Close();
		}, null);
		return l;
	}

	static void Pump(ref bool done)
	{
		// Gives up after 2000 rounds of 10 ms, about 20 s.
		for (int i = 0; !done && i < 2000; i++)
		{
			Application.DoEvents();
			Thread.Sleep(10);
		}
	}

	[Fact]
	public void QueryClientStopsWhenItsProgressFormLosesFocus()
	{
		// Nothing listens on port 1, so the query cannot complete.
		ServerQueryClient q = new ServerQueryClient("127.0.0.1:1", null);
		q.AddQuery("SELECT 1");
		bool done = false, stuck = false;
		Form form = new Form();
		IntPtr h = form.Handle;
		// ends a deadlock of the window's thread with the worker
		System.Threading.Timer breaker = new System.Threading.Timer(delegate
		{
			stuck = true;
			typeof(ServerQueryClient).GetField("isrunning", AppFixture.Priv).SetValue(q, false);
		}, null, 10000, Timeout.Infinite);
		q.ExecuteAsync(form, new EventHandler(delegate { done = true; }));
		Thread.Sleep(300);	// the worker waits for the window's thread to show its state
		Form progress = AppFixture.Field<Form>(q, "progressForm");
		// Calls OnDeactivate by reflection, as if the progress form lost focus. The client must
		// then stop and still call back.
		typeof(Form).GetMethod("OnDeactivate", AppFixture.Priv).Invoke(progress, new object[] { EventArgs.Empty });
		Pump(ref done);
		breaker.Dispose();
		form.Dispose();
		Assert.False(stuck);
		Assert.True(done);
	}

	[Fact]
	public void TransactionClientHasItsIdWhenAsyncFinishes()
	{
		string server;
		HttpListener l = Serve("<root><query><ret>1</ret><srvtime>2008-03-14 10:22:05</srvtime><fields total=\"1\"><fx0><name>TRANSID</name>"
			+ "<type>int</type><max_length>11</max_length><meta>I</meta></fx0></fields><records total=\"1\" totalpages=\"1\"><rec><fx0>4711</fx0></rec></records></query></root>", out server);
		cISHOP1 c = new cISHOP1(server, null, 1, false, 10);
		c.AddQuantity("F100", "", 1);
		int tid = -1;
		bool done = false;
		Form form = new Form();
		IntPtr h = form.Handle;
		// Reads TransactionId inside the callback, so the id must already be set when the callback
		// runs. The answer's TRANSID is 4711.
		c.ExecuteAsync(form, null, new EventHandler(delegate { tid = c.TransactionId; done = true; }));
		Pump(ref done);
		l.Close();
		form.Dispose();
		Assert.True(done);
		Assert.Equal(4711, tid);
	}

	[Fact]
	public void FormSendReportsWhatFailed()
	{
		string file = Path.GetTempFileName();
		// Port 1 has no listener, so Execute returns null with a "Connection failed: " message.
		iFormSend f = new iFormSend("http://127.0.0.1:1/ishop/mycab.php", null);
		f.AddFile("FILE", file);
		Assert.Null(f.Execute());
		Assert.StartsWith("Connection failed: ", f.message);
		File.Delete(file);

		string server;
		HttpListener l = Serve("PK", out server);
		f = new iFormSend("http://" + server + "/ishop/mycab.php", null);
		// The temp file is used as a folder, so the CAB cannot be written. The message must still
		// say something.
		f.OutputFile = Path.Combine(file, "PocketERP.CAB");	// in a folder that is not there
		Assert.Null(f.Execute());
		l.Close();
		Assert.NotEqual("", f.message);
	}

	[Fact]
	public void QueryClientReadsTypedAnswer()
	{
		string body = null, path = null, address;
		HttpListener server = Serve(Answer, out address, delegate (string p, string b) { path = p; body = b; });

		// as Form1.TryLoginOnServer
		ServerQueryClient q = new ServerQueryClient(address, null, false, 10);
		q.AddQuery("SELECT * FROM RESELLER WHERE RESELID=? AND PASSWD=?");
		q.AddParam(17);
		q.AddParam("s cret");
		bool done = false;
		Form form = new Form();
		IntPtr h = form.Handle;
		q.ExecuteAsync(form, null, new EventHandler(delegate { done = true; }));
		Pump(ref done);
		server.Close();
		form.Dispose();

		Assert.True(done);
		Assert.Equal("/pda/cedata.php", path);
		// The body holds NULL, PAGENO and PGSIZE, then QUERY0 URL-encoded, then each parameter as
		// DATA0_n in order. For example, * becomes %2A and the space in "s cret" becomes %20.
		Assert.Equal("NULL=0&PAGENO=0&PGSIZE=0&QUERY0=SELECT%20%2A%20FROM%20RESELLER%20WHERE%20RESELID%3D%3F%20AND%20PASSWD%3D%3F&DATA0_0=17&DATA0_1=s%20cret", body);
		Assert.True(q.ret);
		Assert.True(q[0].Ret);
		Assert.Equal(new DateTime(2008, 3, 14, 10, 22, 5), q[0].ServerTime);
		Assert.Equal(5, Convert.ToInt32(q[0][0]["AGENTID"]));
		DataTable t = q[0].DataSet.Tables[0];
		// Types follow each field's type. The time field becomes an int in hhmmss form, so
		// 09:30:15 gives 93015. The 14-digit timestamp becomes a DateTime, decimal becomes
		// decimal, and varchar becomes string.
		object[] want = { new DateTime(2008, 3, 14, 10, 22, 5), 5, 2.5m, 93015, new DateTime(2008, 3, 14, 10, 22, 5), "Παπαδόπουλος & Σια" };
		// Column names come back in capitals: logtime becomes LOGTIME.
		Assert.Equal("LOGTIME", t.Columns[0].ColumnName);
		for (int i = 0; i < want.Length; i++)
		{
			Assert.Equal(want[i].GetType(), t.Columns[i].DataType);
			Assert.Equal(want[i], t.Rows[0][i]);
		}
	}
}
