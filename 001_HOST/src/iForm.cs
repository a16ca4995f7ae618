/*
 * Sends an HTTP POST built from name/value pairs, as a multipart body when files were added, then
 * returns the response as text or, when OutputFile is set, writes the body to that file and
 * returns "OK". Callers construct it, optionally add files and set Codepage, UseCompression and
 * OutputFile, then call Execute. Execute creates the encoding and request that prepare_query,
 * post_vars_only and post_complex rely on, so those helpers only work inside it. Any failure
 * returns null, with the reason in message.
 */
using System;
using System.Threading;
using System.Collections.Specialized;
using System.IO;
using System.Text;
using System.Net;

namespace com.bratanix
{
	public class iFormSend
	{
		/// <summary>
		/// Codepage used to encode form text and to read a text response; 0 selects UTF-8.
		/// </summary>
		private int cp;
		private String url;
		private NameValueCollection vars;
		private NameValueCollection files;
		private HttpWebRequest webrq;
		private Encoding enc1;

		public String message;
		public String OutputFile;

		/// <summary>
		/// Gzip is requested only when OutputFile is set; Execute then overwrites this flag from
		/// the response's Content-Encoding to decide whether to decompress the file.
		/// </summary>
		protected bool useGzip;

		public iFormSend(String xurl,
				NameValueCollection nvc)
		{
			cp = 0;
			url = String.Copy(xurl);
			vars = (nvc==null?new NameValueCollection():nvc);
			files = new NameValueCollection();
		}

		#region Public Properties

		public Boolean UseCompression
		{
			get { return useGzip; }
			set { useGzip = value; }
		}

		public int Codepage
		{
			get { return cp; }
			set { cp = value; }
		}

		public void AddFile(String key,String val) { files.Add(key,val); }

		#endregion


		private byte[] prepare_query()
		{
			// Starts with the fixed pair NULL=0 so that each later pair can be prefixed with '&';
			// each string is encoded as UTF-16, then converted to the chosen codepage, and only
			// the value bytes pass through IncaGlobal.URL_Encode.
			System.Collections.ArrayList vals=new System.Collections.ArrayList();
			Encoding unicode=Encoding.Unicode;
			byte[] rr;
			byte[] rr2;
			byte[] rr4;
			string s="NULL=0";
			rr=unicode.GetBytes(s);
			rr2=Encoding.Convert(unicode,enc1,rr);
			vals.AddRange(rr2);
			foreach(String key in vars.Keys)
			{
				s="&" + key + "=";
				rr=unicode.GetBytes(s);
				rr2=Encoding.Convert(unicode,enc1,rr);
				vals.AddRange(rr2);
				rr=unicode.GetBytes(vars.Get(key));
				rr2=Encoding.Convert(unicode,enc1,rr);
				vals.AddRange(IncaGlobal.URL_Encode(rr2));
			}
			rr4=new byte[vals.Count];
			vals.CopyTo(rr4);
			return rr4;
		}

		private bool post_vars_only()
		{
			Stream rqStream=null;
			System.Exception failure=null;

			byte[] rr=prepare_query();
			webrq.Method="POST";
			webrq.ContentType="application/x-www-form-urlencoded";
			// Without an output file the response is read as text, which is never decompressed, so
			// compression is switched off rather than requested.
			if(useGzip)
			{
				if(OutputFile!=null)
					webrq.Headers.Add("Accept-Encoding","gzip");
				else
					useGzip=false;
			}
			webrq.ContentLength=rr.Length;
			// Ten seconds covers opening the request stream; the timeout is raised to thirty
			// seconds before Execute waits for the response.
			webrq.Timeout=10000;
			try
			{
				rqStream=webrq.GetRequestStream();
			}
			catch(System.Exception e)
			{failure=e;}
			if(failure!=null)
			{
				message="Connection failed: " + failure.Message;
				return false;
			}
			try
			{
				rqStream.Write(rr, 0, rr.Length);
				rqStream.Close();
			}
			catch(System.Exception e)
			{failure=e;}
			if(failure!=null)
			{
				message="Could not send data: " + failure.Message;
				rqStream.Close();
				return false;
			}
			webrq.Timeout=30000;
			return true;
		}

		private bool post_complex()
		{
			long i_size = 0;
			StringBuilder sb=new StringBuilder();
			System.Collections.ArrayList flist=new System.Collections.ArrayList();
			string bndr="----------" + DateTime.Now.Ticks.ToString("x");

			webrq.Method="POST";
			webrq.ContentType =
				"multipart/form-data; boundary="+bndr;
			if(useGzip)
			{
				if(OutputFile!=null)
					webrq.Headers.Add("Accept-Encoding","gzip");
				else
					useGzip=false;
			}
		
			// get the variables
			string s;
			if(vars != null)
			{
				foreach( string k in vars.Keys )
				{
					s=k;
					sb.Append("--" + bndr + "\n");
					sb.Append("Content-Disposition: form-data; name=\"" + s + "\"\n\n");
					sb.Append(vars.Get(s) + "\n");
				}
			}
			s=sb.ToString();
			byte[] hdr = enc1.GetBytes( s );
			i_size = hdr.Length;
			sb.Length=0;
		
			FileStream file;
			string fn;
			// The first pass opens every file and adds its length and part header to the total,
			// because ContentLength must be known before the request stream opens; the extra
			// newline counted per file matches the one written after each file body. If a file
			// fails to open, those already opened are closed.
			foreach( string k in files.Keys )
			{
				s=k;
				fn=files.Get(s);
				try
				{
					file = new FileStream(fn, FileMode.Open, FileAccess.Read);	
				}
				catch(Exception e)
				{
					foreach(FileStream f in flist) f.Close();
					message=e.Message;
					return false;
				}
				flist.Add(file);
				i_size+=file.Length;

				sb.Append("--" + bndr + "\n");
				sb.Append("Content-Disposition: form-data; name=\"" + s + "\"; ");
				sb.Append("filename=\"");
				sb.Append(fn);
				sb.Append("\"\n");
				sb.Append("Content-Type: application/octet-stream\n\n");
				sb.Append("\n");
			}
			s=sb.ToString();
			byte[] fh = enc1.GetBytes( s );
			i_size+=fh.Length;
			byte[] tr = enc1.GetBytes( "--" + bndr + "--\n");
			i_size+=tr.Length;

			webrq.ContentLength = i_size;

			Stream rqStream;
			try
			{
				rqStream = webrq.GetRequestStream();
			}
			catch(System.Exception e)
			{
				foreach(FileStream f in flist) f.Close();
				message="Connection failed: " + e.Message;
				return false;
			}

			// Write the data
			rqStream.Write(hdr,0,hdr.Length);

			// Write form files
			Byte[] buffer = new Byte[4096];
			int i = 0;
			int j = 0;
			// The second pass rebuilds the same headers and matches each key to its stream by
			// position in flist, which relies on files.Keys returning the same order as in the
			// first pass.
			foreach( string k in files.Keys )
			{
				s=k;
				file=(FileStream)flist[j++];
				fn=files.Get(s);
				sb.Length=0;
				sb.Append("--" + bndr + "\n");
				sb.Append("Content-Disposition: form-data; name=\"" + s + "\"; ");
				sb.Append("filename=\"");
				sb.Append(fn);
				sb.Append("\"\n");
				sb.Append("Content-Type: application/octet-stream\n\n");
				s=sb.ToString();
				hdr = enc1.GetBytes( s );
				rqStream.Write(hdr,0,hdr.Length);
				while((i = file.Read(buffer,0,buffer.Length)) != 0)
					rqStream.Write(buffer,0,i);

				// Clean up 
				file.Close();
				s="\n";
				hdr = enc1.GetBytes( s );
				rqStream.Write(hdr,0,hdr.Length);
			}	

			rqStream.Write(tr,0,tr.Length);
			rqStream.Close();

			return true;
		}

		public String Execute()
		{
			String res = null;
			bool ok;
			message=string.Empty;
			Uri uri=new Uri(url);

			// An unknown codepage ends the call with the exception text in message.
			if(cp==0)
				this.enc1=Encoding.UTF8;
			else
			{
				try
				{
					this.enc1=Encoding.GetEncoding(cp);
				}
				catch(System.Exception re)
				{
					message=re.Message;
					return null;
				}
			}
			try
			{
				webrq = (HttpWebRequest)WebRequest.Create(uri);
			}
			catch(System.Exception re)
			{
				message=re.Message;
				return null;
			}
			if(files.Count==0)
				ok=post_vars_only();
			else
				ok=post_complex();
			if(!ok)
				return null;

			// read the result
			Stream rsStream=null;
			WebResponse webrs=null;
			StreamReader reader=null;
			FileStream output=null;
			String encoding=null;
			try
			{
				webrs = webrq.GetResponse();
				encoding=((HttpWebResponse)webrs).ContentEncoding;
				// The reply's own Content-Encoding, compared case-insensitively, decides
				// decompression, so a plain reply leaves the file untouched even when gzip was
				// requested.
				useGzip=(0==string.Compare("gzip",encoding,true));
				rsStream = webrs.GetResponseStream();
				if(OutputFile!=null)
				{
					// Copy to file
					byte[] buffer=new byte[32768];
					// Body bytes are copied unchanged, so a gzip reply is saved compressed and
					// unpacked below once the response is closed.
					output = new FileStream(OutputFile,FileMode.Create, FileAccess.ReadWrite);    
					int len;
					do
					{
						len=rsStream.Read(buffer,0,buffer.Length);
						if(len>0)
							output.Write(buffer,0,len);
					}while(len>0);
					output.Close();
					output=null;
					res="OK";
				}
				else
				{
					reader = new StreamReader(rsStream,this.enc1);
					res = reader.ReadToEnd();
					reader.Close();
					reader=null;
				}
				rsStream.Close();
				rsStream=null;
				webrs.Close();
				webrs=null;
				if(useGzip && OutputFile!= null)
				{
					// Decompress... the triple shuffle :(
					byte[] buffer=new byte[8192];
					// Unpacks into a temporary file that then replaces OutputFile; if gzopen gives
					// a null handle, the temporary file is deleted and the received file is kept.
					string otmp=IncaGlobal.GetTempFileName("tmp");
					bool decompressed=false;
					FileStream output2 = new FileStream(otmp,FileMode.Create, FileAccess.ReadWrite);
					IntPtr gz0=ZlibNative.gzopen(Encoding.ASCII.GetBytes(OutputFile),Encoding.ASCII.GetBytes("rb"));
					if(gz0!=IntPtr.Zero)
					{
						int len;
						do
						{
							len=ZlibNative.gzread(gz0,buffer,buffer.Length);
							if(len>0)
								output2.Write(buffer,0,len);
						}while(len>0);
						ZlibNative.gzclose(gz0);
						decompressed=true;
					}
					output2.Close();
					if(decompressed)
					{
						File.Delete(OutputFile);
						File.Move(otmp, OutputFile);
					}
					else
						File.Delete(otmp);
				}
			}
			catch(System.Exception e)
			{
				// Any failure while reading or decompressing returns null and closes whatever is
				// still open; objects closed on the normal path were set to null so they are not
				// closed twice here.
				message=e.Message;
				res=null;
				if(output!=null)	output.Close();
				if(reader!=null)	reader.Close();
				if(rsStream!=null)	rsStream.Close();
				if(webrs!=null)		webrs.Close();
			}
			return res;
		}
	}
}
