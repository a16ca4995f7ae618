using System;
using System.Collections;
using System.Data;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Xml;
using System.Net;
using com.bratanix;

namespace com.bratanix
{
	/// <summary>
	/// One row as name/value pairs in insertion order; callers read it by position or by name.
	/// </summary>
	public class iRecord
	{

		private class dataField
		{
			public string name;
			public string data;
			public dataField(string s1, string s2)
			{
				name=s1;
				data=s2;
			}
		}

		/// <summary>
		/// The typed indexer hides the object indexer of ArrayList, so entries come back as
		/// dataField without casting at each use.
		/// </summary>
		private class iFieldList : System.Collections.ArrayList
		{
			public int Add(string name, string data)
			{
				return Add(new dataField(name, data));
			}

			public dataField this[int i]
			{
				get
				{
					return (dataField)base[i];
				}
			}
		}

		private iFieldList fieldlist;

		public iRecord()
		{
			fieldlist=new iFieldList();
		}

		internal void Add(string name, string data)
		{
			fieldlist.Add(name, data);
		}

		public int nFields
		{
			get
			{
				return fieldlist.Count;
			}
		}

		/// <summary>
		/// An index at or past the count returns null instead of throwing; a negative index still
		/// throws from the underlying list.
		/// </summary>
		public string this[int i]
		{
			get
			{
				if (i < fieldlist.Count)
				{
				    return fieldlist[i].data;
				}
				else
				{
				    return null;
				}
			}
		}

		/// <summary>
		/// The requested name is upper-cased but stored names are compared as they are, so only
		/// fields stored in upper case can be found; with duplicate names the first one wins.
		/// </summary>
		public string this[string name]
		{
			get
			{
				string upper=name.ToUpper();
				foreach (dataField f in fieldlist)
				{
				    if (f.name == upper)
				    {
				        return f.data;
				    }
				}
				return null;
			}
		}
	}
}

public class ServerQueryClient
{
	/// <summary>
	/// In seconds: multiplied by 1000 for HttpWebRequest.Timeout and turned into ticks for the
	/// readable-stream wait in StoreXML.
	/// </summary>
	private const int DEFAULT_TIMEOUT = 60;
	public bool Succeeded;	// result of the last command
	public bool ret { get { return Succeeded; } }
	public string mesg;	// message of the last command
	public bool Transact;// transaction

	protected ArrayList queries;	// queries to execute
	protected ArrayList paramList;	// query parameters

	/// <summary>
	/// One slot per queued query, allocated by ResetOnExec and filled by parse_answer in the order
	/// the query elements arrive.
	/// </summary>
	private iQuery[] queryret;	// iQuery array that stores the answers

	private string proto;		// protocol of the web connection, http or https
	private string server;		// server IP or domain
	private string server2;		// alternate server IP or domain
	protected string url_path;	// path of the script that executes the queries

	private bool Async; // started through ExecuteAsync
	protected bool isrunning; // thread running condition
	private bool keepRunning;	// condition to stop the thread
	private bool interrupted; // process stopped by the user
	private UIForm progressForm;		// progress bar
	private Form master; // form notified by this client
	private Delegate deFinish;	// notifies when execution is finished. A function to be called should be supplied
	private Delegate deProgress;	// thread progress. A function should be supplied
	private Delegate deProgress2;
	private Delegate deClose;
	private string progress_state;	// web request execution text from the thread
	/// <summary>
	/// Adds up the "total" attributes of every records element; only the constructor sets it to
	/// zero, so it keeps growing across runs.
	/// </summary>
	private int totalEstimRecs;
	private int reqpage;		// page to show
	private int pgsize;		// number of records in a page
	/// <summary>
	/// Advanced at each closing query element and set back to 0 at the closing root, so after a
	/// full parse it points at the first query again.
	/// </summary>
	internal int current_query;	// currently active query, used for progress calculation

	/// <summary>
	/// Cleared by inner_realexec when the response is not gzip-encoded, and it stays off for later
	/// runs.
	/// </summary>
	protected bool useGzip;		// xml file gzipped on the server
	// temporary file holding the received XML
	private string StoredXML;

	/// <summary>
	/// Shared between the polling loop in StoreXML and the read callback; the two flags are how the
	/// callback tells the loop to stop.
	/// </summary>
	private class StateObject
	{
		// used for the asynchronous transfer of HttpWebRequest
		public FileStream xfs=null;
		public Stream netstream=null;
		public byte[] buffer=new byte[16384];
		public bool finished=false;
		public bool error=false;
	}

	private AsyncCallback ac=null;
	private EventHandler deSetProBar1Max=null;
	private EventHandler deSetStatus=null;

	private DataSet WorkerDS = new DataSet();
	public int Timeout;	// timeout of network communication

	public int CHUNK = 300;

	/// <summary>
	/// Invariant culture, so the server time parses the same way whatever the machine's regional
	/// settings are.
	/// </summary>
	private static IFormatProvider cf = new CultureInfo ("", true);

	/// <summary>
	/// Starts with plain HTTP, the default script path and no gzip; reset() empties the queues and
	/// result slots.
	/// </summary>
	public ServerQueryClient(string svr, string svr2)
	{
		Timeout = DEFAULT_TIMEOUT;
		Transact=true;
		Async=false;
		isrunning = false;
		keepRunning=false;
		progressForm=null;
		master = null;

		queries = new System.Collections.ArrayList();
		paramList = new System.Collections.ArrayList();
		proto="http";
		server=svr;
		server2=svr2;
		url_path="/pda/cedata.php";
		totalEstimRecs=0;
		reset();
	}

	public ServerQueryClient(string svr, string svr2, bool use_gz)
		: this(svr, svr2)
	{
		useGzip=use_gz;
	}

	public ServerQueryClient(string svr, string svr2, bool use_gz, int timeout)
		: this(svr, svr2, use_gz)
	{
		Timeout=timeout;
	}

	/// <summary>
	/// Discards the queued queries, their parameters and the previous results, and marks the state
	/// as succeeded with no message.
	/// </summary>
	protected void reset()
	{
		Succeeded=true;
		mesg="";
		queries.Clear();
		paramList.Clear();
		queryret=new iQuery[0];
		current_query=0;
	}

	/// <summary>
	/// With no queued queries it still allocates three result slots; mesg is left as it was before
	/// the run.
	/// </summary>
	private void ResetOnExec()
	{
		int nqueries;

		nqueries = queries.Count;
		if (nqueries==0) nqueries=3;
		isrunning=true;
		Succeeded=true;
		interrupted=false;
		queryret=new iQuery[nqueries];
	}

	/// <summary>
	/// Zero or negative counts are ignored.
	/// </summary>
	public void SetChunk(int count)
	{
		if (count>0) CHUNK=count;
	}

	/// <summary>
	/// Streaming parse of the layout root &gt; query &gt; (ret, errordes, srvtime, fields &gt; fxN
	/// &gt; name/type/max_length/meta, records &gt; rec &gt; fxN). Boolean flags record which
	/// element is open, and text nodes are routed by the first flag that is set.
	/// </summary>
	private void parse_answer(string xmlfile)
	{
		XmlTextReader xreader=null;
		bool declared=false;
		bool inquery=false;
		bool infields=false;
		bool inrecord=false;
		bool infx=false;
		bool inname=false;
		bool intype=false;
		bool inmax_length=false;
		bool inmeta=false;
		bool inret=false;
		bool inerrordesc=false;
		bool inrecords=false;
		bool insrvtime=false;
		int fieldNo=-1;
		string[] values=new string[0];
		iFieldInfo ffield=null;
		iQuery query=null;

		try {
			Stream s1;
			// Gzip path: zlib inflates the received file into a new temp file, deletes the
			// compressed file and seeks back to the start for the reader.
			if (useGzip == false)
			{
				s1 = new FileStream(xmlfile, FileMode.Open, FileAccess.Read);
			}
			else
			{
				byte[] buff=new byte[8192];
				string unzippedXml = IncaGlobal.GetTempFileName("xml");
				s1 = new FileStream(unzippedXml, FileMode.Create, FileAccess.ReadWrite);

				IntPtr gz = System.IntPtr.Zero;
				try
				{
				    gz = ZlibNative.gzopen(System.Text.Encoding.ASCII.GetBytes(xmlfile),
					        System.Text.Encoding.ASCII.GetBytes("rb"));
				}
				catch
				{
				    // If gzopen throws, the empty temp file is removed and the exception goes to
				    // the outer catch; a zero handle instead leaves the new file empty.
				    s1.Close();
				    File.Delete(unzippedXml);
				    throw;
				}
				if (gz != System.IntPtr.Zero)
				{
				    int flen;
				    do
				    {
				        flen = ZlibNative.gzread(gz, buff, buff.Length);
				        if (flen > 0) s1.Write(buff, 0, flen);
				    }
				    while (flen > 0);
				    ZlibNative.gzclose(gz);
				}

				File.Delete(xmlfile);

				StoredXML = unzippedXml;
				s1.Position = 0;// don't forget to set the position back to 0
			}

			xreader = new XmlTextReader(s1);
			xreader.WhitespaceHandling = WhitespaceHandling.None;

			while (true) {

				// Checked before every node, so Stop takes effect in the middle of a parse; the
				// query being read is marked as not parsed.
				if (keepRunning==false) {
					mesg = "Interrupted by user";
					if (query != null) query.parsed = false;
					break;
				}
				try {
					// A read error records its message, marks the current query unparsed and ends
					// the loop.
					if (!xreader.Read()) {
						break;
					}
				} catch (System.Exception e1) {
					mesg = e1.Message;
					if (query != null) query.parsed = false;
					break;
				}

				switch (xreader.NodeType) {

					case XmlNodeType.Element:
						switch (xreader.Name) {
							// The field total is used only as a capacity hint; zero or negative
							// values are ignored.
							case "fields":
								if (inquery) {
									infields=true;
									if (xreader.HasAttributes) {
										int i1;
										for (i1 = 0; i1 < xreader.AttributeCount; i1++) {
											xreader.MoveToAttribute(i1);
											if (xreader.Name=="total"){
												int i2 = Convert.ToInt32(xreader.Value);
												if (i2 > 0) query.fields.Capacity = i2;
											}
										}
										xreader.MoveToElement();
									}
								}
								break;

							// Each rec gets a fresh array sized to the declared fields and filled
							// with empty strings, so fields the server leaves out read as "".
							// fieldNo starts at -1 so the first fx child becomes column 0.
							case "rec":
								if (inrecords){
									inrecord=true;
									int n1=query.fields.Count;
									values=new string[n1];
									int i1;
									for (i1=0;i1<n1;i1++) values[i1]=string.Empty;
									fieldNo=-1;
								}
								break;

							case "records":
								if (inquery) {
									inrecords=true;
									if (xreader.HasAttributes) {
										int i1;
										for (i1 = 0; i1 < xreader.AttributeCount; i1++) {
											xreader.MoveToAttribute(i1);
											if (xreader.Name=="total"){
												int i2 = Convert.ToInt32(xreader.Value);
												query.records.Capacity = i2;
												query.estimRecords = i2;
												totalEstimRecs+=i2;
												// The progress bar maximum has to be set on the
												// form's own thread, hence Invoke.
												if (Async && progressForm != null) {
													if (deSetProBar1Max == null) deSetProBar1Max = new EventHandler (setProBar1Max);
													progressForm.Invoke (deSetProBar1Max);
												}
											} else if (xreader.Name=="totalpages"){
												int i2 = Convert.ToInt32(xreader.Value);
												// A totalpages of zero or less is stored as 1 page.
												query.pages=(i2<=0)?1:i2;
											}
										}
										xreader.MoveToElement();
									}
								}
								break;

							case "root":
								declared=true;
								break;

							// A query element is accepted only inside root and goes into the slot
							// at current_query; more query elements than slots throw and end
							// parsing through the outer catch.
							case "query":
								if (declared){
									inquery=true;
									query=new iQuery(this);
									queryret[current_query]=query;
								}
								break;

							case "ret":
								if (inquery) inret=true;
								break;

							case "errordes":
								if (inquery) inerrordesc=true;
								break;

							case "srvtime":
								if (inquery) insrvtime=true;
								break;


							case "name":
								if (infx)
								{
									inname=true;
								}
								break;

							case "type":
								if (infx)
								{
									intype=true;
								}
								break;

							case "max_length":
								if (infx)
								{
									inmax_length=true;
								}
								break;

							case "meta":
								if (infx)
								{
									inmeta=true;
								}
								break;

							// An fx element inside fields starts a new field definition. Inside
							// rec it only advances the column, so values are placed by order, not
							// by name: the third fx child of a rec fills values[2].
							default:
								if (xreader.Name.StartsWith ("fx")) {
									if (infields) {
										infx=true;
										ffield=new iFieldInfo();
									} else if (inrecord) {
										fieldNo++;
									}
								}
								break;
						}
						break;

					case XmlNodeType.EndElement:
						switch (xreader.Name) {
							case "rec":
								inrecord=false;
								query.records.Add(values);
								if (Async) {
									// report the progress of records
									if (progressForm == null) {
										if (deProgress != null) master.Invoke (deProgress);
									} else {
										// When a progress form exists, deProgress is
										// updateProBar1, so the bar shows the record count of the
										// current query.
										progressForm.probar1.Invoke (deProgress);
									}
								}
								break;

							case "query":
								inquery=false;
								// Moves to the next result slot, so the next query element fills
								// it.
								current_query++;
								if (Async) {
									// report the progress of queries
									if (progressForm == null) {
										if (deProgress != null) master.Invoke (deProgress);
									} else {
										progressForm.probar2.Invoke (deProgress2);
									}
								}
								break;

							case "root":
								declared=false;
								current_query=0;
								break;

							case "ret":
								inret=false;
								break;

							case "errordes":
								inerrordesc=false;
								break;

							case "fields":
								infields=false;
								break;

							case "records":
								inrecords=false;
								break;

							case "srvtime":
								insrvtime=false;
								break;

							case "name":
								inname=false;
								break;

							case "type":
								intype=false;
								break;

							case "max_length":
								inmax_length=false;
								break;

							case "meta":
								inmeta=false;
								break;

							default:
								// A finished field definition is appended at its closing fx tag.
								if (xreader.Name.StartsWith ("fx")) {
									if (infx) {
										query.fields.Add (ffield);
										infx=false;
									}
								}
								break;
						}
						break;

					case XmlNodeType.Text:
						if (insrvtime) {
							try {
								// A bad server time fails the query only if it had succeeded,
								// which keeps the first error message.
								query.srvtime = DateTime.ParseExact (xreader.Value, "yyyy-MM-dd HH:mm:ss", cf);
							} catch {
								if (query.succeeded) {
									query.succeeded = false;
									query.mesg = "Did not get server time";
								}
							}
						} else if (inname) ffield.name = xreader.Value;
						else if (inret) query.succeeded=Convert.ToBoolean(Convert.ToInt32(xreader.Value));
						else if (inerrordesc) query.mesg=xreader.Value;
						else if (intype) ffield.type=xreader.Value;
						else if (inmax_length) ffield.max_length=Convert.ToInt32(xreader.Value);
						else if (inmeta) ffield.meta=xreader.Value;
						else if (fieldNo>=0 && fieldNo < values.Length) {
							values[fieldNo] = xreader.Value;
						}
						break;

					case XmlNodeType.Attribute:
						break;
				}
			}
		} catch(System.Exception e) {
			mesg = e.Message;
			Succeeded = false;
			MessageBox.Show(e.Message);
		} finally {
			if (xreader != null)
			{
			    xreader.Close();
			}
		}
	}


	public int PageSize {
		get
		{
			return pgsize;
		}

		set
		{
			// Negative sizes are stored as 0.
			if (value < 0) value = 0;
			pgsize=value;
		}
	}

	/// <summary>
	/// Blocks until the request and the parse finish; the return value only says whether the run
	/// started, and the outcome is in Succeeded and mesg.
	/// </summary>
	public bool ExecuteSync()
	{
		if (isrunning) return false;

		Async = false;
		ResetOnExec();
		progressForm = null;
		keepRunning=true;
		realexec();
		return true;
	}

	/// <summary>
	/// Builds the progress form on the calling thread before the worker starts, then wires the bar
	/// updaters. keepRunning is set before Start so the worker does not see a stopped state.
	/// </summary>
	public bool ExecuteAsync(Form f1, Delegate onFinish)
	{
		if (isrunning) return false;

		Async=true;
		ResetOnExec();
		master = f1;
		deProgress=new EventHandler(updateProBar1);
		deProgress2=new EventHandler(updateProBar2);

		deFinish=onFinish;
		prepare_form();

		Thread th1 = new Thread(new ThreadStart(realexec));
		keepRunning=true;
		th1.Start();
		return true;
	}

	/// <summary>
	/// With no progress form, one caller delegate receives every record, query and state
	/// notification, invoked on f1.
	/// </summary>
	public bool ExecuteAsync(Form f1, Delegate onProgress, Delegate onFinish)
	{
		if (isrunning) return false;

		Async=true;
		ResetOnExec();
		master = f1;
		deProgress = onProgress;
		deProgress2 = onProgress;
		deFinish=onFinish;
		progressForm=null;

		Thread th1 = new Thread(new ThreadStart(realexec));
		keepRunning=true;
		th1.Start();
		return true;
	}

	private void updateProBar1(object sender, EventArgs e)
	{
		progressForm.probar1.Value=Query(current_query).nRecords;
	}

	private void updateProBar2 (object sender, EventArgs e)
	{
		progressForm.probar2.Value = current_query;
	}

	/// <summary>
	/// Runs once per execution, on the worker thread in async mode. Queries are kept when a page
	/// other than 0 was requested, so the same batch can be sent again for another page.
	/// </summary>
	public virtual void realex_leaving()
	{
		isrunning = false;
		setProState("Finished");
		if (RequestedPage == 0) queries.Clear();
		if (Async){
			if (progressForm != null) {
				if (deClose == null) deClose = new EventHandler (closeProgressForm);
				master.Invoke(deClose);
			}
			if (deFinish != null) master.Invoke (deFinish);
		}
	}

	/// <summary>
	/// Example body with gzip off, page 0, size 0 and one query with one parameter:
	/// "NULL=0&amp;PAGENO=0&amp;PGSIZE=0&amp;QUERY0=&lt;sql&gt;&amp;DATA0_0=&lt;value&gt;".
	/// paramList runs parallel to queries, one list per query.
	/// </summary>
	public virtual byte[] prepare_query()
	{
		int i1;
		int nquery = queries.Count;
		int np,
		    np2;
		ArrayList list = new ArrayList();
		System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
		if (useGzip) list.AddRange(utf8.GetBytes("GZ=1"));
		else
			list.AddRange(utf8.GetBytes("NULL=0"));
		list.AddRange(utf8.GetBytes(String.Format("&PAGENO={0}&PGSIZE={1}",
			RequestedPage, PageSize)));
		for (i1=0;i1<nquery;i1++){
			list.AddRange(utf8.GetBytes(String.Format("&QUERY{0}=", i1)));
			list.AddRange(IncaGlobal.URL_Encode(utf8.GetBytes((String)queries[i1])));
			np=((ArrayList)paramList[i1]).Count;
			for (np2 = 0; np2 < np; np2++) {
				list.AddRange(utf8.GetBytes(String.Format("&DATA{0}_{1}=", i1, np2)));
				list.AddRange(IncaGlobal.URL_Encode(utf8.GetBytes((String)((ArrayList)paramList[i1])[np2])));
			}
		}
		return (byte[])list.ToArray(typeof(byte));
	}

	/// <summary>
	/// Failover: Succeeded is set back to true before the retry, and a failed parse also triggers
	/// the retry. realex_leaving runs exactly once in either case.
	/// </summary>
	private void realexec()
	{
		inner_realexec(server);
		if (!Succeeded && server2 != null && server2 != string.Empty) {
			Succeeded = true;
			inner_realexec (server2);
		}

		realex_leaving ();
	}

	private void inner_realexec(string svr)
	{
		HttpWebRequest xhttp = null;

		setProState("Generating WEB request");
		try {
			xhttp = (HttpWebRequest)WebRequest.Create(String.Format("{0}://{1}{2}", proto, svr, url_path));
		} catch (System.Exception e1) {
			mesg="WebRequest failed: "+e1.Message;
			Succeeded=false;
			return;
		}

		xhttp.ContentType="application/x-www-form-urlencoded";
		xhttp.Method="POST";

		if (useGzip)
		    xhttp.Headers.Add("Accept-Encoding", "gzip");

		byte[] bb = prepare_query();
		xhttp.ContentLength=bb.Length;

		// set up the connection
		if (keepRunning == false) {
			// stop was requested
		} else {
			System.IO.Stream ms;
			setProState("Opening connection");
			// HttpWebRequest.Timeout is in milliseconds.
			xhttp.Timeout=Timeout * 1000;
			try {
				ms=xhttp.GetRequestStream();
			} catch (System.Exception e1) {
				mesg="Connection failed: "+e1.Message;
				Succeeded=false;
				return;
			}

			// send the data to the server
			setProState("Sending POST data");
			try {
				ms.Write(bb, 0, bb.Length);
				ms.Close();
				setProState("POST data sent");
			} catch (System.Exception e1) {
				mesg="Could not send data: "+e1.Message;
				Succeeded=false;
				ms.Close();
				return;
			}

			// get the server's response
			WebResponse response = null;
			// Stopping here skips parsing and leaves Succeeded as it was.
			if (keepRunning == false) {
				return;
			}
			string contentEncoding = null;

			setProState("Waiting for answer");
			try {
				response=xhttp.GetResponse();
				contentEncoding = (response as HttpWebResponse).ContentEncoding;
				// Case-insensitive check; any encoding other than gzip switches the parser to read
				// the stored file as plain XML.
				if (string.Compare ("gzip", contentEncoding, true) != 0) useGzip = false;
			} catch (System.Exception e1) {
				mesg="Could not get response: "+e1.Message;
				Succeeded=false;
				return;
			}
			if (keepRunning==false) {
				response.Close();
			}
			else{
				// got the answer
				setProState("Parsing answer");

				// The file is written first and parsed after the response is closed, so a slow
				// parse does not hold the connection open.
				bool stored = StoreXML(response);
				response.Close();

				if (stored)
				{
					parse_answer(StoredXML);
					File.Delete(StoredXML);
				}
				else Succeeded=false;
			}
		}
	}

	// stores the WebResponse in a temporary file
	private bool StoreXML(WebResponse resp)
	{
		StateObject stob = new StateObject ();
		bool ok=false;

		try
		{
			stob.netstream = resp.GetResponseStream();
			StoredXML = IncaGlobal.GetTempFileName(useGzip ? "gz" : "xml");
			stob.xfs = new FileStream(StoredXML, FileMode.Create,
				FileAccess.Write);

			if (ac == null) ac = new AsyncCallback(myReadCallBack);

			DateTime started = DateTime.Now;
			// With the default 60 seconds this is 600,000,000 ticks.
			TimeSpan diff = new TimeSpan (Timeout*TimeSpan.TicksPerSecond);	// Ticks
			while (DateTime.Now <= started + diff &&
				stob.netstream.CanRead==false)
			{
			    Application.DoEvents();
			}

			stob.netstream.BeginRead(stob.buffer,0, stob.buffer.Length,ac,stob);
			// This wait has no time limit; only the callback's flags end it.
			while (stob.finished==false && stob.error==false)
			{
			    Application.DoEvents();
			}
			if (stob.error == false) ok = true;
		}
		catch (System.Exception e1)
		{
			mesg="Could not store answer: "+e1.Message;
		}
		finally
		{
			if (stob.netstream != null)
			{
			    stob.netstream.Close();
			}
			if (stob.xfs != null)
			{
			    stob.xfs.Close();
			}
			if (ok == false) File.Delete(StoredXML);
		}
		return ok;
	}

	/// <summary>
	/// Writes each chunk and starts the next read from inside the callback; a zero count means end
	/// of stream, and any exception sets error.
	/// </summary>
	private void myReadCallBack(IAsyncResult ar)
	{
		StateObject stob = ar.AsyncState as StateObject;
		try
		{
			int cnt = stob.netstream.EndRead(ar);
			if (cnt != 0){
				stob.xfs.Write (stob.buffer, 0, cnt);
				stob.netstream.BeginRead(stob.buffer, 0, stob.buffer.Length, ac, stob);
			} else stob.finished = true;
		}
		catch
		{
			stob.error = true;
		}
	}

	/// <summary>
	/// The second bar counts queries; deactivating the form stops the run.
	/// </summary>
	private void prepare_form()
	{
		progressForm=new UIForm();

		progressForm.probar2.Maximum=queries.Count;

		progressForm.button1.Click+=new EventHandler(progressCancel_Click);
		progressForm.Deactivate+=new EventHandler(progressForm_Deactivate);
		progressForm.Show();
	}

	private void setProBar1Max(object sender, EventArgs e)
	{
		progressForm.probar1.Maximum=Query(current_query).estimRecords;
	}

	private void setStatus(object sender, EventArgs e)
	{
		progressForm.label1.Text=progress_state;
	}

	private void closeProgressForm(object sender, EventArgs e)
	{
		progressForm.Close();
	}

	/// <summary>
	/// Requests a stop and then spins, pumping messages, until realex_leaving clears isrunning.
	/// </summary>
	private void progressForm_Deactivate(object sender, EventArgs e)
	{
		keepRunning=false;
		while (isrunning==true) { Application.DoEvents(); Thread.Sleep(10); }
	}

	private void progressCancel_Click(object sender, EventArgs e)
	{
		Stop();
	}

	/// <summary>
	/// Without a progress form the state change goes to the caller's progress delegate; with one,
	/// only the label is updated.
	/// </summary>
	private void setProState(string str)
	{
		progress_state=str;
		if (Async)
		{
			if (progressForm == null)
			{
			    if (deProgress != null) master.Invoke(deProgress);
			}
			else
			{
			    if (deSetStatus == null) deSetStatus = new EventHandler (setStatus);
			    progressForm.label1.Invoke(deSetStatus);
			}
		}
	}

	/// <summary>
	/// Only sets flags; the worker notices at its next keepRunning check.
	/// </summary>
	public void Stop()
	{
		interrupted=true;
		mesg="Interrupted";
		keepRunning=false;
	}

	public bool Interrupted {
		get
		{
			return interrupted;
		}
	}

	/// <summary>
	/// Refused while running. The first query after the queue was emptied calls reset, which
	/// discards the previous results and message.
	/// </summary>
	public bool AddQuery (string sql)
	{
		if (isrunning) return false;
		if (queries.Count == 0) reset();
		queries.Add(sql);
		paramList.Add(new ArrayList ());

		return true;
	}

	/// <summary>
	/// Attaches the value to the most recently added query; it is dropped if there is no query.
	/// </summary>
	public void AddParam(string value)
	{
		int count=paramList.Count;

		if (count > 0) ((ArrayList)paramList[count-1]).Add(value);
	}

	/// <summary>
	/// Null is ignored and DateTime is sent as "yyyy-MM-dd HH:mm:ss"; any other value uses ToString
	/// under the current culture.
	/// </summary>
	public void AddParam(object o)
	{
		if (o != null)
		{
			if (o is DateTime) AddParam(((DateTime) o).ToString("yyyy-MM-dd HH:mm:ss"));
			else AddParam(o.ToString());
		}
	}


	public string Protocol {
		get
		{
			return proto;
		}

		set
		{
			proto=value;
		}
	}

	public string Server {
		get
		{
			return server;
		}

		set
		{
			server=value;
		}
	}

	public string AltServer {
		get
		{
			return server2;
		}
		set
		{
			server2=value;
		}
	}


	/// <summary>
	/// Percent of queries finished: 1 of 4 gives 25.
	/// </summary>
	public double ProgressETotal()
	{
		int total=queries.Count;
		if (total == 0) return 0;
		return (double)current_query/(double)total*100;
	}

	/// <summary>
	/// Percent of the estimate received for the current query: 150 of 600 gives 25. It returns 0
	/// for a slot out of range, an empty slot or a zero estimate.
	/// </summary>
	public double ProgressESingle()
	{
		if (current_query >= queryret.Length) return 0;
		iQuery q = queryret[current_query];
		if (q == null) return 0;
		int estimated = q.estimRecords;
		if (estimated == 0) return 0;
		int received = Query(current_query).nRecords;
		return (double)received/(double)estimated*100;
	}

	public string ProgressState {
		get
		{
			return progress_state;
		}
	}

	public bool Running {
		get
		{
			return isrunning;
		}
	}

	/// <summary>
	/// Counts allocated slots, which can be more than the queries actually returned, so Query(i)
	/// may return null.
	/// </summary>
	public int nQueries {
		get
		{
			return queryret.Length;
		}
	}

	/// <summary>
	/// No bounds check; an index out of range throws.
	/// </summary>
	public iQuery Query(int queryNo)
	{
		return queryret[queryNo];
	}

	public iQuery this[int queryNo] {
		get
		{
			return Query(queryNo);
		}
	}

	public int RequestedPage {
		get
		{
			return reqpage;
		}

		set
		{
			if (value < 0) value = 0;
			reqpage=value;
		}
	}

}

namespace com.bratanix
{
	public class cISHOP1 : ServerQueryClient
	{
		private int trid;
		private int reselid;
		private int whouseid;
		private int ServerOrder;
		private OrderHowTo todo;
		private DataSet dataset1;
		private DateTime m_KartDate;
		private bool done_flag;
		private string eafdss_src;
		private string eafdss_sig;
		private int sig_error;

		private static DateTime dtZero = new DateTime (1900, 1, 1);

		public cISHOP1(string svr, string svr2, int scriptNo, bool use_gz, int timeout)
			:base(svr, svr2, use_gz, timeout)
		{
			url_path = String.Format("/pda/cedata{0}.php", scriptNo);
			trid=0;
			reselid = 0;
			whouseid=0;
			m_KartDate=dtZero;
			ServerOrder = 0;
			todo=OrderHowTo.TestOnly;
			dataset1=null;
			done_flag = false;
			// Stays -2 until a SIGERROR result is read.
			sig_error=-2;
		}

		/// <summary>
		/// The first call starts a batch with the two query names "q1" and "q2" and one parameter
		/// list. Each call appends the triple code, subcode, quantity, which prepare_query reads in
		/// groups of three.
		/// </summary>
		public bool AddQuantity(string icode, string isubcode, decimal quantity)
		{
			if (isrunning) return false;

			if (queries.Count == 0) {
				reset();
				trid=0;
				done_flag = false;
				queries.Add("q1");
				queries.Add("q2");

				paramList.Add(new ArrayList ());
			}
			AddParam(icode);
			AddParam(isubcode);
			AddParam(quantity.ToString ());

			return true;
		}

		public void SetKartDate(DateTime dt)
		{
		    m_KartDate = dt;
		}

		public DateTime KartDate {
			get
			{
				return m_KartDate;
			}
		}

		public void AddSigString(string source)
		{
			eafdss_src=source;
		}

		public void AddOrderToCancel(int ordertocancel)
		{
			ServerOrder=ordertocancel;
		}

		/// <summary>
		/// Starts a batch with three query names; the DataSet is kept and read later by
		/// prepare_query.
		/// </summary>
		public bool AddDataSet(DataSet ds)
		{
			if (isrunning) return false;

			if (queries.Count == 0) {
				reset();
				trid=0;
				done_flag = false;
				queries.Add("q1");
				queries.Add("q2");
				queries.Add("q3");
				paramList.Add(new ArrayList ());
			}

			dataset1=ds;

			return true;
		}

		public int TransactionId {
			get
			{
				return trid;
			}
		}

		public int ResellerId {
			get
			{
				return reselid;
			}

			set
			{
				reselid=value;
			}
		}

		public OrderHowTo ToDo {
			get
			{
				return todo;
			}

			set
			{
				todo=value;
			}
		}

		/// <summary>
		/// Looks at the first record of each returned query: A_O_N sets the done flag, TRANSID the
		/// transaction id, and SIGERROR in either of the first two columns sets the error code. The
		/// signature is filled in before base.realex_leaving runs the finish delegate, so that
		/// delegate sees the final values.
		/// </summary>
		public override void realex_leaving()
		{
			for (int i=0;i<nQueries;i++){
				iQuery q = Query(i);

				if (q==null || q.nFields == 0) continue;
				if (q.GetField (0).Name == "A_O_N" && q.nRecords > 0) {
					done_flag = Convert.ToBoolean (Convert.ToInt32 (q.GetRecord (0)[0]));
				} else if (q.GetField (0).Name == "TRANSID" && q.nRecords > 0) {
					trid = Convert.ToInt32 (q.GetRecord (0)[0]);
				} else if (q.nFields>=2) {
					for (int j=0;j<2;j++) {
						if (q.GetField (j).Name=="SIGERROR" && q.nRecords > 0){
							sig_error = Convert.ToInt32 (q.GetRecord (0)[j]);
							// Flips 0 and 1, so the signature is read from whichever of the two
							// columns is not SIGERROR.
							j = 1 - j;

							eafdss_sig = q.GetRecord (0)[j];
							break;
						}
					}
				}
			}
			if (todo == OrderHowTo.GetSignature && sig_error == 0) {
				eafdss_src=GetStringConverted(eafdss_src,eafdss_sig);
			}
			base.realex_leaving();
		}

		/// <summary>
		/// Replaces each "$$EAFDSS...$$" placeholder with the next slice of data_str of the same
		/// length, padding data_str with spaces. With placeholders of 10 and 12 characters, the
		/// first gets data_str[0..10) and the second data_str[10..22). Fillers keep the placeholder
		/// length, so i1 stays valid after Replace.
		/// </summary>
		private string GetStringConverted(string orig_str, string data_str)
		{
			int i1=0;
			int ending;
			int l;
			int d_len = 0;
			string placeholder;
			string filler;
			string converted=orig_str;

			while ((i1 = converted.IndexOf("$$EAFDSS", i1)) >= 0) {
				// At least one character must follow "$$EAFDSS", or the loop stops.
				if (converted.Length < i1+9) break;
				if((ending = converted.IndexOf("$$", i1+8)) < 0)	break;

				l = ending - i1 + 2;
				placeholder=converted.Substring(i1, l);

				if (data_str.Length < d_len + l) data_str = data_str.PadRight(d_len + l, ' ');
				filler=data_str.Substring(d_len, l);

				if (filler.Length < l) filler = filler.PadRight(l, ' ');

				converted=converted.Replace(placeholder, filler);
				i1=ending+2;
				d_len+=l;
			}

			return converted;
		}

		public string Signature {
			get
			{
				return eafdss_sig;
			}
		}

		public int SignError {
			get
			{
				return sig_error;
			}
		}

		public string SignedDoc {
			get
			{
				return eafdss_src;
			}
		}

		public bool Done {
			get
			{
				return done_flag;
			}
		}

		public override byte[] prepare_query()
		{
			int i1,
			    i2,
			    i3,
			    nitems,
			    rowscount,
			    fields;
			DataTable xtable;
			object[] row;
			string strvalue;
			ArrayList list = new ArrayList();
			System.Text.Encoding utf8 = System.Text.Encoding.UTF8;

			list.AddRange(utf8.GetBytes(String.Format(
				"RESELID={0}&WAREHOUSEID={1}&TODO={2}&PAGENO={3}&PGSIZE={4}",
				reselid, whouseid, todo.ToString(), RequestedPage, PageSize)));

			switch (ToDo)
			{
				case OrderHowTo.TestOnly:
					nitems = (paramList.Count==0? 0:((ArrayList)paramList[0]).Count);
					// Items go in triples, so six parameters give three "&ITEM0[]=" and three
					// "&ITEM1[]=" values; the count must be a multiple of 3.
					for (i1=0;i1<nitems;i1+=3){
						var header = utf8.GetBytes(String.Format("&ITEM{0}[]=", i1 / 3));
						for (i2=0;i2<3;i2++){
							list.AddRange (header);
							strvalue=(string)((ArrayList)paramList[0])[i1+i2];
							list.AddRange(IncaGlobal.URL_Encode(utf8.GetBytes (strvalue)));
						}
					}
					break;

				case OrderHowTo.GetSignature:
					list.AddRange(utf8.GetBytes("&EAFDSS_SRC="));
					// Sends the source with every placeholder filled with spaces, drawn from an
					// 80-space pool.
					list.AddRange(
						IncaGlobal.URL_Encode(
							utf8.GetBytes(GetStringConverted(eafdss_src, new string (' ', 80)))
						)
					);
					break;

				case OrderHowTo.CancelOrder:
					list.AddRange(utf8.GetBytes(String.Format("&TRANSID={0}", ServerOrder)));
					break;

				case OrderHowTo.GetGLKartela:
				case OrderHowTo.GetStockKartela:
					list.AddRange(utf8.GetBytes(String.Format (
						"&RDATE={0}", KartDate.ToString ("yyyyMMdd"))));
					break;

				case OrderHowTo.Available:
				case OrderHowTo.Backorder:
				case OrderHowTo.AllOrNothing:
				case OrderHowTo.Invoicing:
				case OrderHowTo.Receipt:
				case OrderHowTo.Transactions:
				case OrderHowTo.Visit:
				case OrderHowTo.Plan:
					// For each table i it sends "TABLE[i]", one "F{i}[]" per column, then every
					// cell of row r as "T{i}R{r}[]" in column order.
					nitems = dataset1.Tables.Count;
					for (i1=0;i1<nitems;i1++){
						xtable = dataset1.Tables[i1];
						list.AddRange(utf8.GetBytes(String.Format("&TABLE[{0}]=",i1)));
						list.AddRange(IncaGlobal.URL_Encode(utf8.GetBytes(xtable.TableName)));
						foreach (DataColumn dcol in xtable.Columns) {
							list.AddRange(utf8.GetBytes(String.Format("&F{0}[]=", i1)));
							list.AddRange(IncaGlobal.URL_Encode(utf8.GetBytes(dcol.ColumnName)));
						}

						rowscount=xtable.Rows.Count;
						for (i2=0;i2<rowscount;i2++){
							row=xtable.Rows[i2].ItemArray;
							fields=row.Length;
							for (i3 = 0; i3 < fields; i3++) {
								// DBNull is sent as ""; byte arrays as upper-case hex, so {0x0A,
								// 0xFF} gives "0AFF"; DateTime in the universal sortable "u"
								// format.
								if (row[i3]==DBNull.Value)
									strvalue="";
								else if (row[i3] is byte[]) {
									byte[] rr=row[i3] as byte[];
									strvalue=string.Empty;
									foreach (byte r1 in rr) {
										strvalue+=r1.ToString("X2");
									}
								} else if (row[i3] is DateTime) {
									DateTime tt=(DateTime)row[i3];
									strvalue=tt.ToString("u");
								}
								else {
									strvalue=row[i3].ToString();
									string type=row[i3].GetType().FullName;
									// Decimal and double commas are turned into dots, so the
									// server gets a dot as the decimal separator whatever the
									// culture.
									if (type == "System.Decimal" || type == "System.Double") {
										strvalue=strvalue.Replace(',', '.');
									}
								}
								list.AddRange(utf8.GetBytes(String.Format("&T{0}R{1}[]=", i1, i2)));
								list.AddRange(IncaGlobal.URL_Encode(utf8.GetBytes(strvalue)));
							}
						}
					}
					break;
			}
			return (byte[])list.ToArray(typeof(byte));
		}
	}
}
