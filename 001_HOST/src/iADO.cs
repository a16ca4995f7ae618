/*
 * Holds one server query's result as a list of field descriptors and a list of records, each
 * record a string array indexed like the fields, plus status, message and server time set through
 * the internal fields. Rows can be read one at a time as iRecord objects keyed by upper-cased
 * field name, or turned into a DataSet with one typed table, whole or as a chunk-sized slice. The
 * chunk size belongs to the owning ServerQueryClient, so SetChunk and DataSetPart both go through
 * that owner. UIForm is a separate progress dialog driven by its caller.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Windows.Forms;

namespace com.bratanix
{
	public enum OrderHowTo { TestOnly, Available, Backorder, AllOrNothing,
				 CancelOrder, Invoicing, Receipt, GetSignature, GetGLKartela,
				 GetStockKartela, Transactions, Visit, Plan };

	public class iQuery
	{
		internal bool succeeded;
		internal bool parsed;
		internal string mesg;
		internal int estimRecords;
		internal int pages;
		internal ArrayList fields;
		internal ArrayList records;
		internal DateTime srvtime;
		internal ServerQueryClient queryowner;

		public iQuery(ServerQueryClient owner)
		{
			succeeded=true;
			parsed=true;
			estimRecords=0;
			fields=new ArrayList();
			records=new ArrayList();
			srvtime=new DateTime();
			queryowner=owner;
		}

		public void SetChunk(int count)
		{
			// Zero or negative counts are ignored, so the owner keeps its current chunk size.
			if(count>0)
				queryowner.SetChunk(count);
		}

		public int nPages { get { return pages; } }

		/* Succeeded */
		public bool Succeeded { get { return succeeded; } }
		public bool Ret { get { return succeeded; } }
		public string Mesg { get { return mesg; } }
		public DateTime ServerTime { get { return srvtime; } }

		/* Parsed */
		public bool Parsed { get { return parsed; } }
		public int nFields { get { return fields.Count; } }
		public int nRecords { get { return records.Count; } }
		public int EstimRecords { get { return estimRecords; } }

		public iFieldInfo GetField(int fieldNo)
		{
			return (iFieldInfo)fields[fieldNo];
		}

		/// <summary>
		/// Pairs each field's upper-cased name with the string at the same index of the record
		/// array, so every record array needs at least as many entries as there are fields.
		/// </summary>
		public iRecord GetRecord(int recordNo)
		{
			int i;
			int nf = fields.Count;
			iRecord ret=new iRecord();

			for (i = 0; i < nf; i++)
				ret.Add(GetField(i).name.ToUpper(), ((String[])records[recordNo])[i]);

			return ret;
		}

		public iRecord this[int recordNo] { get { return GetRecord(recordNo); } }

		private static Type typDateTime=Type.GetType("System.DateTime");
		private static Type typInt32=Type.GetType("System.Int32");
		private static Type typDecimal=Type.GetType("System.Decimal");
		private static Type typString=Type.GetType("System.String");
		private static readonly IFormatProvider cf=new
			CultureInfo("",true);
		/// <summary>
		/// Read once, when the class is first used; N columns swap '.' for this separator so that
		/// Convert.ToDecimal, which parses with the current culture, accepts numbers written with a
		/// dot.
		/// </summary>
		private static string nds=NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
		private static readonly DateTime DTZero=new DateTime(1900,1,1);

		public DataSet DataSet
		{
			get
			{
				return GetDataSetFromTo(0,-1);
			}
		}
		public DataSet DataSetPart(int part)
		{
			return DataSetPart(part,null);
		}

		public DataSet DataSetPart(int part,DataSet lds)
		{
			// Selects rows from part*CHUNK up to but not including (part+1)*CHUNK; with CHUNK 100,
			// part 2 gives rows 200 to 299, and the end is clamped to the record count.
			DataSet d=GetDataSetFromTo( part*queryowner.CHUNK, (part+1)*queryowner.CHUNK );
			// With a layout DataSet, extra tables are dropped and each column whose name is
			// missing from the matching layout table is removed, walking backwards so that
			// removals don't shift columns still to be checked.
			if(lds!=null)
			{
				while(d.Tables.Count > lds.Tables.Count)
					d.Tables.RemoveAt(d.Tables.Count-1);
				for(int i=0;i<lds.Tables.Count;i++)
				{
					DataTable lt=lds.Tables[i];
					DataTable ct=d.Tables[i];
					for(int j=ct.Columns.Count-1; j>=0; j--)
					{
						if(lt.Columns.IndexOf(ct.Columns[j].ColumnName)<0)
							ct.Columns.RemoveAt(j);
					}
				}
			}
			return d;
		}

		private DataSet GetDataSetFromTo(int start,int end)
		{
			int i,j,nf,nr;
			DataSet ds=new DataSet();
			DataTable dt=ds.Tables.Add("Table");
			nf=this.fields.Count;
			for(i=0;i<nf;i++)
			{
				iFieldInfo fi=this.GetField(i);
				Type t;

				switch(fi.MetaType)
				{
					case "D": t=typDateTime; break;
					case "I": t=typInt32; break;
					case "R": t=typInt32; break;
					case "N": t=typDecimal; break;
					case "T":
						if(fi.type=="time")
							t=typInt32;
						else
							t=typDateTime;
						break;
					default: t=typString; break;
				}
				DataColumn dc;
				dc=dt.Columns.Add(fi.name.ToUpper(),t);
				// Columns reject nulls, which is why every typed conversion below falls back to
				// DTZero or zero instead of leaving a value empty.
				dc.AllowDBNull=false;

			}
			object[] os=new object[nf];
			nr=this.records.Count;
			// A start past the end becomes the record count, so no rows are added, and a negative
			// end or one past the last record also becomes the record count; End -1 therefore
			// means all rows, and with no records the loop never runs.
			if(start<0)
				start=0;
			else if(start>=nr && nr>0)
				start=nr;
			if(end>nr || end<0)
				end=nr;

			for(i=start;i<end;i++)
			{
				string[] rec = (string[])this.records[i];
				for(j=0;j<nf;j++)
				{
					string ft=this.GetField(j).MetaType;
					string s;
					// For typed kinds, a missing array entry reads as an empty string, which then
					// parses to the fallback value; other kinds ignore s and copy rec[j] as it is.
					switch(ft)
					{
						case "D":
						case "I":
						case "R":
						case "N":
						case "T":
							try
							{
								s=rec[j]; break;
							}
							catch
							{ s=string.Empty; break; }
						default: s=string.Empty; break;
					}
					switch(ft)
					{
						case "D":
						{
							DateTime d;
							try
							{
								// The format is chosen by length, longest first (19, 14, 10, then
								// 8 characters); ParseExact needs an exact match, so text longer
								// than the chosen pattern ends up as DTZero, as does anything
								// under 8 characters.
								if(s.Length>=19)
									d=DateTime.ParseExact(s,"yyyy-MM-dd HH:mm:ss",cf);
								else
								if(s.Length>=14)
									d=DateTime.ParseExact(s,"yyyyMMddHHmmss",cf);
								else
								if(s.Length>=10)
									d=DateTime.ParseExact(s,"yyyy-MM-dd",cf);
								else
								if(s.Length>=8)
									d=DateTime.ParseExact(s,"yyyyMMdd",cf);
								else
									d=DTZero;
							}
							catch
							{ d=DTZero; }
							os[j]=d;
							break;
						}
						case "N":
						{
							decimal d;
							try
							{
								d=Convert.ToDecimal(s.Replace(".",nds));
								os[j]=d;
							}
							catch
							{	
								os[j]=new decimal(0);
							}
							break;
						}
						case "T":
						{
							// Reads fixed positions hh:mm:ss into one integer
							// hours*10000+minutes*100+seconds, so 08:05:30 becomes 80530; short or
							// non-numeric text gives 0.
							if(GetField(j).type=="time")
							{
								int d;
								try
								{
									d =	Convert.ToInt32(s.Substring(0,2))*10000 +
										Convert.ToInt32(s.Substring(3,2))*100 +
										Convert.ToInt32(s.Substring(6,2));
									os[j]=d;
								}
								catch
								{
									os[j]=0;
								}
							}
							else
							{
								DateTime d; 
								try
								{
									if(s.Length>=19)
										d=DateTime.ParseExact(s,"yyyy-MM-dd HH:mm:ss",cf);
									else
									if(s.Length>=14)
										d=DateTime.ParseExact(s,"yyyyMMddHHmmss",cf);
									else
									if(s.Length>=10)
										d=DateTime.ParseExact(s,"yyyy-MM-dd",cf);
									else
									if(s.Length>=8)
										d=DateTime.ParseExact(s,"yyyyMMdd",cf);
									else
										d=DTZero;
								}
								catch
								{ d=DTZero; }
								os[j]=d;
							}
							break;
						}
						case "I":
						case "R":
						{
							int d;
							try
							{
								d=Convert.ToInt32(s);
								os[j]=d; break;
							}
							catch
							{
								os[j]=0;
							}
							break;
						}
						default:
							os[j]=rec[j];
							break;
					}
				}
				// Add the record
				dt.Rows.Add(os);
			}
			return ds;
		}
	}

	/// <summary>
	/// Progress dialog laid out with fixed coordinates; label1, both progress bars and button1 are
	/// public so the caller sets the status text, advances the bars and attaches the Cancel
	/// handling.
	/// </summary>
	public class UIForm:Form
	{
		public Label label1;
		private Label label2;
		public ProgressBar probar1;
		private Label label3;
		public ProgressBar probar2;
		private Label label4;
		public Button button1;
		public UIForm()
		{
			this.label1=new Label();
			this.label1.Bounds=new System.Drawing.Rectangle(10,10,180,15);
			this.Controls.Add(this.label1);

			this.label2=new Label();
			this.label2.Text="Query Progress";
			this.label2.Bounds=new System.Drawing.Rectangle(10,50,180,15);
			this.Controls.Add(this.label2);
			this.probar1=new ProgressBar();
			this.probar1.Location=new System.Drawing.Point(10,70);
			this.Controls.Add(this.probar1);

			this.label3=new Label();
			this.label3.Text="Overall Progress";
			this.label3.Bounds=new System.Drawing.Rectangle(10,100,180,15);
			this.Controls.Add(this.label3);
			this.probar2=new ProgressBar();
			this.probar2.Location=new System.Drawing.Point(10,120);
			this.Controls.Add(this.probar2);

			this.label4=new Label();
			this.label4.Bounds=new System.Drawing.Rectangle(10,160,180,15);
			this.label4.Text="Press CANCEL to stop.";
			this.Controls.Add(this.label4);

			this.button1=new Button();
			this.button1.Text="Cancel";
			this.button1.Location=new System.Drawing.Point(10,180);
			this.Controls.Add(this.button1);

			this.Text="Database Sync.";
		}
	}	
}
