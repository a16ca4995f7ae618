// Stand-in for the company's server that Pocket.ERP synchronises with: the PHP back end behind
// /pda/cedata.php (plain queries), /pda/cedata{N}.php (cISHOP1 transactions and the EAFDSS fiscal
// signing device) and /ishop/mycab.php (update download), on its own SQLite database seeded by seed.sql.
// Usage: mono PocketServer.exe PORT [DBFILE [PROXYPORT]]   (listens on http://127.0.0.1:PORT/ only; with PROXYPORT
// also on 127.0.0.1:PROXYPORT as an HTTP proxy to itself, for http_proxy=http://127.0.0.1:PROXYPORT, through which
// the program's update download, whose address names another host, reaches /ishop/mycab.php here)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;
using Mono.Data.Sqlite;

class PocketServer
{
	// one answer <query>: fields and rows already formatted as the client parses them
	class Q
	{
		public bool Ret = true;
		public string Err;
		public string[] Names = new string[0], Types = new string[0], Metas = new string[0];
		public int[] Lens = new int[0];
		public List<string[]> Rows = new List<string[]>();
		public int Pages = 1;
	}

	// one uploaded DataSet table: TABLE[i], Fi[], TiRj[]
	class Tbl
	{
		public string Name;
		public List<Dictionary<string, string>> Rows = new List<Dictionary<string, string>>();
	}

	static SqliteConnection db;
	static string appDir;
	static readonly CultureInfo ic = CultureInfo.InvariantCulture;
	static HashSet<string> tables = new HashSet<string>();
	static Dictionary<string, Dictionary<string, string>> colCache = new Dictionary<string, Dictionary<string, string>>();
	static readonly HashSet<string> dlTables = new HashSet<string> {
		"AGENTS", "AGENT_MAIN", "RESELLER", "RESELPREF", "MENUREP", "ISSUEDOC", "RESELDOC",
		"ISHOP_MBR", "ISHOP_MBR_PROP", "ISHOP_DELIVERY", "ISHOP_TPLAN", "ISHOP_CUVISIT",
		"ISHOP_CTG", "ISHOP_ITEM", "ISHOP_SUBITEM", "ISHOP_S81", "ISHOP_PRICING",
		"ISHOP_CPRICE", "ISHOP_DISCOUNT", "ISHOP_QUAPOLICY", "ISHOP_CGDISC" };
	static int resel, agent, wh;	// salesman of the current transaction, his agent and warehouse
	static bool rollback;

	static int Main(string[] args)
	{
		if (args.Length < 1)
		{
			Console.Error.WriteLine("usage: mono PocketServer.exe PORT [DBFILE [PROXYPORT]]");
			return 2;
		}
		appDir = AppDomain.CurrentDomain.BaseDirectory;
		string dbfile = args.Length > 1 ? args[1] : Path.Combine(appDir, "server.db");
		bool fresh = !File.Exists(dbfile);
		db = new SqliteConnection("Data Source=" + dbfile + ";Version=3");
		db.Open();
		if (fresh)
			Exec(File.ReadAllText(Path.Combine(appDir, "seed.sql"), Encoding.UTF8));
		using (SqliteDataReader r = Cmd("SELECT name FROM sqlite_master WHERE type IN ('table','view')").ExecuteReader())
			while (r.Read()) tables.Add(r.GetString(0).ToUpperInvariant());

		HttpListener hl = new HttpListener();
		hl.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", args[0]));
		hl.Start();
		Console.WriteLine("PocketServer: http://127.0.0.1:{0}/ database {1}", args[0], dbfile);
		if (args.Length > 2)
			new Thread(() => Proxy(int.Parse(args[2]), int.Parse(args[0]))) { IsBackground = true }.Start();
		while (true)
		{
			HttpListenerContext ctx = hl.GetContext();
			try
			{
				Serve(ctx);
			}
			catch (Exception e)
			{
				Console.Error.WriteLine(e);
				try
				{
					ctx.Response.StatusCode = 500;
					ctx.Response.Close();
				}
				catch { }
			}
		}
	}

	// each connection's request, in the proxy's form "POST http://host/path", goes on to the listener as "POST /path"
	// for its host, and the connection closes after the answer
	static void Proxy(int port, int to)
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, port);
		l.Start();
		while (true)
		{
			TcpClient c = l.AcceptTcpClient();
			new Thread(() => Relay(c, to)) { IsBackground = true }.Start();
		}
	}

	static void Relay(TcpClient c, int to)
	{
		Encoding latin = Encoding.GetEncoding(28591);
		try
		{
			using (c)
			using (TcpClient s = new TcpClient("127.0.0.1", to))
			{
				NetworkStream a = c.GetStream(), b = s.GetStream();
				StringBuilder head = new StringBuilder();
				int ch;
				while (!head.ToString().EndsWith("\r\n\r\n") && (ch = a.ReadByte()) >= 0)
					head.Append((char)ch);
				string h = Regex.Replace(head.ToString(), @"^(\S+) http://[^/\s]*", "$1 ");
				h = Regex.Replace(h, @"(?im)^(Host|Connection|Proxy-Connection):.*\r\n", "");
				h = h.Insert(h.IndexOf("\r\n") + 2, "Host: 127.0.0.1:" + to + "\r\nConnection: close\r\n");
				byte[] hb = latin.GetBytes(h);
				b.Write(hb, 0, hb.Length);
				new Thread(() => { try { a.CopyTo(b); } catch { } }) { IsBackground = true }.Start();
				b.CopyTo(a);
			}
		}
		catch (Exception e)
		{
			Console.Error.WriteLine(e.Message);
		}
	}

	static void Serve(HttpListenerContext ctx)
	{
		HttpListenerRequest rq = ctx.Request;
		HttpListenerResponse rs = ctx.Response;
		string path = rq.Url.AbsolutePath, body;
		using (StreamReader sr = new StreamReader(rq.InputStream, Encoding.UTF8))
			body = sr.ReadToEnd();
		Dictionary<string, List<string>> f = ParseForm(body);
		bool gz = (rq.Headers["Accept-Encoding"] ?? "").Contains("gzip") || Val(f, "GZ") == "1";
		byte[] ans;
		if (path == "/ishop/mycab.php")
		{
			string file = Path.Combine(appDir, "updates", Path.GetFileName(rq.QueryString["MYCAB"] ?? ""));
			ans = File.Exists(file) ? File.ReadAllBytes(file) : null;
			rs.ContentType = "application/octet-stream";
		}
		else if (path == "/pda/cedata.php")
			ans = Xml(PlainQueries(f));
		else if (Regex.IsMatch(path, @"^/pda/cedata\d+\.php$"))
			ans = Xml(Transaction(f));
		else
			ans = null;
		if (ans == null)
		{
			rs.StatusCode = 404;
			rs.Close();
			return;
		}
		if (rs.ContentType == null) rs.ContentType = "text/xml; charset=utf-8";
		if (gz)
		{
			MemoryStream ms = new MemoryStream();
			using (GZipStream z = new GZipStream(ms, CompressionMode.Compress))
				z.Write(ans, 0, ans.Length);
			ans = ms.ToArray();
			rs.AddHeader("Content-Encoding", "gzip");
		}
		rs.ContentLength64 = ans.Length;
		rs.OutputStream.Write(ans, 0, ans.Length);
		rs.Close();
	}

	// key=value pairs split on '&' and the first '=', the values URL-encoded
	static Dictionary<string, List<string>> ParseForm(string body)
	{
		Dictionary<string, List<string>> f = new Dictionary<string, List<string>>();
		foreach (string kv in body.Split('&'))
		{
			int i = kv.IndexOf('=');
			if (i < 0) continue;
			string k = kv.Substring(0, i), v = kv.Substring(i + 1);
			v = Uri.UnescapeDataString(v);
			List<string> l;
			if (!f.TryGetValue(k, out l)) f[k] = l = new List<string>();
			l.Add(v);
		}
		return f;
	}

	static string Val(Dictionary<string, List<string>> f, string k)
	{
		List<string> l;
		return f.TryGetValue(k, out l) ? l[0] : null;
	}

	#region plain queries

	static List<Q> PlainQueries(Dictionary<string, List<string>> f)
	{
		int page = Int(Val(f, "PAGENO")), size = Int(Val(f, "PGSIZE"));
		List<Q> qs = new List<Q>();
		Exec("PRAGMA query_only=1");
		try
		{
			for (int n = 0; Val(f, "QUERY" + n) != null; n++)
			{
				List<object> args = new List<object>();
				for (int m = 0; Val(f, string.Format("DATA{0}_{1}", n, m)) != null; m++)
					args.Add(Val(f, string.Format("DATA{0}_{1}", n, m)));
				string sql = Val(f, "QUERY" + n);
				qs.Add(Allowed(sql) ? Select(sql, args.ToArray(), page, size) : Fail("Δεν επιτρέπεται: " + sql));
			}
		}
		finally
		{
			Exec("PRAGMA query_only=0");
		}
		if (qs.Count == 0) qs.Add(Fail("Δεν δόθηκε ερώτημα"));
		return qs;
	}

	// a single SELECT that names no table other than those the program downloads
	static bool Allowed(string sql)
	{
		if (!Regex.IsMatch(sql, @"^\s*SELECT\s", RegexOptions.IgnoreCase) || sql.Contains(";")) return false;
		foreach (Match m in Regex.Matches(sql, @"[A-Za-z_][A-Za-z0-9_]*"))
		{
			string t = m.Value.ToUpperInvariant();
			if (t.StartsWith("SQLITE_") || t.StartsWith("PRAGMA") || (tables.Contains(t) && !dlTables.Contains(t)))
				return false;
		}
		return true;
	}

	static Q Select(string sql, object[] args, int page, int size)
	{
		Q q = new Q();
		try
		{
			using (SqliteCommand c = Cmd(sql, args))
			using (SqliteDataReader r = c.ExecuteReader())
			{
				int n = r.FieldCount;
				q.Names = new string[n];
				q.Types = new string[n];
				q.Metas = new string[n];
				q.Lens = new int[n];
				Type[] seen = new Type[n];
				for (int i = 0; i < n; i++)
				{
					q.Names[i] = r.GetName(i);
					q.Types[i] = (r.GetDataTypeName(i) ?? "").ToLowerInvariant();
				}
				while (r.Read())
				{
					string[] row = new string[n];
					for (int i = 0; i < n; i++)
					{
						object v = r.GetValue(i);
						if (seen[i] == null && !(v is DBNull)) seen[i] = v.GetType();
						row[i] = Fmt(v);
					}
					q.Rows.Add(row);
				}
				for (int i = 0; i < n; i++)
				{
					q.Metas[i] = Meta(q.Types[i], seen[i]);
					Match m = Regex.Match(q.Types[i], @"\((\d+)");
					q.Lens[i] = m.Success ? int.Parse(m.Groups[1].Value) : -1;
					if (q.Types[i] == "") q.Types[i] = q.Metas[i] == "I" ? "int" : q.Metas[i] == "N" ? "numeric" : "varchar";
				}
			}
		}
		catch (Exception e)
		{
			return Fail(e.Message);
		}
		if (size > 0 && page > 0)
		{
			q.Pages = Math.Max(1, (q.Rows.Count + size - 1) / size);
			q.Rows = q.Rows.Skip((page - 1) * size).Take(size).ToList();
		}
		return q;
	}

	// ADOdb meta type from the declared column type (or, for expressions, from the values)
	static string Meta(string t, Type v)
	{
		t = t.ToUpperInvariant();
		if (t == "" && v != null)
			t = v == typeof(long) || v == typeof(int) ? "INT" : v == typeof(double) || v == typeof(decimal) ? "NUMERIC" : "";
		if (t.Contains("INT")) return "I";
		if (Regex.IsMatch(t, "NUMERIC|DECIMAL|REAL|FLOA|DOUB|MONEY")) return "N";
		if (t.StartsWith("DATE")) return "D";
		if (t == "TIME") return "T";
		return "C";
	}

	static string Fmt(object v)
	{
		if (v == null || v is DBNull) return "";
		if (v is DateTime) return ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss", ic);
		if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
		if (v is double) return ((decimal)(double)v).ToString(ic);
		return Convert.ToString(v, ic);
	}

	#endregion

	#region answers

	static Q Fail(string err)
	{
		Q q = new Q();
		q.Ret = false;
		q.Err = err;
		return q;
	}

	static Q Make(string names, string metas, params string[][] rows)
	{
		Q q = new Q();
		q.Names = names.Split(',');
		q.Metas = metas.Split(',');
		q.Types = q.Metas.Select(m => m == "I" ? "int" : m == "N" ? "numeric" : "varchar").ToArray();
		q.Lens = q.Names.Select(x => -1).ToArray();
		q.Rows.AddRange(rows);
		return q;
	}

	static List<Q> L(params Q[] qs)
	{
		return qs.ToList();
	}

	static byte[] Xml(List<Q> qs)
	{
		MemoryStream ms = new MemoryStream();
		XmlWriterSettings st = new XmlWriterSettings();
		st.Encoding = new UTF8Encoding(false);
		string now = Now();
		using (XmlWriter w = XmlWriter.Create(ms, st))
		{
			w.WriteStartDocument();
			w.WriteStartElement("root");
			foreach (Q q in qs)
			{
				w.WriteStartElement("query");
				w.WriteElementString("ret", q.Ret ? "1" : "0");
				if (!string.IsNullOrEmpty(q.Err)) w.WriteElementString("errordes", q.Err);
				w.WriteElementString("srvtime", now);
				w.WriteStartElement("fields");
				w.WriteAttributeString("total", q.Names.Length.ToString(ic));
				for (int i = 0; i < q.Names.Length; i++)
				{
					w.WriteStartElement("fx" + i);
					w.WriteElementString("name", q.Names[i]);
					w.WriteElementString("type", q.Types[i]);
					w.WriteElementString("max_length", q.Lens[i].ToString(ic));
					w.WriteElementString("meta", q.Metas[i]);
					w.WriteFullEndElement();
				}
				w.WriteFullEndElement();
				w.WriteStartElement("records");
				w.WriteAttributeString("total", q.Rows.Count.ToString(ic));
				w.WriteAttributeString("totalpages", q.Pages.ToString(ic));
				foreach (string[] row in q.Rows)
				{
					w.WriteStartElement("rec");
					for (int i = 0; i < row.Length; i++)
						w.WriteElementString("fx" + i, row[i]);
					w.WriteFullEndElement();
				}
				w.WriteFullEndElement();
				w.WriteFullEndElement();
			}
			w.WriteEndElement();
		}
		return ms.ToArray();
	}

	#endregion

	#region transactions (cISHOP1)

	static List<Q> Transaction(Dictionary<string, List<string>> f)
	{
		resel = Int(Val(f, "RESELID"));
		object a = Scalar("SELECT AGENTID FROM RESELLER WHERE RESELID=?", resel);
		if (a == null) return L(Fail("Άγνωστος πωλητής " + resel));
		agent = Convert.ToInt32(a);
		wh = Convert.ToInt32(Scalar("SELECT WAREHOUSEID FROM RESELLER WHERE RESELID=?", resel));
		string todo = Val(f, "TODO");
		rollback = false;
		Exec("BEGIN");
		try
		{
			List<Q> r;
			switch (todo)
			{
				case "TestOnly": r = TestOnly(f); break;
				case "Available":
				case "Backorder":
				case "AllOrNothing":
				case "Invoicing": r = Order(todo, Tables(f)); break;
				case "CancelOrder": r = CancelOrder(Int(Val(f, "TRANSID"))); break;
				case "Receipt": r = Receipt(Tables(f)); break;
				case "Visit":
				case "Plan":
				case "Transactions": r = Store(todo, Tables(f)); break;
				case "GetGLKartela":
				case "GetStockKartela": r = Kartela(todo == "GetGLKartela", f); break;
				case "GetSignature": r = Sign(Val(f, "EAFDSS_SRC") ?? ""); break;
				default: r = L(Fail("Άγνωστη εργασία " + todo)); break;
			}
			Exec(rollback ? "ROLLBACK" : "COMMIT");
			return r;
		}
		catch (Exception e)
		{
			Exec("ROLLBACK");
			return L(Fail(e.Message));
		}
	}

	static List<Tbl> Tables(Dictionary<string, List<string>> f)
	{
		List<Tbl> ts = new List<Tbl>();
		for (int i = 0; Val(f, "TABLE[" + i + "]") != null; i++)
		{
			Tbl t = new Tbl();
			t.Name = Val(f, "TABLE[" + i + "]").ToUpperInvariant();
			List<string> cols = f.ContainsKey("F" + i + "[]") ? f["F" + i + "[]"] : new List<string>();
			List<string> vals;
			for (int j = 0; f.TryGetValue(string.Format("T{0}R{1}[]", i, j), out vals); j++)
			{
				Dictionary<string, string> row = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				for (int k = 0; k < cols.Count && k < vals.Count; k++) row[cols[k]] = vals[k];
				t.Rows.Add(row);
			}
			ts.Add(t);
		}
		return ts;
	}

	static Tbl T(List<Tbl> ts, string name)
	{
		Tbl t = ts.FirstOrDefault(x => x.Name == name);
		return t ?? new Tbl();
	}

	static string Get(Dictionary<string, string> row, string k)
	{
		string v;
		return row.TryGetValue(k, out v) ? v : "";
	}

	// quantity available in the salesman's warehouse (all subcodes when none is given)
	static decimal Avail(string code, string sub)
	{
		return Convert.ToDecimal(Scalar(@"SELECT IFNULL(SUM(S81QUA1),0) FROM ISHOP_S81 WHERE AGENTID=? AND S81WAREHOUSE=?
			AND S81COD1=? AND (?='' OR S81SUBCOD=?)", agent, wh, code, sub, sub), ic);
	}

	static void MoveStock(string code, string sub, decimal qua, decimal ordq)
	{
		Exec("INSERT OR IGNORE INTO ISHOP_S81 VALUES (?,?,?,?,0,0,0)", agent, wh, code, sub);
		Exec(@"UPDATE ISHOP_S81 SET S81QUA1=S81QUA1+?, S81ORDQ1=S81ORDQ1+? WHERE AGENTID=? AND S81WAREHOUSE=?
			AND S81COD1=? AND S81SUBCOD=?", (double)qua, (double)ordq, agent, wh, code, sub);
	}

	static List<Q> TestOnly(Dictionary<string, List<string>> f)
	{
		Q q = Make("CODE,QUA2", "C,N");
		List<string> it;
		for (int k = 0; f.TryGetValue("ITEM" + k + "[]", out it) && it.Count >= 2; k++)
			q.Rows.Add(new string[] { it[0], Avail(it[0], it[1]).ToString(ic) });
		return L(q);
	}

	// orders (Available, Backorder, AllOrNothing) and issued documents (Invoicing)
	static List<Q> Order(string todo, List<Tbl> ts)
	{
		List<Dictionary<string, string>> lines = T(ts, "ORDER_LINE").Rows;
		if (T(ts, "ORDER_MAIN").Rows.Count != 1) return L(Fail("Λείπει η κεφαλίδα της παραγγελίας"));
		Dictionary<string, string> m = T(ts, "ORDER_MAIN").Rows[0];
		Dictionary<string, string> p = T(ts, "ORDER_PROP").Rows.GroupBy(r => Get(r, "PNAME"))
			.ToDictionary(g => g.Key, g => Get(g.First(), "PVALUE"));
		int docid = Int(Get(m, "DOCID"));
		Q q0 = Make("CODE,QUA2", "C,N");
		object old = Scalar("SELECT TRANSID FROM ORDER_MAIN WHERE RESELID=? AND ORDERID=? AND LOGTIME=?",
			resel, Int(Get(m, "ORDERID")), Date(Get(m, "LOGTIME")));
		if (old != null)
		{
			// sent again: the earlier answer
			bool done = true;
			using (SqliteDataReader r = Cmd("SELECT ICODE, QUAEXEC, QUAEXEC>=QUANTITY FROM ORDER_LINE WHERE TRANSID=? ORDER BY ORDLINE", old).ExecuteReader())
				while (r.Read())
				{
					q0.Rows.Add(new string[] { r.GetString(0), Fmt(r.GetValue(1)) });
					done &= Convert.ToInt32(r.GetValue(2)) != 0;
				}
			return L(q0, Make("TRANSID", "I", new string[] { Fmt(old) }), Make("A_O_N", "I", new string[] { done ? "1" : "0" }));
		}
		m["RESELID"] = resel.ToString(ic);
		m["AGENTID"] = agent.ToString(ic);
		m["TODO"] = todo;
		m["RECEIVED"] = Now();
		long tid = Insert("ORDER_MAIN", m);
		bool all = true;
		int webio = Int(Get(p, "S80WEBIO"));
		string rnu = Get(p, "ORD_ISSUESEQ") + Get(p, "ORD_ISSUENR");
		foreach (Dictionary<string, string> l in lines)
		{
			string code = Get(l, "ICODE"), sub = Get(l, "ISUBCODE");
			decimal want = Dec(Get(l, "QUANTITY")), x = want;
			if (docid == 0)
			{
				x = Math.Max(0, Math.Min(want, Avail(code, sub)));
				all &= x >= want;
				MoveStock(code, sub, -x, x);
			}
			else
			{
				// the document moves the stock and goes to the stock card
				MoveStock(code, sub, webio == 1 ? -want : want, 0);
				decimal price = Dec(Get(l, "PRICE")), net = Math.Round(want * price * (1 - Dec(Get(l, "DISCOUNT")) / 100), 2);
				Exec(@"INSERT INTO S8000 (AGENTID,WEBIO,S80COD1,S80SUBCOD,S80DAT,S80QUA1,S80PRI1,S80VAL1,S80VAL3,S80VAL5,S80MCO,S80SLC,
					S80SMN,S80RNU,S80RNU1,S80RDA,S80DES,S80NAM,S80IDN,S80CAT,S80ACC) VALUES (?,?,?,?,?,?,?,?,?,?,0,?,?,?,?,?,?,?,?,1,?)",
					agent, webio, code, sub, Date(Get(m, "LOGTIME")), (double)want, (double)price, (double)net,
					(double)Math.Round(net * Dec(Get(l, "VATPER")) / 100, 2), (double)(want * price - net), wh, resel, rnu,
					Int(Get(l, "ORDLINE")), Date(Get(m, "LOGTIME")), Get(m, "DLVREASON"), Get(l, "INAME"), tid, Get(m, "MBR_LOGIN"));
			}
			l["TRANSID"] = tid.ToString(ic);
			l["QUAEXEC"] = x.ToString(ic);
			Insert("ORDER_LINE", l);
			q0.Rows.Add(new string[] { code, x.ToString(ic) });
		}
		if (todo == "AllOrNothing" && !all)
		{
			rollback = true;
			return L(q0, Make("A_O_N", "I", new string[] { "0" }));
		}
		foreach (Tbl t in new Tbl[] { T(ts, "ORDER_PROP"), T(ts, "ORDER_SIG") })
			foreach (Dictionary<string, string> r in t.Rows)
			{
				r["TRANSID"] = tid.ToString(ic);
				Insert(t.Name, r);
			}
		if (docid != 0 && p.ContainsKey("G11FDC"))
			Exec(@"INSERT INTO G1100 (AGENTID,G11IDN,WEBIO,G11DAT,G11CAT,G11ACC,G11TYP2,G11FDC,G11RFD,G11DUD,G11RFN1,G11VAL,G11VAT,G11VAS)
				VALUES (?,?,1,?,1,?,100,?,?,datetime(?,?),?,?,?,?)", agent, resel, Date(Get(m, "LOGTIME")), Get(m, "MBR_LOGIN"),
				Int(Get(p, "G11FDC")), Date(Get(m, "LOGTIME")), Date(Get(m, "LOGTIME")), "+" + Int(Get(m, "CREDITDAYS")) + " days",
				Get(p, "G11RFN1"), (double)Dec(Get(m, "GRANDTOTAL")), (double)Dec(Get(m, "VATTOTAL")), (double)Dec(Get(m, "NETTOTAL")));
		if (docid == 5)
			Exec(@"UPDATE ORDER_MAIN SET CANCELED=1, VOIDEDBY=? WHERE RESELID=? AND DOCID=? AND CANCELED=0 AND TRANSID IN
				(SELECT a.TRANSID FROM ORDER_PROP a JOIN ORDER_PROP b ON a.TRANSID=b.TRANSID WHERE a.PNAME='ORD_ISSUESEQ'
				AND a.PVALUE=? AND b.PNAME='ORD_ISSUENR' AND b.PVALUE=?)", tid, resel, Int(Get(p, "ORD_CANCELED_DOCID")),
				Get(p, "ORD_CANCELED_ISSUESEQ"), Get(p, "ORD_CANCELED_ISSUENR"));
		return L(q0, Make("TRANSID", "I", new string[] { tid.ToString(ic) }), Make("A_O_N", "I", new string[] { all ? "1" : "0" }));
	}

	static List<Q> CancelOrder(int tid)
	{
		object c = Scalar("SELECT CANCELED FROM ORDER_MAIN WHERE TRANSID=? AND RESELID=? AND DOCID=0", tid, resel);
		if (c == null) return L(Fail("Η παραγγελία " + tid + " δεν βρέθηκε"));
		if (Convert.ToInt32(c) == 0)
		{
			List<string[]> ls = new List<string[]>();
			using (SqliteDataReader r = Cmd("SELECT ICODE, ISUBCODE, QUAEXEC FROM ORDER_LINE WHERE TRANSID=?", tid).ExecuteReader())
				while (r.Read()) ls.Add(new string[] { r.GetString(0), Fmt(r.GetValue(1)), Fmt(r.GetValue(2)) });
			foreach (string[] l in ls)
				MoveStock(l[0], l[1], Dec(l[2]), -Dec(l[2]));
			Exec("UPDATE ORDER_MAIN SET CANCELED=1 WHERE TRANSID=?", tid);
		}
		return L(new Q());
	}

	// a receipt (G1100 row) and its cheques (D3200 rows, joined by the device's G11ROW)
	static List<Q> Receipt(List<Tbl> ts)
	{
		foreach (Dictionary<string, string> g in T(ts, "G1100").Rows)
		{
			string devrow = Get(g, "G11ROW");
			g.Remove("G11ROW");
			g["AGENTID"] = agent.ToString(ic);
			if (Scalar("SELECT G11ROW FROM G1100 WHERE AGENTID=? AND G11ACC=? AND G11DAT=? AND WEBIO=? AND G11RFN1 IS ?",
				agent, Get(g, "G11ACC"), Date(Get(g, "G11DAT")), Int(Get(g, "WEBIO")), Get(g, "G11RFN1")) != null)
				continue;
			long row = Insert("G1100", g);
			foreach (Dictionary<string, string> d in T(ts, "D3200").Rows.Where(d => Get(d, "G11ROW") == devrow))
			{
				d["G11ROW"] = row.ToString(ic);
				d["AGENTID"] = agent.ToString(ic);
				Insert("D3200", d);
			}
		}
		return L(new Q());
	}

	// visits and plan entries (upserted on their keys) and inventory counts
	static List<Q> Store(string todo, List<Tbl> ts)
	{
		string table = todo == "Visit" ? "ISHOP_CUVISIT" : todo == "Plan" ? "ISHOP_TPLAN" : "ISHOP_TRANSACT";
		foreach (Tbl t in ts)
		{
			if (todo != "Transactions" && t.Name != table) continue;
			foreach (Dictionary<string, string> r in t.Rows)
			{
				r["AGENTID"] = agent.ToString(ic);
				r["RESELID"] = resel.ToString(ic);
				if (todo == "Transactions")
				{
					Insert(table, r);
					continue;
				}
				r["LASTUPDATE"] = Now();
				if (todo != "Visit")
				{
					r["UNSENT"] = "0";
					if (Int(Get(r, "PLANID")) == 0)
						r["PLANID"] = Fmt(Scalar(@"SELECT IFNULL((SELECT PLANID FROM ISHOP_TPLAN WHERE AGENTID=? AND RESELID=?
							AND PLANDATE=? AND PLANTIME=? AND LOGIN=?), (SELECT IFNULL(MAX(PLANID),0)+1 FROM ISHOP_TPLAN))",
							agent, resel, Date(Get(r, "PLANDATE")), Int(Get(r, "PLANTIME")), Get(r, "LOGIN")));
				}
				Insert(table, r, "INSERT OR REPLACE");
			}
		}
		return L(new Q());
	}

	// ledger (G1100) or stock card (S8000) entries of the salesman's customers dated on or after RDATE
	static List<Q> Kartela(bool gl, Dictionary<string, List<string>> f)
	{
		DateTime since;
		if (!DateTime.TryParseExact(Val(f, "RDATE") ?? "", "yyyyMMdd", ic, DateTimeStyles.None, out since))
			since = new DateTime(1900, 1, 1);
		bool all = Fmt(Scalar("SELECT PVALUE FROM AGENT_MAIN WHERE AGENTID=? AND PNAME='SYNC_CUSTOMER'", agent)).Trim() == "0";
		string sql = gl
			? @"SELECT G11IDN,WEBIO,G11DAT,G11ACC,G11TYP2,G11FDC,G11RFN1,G11RFD,G11DUD,G11VAL,G11VAT,G11VAS,G11COM FROM G1100
				WHERE AGENTID=? AND G11DAT>=? AND G11ACC IN ({0}) ORDER BY G11DAT,G11ROW"
			: @"SELECT WEBIO,S80COD1,S80SUBCOD,S80DAT,S80QUA1,S80PRI1,S80VAL1,S80VAL3,S80VAL5,S80MCO,S80SLC,S80SMN,S80RNU,S80RNU1,
				S80RDA,S80DES,S80NAM,S80IDN,S80CAT,S80ACC FROM S8000 WHERE AGENTID=? AND S80DAT>=? AND S80ACC IN ({0}) ORDER BY S80DAT,S80ROW";
		sql = string.Format(sql, "SELECT LOGIN FROM ISHOP_MBR WHERE AGENTID=? AND (RESELID=? OR ?=1)");
		return L(Select(sql, new object[] { agent, since.ToString("yyyy-MM-dd HH:mm:ss", ic), agent, resel, all ? 1 : 0 },
			Int(Val(f, "PAGENO")), Int(Val(f, "PGSIZE"))));
	}

	// the fiscal signing device (ΕΑΦΔΣΣ): SHA-1 of the text, running number, time, device serial
	static List<Q> Sign(string src)
	{
		string hash;
		using (SHA1 sha = SHA1.Create())
			hash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(src))).Replace("-", "");
		Exec("INSERT INTO EAFDSS_SIG (RESELID, SIGTIME, SRCTEXT) VALUES (?,?,?)", resel, Now(), src);
		long id = Convert.ToInt64(Scalar("SELECT last_insert_rowid()"));
		string sig = string.Format(ic, "{0} {1:D8} {2:yyMMddHHmm} PKT00000001", hash, id, DateTime.Now);
		Exec("UPDATE EAFDSS_SIG SET SIGNATURE=? WHERE SIGID=?", sig, id);
		return L(Make("SIGERROR,SIGNATURE", "I,C", new string[] { "0", sig }));
	}

	#endregion

	#region database

	static SqliteCommand Cmd(string sql, params object[] args)
	{
		SqliteCommand c = db.CreateCommand();
		c.CommandText = sql;
		foreach (object a in args)
			c.Parameters.Add(new SqliteParameter { Value = a ?? DBNull.Value });
		return c;
	}

	static int Exec(string sql, params object[] args)
	{
		using (SqliteCommand c = Cmd(sql, args))
			return c.ExecuteNonQuery();
	}

	static object Scalar(string sql, params object[] args)
	{
		using (SqliteCommand c = Cmd(sql, args))
		{
			object o = c.ExecuteScalar();
			return o is DBNull ? null : o;
		}
	}

	// inserts the row's values for the columns the table has, converted to their declared types
	static long Insert(string table, Dictionary<string, string> row, string verb = "INSERT")
	{
		Dictionary<string, string> cols;
		if (!colCache.TryGetValue(table, out cols))
		{
			colCache[table] = cols = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			using (SqliteDataReader r = Cmd("PRAGMA table_info(" + table + ")").ExecuteReader())
				while (r.Read()) cols[r["name"].ToString()] = r["type"].ToString().ToUpperInvariant();
		}
		List<string> names = new List<string>();
		List<object> vals = new List<object>();
		foreach (KeyValuePair<string, string> kv in row)
		{
			string t;
			if (!cols.TryGetValue(kv.Key, out t)) continue;
			names.Add(kv.Key);
			string s = kv.Value;
			if (t.StartsWith("NVARCHAR") || t.StartsWith("NTEXT")) vals.Add(s);
			else if (s == "") vals.Add(DBNull.Value);
			else if (t.StartsWith("DATE")) vals.Add(Date(s));
			else if (t == "IMAGE") vals.Add(Enumerable.Range(0, s.Length / 2).Select(i => Convert.ToByte(s.Substring(2 * i, 2), 16)).ToArray());
			else if (t.Contains("INT")) vals.Add(s == "True" ? 1 : s == "False" ? 0 : (object)(long)Dec(s));
			else vals.Add((double)Dec(s));
		}
		Exec(string.Format("{0} INTO {1} ({2}) VALUES ({3})", verb, table, string.Join(",", names),
			string.Join(",", names.Select(n => "?"))), vals.ToArray());
		return Convert.ToInt64(Scalar("SELECT last_insert_rowid()"));
	}

	// device dates come as "yyyy-MM-dd HH:mm:ssZ" (local time); stored as "yyyy-MM-dd HH:mm:ss"
	static string Date(string s)
	{
		s = (s ?? "").TrimEnd('Z');
		return s.Length == 10 ? s + " 00:00:00" : s;
	}

	static string Now()
	{
		return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", ic);
	}

	static int Int(string s)
	{
		return (int)Dec(s);
	}

	static decimal Dec(string s)
	{
		decimal v;
		decimal.TryParse((s ?? "").Replace(',', '.'), NumberStyles.Float, ic, out v);
		return v;
	}

	#endregion
}
