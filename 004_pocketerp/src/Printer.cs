/*
 * Turns stored orders, receipts and date-range reports into printer output on a background thread.
 * Each public entry point queues a worker that first waits on the shared IsNotPrinting gate, so
 * only one job builds and prints at a time. The worker writes the document as XML to a temporary
 * file, and PrepareFlex's shared iFlex object turns that XML into text through a configured
 * template. The text is read back with code page 1253 and sent by DoPrint to a parallel port, a
 * printing library loaded by reflection, or a serial port. For invoices, a digital signature may
 * be requested and stored before printing.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

using com.bratanix;
using com.bratanix.IncaControls;
using OpenNETCF.IO;

namespace pocketerp
{
	/// <summary>
	/// Holds only static state and methods; the instance constructor does nothing, and callers use
	/// the static print_order, print_receipt and print_report entry points.
	/// </summary>
	public class Printer
	{
		/// <summary>
		/// Address fields for customer and delivery data; valid becomes true only once a delivery
		/// property has been found for the order.
		/// </summary>
		private struct addrType
		{
			public bool valid;
			public string addr1, addr2, city, zip, country, phone, fax;
			/// <summary>
			/// Resets every string to empty rather than null, so later Length checks on addr2,
			/// phone and fax do not meet null after a clear.
			/// </summary>
			public void clear()
			{ 
				valid = false;
				city = zip = country = phone = fax = addr2 = addr1 = string.Empty;
			}
		}

		/// <summary>
		/// Customer fields gathered from the order's MBR_ properties, with the customer address
		/// nested as a value-type addrType.
		/// </summary>
		private struct custData
		{
			public string login, company, job, vatno, doy;
			public addrType addr;
			public void clear()
			{
				doy = vatno = job = company = login = string.Empty;
				addr.clear();
			}
		}

		/// <summary>
		/// Running net, VAT and gross amounts for one VAT rate; vatper is fixed when the instance
		/// is created.
		/// </summary>
		private class vatCollection
		{
			private decimal m_val, m_vatper, m_vatval, m_total;
			public vatCollection(decimal ivatper)
			{
				m_total = m_vatval = m_val = 0M;
				m_vatper = ivatper;
			}
			internal decimal val
			{ 
				get { return m_val; } 
				// Recomputes VAT and total on every assignment, so "val += x" keeps all three in
				// step. For example, at 24 percent, setting 100 gives a vatval of 24 and a total
				// of 124.
				set
				{
					m_val = value;
					m_vatval = value * (m_vatper / 100M);
					m_total = m_val + m_vatval;
				}
			}
			internal decimal vatval { get { return m_vatval; } }
			internal decimal vatper { get { return m_vatper; } }
			internal decimal total { get { return m_total; } }
		}

		private class vatCollectionList : ArrayList
		{
			/// <summary>
			/// Looks up the entry for a VAT rate by linear search and creates and appends one if
			/// none exists. Even a read adds an entry, and the list keeps the order in which rates
			/// were first met.
			/// </summary>
			public new virtual vatCollection this[decimal idx]
			{
				get
				{
					foreach (vatCollection val in this)
						if (val.vatper == idx)
							return val;
					vatCollection newval = new vatCollection(idx);
					this.Add(newval);
					return newval;
				}
			}
		}

		/// <summary>
		/// Adds to XmlTextWriter a one-call helper that writes a whole element with text content.
		/// </summary>
		private class InvoiceXmlWriter : XmlTextWriter
		{
			public InvoiceXmlWriter(string file,System.Text.Encoding encoding)
							:base(file,encoding)
			{
			}

			/// <summary>
			/// Skips the call entirely when tag is null or empty. A null value still writes an
			/// empty element, and a non-string value is written using its ToString result.
			/// </summary>
			public void WriteTag(string tag, object intag)
			{
				if(tag==null || tag.Length==0) return;
				this.WriteStartElement(tag);
				if(intag!=null)
				{
					string s=intag as string;
					if(s==null) s=intag.ToString();
					this.WriteString(s);
				}
				this.WriteEndElement();
			}
		}

		/// <summary>
		/// Carries the form and an id (order number, receipt row or report number) into a
		/// thread-pool callback.
		/// </summary>
		private class state_data
		{
			public Form1 mf;
			public int id;

			/// <summary>
			/// Used only by reports as the date range; other jobs leave both set to the creation
			/// time.
			/// </summary>
			public DateTime from, to;

			public state_data(Form1 mf, int id)
			{
				this.mf=mf;
				this.id=id;
				from=to=DateTime.Now;
			}
		}

		/// <summary>
		/// Written into the XML signature element when an invoice has no stored signature and
		/// signing is configured.
		/// </summary>
		private const string EAFDSS_STR="$$EAFDSS14........$$$$EAFDSS24.........$$$$EAFDSS34........$$$$EAFDSS44....$$";
		private const string EAFDSS_ERR="Δεν ήταν δυνατή η λήψη ψηφιακής υπογραφής.\nΔοκιμάστε να κάνετε επανεκτύπωση ή εκδώστε ακυρωτικό.";

		/// <summary>
		/// Created on first use by PrepareFlex and then shared by all later jobs.
		/// </summary>
		private static iFlex FlexObject=null;

		// threads use these as cache
		private static SqlCeCommand[] GetOrderCmd;
		/// <summary>
		/// Built for one order number and reused while the same order is printed again; the
		/// IsNotPrinting gate keeps two workers from using them at once.
		/// </summary>
		private static SqlCeDataAdapter[] GetOrderAdapter;
		private static DataSet[] GetOrderDS;
		/// <summary>
		/// Order number the cached commands were built for; zero before any order has been printed.
		/// </summary>
		private static int prev_order=0;

		public Printer()
		{
		}

		/// <summary>
		/// Starts signalled so the first job can proceed. Each worker waits on it before printing
		/// and sets it again afterwards, which lets the next waiting job in.
		/// </summary>
		public static AutoResetEvent IsNotPrinting=new AutoResetEvent(true);

		/// <summary>
		/// Chooses one output route in priority order: parallel port if UseLPT is set, else the
		/// reflection-loaded printing library if PocketHTMLPrint is set, else the serial-port
		/// CommPrt path. Each route returns after finishing, so only one route ever runs.
		/// </summary>
		private static void DoPrint(Form1 mf, string final_output)
		{

			// Errors on this route are shown on the form's thread through BeginInvoke, because
			// DoPrint runs on a thread-pool thread.
			if(iFunc.UseLPT)
			{
				IntPtr hFile=System.IntPtr.Zero;
				IntPtr INVALID_HANDLE_VALUE=new System.IntPtr(-1);

				try
				{
					String portName=String.Format("LPT{0}:",iFunc.PrinterSerial);
					hFile = FileHelper.CreateFile(portName, 
						System.IO.FileAccess.Write, System.IO.FileShare.None, 
						OpenNETCF.IO.FileCreateDisposition.OPEN_EXISTING, 0);

					if ((hFile != INVALID_HANDLE_VALUE) && (hFile != System.IntPtr.Zero)) 
					{
   						// Converts the text with the platform default encoding, not the code page
   						// 1253 used when reading the template output.
   						Byte[] bytesToWrite = System.Text.Encoding.Default.GetBytes(final_output);
						int dwBytesWritten=0;
						// When a delay is configured, a single zero byte is sent first and the
						// thread sleeps before the real data is written.
						if (iFunc.InitPrintDelay>0)
						{
			                FileHelper.WriteFile(hFile, new Byte[] {0}, 1, ref dwBytesWritten);
							Thread.Sleep(iFunc.InitPrintDelay);
							dwBytesWritten=0;
						}
						FileHelper.WriteFile(hFile, bytesToWrite, bytesToWrite.Length, ref dwBytesWritten);
						// A short write is turned into an exception so that the catch below
						// reports the byte counts.
						if (dwBytesWritten != bytesToWrite.Length)
							throw new Exception(String.Format("Wrote {0} of {1} bytes.", dwBytesWritten, bytesToWrite.Length));
					}
					else
						throw new Exception(String.Format("Could not open {0}", portName));
				} 
				catch (Exception ex) 
				{
					// The finally block still closes the port handle after this message is queued.
					mf.BeginInvoke((ThreadStart)delegate { MessageBox.Show(ex.Message); });
				}
				finally 
				{
					if ((hFile != INVALID_HANDLE_VALUE) && (hFile != System.IntPtr.Zero)) 
					{
						FileHelper.CloseHandle(hFile);
					}
				}
				return;
			}

			// The library is loaded by file name from AppPath and driven only through reflection:
			// it is constructed with the license value, then SendStr and Close are called in that
			// order.
			if (iFunc.PocketHTMLPrint)
			{
				try
				{
					Assembly a = System.Reflection.Assembly.LoadFrom(String.Format("{0}PocketHTMLprint_NetCF.dll", iFunc.AppPath));
					Type t = a.GetType("FieldSoftware.PocketHTMLprint_NetCF.HTMLpr");
					Object obj=t.InvokeMember("HTMLpr",
						BindingFlags.CreateInstance, null, null,
						new Object[] {iFunc.PocketHTMLPrintLicense});
					t.InvokeMember("SendStr",
						BindingFlags.InvokeMethod, null, obj,
						new Object[] {final_output});
					t.InvokeMember("Close",
						BindingFlags.InvokeMethod, null, obj,null);
				}
				catch (Exception ex)
				{
					mf.BeginInvoke((ThreadStart)delegate { MessageBox.Show(ex.Message); });
				}
				return;
			}

			// Fallback route: CommPrt receives the same port number and delay, and Work performs
			// the send.
			CommPrt lpr=new CommPrt(iFunc.PrinterSerial);
			lpr.Delay=iFunc.InitPrintDelay;
			lpr.Text2Print=final_output;
			lpr.Work();
		}

		/// <summary>
		/// Lazy initialisation without locking; the workers that call this already hold the
		/// IsNotPrinting gate.
		/// </summary>
		private static iFlex PrepareFlex()
		{
			if(FlexObject==null)
			{
				FlexObject=new iFlex();
				FlexObject.CodesFile=iFunc.FlexCodes;
			}
			return FlexObject;
		}

		/// <summary>
		/// Returns at once; the invoice is built and printed on a thread-pool thread.
		/// </summary>
		public static void print_order(Form1 mf, int ordno)
		{
			state_data sd=new state_data(mf, ordno);
			ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(inner_print_order), sd);
		}

		/// <summary>
		/// Builds the invoice XML from the order's three query results, runs it through the invoice
		/// template, obtains a signature where needed, and prints. Errors inside the try are shown
		/// on the form's thread, and the finally block always releases IsNotPrinting.
		/// </summary>
		private static void inner_print_order(object State)
		{
			state_data sd=State as state_data;

			if(sd==null) return;

			Form1 mf=sd.mf;
			int ordno=sd.id;

			// An order number of zero is treated as nothing to print, and the method returns
			// before taking the gate.
			if(mf==null || ordno==0) return; // error

			// Blocks until no other print job is running; the matching Set is in the finally block
			// below.
			IsNotPrinting.WaitOne();
			InvoiceXmlWriter xw=null;
			try
			{
			int i;
			// Three queries: order header joined with its lines, order properties without the DLV_
			// prefix, and the DLV_ properties only.
			int howmany=3;

			// get this order's data
			int ord_doc=0, ord_iss=0, ord_canceled_doc=0, ord_canceled_iss=0, creditdays=0;
			string ord_series=null, ord_canceled_series=string.Empty, signature;
			DateTime ords_date=DateTime.MinValue;

			decimal OrdDiscountPercGlobal;
			bool OrdDiscountCalc;
			vatCollectionList vatTotals=new vatCollectionList();

			// Commands are rebuilt when the order differs from the last one; otherwise the
			// existing objects are refilled. The backslash ESCAPE makes the underscore literal, so
			// 'DLV\_%' matches only names that start with "DLV_".
			if(prev_order!=ordno || GetOrderDS==null)
			{
				string[] cmds={"SELECT *,ol.DISCOUNT AS OL_DISCOUNT FROM ORDER_MAIN om LEFT JOIN ORDER_LINE ol ON (om.ORDERID=ol.ORDERID) WHERE om.ORDERID=?",
									  "SELECT * FROM ORDER_PROP WHERE ORDERID=? AND PNAME NOT LIKE 'DLV\\_%' ESCAPE '\\'",
									  "SELECT * FROM ORDER_PROP WHERE ORDERID=? AND PNAME LIKE 'DLV\\_%' ESCAPE '\\'"};
				GetOrderCmd=new SqlCeCommand[howmany];
				GetOrderDS=new DataSet[howmany];
				GetOrderAdapter=new SqlCeDataAdapter[howmany];
				for(i=0; i<howmany; i++)
				{
					GetOrderCmd[i]=new SqlCeCommand(cmds[i], iFunc.DB);
					GetOrderCmd[i].Parameters.Add("ORDERID", SqlDbType.Int);
					GetOrderDS[i]=new DataSet();
					GetOrderAdapter[i]=new SqlCeDataAdapter(GetOrderCmd[i]);
				}
				prev_order=ordno;
			}

			// Each DataSet is cleared before Fill, so rows from an earlier print of the same order
			// are not appended twice.
			for(i=0; i<howmany; i++)
			{
				GetOrderDS[i].Clear();
				GetOrderCmd[i].Parameters["ORDERID"].Value=ordno;
				GetOrderAdapter[i].Fill(GetOrderDS[i]);
			}

			// The LEFT JOIN returns at least one row for an existing order, even one without
			// lines. Header values are read with fallbacks, so a missing or unconvertible field
			// becomes 0, false or MinValue instead of stopping the print.
			DataRow ord=GetOrderDS[0].Tables[0].Rows[0];
			try{ord_doc=Convert.ToInt32(iFunc.Get(GetOrderDS[0], "DOCID"));}catch{ord_doc=0;}
			try{creditdays=Convert.ToInt32(iFunc.Get(GetOrderDS[0], "CREDITDAYS"));}catch{creditdays=0;}
			try{ords_date=Convert.ToDateTime(iFunc.Get(GetOrderDS[0], "LOGTIME"));}catch{ords_date=DateTime.MinValue;}
			try{OrdDiscountPercGlobal=Convert.ToDecimal(iFunc.Get(GetOrderDS[0],"DISCOUNT"));}catch{OrdDiscountPercGlobal=0M;}
			// Any non-zero DISCOUNTCALC selects compounded line and global discounts; zero selects
			// simple addition.
			try{OrdDiscountCalc=(Convert.ToInt16(iFunc.Get(GetOrderDS[0],"DISCOUNTCALC"), CultureInfo.CurrentCulture)==0)?false:true;}
			catch {OrdDiscountCalc=false;}

			// A cancellation keeps its own series and number and also reads the type, series and
			// number of the document it cancels from the order properties.
			if(ord_doc==(int)P_Type.Cancellation)
			{
				object series = iFunc.FindValue(GetOrderDS[1],"ORD_ISSUESEQ");
				if ((ord_series=(series as string))==null)
					ord_series=string.Empty;
				try {ord_iss=Convert.ToInt32(iFunc.FindValue(GetOrderDS[1],"ORD_ISSUENR"));}
				catch {ord_iss=0;}
				
				try{ord_canceled_doc=Convert.ToInt32(iFunc.FindValue(GetOrderDS[1],"ORD_CANCELED_DOCID"));}
				catch{ord_canceled_doc=0;}

				series = iFunc.FindValue(GetOrderDS[1],"ORD_CANCELED_ISSUESEQ");
				ord_canceled_series=(series as string);
				if (ord_canceled_series==null)
					ord_canceled_series=string.Empty;

				try {ord_canceled_iss=Convert.ToInt32(iFunc.FindValue(GetOrderDS[1],"ORD_CANCELED_ISSUENR"));}
				catch {ord_canceled_iss=0;}
			}
			else
			{
				object series = iFunc.FindValue(GetOrderDS[1],"ORD_ISSUESEQ");
				ord_series=(series as string);
				if (ord_series==null)
					ord_series=string.Empty;
				try {ord_iss=Convert.ToInt32(iFunc.FindValue(GetOrderDS[1],"ORD_ISSUENR"));}
				catch {ord_iss=0;}
			}


			// Walks every non-DLV property row and copies the MBR_ values into cdata; names that
			// are not recognised are ignored, and a failing row is skipped.
			int pname_i=GetOrderDS[1].Tables[0].Columns["PNAME"].Ordinal;
			string pname, pvalue;
			custData cdata=new custData();
			cdata.clear();
			foreach(DataRow r in GetOrderDS[1].Tables[0].Rows)
			{
				pname=pvalue=null;
				try
				{
					pname=r.ItemArray[pname_i].ToString();
					pvalue=iFunc.FindValue(GetOrderDS[1], pname);
					if(pname=="MBR_LOGIN")
						cdata.login=pvalue;
					else if(pname=="MBR_COMPANY")
						cdata.company=pvalue;
					else if(pname=="MBR_JOB")
						cdata.job=pvalue;
					else if(pname=="MBR_ADDR1")
						cdata.addr.addr1=pvalue;
					else if(pname=="MBR_ADDR2")
						cdata.addr.addr2=pvalue;
					else if(pname=="MBR_CITY")
						cdata.addr.city=pvalue;
					else if(pname=="MBR_ZIP")
						cdata.addr.zip=pvalue;
					else if(pname=="MBR_PHONE")
						cdata.addr.phone=pvalue;
					else if(pname=="MBR_FAX")
						cdata.addr.fax=pvalue;
					else if(pname=="MBR_VATNO")
						cdata.vatno=pvalue;
					else if(pname=="MBR_DOY")
						cdata.doy=pvalue;
				}
				catch
				{
				}
			}

			pname_i=GetOrderDS[1].Tables[0].Columns["PNAME"].Ordinal;
			addrType dlvAddr=new addrType();
			dlvAddr.clear();

			// Any DLV_ property found marks the delivery address as valid, even when the other
			// delivery fields stay empty.
			foreach(DataRow r in GetOrderDS[2].Tables[0].Rows)
			{
				pvalue=pname=null;
				object[] pname_a=r.ItemArray;
				try
				{
					pname=pname_a[pname_i].ToString();
					pvalue=iFunc.FindValue(GetOrderDS[2], pname);
					if(pname=="DLV_ADDR1")
					{
						dlvAddr.addr1=pvalue;
						dlvAddr.valid=true;
					}
					else if(pname=="DLV_ADDR2")
					{
						dlvAddr.addr2=pvalue;
						dlvAddr.valid=true;
					}
					else if(pname=="DLV_CITY")
					{
						dlvAddr.city=pvalue;
						dlvAddr.valid=true;
					}
					else if(pname=="DLV_ZIP")
					{
						dlvAddr.zip=pvalue;
						dlvAddr.valid=true;
					}
					else if(pname=="DLV_PHONE")
					{
						dlvAddr.phone=pvalue;
						dlvAddr.valid=true;
					}
					else if(pname=="DLV_FAX")
					{
						dlvAddr.fax=pvalue;
						dlvAddr.valid=true;
					}
				}
				catch
				{
				}
			}

			// With no delivery properties, the delivery block repeats the customer address; the
			// struct assignment copies the fields.
			if(!dlvAddr.valid)
				dlvAddr=cdata.addr;
			

			// A fixed temp file name, so each invoice overwrites the XML left by the previous one.
			string tmpFile = String.Format("{0}UnprPrt.xml", Path.GetTempPath());

			xw=new InvoiceXmlWriter(tmpFile,Encoding.UTF8);
			xw.Formatting=Formatting.Indented;

			xw.WriteStartDocument();
			xw.WriteStartElement("invoice");
			
			xw.WriteStartElement("invoiceData");

			// For a cancellation, the cancel block shows the cancellation's own number. Series and
			// number are then swapped for the cancelled document's values, so inv_typ and inv_num
			// below describe the document being cancelled.
			if(ord_doc==(int)P_Type.Cancellation)
			{
				xw.WriteTag("cancel", iFunc.EntypDesc[ord_doc]);
				xw.WriteStartElement("cancel_num");
				if(ord_series!=null && ord_series.Length!=0)
					xw.WriteTag("series",ord_series);
				xw.WriteTag("number",ord_iss);
				xw.WriteEndElement();
				ord_series=ord_canceled_series;
				ord_iss=ord_canceled_iss;
			}

			xw.WriteTag("inv_typ", iFunc.GetEntypDesc(ord_doc==(int)P_Type.Cancellation ? ord_canceled_doc : ord_doc));
			xw.WriteStartElement("inv_num");
			if(ord_series!=null && ord_series.Length!=0)
				xw.WriteTag("series",ord_series);
			xw.WriteTag("number",ord_iss);
			xw.WriteEndElement();
			xw.WriteTag("date",ords_date.Date.ToShortDateString());
			xw.WriteTag("time",ords_date.TimeOfDay.ToString());
			
			xw.WriteStartElement("customer");

			xw.WriteTag("custCode",cdata.login);
			xw.WriteTag("custName",cdata.company);
			xw.WriteTag("custJob",cdata.job);
			xw.WriteTag("custVAT",cdata.vatno);
			xw.WriteTag("custDOY",cdata.doy);
			
			xw.WriteStartElement("custAddress");
			
			xw.WriteTag("address",cdata.addr.addr1);
			if(cdata.addr.addr2.Length!=0) xw.WriteTag("address",cdata.addr.addr2);
			xw.WriteTag("city",cdata.addr.city);
			xw.WriteTag("zip",cdata.addr.zip);
			xw.WriteTag("country",string.Empty);
			if(cdata.addr.phone.Length!=0) xw.WriteTag("phone",cdata.addr.phone);
			if(cdata.addr.fax.Length!=0) xw.WriteTag("fax",cdata.addr.fax);
			
			xw.WriteEndElement();
			
			xw.WriteEndElement();

			xw.WriteStartElement("delivery");

			xw.WriteTag("address",dlvAddr.addr1);
			if(dlvAddr.addr2.Length!=0) xw.WriteTag("address",dlvAddr.addr2);
			xw.WriteTag("city",dlvAddr.city);
			xw.WriteTag("zip",dlvAddr.zip);
			xw.WriteTag("country",string.Empty);
			if(dlvAddr.phone.Length!=0) xw.WriteTag("phone",dlvAddr.phone);
			if(dlvAddr.fax.Length!=0) xw.WriteTag("fax",dlvAddr.fax);
			
			xw.WriteEndElement();

			xw.WriteTag("dlvreason",iFunc.Get(GetOrderDS[0], "DLVREASON"));
			xw.WriteTag("departure",iFunc.FindValue(GetOrderDS[1],"ORD_DEPART"));

			signature=iFunc.FindValue(GetOrderDS[1], "ORD_SIGNATURE");

			xw.WriteStartElement("signature");
			// A stored signature is written as it is. Otherwise EAFDSS_STR is written only for
			// non-Order documents when Eafdss is configured, and an empty string in every other
			// case.
			xw.WriteString(signature.Length==0 ? 
				(ord_doc!=(int)P_Type.Order && iFunc.Eafdss!=null && iFunc.Eafdss.Length!=0 ? EAFDSS_STR : string.Empty)
				: signature);
			xw.WriteEndElement();
			// Chooses the cash wording when creditdays is zero or negative, and otherwise a credit
			// wording that includes the day count.
			xw.WriteTag("payment", creditdays<=0 ? "ΜΕΤΡΗΤΟΙΣ" : " ΠΙΣΤΩΣΗ "+creditdays+" ΗΜΕΡΩΝ");
			xw.WriteTag("deliverytime", DateTime.Now.TimeOfDay.ToString());
			xw.WriteTag("warehouse", mf.Warehouse);

			xw.WriteEndElement();

			// <items>
			foreach(DataRow r in GetOrderDS[0].Tables[0].Rows)
			{
				// One item element per joined row. A line column that is null or not decimal stays
				// 0 through the empty catch blocks, so an order with no lines produces one
				// all-zero item.
				xw.WriteStartElement("item");
				
				xw.WriteTag("Code1",r["ICODE"]);
				xw.WriteTag("Desc",r["INAME"]);
				decimal quantity=0M, price=0M, vatper=0M, oldiscount=0M, itemDisc, valueAfterDisc,
					valueAfterDiscounts;

				try {quantity=(decimal) r["QUANTITY"];} catch {}
				try	{price=(decimal)r["PRICE"];} catch {}
				try	{oldiscount=(decimal)r["OL_DISCOUNT"];} catch {}
				try {vatper=(decimal)r["VATPER"];} catch {}

				decimal prq=quantity*price;
				// Example with quantity 2, price 50, line discount 10 and global discount 5: prq
				// is 100. Compounded, itemDisc is 100-100*0.9*0.95 = 14.5; added, it is 15. The
				// result is clamped to the range 0 to 100.
				if(OrdDiscountCalc) itemDisc=100M-100M*(1M-(oldiscount/100M))*(1M-(OrdDiscountPercGlobal/100M));
				else itemDisc=oldiscount+OrdDiscountPercGlobal;
				if(itemDisc<0) itemDisc=0M;
				else if(itemDisc>100M) itemDisc=100M;
				// Continuing the example with 14.5: itemDiscAbs is 14.5, valueAfterDisc (line
				// discount only) is 90, and valueAfterDiscounts is 85.5.
				decimal itemDiscAbs=itemDisc/100M*prq;
				valueAfterDisc=(1M-(oldiscount/100M))*prq;
				valueAfterDiscounts=(1M-(itemDisc/100M))*prq;
				// Accumulates the net amount after all discounts under this line's VAT rate,
				// creating the rate's entry on first use.
				vatTotals[vatper].val+=valueAfterDiscounts;

				xw.WriteTag("Quantity", quantity.ToString("F03"));
				xw.WriteTag("Unit",r["UNIT"]);
				xw.WriteStartElement("Economics");
				xw.WriteTag("Price", price.ToString(iFunc.PriceFormat));
				xw.WriteTag("QuantityPrice", (quantity*price).ToString(iFunc.PriceFormat));
				xw.WriteTag("ItemDiscountPerc",oldiscount.ToString(iFunc.DiscPercFormat));
				xw.WriteTag("GlobalDiscountPerc",OrdDiscountPercGlobal.ToString(iFunc.DiscPercFormat));
				xw.WriteStartElement("ItemTotalDiscount");
				xw.WriteTag("Perc", itemDisc.ToString(iFunc.DiscPercFormat));
				xw.WriteTag("Abs", itemDiscAbs.ToString(iFunc.PriceFormat));
				xw.WriteEndElement();
				xw.WriteTag("ValueAfterItemDiscount", valueAfterDisc.ToString(iFunc.PriceFormat));
				xw.WriteTag("ValueAfterDiscounts", valueAfterDiscounts.ToString(iFunc.PriceFormat));
				
				xw.WriteStartElement("VAT");
				xw.WriteTag("Perc", vatper.ToString("F02"));
				xw.WriteTag("Abs", (valueAfterDiscounts*(vatper/100M)).ToString(iFunc.PriceFormat));
				xw.WriteEndElement();

				xw.WriteTag("FinalValue", (valueAfterDiscounts*(1M+vatper/100M)).ToString("F02"));
				xw.WriteEndElement();
				xw.WriteEndElement();
			}

			//</items>

			// <grandtotals>
			xw.WriteStartElement("VATAnalysis");
			// VATAnalysis lists one entry per rate in first-seen order, numbered from 1. totals
			// holds the sums of net, VAT and gross across all rates.
			i=1;
			decimal[] totals={0M,0M,0M};
			foreach(vatCollection vc in vatTotals)
			{
				xw.WriteTag("Num", i++);
				xw.WriteTag("Value", vc.val.ToString(iFunc.PriceFormat));
				totals[0]+=vc.val;
				xw.WriteStartElement("VAT");
				xw.WriteTag("Perc", vc.vatper.ToString("F02"));
				xw.WriteTag("Abs", vc.vatval.ToString(iFunc.PriceFormat));
				totals[1]+=vc.vatval;
				xw.WriteEndElement();
				xw.WriteTag("Total", vc.total.ToString(iFunc.PriceFormat));
				totals[2]+=vc.total;
			}
			xw.WriteEndElement();

			xw.WriteStartElement("GrandTotals");
			decimal netTotals;
			// Divides out only the global discount to show a pre-discount value. With net 85.5 and
			// a global discount of 5, this gives 90 and a discount of 4.5.
			netTotals=totals[0]/(1M-(OrdDiscountPercGlobal/100M));
			xw.WriteTag("Value", netTotals.ToString(iFunc.PriceFormat));
			xw.WriteTag("Discount", (netTotals-totals[0]).ToString(iFunc.DiscPercFormat));
			xw.WriteTag("ValueAfterDiscount", totals[0].ToString(iFunc.PriceFormat));
			xw.WriteTag("VAT", totals[1].ToString(iFunc.PriceFormat));
			xw.WriteTag("Total", totals[2].ToString(iFunc.PriceFormat));
			xw.WriteEndElement();
			// </grandtotals>

			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Close();

			// The XML writer must be closed before this point so that the template step reads a
			// complete file.
			iFlex flex=PrepareFlex();

			string procFile = String.Format("{0}ProcPrt.txt", Path.GetTempPath());
			
			// When ProcessFile returns false, nothing is printed and no signature is requested.
			if(flex.ProcessFile(iFunc.InvoiceFlex, tmpFile, procFile))
			{
				// The template output is read as Greek code page 1253.
				StreamReader final_read=new StreamReader(procFile, Encoding.GetEncoding(1253));
				string final_output=final_read.ReadToEnd();
				final_read.Close();

				// A signature is requested only when none is stored yet, so a reprint reuses the
				// stored one.
				if(signature.Length==0)
				{
					// do the EAFDSS thingie
					if(ord_doc!=(int)P_Type.Order && iFunc.Eafdss!=null && iFunc.Eafdss.Length!=0)
					{
						// The request runs synchronously on this worker thread. On success, both
						// the signature and the signed document text replace the previous values;
						// on failure, the signature becomes null.
						cISHOP1 sign=new cISHOP1(iFunc.Eafdss, null, 1, iFunc.Gzip, iFunc.TimeoutPeriod);
						sign.ResellerId = mf.ReselID;
						sign.ToDo = OrderHowTo.GetSignature;
						sign.AddSigString(final_output);
						sign.ExecuteSync();
						if(sign.SignError==0)
						{
							signature=sign.Signature;
							final_output=sign.SignedDoc;
						}
						else signature=null;
					}
					// Saves the new signature as an ORD_SIGNATURE property so that later prints
					// skip signing; a failed insert is ignored.
					if(signature!=null && signature.Length!=0)
					{
						try
						{
							SqlCeCommand sqlc=mf.Sql.OrderPropInsertCommand;
							SqlCeParameterCollection sqlcp=sqlc.Parameters;
							sqlcp["ORDERID"].Value=ordno;
							sqlcp["PNAME"].Value="ORD_SIGNATURE";
							sqlcp["PVALUE"].Value=signature;
							sqlc.ExecuteNonQuery();
						}
						catch
						{
						}
					}
				}
				// Only a failed signature request sets signature to null. In that case the warning
				// is shown and the document is not printed.
				if(signature==null)
					mf.BeginInvoke((ThreadStart)delegate { MessageBox.Show(EAFDSS_ERR, "ΠΡΟΣΟΧΗ", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1); });
				else
					DoPrint(mf, final_output);
			}
			flex=null;
			}
			catch (Exception ex)
			{
				mf.BeginInvoke((ThreadStart)delegate { MessageBox.Show(ex.Message); });
			}
			finally
			{
				if(xw!=null) xw.Close();
				// Runs on every path after the gate was taken, so a failed job does not block
				// later ones.
				IsNotPrinting.Set();
			}
		}

		/// <summary>
		/// Queues a receipt print for the given receipt row id and returns at once.
		/// </summary>
		public static void print_receipt(Form1 mf, int g11row)
		{
			state_data sd=new state_data(mf, g11row);
			ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(inner_print_receipt), sd);
		}
		/// <summary>
		/// Builds the receipt XML from MakeReceiptDataSet plus the customer's member record, runs
		/// the receipt template and prints. Both temp files are deleted in the finally block.
		/// </summary>
		private static void inner_print_receipt(object iState)
		{
			if(iState==null) return;
			state_data sd=iState as state_data;

			if(sd==null || sd.mf==null) return;

			Form1 mf=sd.mf;
			int sdId = sd.id;

			IsNotPrinting.WaitOne();
			InvoiceXmlWriter xw=null;
			string tmpFile=null, outputFile=null;
			try
			{
			// get this order's data

			DataSet ds=iFunc.MakeReceiptDataSet(null,sdId);
			// The member table is added after the data set arrives, and the code later reads it as
			// Tables[2]. It therefore relies on the data set holding the header table and the line
			// table first.
			ds.Tables.Add("ISHOP_MBR");
			SqlCeCommand rmbrcmd=new SqlCeCommand("SELECT * FROM ISHOP_MBR WHERE AGENTID=? AND LOGIN=?",iFunc.DB);
			// The first header row supplies AGENTID and G11ACC, which select the member record.
			DataRow mr=ds.Tables[0].Rows[0];
			rmbrcmd.Parameters.Add("AGENTID",SqlDbType.Int).Value=(int)mr["AGENTID"];
			rmbrcmd.Parameters.Add("LOGIN",SqlDbType.NVarChar).Value=(string)mr["G11ACC"];
			SqlCeDataAdapter mbradapter=new SqlCeDataAdapter(rmbrcmd);
			mbradapter.FillSchema(ds,System.Data.SchemaType.Source,"ISHOP_MBR");
			mbradapter.Fill(ds,"ISHOP_MBR");

			// GetTempFileName creates a unique empty file, which the XML writer then overwrites.
			tmpFile = Path.GetTempFileName();

			xw=new InvoiceXmlWriter(tmpFile,Encoding.UTF8);
			xw.Formatting=Formatting.Indented;
			xw.WriteStartDocument();
			xw.WriteStartElement("receipt");
			
			xw.WriteStartElement("receiptData");

			// Document type 11 is used as the receipt's type description.
			xw.WriteTag("inv_typ", iFunc.GetEntypDesc(11));
			xw.WriteTag("inv_num", (string)mr["G11RFN1"]);
			DateTime dt=((DateTime)mr["G11RFD"]);
			xw.WriteTag("date", dt.Date.ToShortDateString());
			xw.WriteTag("time", dt.TimeOfDay.ToString());
			
			xw.WriteStartElement("customer");

			DataRow cr=ds.Tables[2].Rows[0];
			xw.WriteTag("custCode", iFunc.Str(cr, "LOGIN"));
			xw.WriteTag("custName", iFunc.Str(cr, "COMPANY"));
			xw.WriteTag("custJob", iFunc.Str(cr, "JOB"));
			xw.WriteTag("custVAT", iFunc.Str(cr, "VATNO"));
			xw.WriteTag("custDOY", iFunc.Str(cr, "DOY"));
			
			xw.WriteStartElement("custAddress");
			
			xw.WriteTag("address", iFunc.Str(cr, "ADDR1"));
			string ln=iFunc.Str(cr, "ADDR2");
			if(ln.Length!=0)
				xw.WriteTag("address", ln);
			xw.WriteTag("city", iFunc.Str(cr, "CITY"));
			xw.WriteTag("zip", iFunc.Str(cr, "ZIP"));
			xw.WriteTag("country", iFunc.Str(cr, "COUNTRY"));
			ln=iFunc.Str(cr, "PHONE");
			if(ln.Length!=0)
				xw.WriteTag("phone",ln);
			ln=iFunc.Str(cr, "FAX");
			if(ln.Length!=0)
				xw.WriteTag("fax",ln);
			
			xw.WriteEndElement();
			
			xw.WriteEndElement();
			xw.WriteTag("reason", "ΕΝΑΝΤΙ ΛΟΓΑΡΙΑΣΜΟΥ");

			xw.WriteEndElement();	// </receiptData>
			//<items>
			int i=1;
			// One line per row in the second table, each with its amount added to sumpay; sumpay
			// is compared with the header total G11VAL afterwards.
			decimal sumpay=0M, amount;
			decimal Total=(decimal)mr["G11VAL"];
			foreach(DataRow r in ds.Tables[1].Rows)
			{
				xw.WriteStartElement("line");
				
				xw.WriteTag("Num", i++);
				xw.WriteTag("Desc", "ΕΠΙΤΑΓΗ");
				xw.WriteTag("Bank", iFunc.Str(r, "D32BANK"));
				xw.WriteTag("DraftNo", iFunc.Str(r, "D32DRAFTNR"));
				xw.WriteTag("DueDate", ((DateTime)r["D32DUE"]).ToShortDateString());
				amount=(decimal)r["D32AMOUNT"];
				xw.WriteTag("Amount", amount.ToString(iFunc.PriceFormat));

				sumpay+=amount;
				xw.WriteEndElement();
			}
			// Any part of the total not covered by the listed lines becomes a final cash line. For
			// example, a total of 500 with lines of 300 adds a line for 200. When the lines reach
			// or exceed the total, no extra line is written.
			if(Total>sumpay)
			{
				xw.WriteStartElement("line");
				
				xw.WriteTag("Num", i);
				xw.WriteTag("Desc", "ΜΕΤΡΗΤΑ");
				xw.WriteTag("Amount", (Total-sumpay));
				
				xw.WriteEndElement();
			}
			// Total is written through ToString without PriceFormat, unlike the per-line amounts.
			xw.WriteTag("Total", Total);
			xw.WriteEndElement();
			xw.WriteEndDocument();
			xw.Close();

			iFlex flex=PrepareFlex();

			outputFile=Path.GetTempFileName();

			if(flex.ProcessFile(iFunc.ReceiptFlex, tmpFile, outputFile))
			{
				StreamReader final_read=new StreamReader(outputFile, Encoding.GetEncoding(1253));
				string final_output=final_read.ReadToEnd();
				final_read.Close();

				DoPrint(mf, final_output);
			}
			flex=null;
			}
			catch (Exception ex)
			{
				mf.BeginInvoke((ThreadStart)delegate { MessageBox.Show(ex.Message); });
			}
			finally
			{
				if(xw!=null) xw.Close();
				// Both temp files are removed even when an exception was thrown, provided they had
				// already been created.
				if(outputFile!=null) File.Delete(outputFile);
				if(tmpFile!=null) File.Delete(tmpFile);
				IsNotPrinting.Set();
			}
		}

		/// <summary>
		/// Queues a report print; d1 and d2 are stored as the report's date range.
		/// </summary>
		public static void print_report(Form1 mf, int reportnum, DateTime d1, DateTime d2)
		{
			state_data sd=new state_data(mf, reportnum);
			sd.from=d1;
			sd.to=d2;
			ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(inner_print_report), sd);
		}
		/// <summary>
		/// Report 0 is the sales report and report 1 is the stock report. Any other number writes
		/// nothing and leaves the template name null.
		/// </summary>
		private static void inner_print_report(object iState)
		{
			if(iState==null) return;
			state_data sd=iState as state_data;

			if(sd==null || sd.mf==null) return;

			Form1 mf=sd.mf;
			string flexReport=null;

			// Takes the print gate before creating the first temp file.
			IsNotPrinting.WaitOne();
			string outputXml=Path.GetTempFileName();
			InvoiceXmlWriter xw=null;

			try
			{
				xw=new InvoiceXmlWriter(outputXml,Encoding.UTF8);
				xw.Formatting=Formatting.Indented;
				// Each report writer builds the whole XML document into xw; the finally block then
				// closes the writer before the template step reads the file.
				if(sd.id==0)
				{
					inner_print_sales_report(sd, xw);
					flexReport=iFunc.SalesReportFlex;
				}
				else if(sd.id==1)
				{
					inner_print_stock_report(sd, xw);
					flexReport=iFunc.StockReportFlex;
				}
			}
			catch (Exception ex)
			{
				mf.BeginInvoke((ThreadStart)delegate { MessageBox.Show(ex.Message); });
			}
			finally
			{
				if(xw!=null) xw.Close();
			}

			// The template step and printing run after the try block, so they also run after an
			// exception has been reported.
			iFlex flex=Printer.PrepareFlex();

			string finalXml=Path.GetTempFileName();

			if(flex.ProcessFile(flexReport, outputXml, finalXml))
			{
				StreamReader final_read=new StreamReader(finalXml, Encoding.GetEncoding(1253));
				string final_output=final_read.ReadToEnd();
				final_read.Close();

				DoPrint(mf, final_output);

				File.Delete(finalXml);
			}
			flex=null;

			File.Delete(outputXml);
			// Releases the gate for the next queued job.
			IsNotPrinting.Set();
		}

		/// <summary>
		/// Writes one salesline per order in the date range, including each order's series and
		/// number from ORDER_PROP, customer data from the member join, and stored totals.
		/// </summary>
		private static void inner_print_sales_report(state_data State, InvoiceXmlWriter xw)
		{
			DataSet ds1=new DataSet();
			DataSet ords=new DataSet();

			// Keeps documents with DOCID 2 or 7. The join to ORD_CANCELED_ORDERID combined with
			// "op.ORDERID IS NULL" drops orders that a cancellation points to.
			SqlCeCommand selcmd=new SqlCeCommand(
				"SELECT * FROM ORDER_MAIN om LEFT JOIN ISHOP_MBR im \r\n"+
				"				ON (im.AGENTID=om.AGENTID AND LOGIN=MBR_LOGIN) LEFT JOIN ORDER_PROP op \r\n"+
				"				ON (op.PNAME='ORD_CANCELED_ORDERID' AND CONVERT(INT,op.PVALUE)=om.ORDERID) \r\n"+
				"				WHERE (DOCID=2 OR DOCID=7) AND op.ORDERID IS NULL AND om.AGENTID=? \r\n"+
				"					AND LOGTIME BETWEEN ? AND ?"
				,iFunc.DB);
			SqlCeCommand ordpcmd=new SqlCeCommand("SELECT * FROM ORDER_PROP WHERE ORDERID=?", iFunc.DB);

			SqlCeParameterCollection p=selcmd.Parameters;
			p.Add("AGENTID", SqlDbType.Int).Value=State.mf.AgentID;
			p.Add("FROM", SqlDbType.DateTime).Value=State.from;
			// Adds 23:59:59 to the end date so that BETWEEN covers the whole of that day when "to"
			// holds a midnight date.
			p.Add("TO", SqlDbType.DateTime).Value=State.to+new TimeSpan(23,59,59);
			ordpcmd.Parameters.Add("ORDERID", SqlDbType.Int);

			SqlCeDataAdapter d1=new SqlCeDataAdapter(selcmd);
			SqlCeDataAdapter s1=null;


			d1.Fill(ds1);

			xw.WriteStartDocument();
			xw.WriteStartElement("salesreport");

			// Marks salesline, the element written once per order below, as the keyField for the
			// template step.
			xw.WriteStartElement("FlexInstructions");
			xw.WriteStartElement("FILine");
			xw.WriteAttributeString("keyField","salesline");
			xw.WriteEndElement();
			xw.WriteEndElement();

			xw.WriteStartElement("fixeddata");
			xw.WriteTag("warehouse", State.mf.Warehouse);
			xw.WriteTag("fromdate", State.from.ToShortDateString());
			xw.WriteTag("todate", State.to.ToShortDateString());
			xw.WriteEndElement();

			if(ds1.Tables.Count>0)
			{
				foreach(DataRow row in ds1.Tables[0].Rows)
				{
					xw.WriteStartElement("salesline");
					// DOCID 2 gets one abbreviation; every other DOCID the query returns (only 7)
					// gets the other.
					int docid=(int)row["DOCID"];
					if(docid==2)
						xw.WriteTag("abbrev", "ΤΔΑ");
					else
						xw.WriteTag("abbrev", "ΑΛΠ");
					xw.WriteStartElement("inv_num");
					// The property set is cleared and refilled for each order. series is written
					// only if ORD_ISSUESEQ exists, while number is always written and is empty
					// when ORD_ISSUENR is missing.
					ords.Clear();
					ordpcmd.Parameters["ORDERID"].Value=row["ORDERID"];
					s1=new SqlCeDataAdapter(ordpcmd);
					s1.Fill(ords);
					if(ords.Tables.Count>0)
					{
						DataView dv=ords.Tables[0].DefaultView;
						dv.RowFilter="PNAME='ORD_ISSUESEQ'";
						if(dv.Count>0)
							xw.WriteTag("series", (string)dv[0]["PVALUE"]);
						dv.RowFilter="PNAME='ORD_ISSUENR'";
						xw.WriteTag("number", dv.Count>0 ? (string)dv[0]["PVALUE"] : string.Empty);
					}
					s1.Dispose();
					s1=null;
					xw.WriteEndElement();
					xw.WriteTag("date", ((DateTime)row["LOGTIME"]).ToShortDateString());
					xw.WriteTag("time", ((DateTime)row["LOGTIME"]).TimeOfDay.ToString());
					xw.WriteStartElement("customer");

					xw.WriteTag("custCode", (string)row["MBR_LOGIN"]);
					xw.WriteTag("custName", iFunc.Str(row, "COMPANY"));
					xw.WriteTag("custJob", iFunc.Str(row, "JOB"));
					xw.WriteTag("custVAT", iFunc.Str(row, "VATNO"));
					xw.WriteTag("custDOY", iFunc.Str(row, "DOY"));
					
					xw.WriteStartElement("custAddress");

					xw.WriteTag("address", iFunc.Str(row, "ADDR1"));
					xw.WriteTag("address", iFunc.Str(row,"ADDR2"));
					xw.WriteTag("city", iFunc.Str(row,"CITY"));
					xw.WriteTag("zip", iFunc.Str(row, "ZIP"));
					xw.WriteTag("country", iFunc.Str(row, "COUNTRY"));
					xw.WriteTag("phone", iFunc.Str(row, "PHONE"));
					xw.WriteTag("fax", iFunc.Str(row, "FAX"));
					
					xw.WriteEndElement();
					xw.WriteEndElement();
					xw.WriteTag("ValueAfterDiscount", ((decimal)row["NETTOTAL"]).ToString(iFunc.PriceFormat));
					xw.WriteTag("VAT", ((decimal)row["VATTOTAL"]).ToString(iFunc.PriceFormat));
					xw.WriteTag("Total", ((decimal)row["GRANDTOTAL"]).ToString(iFunc.PriceFormat));

					xw.WriteEndElement();
				}
			}

			xw.WriteEndElement();
			xw.WriteEndDocument();
		}

		/// <summary>
		/// Writes one stockline per stock item of the current agent and warehouse, giving incoming
		/// and outgoing quantities in the date range and the current summed stock.
		/// </summary>
		private static void inner_print_stock_report(state_data State, InvoiceXmlWriter xw)
		{
			DataSet ds1=new DataSet();

			// A line counts as an import when DOCID is 3 or 4 and as an export when DOCID is 1, 2
			// or 7. Lines of cancelled orders are excluded, and only items with non-zero stock in
			// this warehouse are considered.
			string movesSql="SELECT CASE(DOCID) WHEN 3 THEN QUANTITY\r\n"+
				"				WHEN 4 THEN QUANTITY ELSE 0 END AS IMPORTS, CASE(DOCID) WHEN 1 THEN QUANTITY\r\n"+
				"				WHEN 2 THEN QUANTITY WHEN 7 THEN QUANTITY ELSE 0 END AS EXPORTS,* FROM ORDER_LINE ol\r\n"+
				"				LEFT JOIN ORDER_MAIN om ON (om.ORDERID=ol.ORDERID AND LOGTIME BETWEEN ? AND ?)\r\n"+
				"				LEFT JOIN ORDER_PROP op ON (PNAME='ORD_CANCELED_ORDERID'\r\n"+
				"				AND CONVERT(INT,PVALUE)=om.ORDERID) WHERE ((DOCID>=1 AND DOCID<=4) OR DOCID=7) AND\r\n"+
				"				op.ORDERID IS NULL AND ICODE IN (SELECT DISTINCT S81COD1 FROM ISHOP_S81 WHERE\r\n"+
				"				AGENTID=? AND S81WAREHOUSE=? AND S81QUA1<>0) AND AGENTID=?";

			// Stock per item is the sum of S81QUA1 across matching rows, with the item name taken
			// from ISHOP_ITEM.
			string stockSql="SELECT S81COD1,SUM(S81QUA1) SQUA,NAME FROM ISHOP_S81 s81\r\n"+
				"				LEFT JOIN ISHOP_ITEM it ON (it.AGENTID=s81.AGENTID AND CODE=S81COD1)\r\n"+
				"				WHERE s81.AGENTID=? AND S81WAREHOUSE=? \r\n"+
				"				GROUP BY s81.AGENTID,S81WAREHOUSE,S81COD1,NAME";

			SqlCeCommand selcmd=new SqlCeCommand(movesSql,iFunc.DB);
			SqlCeCommand selcmd2=new SqlCeCommand(stockSql,iFunc.DB);

			// The "?" markers are bound by position, so the parameters must be added in the order
			// FROM, TO, AGENTID, WAREHOUSE, AGENTID2. The second agent parameter gets its own name
			// because names in the collection must differ.
			SqlCeParameterCollection p=selcmd.Parameters;
			p.Add("FROM", SqlDbType.DateTime).Value=State.from;
			p.Add("TO", SqlDbType.DateTime).Value=State.to+new TimeSpan(23,59,59);
			p.Add(new SqlCeParameter("AGENTID", State.mf.AgentID));
			p.Add(new SqlCeParameter("WAREHOUSE", State.mf.WarehouseID));
			p.Add(new SqlCeParameter("AGENTID2", State.mf.AgentID));

			SqlCeParameterCollection p2=selcmd2.Parameters;
			p2.Add(new SqlCeParameter("AGENTID", State.mf.AgentID));
			p2.Add(new SqlCeParameter("WAREHOUSE", State.mf.WarehouseID));

			SqlCeDataAdapter d1=new SqlCeDataAdapter(selcmd);
			SqlCeDataAdapter d2=new SqlCeDataAdapter(selcmd2);


			// The two queries fill separate tables named T1 and T2; the loop below needs both.
			d1.Fill(ds1,"T1");
			d2.Fill(ds1,"T2");

			xw.WriteStartDocument();
			xw.WriteStartElement("salesreport");

			xw.WriteStartElement("FlexInstructions");
			xw.WriteStartElement("FILine");
			xw.WriteAttributeString("keyField","stockline");
			xw.WriteEndElement();
			xw.WriteEndElement();

			xw.WriteStartElement("fixeddata");
			xw.WriteTag("warehouse", State.mf.Warehouse);
			xw.WriteTag("fromdate", State.from.ToShortDateString());
			xw.WriteTag("todate", State.to.ToShortDateString());
			xw.WriteEndElement();

			string procCode=null;
			string atab="";
			decimal []stockTotals=new decimal[3];
			DataTable ds2Tab=null,ds1Tab=null;
			DataView ds1View = null;

			// tab1 : items from orders
			// tab2 : item info

			if(ds1.Tables.Count==2)
			{
				// Iterates over the stock rows, so an item with stock but no movements still gets
				// a line with zero imports and exports.
				ds2Tab=ds1.Tables[1];
				ds1Tab=ds1.Tables[0];
				ds1View=ds1Tab.DefaultView;

				foreach(DataRow row in ds2Tab.Rows)
				{
					procCode=(string)row["S81COD1"];
					// Quotes in the code are doubled for the filter string; for example, O'K
					// becomes 'O''K'.
					ds1View.RowFilter=string.Format("ICODE='{0}'",procCode.Replace("'","''"));
					xw.WriteStartElement("stockline");
					xw.WriteTag("code", procCode);
					xw.WriteTag("desc", iFunc.Str(row, "NAME"));

					// Totals are reset for each item. The stock value comes from the grouped query
					// and not from the movements, and values that cannot be converted are left at
					// 0.
					stockTotals[0]=stockTotals[1]=stockTotals[2]=0M;
					try{stockTotals[2]=Convert.ToDecimal(row["SQUA"]);}catch{}
					if(ds1View.Count>0)
					{
						foreach(DataRowView drv in ds1View)
						{
							try{stockTotals[0]+=Convert.ToDecimal(drv["IMPORTS"]);}catch{}
							try{stockTotals[1]+=Convert.ToDecimal(drv["EXPORTS"]);}catch{}
						}
					}

					xw.WriteTag("imports", stockTotals[0]);
					xw.WriteTag("exports", stockTotals[1]);
					xw.WriteTag("stock", stockTotals[2]);

					xw.WriteEndElement();
				}
			}

			xw.WriteEndElement();
			xw.WriteEndDocument();
		}

	}
}
