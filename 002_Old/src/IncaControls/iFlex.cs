/*
 * Generates a fixed-width, paginated text report from two XML documents: a layout document whose
 * reportheader, header, line, footer and reportfooter elements hold template text (fixedlines) and
 * field placements (spec), and a data document supplying the values and optional FlexInstructions.
 * ProcessStream walks the sections in order, parsing each spec into an iSpec, locating data with
 * FilterElements and writing values into the template lines with ReplaceVar. The line section
 * repeats page by page while data rows remain, with footer and header between pages and footers
 * padding output to a multiple of 66 lines; the accumulators array keeps running totals shown by
 * ##ACCn fields. Output is buffered in memory, then rewritten through ReplaceCodes, which swaps
 * @nnn sequences for strings loaded via CodesFile, into the output file in code page 1253.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace com.bratanix.IncaControls
{
	/// <summary>
	/// Summary description for iFlex.
	/// </summary>
	public class iFlex:Component
	{
		/// <summary>
		/// Placement of one value in the template lines; row and col are zero-based after parsing,
		/// width is the character span, and field holds a data path, a ##ACCn accumulator name or
		/// the literal text itself.
		/// </summary>
		struct iSpec
		{
			public string field;
			public int accIdx;		
			public int row;
			public int col;
			public int width;
			public int offset;
			public int mask;
			public int dec;
			public int idx;
			public int Case;
			public bool num;
			public bool literal;
			/// <summary>
			/// Unknown child tags are ignored; numeric tags that fail to parse as an unsigned
			/// integer, negatives included, store 0, so a MASK of "x" becomes 0 and later prints
			/// blanks. Defaults are col 1, mask 1 and zero for the rest.
			/// </summary>
			public iSpec(XmlNode specnode)
			{
				field = string.Empty;
				col=1;
				accIdx = row = width = offset = dec = Case = idx=0;
				num = literal = false;
				mask = 1;
				foreach (XmlNode xn in specnode.ChildNodes)
				{
					string tag = xn.Name.ToUpper();
					string vs = null;
					int vu = 0;
					switch (tag)
					{
						case "CASE":
						case "FIELD":
						case "ROW":
						case "COL":
						case "WIDTH":
						case "OFFSET":
						case "MASK":
						case "DEC":
						case "NUM":
						case "LIT":
                        case "IDX":
                        case "ACCIDX":
                            vs = xn.InnerText;
							if (tag != "FIELD" && tag != "NUM" && tag != "LIT")
							{
								try
								{
									vu = (int)Convert.ToUInt32(vs);
                                    // ROW and COL are written 1-based in the layout: ROW 3 becomes
                                    // index 2, while 0 stays 0.
                                    if (tag == "ROW" || tag == "COL")
                                        if (vu > 0)
                                            vu--;
                                }
								catch
								{}
							}
							else
                                if (tag == "NUM" || tag == "LIT")
                                {
                                    // NUM and LIT accept true/false text or an unsigned number
                                    // where any nonzero value means true; anything else leaves the
                                    // flag false.
                                    bool b = false;
                                    try
                                    {
                                        b = Convert.ToBoolean(vs);
                                    }
                                    catch
                                    {
                                        try
                                        {
                                            b = Convert.ToBoolean(Convert.ToUInt32(vs));
                                        }
                                        catch { }
                                    }
                                    if (tag == "NUM")
                                        num = b;
                                    else
                                        literal = b;
                                }
                            break;
					}
					switch (tag)
					{
						case "CASE":
							Case = vu;
							break;
						case "FIELD":
							field = vs;
							break;
                        case "ROW":
							row = vu;
							break;
						case "COL":
							col = vu;
							break;
						case "WIDTH":
							width = vu;
							break;
						case "OFFSET":
							offset = vu;
							break;
						case "MASK":
							mask = vu;
							break;
						case "DEC":
							dec = vu;
							break;
                        case "IDX":
                            idx = vu;
                            break;
                        case "ACCIDX":
                            accIdx = vu;
                            break;
					}
				}
				// A literal prints its own field text, so without a WIDTH its span is that text's
				// length, and an occurrence index is cleared.
				if (literal)
                {
                    if (width == 0)
                        width = field.Length;
                    if (idx != 0)
                        idx = 0;
                }
			}
		}

		/// <summary>
		/// Sequence number taken from the shared static counter under a lock on the type.
		/// </summary>
		public readonly int InstanceID;
		private static int NextInstanceID;
		/// <summary>
		/// Incremented by the constructor and decremented by the finalizer, so it counts instances
		/// not yet finalized.
		/// </summary>
		private static long ClassInstanceCount;

		/// <summary>
		/// Thirty running totals, numbered 1 to 30 in ##ACCn and ACCIDX, allocated per
		/// ProcessStream call and released at its end.
		/// </summary>
		private decimal[] accumulators;

		/// <summary>
		/// Captured at construction; ReplaceDecimalSign uses the pair to turn invariant-format
		/// numbers into ones the current culture parses.
		/// </summary>
		private readonly string localDecimalSep = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
		private readonly string invariantDecimalSep = CultureInfo.InvariantCulture.NumberFormat.NumberDecimalSeparator;

		public iFlex()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			lock (typeof(iFlex))
			{
				InstanceID = NextInstanceID++;
				ClassInstanceCount++;
			}
		}

		~iFlex()
		{
			lock (typeof(iFlex))
			{
				ClassInstanceCount--;
			}
		}

		public static long InstanceCount {get { return ClassInstanceCount;}}

		/// <summary>
		/// Maps a code number to its replacement string; stays null until CodesFile is set.
		/// </summary>
		Hashtable EscTable;
		string FCodesFile;

		/// <summary>
		/// Each code element needs an integer x attribute and a b attribute of decimal byte values
		/// separated by whitespace, each becoming one char, so b="65 66" gives "AB". The first
		/// entry for a key wins, and an entry that fails to parse, including one with an empty
		/// piece from two adjacent separators, is skipped silently.
		/// </summary>
		void LoadCodes(string escfile)
		{
			// load the .escfile
			if (EscTable == null)
				EscTable = new Hashtable();
			// Clearing first means a new file replaces the old table instead of merging; a null
			// path leaves it empty.
			EscTable.Clear();
			if (escfile == null)
				return;
			char[] sep = " \t\r\n".ToCharArray();
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.XmlResolver = null;
				doc.Load(escfile);
				XmlNodeList codes = doc.GetElementsByTagName("code");
				foreach(XmlNode xn in codes)
				{
					XmlNode xn1 = xn.Attributes["x"];
					XmlNode xn2 = xn.Attributes["b"];
					try
					{
						int x = Convert.ToInt32(xn1.Value);
						if (!EscTable.ContainsKey(x))
						{
							string[] s = xn2.Value.Split(sep);
							StringBuilder sb = new StringBuilder();
							foreach(string q in s)
								sb.Append(Convert.ToChar(Convert.ToByte(q)));
							EscTable.Add(x, sb.ToString());
						}
					}
					catch(Exception)
					{}
				}
			}
			catch (Exception)
			{}
		}

		public string CodesFile
		{
			get{ return FCodesFile; }
			set
			{
				// Loaded before the name is stored; a missing or invalid file just yields an empty
				// table.
				LoadCodes(value);
				FCodesFile = value;
			}
		}

		/// <summary>
		/// First has the flex file name and then it calls ProcessStream
		/// </summary>
		/// <param name="flex">Flex file name. It must be a valid XML file</param>
		/// <param name="datafile">Data file. A file containing a list of Xml data</param>
		/// <param name="outputfile">Output file name</param>
		/// <returns>true if no errors</returns>
		public bool ProcessFile(string flex,string datafile,string outputfile)
		{
			bool rc = false;
			if (flex == null || flex == string.Empty)
				return false;
			// A failure to open the layout file, or any exception escaping ProcessStream, returns
			// false.
			try
			{
				using (FileStream fin = new FileStream(flex, FileMode.Open, FileAccess.Read))
				{
					rc = ProcessStream(fin,datafile,outputfile);
				}
			}
			catch
			{ }
			return rc;
		}

		/// <summary>
		/// Reads a Xml flex stream and processes it line by line (html like tags)
		/// using the data (w3 domestic dtd) in the data file (theoritically the datafile is 
		/// also an Xml domestic w3 document)
		/// This function returns true if succeeded, else returns false.
		/// </summary>
		/// <param name="flexstream">Flex file name. It must be a valid XML file</param>
		/// <param name="datafile">Data file. A file containing a list of Xml data</param>
		/// <param name="outputfile">Output file name</param>
		/// <returns>true if no errors</returns>
		public bool ProcessStream(Stream flexstream,string datafile,string outputfile)
		{
			// All three inputs are required; nothing is written when any is missing.
			if (flexstream==null || datafile==null || outputfile == null || datafile==string.Empty || outputfile==string.Empty)
				return false;
			Cursor oldCursor = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;
			bool rc=false;
			// These are loop and count variables reused across sections; i also receives the
			// chosen case number during section selection below.
			int j,g,h,i;
			// max comes from the line element's max attribute as data rows per page, 0 meaning all
			// remaining rows; rindex is the next data row to print, carried across pages.
			int max=0;
			int cnt=1;
			int lnum=0;
			int linesWritten=0;
			int rindex=0;
			// linesWritten feeds page padding, since every footer and report footer pads output to
			// a multiple of pagesize.
			int pagesize=66;
			// Set once the last data row has been placed, which ends the paging.
			bool eoa=false;
			XmlDocument flexDoc=null;
			XmlDocument dataDoc=null;
			StreamWriter sw=null;
			StreamWriter sfw=null;
			// Output goes to memory first so ReplaceCodes runs over the finished text and the
			// output file is only created after every section succeeded.
			MemoryStream m = new MemoryStream();
			FlexInstructions flexinst=null;
			accumulators = new decimal[30];
			try
			{
                sw = new StreamWriter(m);
				flexDoc = new XmlDocument();
				flexDoc.XmlResolver = null;
				// Whitespace must survive so fixedlines text keeps its columns.
				flexDoc.PreserveWhitespace = true;
				flexDoc.Load(flexstream);
				dataDoc = new XmlDocument();
				dataDoc.XmlResolver = null;
				dataDoc.Load(datafile);
				// Reads the section case numbers and the optional line key field from the data
				// document.
				flexinst = new FlexInstructions(dataDoc);

				// Sections are visited in this order, but t is reassigned inside the loop: after a
				// footer it returns to the header for the next page, and when rows run out it
				// skips from line to the report footer.
				string[] flextags = new string[]{"reportheader","header","line","footer","reportfooter"};
				for (int t=0,l=flextags.Length;t<l;t++)
				{
					string tag = flextags[t];
					bool rheader = t==0;
					bool header = t==1;
					bool line	 = t==2;
					bool footer = t==3;
					bool rfooter = t==4;
					// A non-empty FILine keyField switches the line section to per-record mode,
					// where each matching data element is one record with its own case layout.
					bool tagforeach=line && flexinst.LineKeyField!=null && flexinst.LineKeyField != string.Empty;

					// Maps a case number to its template lines, rebuilt on every section pass.
					Hashtable scc=new Hashtable();
					ArrayList scase=null;
					XmlNodeList flexnodelist = flexDoc.GetElementsByTagName(tag);
					if (line)
					{
						try
						{
                            // Any failure reading the attribute, including a missing line element,
                            // leaves max as it was.
                            if (flexnodelist[0].Attributes.Count > 0)
                                max = Convert.ToInt32(flexnodelist[0].Attributes["max"].Value.Trim());
							if (max < 0)
								max = 0;
						}
						catch
						{}
					}
					#region Flexnode not Exist
					// Absent sections: a missing line jumps to the report footer, a missing footer
					// still pads the page and returns to the header, a missing report footer falls
					// back to the footer element before padding, and missing headers are skipped.
					if (flexnodelist==null || flexnodelist.Count==0)
					{
						bool missing=false;
						if (!rfooter)
						{
							if (line) 
								t=3;
							else if (footer) 
							{
								t=0;
								cnt++;
							}
							missing=true;
						}
						else
						{
							flexnodelist = flexDoc.GetElementsByTagName(flextags[3]);
							if (flexnodelist==null || flexnodelist.Count==0)
								missing=true;
						}
						if (missing)
						{
							if (!footer && !rfooter)
								continue;
							int drm = pagesize - linesWritten%pagesize;
							for (j=0;j<drm;j++)
							{
								sw.WriteLine();
								linesWritten++;
							}
							continue;
						}
					}
					#endregion
					// Only the first element with this tag is used; its children include
					// whitespace text nodes, which the name checks skip.
					int cnum = flexnodelist[0].ChildNodes.Count;
					for (g=0;g<cnum;g++)
					{
						XmlNode speclistnode = flexnodelist[0].ChildNodes[g];
						if (speclistnode.Name!="fixedlines")
							continue;
						int caseIdx=0;
						#region Input code check
                        try
                        {
                            // A fixedlines without a case attribute falls to case 0 through the
                            // caught exception; a negative case is dropped.
                            if (speclistnode.Attributes.Count > 0)
                                caseIdx = Convert.ToInt32(speclistnode.Attributes["case"].Value.Trim());
							if (caseIdx<0)
								continue;
						}
						catch
						{}
						#endregion
						#region Build table of fixed line arrays
						// Several fixedlines with the same case append to one template.
						if (!scc.ContainsKey(caseIdx))
						{
							scase=new ArrayList();
							scc.Add(caseIdx,scase);
						}
						else
							scase = scc[caseIdx] as ArrayList;
						StringReader strdr=new StringReader(speclistnode.InnerText);
						string buff;
						while ((buff = strdr.ReadLine()) != null)
							scase.Add(buff.TrimEnd());
						// Drops one blank line at each end, as produced by line breaks right after
						// the opening tag and before the closing tag.
						if (scase.Count>0 && ((string)scase[scase.Count-1]).Trim()==string.Empty)
							scase.RemoveAt(scase.Count-1);
						if (scase.Count>0 && ((string)scase[0]).Trim()==string.Empty)
							scase.RemoveAt(0);
						#endregion
                    }
					// Guarantees a case 0 template, even an empty one, as the fallback for
					// lookups.
					if (scc.Count==0)
						scc.Add(0,new ArrayList());
					#region Replace Tabs
					// Tabs become spaces at 8-column stops before any column arithmetic.
					foreach(DictionaryEntry de in scc)
						ReplaceTabs(de.Value as ArrayList,8);
					#endregion

					ArrayList sfl = null;
					#region tagforeach
					if (tagforeach)
					{
						// The record's position g also picks the g-th match of every field path
						// below, so field matches must line up with records.
						ArrayList filtered = FilterElements(dataDoc,flexinst.LineKeyField);
						if (filtered!=null)
						{
							i=filtered.Count;
							// Example: max 10, rindex 20 and 25 records give ell 30, clipped to
							// 25, and eoa ends the paging after this page.
							int ell = max>0 ? rindex+max : i;
							if (ell >= i)
							{
								ell=i;
								eoa=true;
							}
							for (g=rindex;g<ell;g++)
							{
								XmlNode xnd = filtered[g] as XmlNode;
								if (xnd==null)
									continue;
								#region Has Data
								// A record's case attribute selects its template; missing, invalid
								// or negative values mean case 0, and an unknown case falls back
								// to case 0.
								int Case=0;
								#region Input code check
								try
                                {
                                    if (xnd.Attributes.Count > 0)
                                        Case = Convert.ToInt32(xnd.Attributes["case"].Value.Trim());
									if (Case<0)
										Case = 0;
								}
								catch
								{}
								#endregion
								if (sfl == null)
									sfl = new ArrayList();
								ArrayList scaseline = scc[Case] as ArrayList;
								// Each record gets its own copy of the template's line list, so
								// filling it leaves the shared template untouched.
								ArrayList theline = new ArrayList();
								if (scaseline!=null)
									theline.InsertRange(0,scaseline);
								else
								{
									scaseline = scc[0] as ArrayList;
									if (scaseline!=null)
										theline.InsertRange(0,scaseline);
									else
										theline.InsertRange(0,new ArrayList());
								}
								sfl.Add(theline);
								for (h=0;h<cnum;h++)
								{
									XmlNode specNode = flexnodelist[0].ChildNodes[h];
									if (specNode.Name!="spec")
										continue;
									iSpec ispec=new iSpec(specNode);
									// Case 0 specs apply to every record; others only to records
									// of that case.
									if (ispec.Case!=Case && ispec.Case!=0)
										continue;
									if (!ispec.literal)
									{
										XmlNode dataNode = null;
										#region Check Accumulator
										// Data specs add their value to their ACCIDX total before
										// printing, while a NUM ##ACCn spec reaches ReplaceVar
										// with a null node and prints that total as accumulated so
										// far.
										if (IsAccumulator(ispec)==0)
										{
											ArrayList dnlist = FilterElements(dataDoc,ispec.field);					
											// A record without a matching value skips the spec,
											// leaving the template text there.
											if (dnlist==null || dnlist.Count<=g)
												continue;
											dataNode = dnlist[g] as XmlNode;
											AccumulatorAdd(ispec,dataNode);
										}
										#endregion
										ReplaceVar(sfl[sfl.Count-1] as ArrayList,ispec,dataNode,8);
									}
								}
								// do literals last cuz they are easier to spot
								for (h=0;h<cnum;h++)
								{
									XmlNode specNode = flexnodelist[0].ChildNodes[h];
									if (specNode.Name!="spec")
										continue;
									iSpec ispec=new iSpec(specNode);
									if (ispec.Case!=Case && ispec.Case!=0)
										continue;
									if (ispec.literal)
									{
										ReplaceVar(sfl[sfl.Count-1] as ArrayList,ispec,null,8);
									}
								}
								// Counted here because the print step below does not count record
								// lines.
								linesWritten+=(sfl[sfl.Count-1] as ArrayList).Count;
								#endregion
							}
							// The next page resumes after the last record placed.
							rindex = ell;
						}
					}
					#endregion
					else
					{
						#region Select String collection to fill with data according to current flextag
						// The plain line section always uses case 0; a missing case falls back to
						// case 0 and then to an empty list.
						if (rheader)
							scase = scc[i=flexinst.ReportHeaderCase] as ArrayList;
						else if (header)
							scase = scc[i=flexinst.HeaderCase] as ArrayList;
						else if (line)
						{
							// Holds one filled copy of the template per data row on this page.
							if (sfl == null)
								sfl = new ArrayList();
							else
								sfl.Clear();
							scase = scc[i=0] as ArrayList;
						}
						else if (footer)
							scase = scc[i=flexinst.FooterCase] as ArrayList;
						else
							scase = scc[i=flexinst.ReportFooterCase] as ArrayList;
						if (scase==null)
							scase = (scc[0] as ArrayList) ?? new ArrayList();
						#endregion

						for (g=0;g<cnum;g++)
						{
							XmlNode specNode = flexnodelist[0].ChildNodes[g];
							if (specNode.Name!="spec")
								continue;
							iSpec ispec=new iSpec(specNode);
							if (ispec.literal)
								continue;
							// A spec with case 0 applies to any section; otherwise it must match
							// the case FlexInstructions chose for the section, and the plain line
							// section takes only case 0 specs.
							if (rheader && ispec.Case!=0 && ispec.Case!=flexinst.ReportHeaderCase)
								continue;
							if (header  && ispec.Case!=0 && ispec.Case!=flexinst.HeaderCase)
								continue;
							if (footer  && ispec.Case!=0 && ispec.Case!=flexinst.FooterCase)
								continue;
							if (rfooter && ispec.Case!=0 && ispec.Case!=flexinst.ReportFooterCase)
								continue;
							if (line && ispec.Case!=0)
								continue;
							int iaccu = IsAccumulator(ispec);
							// Accumulator fields print their current total in headers and footers;
							// in the plain line section they are skipped.
							if (iaccu!=0)
							{
								if (!line)
									ReplaceVar(scase,ispec,null,8);
								continue;
							}
							ArrayList nodeFilterList=FilterElements(dataDoc,ispec.field);
							if (nodeFilterList==null)
								continue;
							if ( (i = nodeFilterList.Count)==0)
								continue;
							if (!line)
							{   // atleast one data exists.. there are no heterogeneous tags
								int indx;
								// idx is 1-based and picks which match to print; 0 means the
								// first, and an index past the count skips the spec. Example: idx
								// 2 with three matches prints the second.
								if (ispec.idx>0 && ispec.idx<=i)
                                    indx=ispec.idx-1;
								else if (ispec.idx<0 || ispec.idx>i)
									continue;
								else
									indx = 0;
								ReplaceVar(scase,ispec,nodeFilterList[indx] as XmlNode,8);
							}
							else
							{
								// The page covers rows rindex up to rindex+max, clipped to the
								// match count; with max 0 every row goes on one page.
								int last = max>0 ? rindex+max : i;
								if (last>i || max==0)
								{
									last=i;
									eoa=true;
								}
								// Rows are added only as a spec with more matches needs them, each
								// a fresh copy of the case 0 template.
								for (h=sfl.Count;h<last-rindex;h++)
									sfl.Add(new ArrayList(scase));
								for (h=rindex;h<last;h++)
								{
									XmlNode dataNode = nodeFilterList[h] as XmlNode;
									// Each value also goes into its ACCIDX total, so later footers
									// show running sums.
									AccumulatorAdd(ispec,dataNode);
									ReplaceVar(sfl[h-rindex] as ArrayList,ispec,dataNode,8);
								}
							}
						}
						// do literals last cuz they are easier to spot
						for (g=0;g<cnum;g++)
						{
							XmlNode specNode = flexnodelist[0].ChildNodes[g];
							if (specNode.Name!="spec")
								continue;
							iSpec ispec=new iSpec(specNode);
							if (!ispec.literal)
								continue;
							if (rheader && ispec.Case!=0 && ispec.Case!=flexinst.ReportHeaderCase)
								continue;
							if (header  && ispec.Case!=0 && ispec.Case!=flexinst.HeaderCase)
								continue;
							if (footer  && ispec.Case!=0 && ispec.Case!=flexinst.FooterCase)
								continue;
							if (rfooter && ispec.Case!=0 && ispec.Case!=flexinst.ReportFooterCase)
								continue;
							if (line && ispec.Case!=0)
								continue;
							if (!line)
								ReplaceVar(scase,ispec,null,8);
							else
								foreach(ArrayList array in sfl)
									ReplaceVar(array,ispec,null,8);
						}
						if (!line)
							linesWritten += scase.Count;
						else
						{
							foreach(ArrayList arr in sfl)
								linesWritten += arr.Count;
							// rindex moves by max; with max 0 every row was placed and eoa ends
							// the paging.
							rindex += max;
						}
					}
					#region Print list to file
					if (line)
					{
                        if (sfl == null)
                            sfl = new ArrayList();
						int count=0;
						// Lines per record, taken from the first record and used to pad short
						// pages; 1 when there are no records.
						int linecounts =  sfl.Count>0 && ((ArrayList)sfl[0]).Count>0 ? ((ArrayList)sfl[0]).Count : 1;
						foreach (ArrayList array in sfl)
						{
							PrintListToFile(array,sw);
							count++;
						}
						if (max>0)
						{	// should draw empty lines to get the max as specified
							// this code will draw max empty lines,each might have more than one line
							int drx = max - count;
							// Example: max 10 with four records of three lines gives 6 × 3 = 18
							// blank lines, keeping the page height fixed.
							for (j=0;j<drx;j++)
								for (int k=0;k<linecounts;k++)
								{
									sw.WriteLine();
									linesWritten++;
								}
						}
					}
					else
						PrintListToFile(scase,sw);

					// Footers end each page at a multiple of pagesize, as in the padding for
					// absent sections above.
					if (footer || rfooter)
					{
						int drx = pagesize - linesWritten%pagesize;
						for (j=0;j<drx;j++)
						{
							sw.WriteLine();
							linesWritten++;
						}
					}
					#endregion
					// Setting t to 3 makes the loop's increment land on the report footer;
					// otherwise the next pass is the page footer.
					if (line && (eoa != false || sfl.Count==0))	// the number of retrieved data-lines has reached the max allowed, or no data-line is left
						t=3;					// goto the footer
					else if (footer)
					{
						// After the increment this resumes at the page header, not the report
						// header.
						t=0;
						cnt++;
					}
				}

				// The buffer is rewound and copied line by line through ReplaceCodes into the
				// output file, which is overwritten if present.
				sw.Flush();
				m.Position = 0;
				sfw = new StreamWriter(outputfile,false,Encoding.GetEncoding(1253));
				ReplaceCodes(m,sfw);
				sfw.Close();
				sw.Close();
				rc=true;
			}
			catch(Exception)
			{
				// On any failure the partial output file is deleted and false returned.
				if (sw!=null)
					sw.Close();
				if (sfw!=null)
				{
					sfw.Close();
					File.Delete(outputfile);
				}
			}
			// Runs on success and failure alike.
			Cursor.Current = oldCursor;
			accumulators=null;
			return rc;
		}

		/// <summary>
		/// Example: in a culture using a comma, "12.50" becomes "12,50" so Convert.ToDecimal, which
		/// follows the current culture, reads twelve and a half.
		/// </summary>
		private string ReplaceDecimalSign(string num)
		{
			string s;
			if (localDecimalSep != invariantDecimalSep)
				s = num.Replace(invariantDecimalSep,localDecimalSep);
			else
                s = num;
			return s;
		}

		/// <summary>
		/// Only NUM specs with ACCIDX 1 to 30 add; the value is rounded to DEC places first, and
		/// unparseable text or a null node adds nothing.
		/// </summary>
		private void AccumulatorAdd(iSpec sp,XmlNode dataNode)
		{
			if (sp.num && sp.accIdx>=1 && sp.accIdx <= accumulators.Length)
			{
				decimal D=0;
				try
				{
					string s = ReplaceDecimalSign(dataNode.InnerText);
					D = Convert.ToDecimal(s);
					if (sp.dec>=0)
						D = decimal.Round(D,sp.dec);
					accumulators[sp.accIdx-1]+=D;
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Each @ followed by three characters that parse as an integer is replaced by the EscTable
		/// string for that number, or removed if none; with 65 mapped to "X", "A@065B" becomes
		/// "AXB". If the characters don't parse, or no table is loaded and the lookup throws, the @
		/// stays and scanning moves on.
		/// </summary>
		private void ReplaceCodes(Stream src,StreamWriter dst)
		{
            StreamReader r = new StreamReader(src);
            string input;
            while ((input = r.ReadLine())!=null)
            {
                int idx = 0;
                StringBuilder sb = new StringBuilder(input);
                while ((idx = sb.ToString().IndexOf("@",idx)) != -1)
                {
                    // An @ within the last three characters cannot start a code, so scanning
                    // stops.
                    if (idx > sb.Length - 4)
                        break;
                    // idx+1 .. idx+3
                    string s = sb.ToString().Substring(idx+1,3);
                    try
                    {
                        int x = Convert.ToInt32(s);
                        string y = (string)EscTable[x];
                        sb.Remove(idx,4);
                        if (y != null && y.Length > 0)
                        {
                            sb.Insert(idx,y);
                            // Skipping past the inserted text keeps an @ inside a replacement from
                            // being expanded again.
                            idx += y.Length;
                        }
                    }
                    catch
                    {
                        idx++;
                    }
                }
                dst.WriteLine(sb.ToString());
            }
		}

		private void PrintListToFile(ArrayList l,StreamWriter sw)
		{
			foreach(string s in l)
				sw.WriteLine(s);
		}

		/// <summary>
		/// Returns n for a field "##ACCn" with n from 1 to 30, else 0: "##ACC3" gives 3, while
		/// "##ACC31" and a bare "##ACC" give 0.
		/// </summary>
		private int IsAccumulator(iSpec sp)
		{
			try
			{
				int rvalue=0;
				string s = sp.field.Trim();
				if (s.StartsWith("##ACC"))
				{
					try
					{
						rvalue = Convert.ToInt32(s.Substring(5,s.Length-5));
					}
					catch
					{}
					if (rvalue >= 1 && rvalue <= accumulators.Length)
						return rvalue;
				}
			}
			catch
			{}
			return 0;
		}
		
		/// <summary>
		/// Builds sb as col spaces plus the formatted value, then copies its characters from col to
		/// col+width over that span of row sp.row, keeping the rest of the line. Strings end up
		/// left-aligned and cut at width; numbers right-aligned.
		/// </summary>
		private void ReplaceVar(ArrayList l,iSpec sp,XmlNode n,uint tab)
		{
			int iacc = 0;
			if (tab == 0) tab = 8;
			ExpandAsNeeded(l,sp);
			// A null node means no data, except for accumulator fields whose value comes from the
			// totals; the row is still widened by ExpandAsNeeded.
			if (n == null && !sp.literal)
			{
				if ((iacc = IsAccumulator(sp))==0)
					return;
			}
			StringBuilder sb = new StringBuilder();

			// fill body with 'col' spaces
			if (sp.col > 0)
				sb.Append(new string(' ',sp.col));

			// if string, insert string into body
			if (sp.literal || !sp.num)
			{
                string s = sp.literal ? sp.field : n.InnerText;
				// OFFSET skips leading characters; an offset of the text's length or more yields
				// an empty value.
				if (sp.offset > 0)
					if (sp.offset > s.Length-1)		// out of bounds
						s = string.Empty;
					else
						s = s.Substring(sp.offset);

				sb.Append(s);
				// Tabs in the data expand relative to the padded buffer, then padding to col+width
				// ensures the slice below has width characters.
				sb = new StringBuilder(ReplaceTabs(sb.ToString(),8));
				int addl = (sp.col + sp.width) - sb.Length;
				if (addl > 0)
					sb.Append(new string(' ',addl));
			}
			// if number, format it and insert into body
			else
			{
				decimal D = 0;
				try
				{
					if (iacc>0)
					{
						D = accumulators[iacc-1];
					}
					else
					{
						string s = ReplaceDecimalSign(n.InnerText);
						D = Convert.ToDecimal(s);
					}
					if (sp.dec>=0)
						D = decimal.Round(D,sp.dec);
				}
				catch
				{}
				string snum=null;
				// MASK 1 prints with DEC fixed decimals, MASK 2 does the same but blanks a zero
				// value, and any other mask blanks the field.
				if (sp.mask == 1)
				{	// using mask==1,we always get a fixed-dec
                    if (sp.dec >= 0)
						snum = D.ToString("F" + sp.dec.ToString());
					else
						snum = D.ToString();
				}
				else if (sp.mask == 2)
				{	// using mask 2, zero-value data are printed as 'n' spaces
					if (D == 0)
						snum = new string(' ',sp.width);
					else if (sp.dec >= 0)
						snum = D.ToString("F" + sp.dec.ToString());
					else
						snum = D.ToString();
				}
				else
					snum = new string(' ',sp.width);

				// Right-aligns in width or keeps only the rightmost width characters: width 6 with
				// 1234.567 at DEC 2 gives "1234.57", cut to "234.57".
				int addl = sp.width - snum.Length;
				if (addl > 0)
					sb.Append(new string(' ',addl));
				// get rid of chars that are out of line length borders
				if (addl<0)
					sb.Append(snum.Substring(-addl));
				else
					sb.Append(snum);
			}

            // replace segment
			string bd = (string)l[sp.row];
			// Relies on ExpandAsNeeded having made the row at least col+width long.
			StringBuilder sb2 = new StringBuilder(bd.Substring(0,sp.col));
			// ? can reach out of bounds?	does not matter, it appends more chars than needed
			sb2.Append(sb.ToString().Substring(sp.col,sp.width));
			sb2.Append(bd.Substring(sp.col+sp.width));
			l[sp.row] = sb2.ToString();
		}

		/// <summary>
		/// Appends empty lines until sp.row exists and pads that row with spaces to col+width, so a
		/// spec can place text below or right of the template.
		/// </summary>
		private void ExpandAsNeeded(ArrayList l,iSpec sp)
		{
			int i;
			if (sp.row >= l.Count)
				for (i=l.Count;i<=sp.row;i++)
					l.Add(string.Empty);
			string bd = (string)l[sp.row];				
			int addl = sp.col + sp.width - bd.Length;
            if (addl > 0)
            {
                StringBuilder sb = new StringBuilder(bd);
                sb.Append(new string(' ', addl));
                l[sp.row] = sb.ToString();
            }				
		}

		private void ReplaceTabs(ArrayList l,uint tab)
		{
			if (tab == 0) tab = 8;
			for (int i=0;i<l.Count;i++)
				l[i] = ReplaceTabs((string)l[i],tab);
		}

		/// <summary>
		/// Replace all tabs(\t) in a string with the apropriate amount of spaces
		/// depending on the tab character size,acting like Tab() in any decent editor.
		/// </summary>
		/// <param name="s">The string to replace tabs</param>
		/// <param name="tab">The tab size</param>
		private string ReplaceTabs(string s,uint tab)
		{
			// 09 == '\t'
			if (tab == 0) tab = 8;
			int pos=0;
			int readpos=0;
			int ntabs;
			bool tabchars=false;
			StringBuilder sb = new StringBuilder();
			while((pos = s.IndexOf((char)0x09,readpos)) > -1)
			{
				tabchars=true;
				if (pos > readpos)
					sb.Append(s.Substring(readpos,pos-readpos));
				// Next stop after the current output length: with "ab" before the tab, 8 - 2 = 6
				// spaces are added; output already at column 8 gets a full 8.
				ntabs = (int)(((sb.Length / tab) + 1) * tab) - sb.Length;
				if (ntabs > 0)
					sb.Append(new string(' ',ntabs));
				readpos = pos + 1;
			}
			// Without tabs the original string is returned unchanged.
			if (tabchars)
			{
				sb.Append(s.Substring(readpos));
				return sb.ToString();
			}
			return s;
		}

		/// <summary>
		/// Collects every element named by the last path segment, then keeps those whose ancestors
		/// match the earlier segments from the nearest upward, where * matches any name. An
		/// unslashed name matches all elements with that name.
		/// </summary>
		private ArrayList FilterElements(XmlDocument doc,string tag)
		{
			ArrayList tags = new ArrayList();
			int pos = 0;
			int fndpos;
			string s;
			bool insep=false;
			tag = tag.Trim();
            while ((fndpos = tag.IndexOf('/', pos)) > -1)
            {
                insep = true;
                s = tag.Substring(pos, fndpos - pos);
                if (s == string.Empty)
                    s = "#document";
                tags.Add(s);
                pos = fndpos + 1;
                // skip consecutive slashes
                for (; pos < tag.Length && tag[pos] == '/'; pos++)
                	;
            }
            if (insep)
                tags.Add(tag.Substring(pos));
            else
                tags.Add(tag);
            int k = tags.Count - 1;
            XmlNodeList xnl = doc.GetElementsByTagName((string)tags[k]);
			ArrayList r = new ArrayList();
            for (int i = 0; i < xnl.Count; i++)
            {
                k = tags.Count - 1;
                XmlNode xn;
                bool ok = true;
                // Walks one parent per remaining segment; only direct parents count, so
                // "Report/Row" misses a Row nested two levels below Report.
                for (xn = xnl[i]; k >= 1; k--)
                {
                    XmlNode xp = xn.ParentNode;
                    if (xp == null || (xp.Name != (string)tags[k - 1] && "*" != (string)tags[k - 1]))
                    {
                        ok = false;
                        break;
                    }
                    xn = xn.ParentNode;
                }
				if (ok)
					r.Add(xnl[i]);
			}
            return r;
		}

		/// <summary>
		/// Reads the first FlexInstructions element of the data document: FILine's keyField sets
		/// the record path, and the other elements' case attributes choose each section's template
		/// case. Only the first child with each name counts; absent or unparseable values leave 0
		/// or null.
		/// </summary>
		class FlexInstructions
		{
			string lkey;
			int rhcase,hcase,fcase,rfcase;
			string[] flextags = new string[]{"FIReportHeader","FIHeader","FILine","FIFooter","FIReportFooter"};

			public FlexInstructions(XmlDocument xd)
			{
				XmlNodeList xnl = xd.GetElementsByTagName("FlexInstructions");
                if (xnl != null && xnl.Count >= 1)
                {
					for (int t=0,l=flextags.Length;t<l;t++)
					{
						string tag = flextags[t];
						bool rheader = t==0;
						bool header = t==1;
						bool line = t==2;
						bool footer = t==3;
	
						foreach(XmlNode xn1 in xnl[0].ChildNodes)
						{
							if (xn1.Name == tag)
							{
								if (line)
								{
									string k = null;
									try
									{
										k = xn1.Attributes["keyField"].Value.Trim();
									}
									catch
									{}
									// An empty keyField keeps the line section in plain mode.
									if (k != null && k!=string.Empty)
										lkey = k;
									else
										break;
								}
								else
								{
									int flcase=0;
									try
									{
										flcase = Convert.ToInt32(xn1.Attributes["case"].Value);
									}
									catch
									{}
									if (rheader)
										rhcase = flcase;
									else if (header)
										hcase = flcase;
									else if (footer)
										fcase = flcase;
									else
										rfcase = flcase;
								}
								break;
							}
						}
					}
				}
			}
			public int ReportHeaderCase
			{
				get { return rhcase; }
			}
			public int HeaderCase
			{
				get { return hcase; }
			}
			public int FooterCase
			{
				get { return fcase; }
			}
			public string LineKeyField
			{
				get { return lkey; }
			}
			public int ReportFooterCase
			{
				get { return rfcase; }
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
