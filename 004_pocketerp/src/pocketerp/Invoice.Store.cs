/*
 * Saves the displayed order or issued document to the local SQL CE database in one transaction and
 * can send it to the remote service at once. UpdateFiles writes, in order, an optional visit
 * record, the order header and signature, customer and delivery properties, numbering properties,
 * order lines with stock adjustments, S80 movement rows, a G11 row for some document types, and
 * the next issue number. A failure inside the try block rolls the transaction back. UnsentOrders
 * counts the backlog used to offer a sync. The event handlers keep isEntyp, entypon and
 * ord_creditdays in step with the form controls that UpdateFiles reads.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;

using com.bratanix;
using com.bratanix.IncaControls;
using OpenNETCF.Windows.Forms;

namespace pocketerp
{
	public partial class Invoice : Form, IIncaForm
	{
		/// <summary>
		/// Returns the new order id, or 0 when the save throws and is rolled back. rq stays null
		/// unless an immediate send is attempted. A temporary save (istemp) is stored with state
		/// 9999, is never sent, and does not adjust stock for a new order.
		/// </summary>
		int UpdateFiles(bool istemp, OrderHowTo orderflag,out cISHOP1 rq)
		{
			 int ret = 0;
			 DateTime dt = DateTime.Now;
			bool needs_fix = false;
			// A visit record is added only when automatic visits are enabled and the customer has
			// no visit today.
			bool needs_visit = !iFunc.NoAutoVisits && !FormHelper.MainForm.DidVisitToday(FormHelper.MainForm.Customer.Login);
			 // This one exception is thrown whenever a command affects an unexpected number of
			 // rows; the catch rolls back and reports it.
			 Exception excToThrow = new Exception("Λάθος στην ενημέρωση της βάσης δεδομένων");
			 rq = null;
			 SqlCeTransaction tx = iFunc.DB.BeginTransaction();
			try
			 {
				 SqlCeCommand cmd;
				 SqlCeCommand quacmd,s80cmd = null,lasts80cmd = null;

				// A negative dispOrder cancels the displayed order inside the same transaction, so
				// the cancellation is undone if any later step fails.
				if (dispOrder < 0)
					CancelDisplayedOrder(tx,false);

				if (needs_visit)
				{
					cmd = FormHelper.MainForm.Sql.NewVisitCmd;
					cmd.Transaction = tx;
					SqlCeParameterCollection parameters = cmd.Parameters;
					parameters["LOGIN"].Value = FormHelper.MainForm.Customer.Login;
					// The same timestamp dt is reused for the header, S80 rows and the G11 entry,
					// so every record of one save carries an identical time.
					parameters["VISDAYTIME"].Value = parameters["LASTUPDATE"].Value = dt;
					parameters["REASON"].Value = 1001;
					parameters["COMMENT"].Value = string.Empty;
					if (cmd.ExecuteNonQuery() != 1)
						throw excToThrow;
				}

				cmd = FormHelper.MainForm.Sql.OrderMainInsertCommand;
				cmd.Transaction = tx;
				var parameters1 = cmd.Parameters;

				parameters1["LOGTIME"].Value = dt;
				// State 9999 marks a temporary order; UnsentOrders leaves this state out of its
				// count.
				parameters1["STATE"].Value = istemp ? 9999 : 4;
				parameters1["MBR_LOGIN"].Value = FormHelper.MainForm.Customer.Login;
				parameters1["CNAME"].Value = FormHelper.MainForm.Customer.Company;

				iFunc.SetValue(parameters1["NETTOTAL"], Total);
				iFunc.SetValue(parameters1["VATTOTAL"],TotalVAT);
				iFunc.SetValue(parameters1["GRANDTOTAL"], GrandTotal);
				iFunc.SetValue(parameters1["DLVCOST"], DlvCost);

				parameters1["DOCID"].Value = isEntyp ? entypon.docid : (int)P_Type.Order;
				parameters1["DLVREASON"].Value = DlvReason.Text;
				parameters1["COMMENT"].Value = Comments.Text;
				iFunc.SetValue(parameters1["CREDITDAYS"],CreditDays);
				// The credit days are read back from the parameter, so the G11 due date below uses
				// the value that was stored.
				ord_creditdays = (int)parameters1["CREDITDAYS"].Value;

				iFunc.SetValue(parameters1["DISCOUNT"], tdiscount);

				parameters1["DISCOUNTCALC"].Value = FormHelper.MainForm.DiscountCalc ? 1 : 0;

				if (cmd.ExecuteNonQuery() != 1)
					throw excToThrow;

				int webio,new_order_id,new_g11_row;

				ArrayList s80s = new ArrayList();

				cmd = FormHelper.MainForm.Sql.GetLastOrderIDCommand;
				cmd.Transaction = tx;
				parameters1 = cmd.Parameters;
				// The id is read inside the same transaction, and every following row is keyed on
				// it.
				new_order_id = (int)cmd.ExecuteScalar();

				cmd = FormHelper.MainForm.Sql.OrderSignInsertCommand;
				cmd.Transaction = tx;
				parameters1 = cmd.Parameters;
				parameters1["ORDERID"].Value = new_order_id;
				parameters1["ORDSIGN"].Value = signature1.GetSignatureEx();
				cmd.ExecuteNonQuery();

				cmd = FormHelper.MainForm.Sql.OrderPropInsertCommand;
				cmd.Transaction = tx;
				parameters1 = cmd.Parameters;
				parameters1["ORDERID"].Value = new_order_id;


				// Cancellations skip these properties; they are copied from the cancelled order
				// further down instead.
				if (entypon == null || entypon.docid != (int)P_Type.Cancellation)
				{
					if (FormHelper.CustDS.Tables.Count >= 1)
					{
	
						// Each non-empty column of the first customer row becomes a property named
						// MBR_ plus the column name, e.g. CITY becomes MBR_CITY. A read error,
						// such as an empty table, leaves the value empty, and the column is
						// skipped.
						foreach(DataColumn dc in FormHelper.CustDS.Tables[0].Columns)
						{
							string val = string.Empty;
							try
							{
								val = FormHelper.CustDS.Tables[0].Rows[0].ItemArray[dc.Ordinal].ToString();
							}
							catch{}
							if (val.Length == 0)
								continue;
							parameters1["PVALUE"].Value = val;
							parameters1["PNAME"].Value = string.Format("MBR_{0}",dc.ColumnName);
							if(cmd.ExecuteNonQuery() != 1)
								throw excToThrow;
						}
					}

					bool dlv_write_failed = false;
					string pname="",pvalue="";

					// DlvTb is read as a sequence in which a string sets the property name for the
					// next TextBox or ComboBox. Name and value are cleared after each control.
					foreach(object dro in DlvTb)
					{
						try
						{
						if (dro is string)
							pname = dro as string;
						else if (dro is TextBox || dro is ComboBox)
						{
							if (dro is TextBox)
								pvalue= (dro as TextBox).Text.Trim();
							else if (dro is ComboBox)
							{
								ComboBox cb = dro as ComboBox;
								// A selected MenuRepRec stores its ID and any other item stores
								// its text. No selection gives an empty value, so nothing is
								// written.
								object val = (cb.SelectedIndex >= 0) ? cb.Items[cb.SelectedIndex] : null;
								if (val == null)
									pvalue = string.Empty;
								else if (val is Invoice.MenuRepRec)
								{
									Invoice.MenuRepRec item = val as Invoice.MenuRepRec;
									pvalue = item.ID.ToString();
								}
								else
									pvalue = val.ToString();
							}

							if (pvalue.Length != 0)
							{
								parameters1["PNAME"].Value = pname;
								parameters1["PVALUE"].Value = pvalue;
								if (cmd.ExecuteNonQuery() != 1)
								{
									dlv_write_failed = true;
										break;
								}
							}
							pname = pvalue = "";
						}
						}catch{dlv_write_failed = true; break;}
					}

					// Any failed write or exception in the loop stops it, and the whole save is
					// then aborted.
					if (dlv_write_failed)
						throw excToThrow;
				}
				object[] row;
				object[][] pname_pvals;

				if (isEntyp)
				{
					// The LIKE patterns escape the underscore, which is otherwise a wildcard, so
					// only names starting with DLV_ or MBR_, plus ORD_DEPART and ORD_PAYMENT, are
					// copied from the displayed order.
					if (entypon.docid == (int)P_Type.Cancellation)
					{
						//Μεταφορά παραμέτρων πελάτη,
						StringBuilder insert_orderprop = new StringBuilder(@"INSERT ORDER_PROP (ORDERID,PNAME,PVALUE)
							 SELECT ").Append(new_order_id.ToString())
							 .Append(@",PNAME,PVALUE FROM ORDER_PROP WHERE ORDERID=? AND 
								 (PNAME LIKE 'DLV\_%' ESCAPE '\' OR PNAME LIKE 'MBR\_%' ESCAPE '\'
								 OR PNAME='ORD_DEPART' OR PNAME='ORD_PAYMENT')");
						SqlCeCommand copy_parameters;
						copy_parameters = new SqlCeCommand(insert_orderprop.ToString(),iFunc.DB,tx);
						copy_parameters.Parameters.Add("ORDERID",SqlDbType.Int).Value = dispOrder;
						copy_parameters.ExecuteNonQuery();
						copy_parameters.Dispose();

						// The cancelled document's order id, type, series and number are stored on
						// the new order.
						pname_pvals = new object[][]{
							new object[]{"ORD_CANCELED_ORDERID",dispOrder},
							new object[]{"ORD_CANCELED_DOCID",dispDocID},
							new object[]{"ORD_CANCELED_ISSUESEQ",dispSeq},
							new object[]{"ORD_CANCELED_ISSUENR",dispNr}};

						foreach(object[] pn_pv in pname_pvals)
						{
							parameters1["PNAME"].Value = (string)pn_pv[0];
							parameters1["PVALUE"].Value = pn_pv[1].ToString();
							if (cmd.ExecuteNonQuery() != 1)
								throw excToThrow;
						}
					}

					// ORD_ISSUENR holds the next number. entypon.num itself is raised only after
					// the commit, so a rolled-back save leaves the number unchanged.
					if (entypon.seq.Length != 0)
					{
						parameters1["PNAME"].Value = "ORD_ISSUESEQ";
						parameters1["PVALUE"].Value = entypon.seq;

						if (cmd.ExecuteNonQuery() != 1)
							throw excToThrow;
					}

					parameters1["PNAME"].Value = "ORD_ISSUENR";
					parameters1["PVALUE"].Value = (entypon.num+1).ToString();

					if (cmd.ExecuteNonQuery() != 1)
						throw excToThrow;
				}

				int iLine = 1;

				//ΚΑΤΑΧΩΡΗΣΗ ΣΤΟΙΧΕΙΩΝ ΓΡΑΜΜΕΣ ΠΑΡΑΓΓΕΛΙΑΣ
				cmd = FormHelper.MainForm.Sql.OrderLineInsertCommand;
				cmd.Transaction = tx;

				// A value of 0 means stock is not touched. A new order uses StockSign unless it is
				// temporary. For a displayed document, types 0–2 and 7 give -1, types 3 and 4 give
				// +1, and other types give 0.
				int sign_multiplier=0;

				if (dispOrder == 0)
				{
					if (!istemp)
						sign_multiplier = StockSign;
				}
				else
				{
					if ((dispDocID >= 0 && dispDocID <= 2) ||
						(dispDocID == 7))
						sign_multiplier = -1;
					else if (dispDocID == 3 || dispDocID == 4)
						sign_multiplier = 1;
				}

				if (isEntyp)
				{
					s80cmd = FormHelper.MainForm.Sql.S80Command;
					s80cmd.Transaction = tx;
					lasts80cmd = FormHelper.MainForm.Sql.GetLastS80Command;
					lasts80cmd.Transaction = tx;
				}

				// For a cancellation, webio follows the cancelled document's type, otherwise the
				// new one's. Types up to 2, or 7, give 1, other types give 2, and plain orders
				// give 0.
				if (isEntyp)
				{
					if (entypon.docid == (int)P_Type.Cancellation)
						webio = (dispDocID <= 2) ||
							(dispDocID == 7) ? 1 : 2;
					else
						webio = (entypon.docid <= 2) ||
							(entypon.docid == 7) ? 1 : 2;
				}
				else webio = 0;

				for(int i=0;i<ItemLines.Count;++i)
				{
					ItemLine il = (ItemLine)ItemLines[i];
					parameters1 = cmd.Parameters;
					parameters1["ORDERID"].Value = new_order_id;
					// Lines are numbered from 1 in ItemLines order.
					parameters1["ORDLINE"].Value = iLine++;
					parameters1["ICODE"].Value = il.code;
					parameters1["ISUBCODE"].Value = il.subcode;
					parameters1["INAME"].Value = il.desc;
					parameters1["QUANTITY"].Value = il.qua;
					parameters1["PRICE"].Value = il.price;
					parameters1["DISCOUNT"].Value = il.discount;
					parameters1["VATPER"].Value = il.vatperc;
					parameters1["UNIT"].Value = il.unit;
					parameters1["CREDITDAYS"].Value = il.creditdays;
					parameters1["SWEIGHT"].Value = il.total_weight;
					parameters1["SVOLUME"].Value = il.total_volume;
					if (cmd.ExecuteNonQuery() != 1)
						throw excToThrow;

					if (sign_multiplier != 0)
					{
						quacmd = FormHelper.MainForm.Sql.UpdateQuantitiesCommand;
						// Issued documents adjust the main form's warehouse; plain orders use
						// warehouse 0.
						int ware_id = isEntyp ? FormHelper.MainForm.WarehouseID : 0;
						parameters1 = quacmd.Parameters;
						quacmd.Transaction = tx;
						// Worked example with itemqua 10, qua 3 and multiplier -1: QUA becomes 7.
						// Ordered quantity grows only for plain orders. If no stock row matches,
						// one is inserted holding just the delta (-3 here).
						parameters1["QUA"].Value = il.itemqua + sign_multiplier * il.qua;
						parameters1["ORDQ1"].Value = il.orderedqua + (isEntyp ? 0 : il.qua);
						parameters1["S81COD1"].Value = il.code;
						parameters1["S81SUBCOD"].Value = il.subcode;
						parameters1["S81WAREHOUSE"].Value = ware_id;
						if (quacmd.ExecuteNonQuery() != 1)
						{
							quacmd = FormHelper.MainForm.Sql.InsertQuantitiesCommand;
							quacmd.Transaction = tx;
							parameters1 = quacmd.Parameters;
							parameters1["S81WAREHOUSE"].Value = ware_id;
							parameters1["S81COD1"].Value = il.code;
							parameters1["S81SUBCOD"].Value = il.subcode;
							parameters1["S81QUA1"].Value = sign_multiplier * il.qua;
							parameters1["S81ORDQ1"].Value = isEntyp ? 0 : il.qua;
							if (quacmd.ExecuteNonQuery() != 1)
								throw excToThrow;
						}
					}

					if (isEntyp)
					{
						parameters1 = s80cmd.Parameters;
						parameters1["WEBIO"].Value = webio;
						parameters1["S80COD1"].Value = il.code;
						parameters1["S80SUBCOD"].Value = il.subcode;
						parameters1["S80DAT"].Value = dt;
						parameters1["S80QUA1"].Value = il.qua;
						parameters1["S80PRI1"].Value = il.price;
						parameters1["S80VAL1"].Value = il.val;
						parameters1["S80VAL3"].Value = il.vatval;
						// Gross amount minus line value. For example, 3 × 10.00 − 27.00 gives
						// 3.00.
						parameters1["S80VAL5"].Value = il.qua * il.price - il.val;
						parameters1["S80MCO"].Value = 0;
						// The document reference is series plus next number, e.g. series A and num
						// 41 give A42. S80RNU1 is the 1-based line index.
						parameters1["S80RNU"].Value = string.Format("{0}{1}",entypon.seq,entypon.num + 1);
						parameters1["S80RNU1"].Value = i + 1;
						parameters1["S80RDA"].Value = dt;
						parameters1["S80DES"].Value = string.Empty;
						parameters1["S80NAM"].Value = il.desc;
						parameters1["S80CAT"].Value = 1;
						parameters1["S80ACC"].Value = Login.Text;
						if (s80cmd.ExecuteNonQuery() != 1)
							throw excToThrow;

						// The id of each new S80 row is collected so it can be linked to the order
						// below.
						s80s.Add(lasts80cmd.ExecuteScalar());
					}
				}

				// The property command is prepared only on the first pass, because later passes
				// reuse it. D5 zero-pads the names, e.g. ORD_S80ROW_00001.
				for(int i=0;i<s80s.Count;++i)
				{
					if (i == 0)
					{
						cmd = FormHelper.MainForm.Sql.OrderPropInsertCommand;
						cmd.Transaction = tx;
						parameters1 = cmd.Parameters;
						parameters1["ORDERID"].Value = new_order_id;
					}
					parameters1["PNAME"].Value = string.Format("ORD_S80ROW_{0:D5}",i + 1);
					parameters1["PVALUE"].Value = ((int)s80s[i]).ToString();
					cmd.ExecuteNonQuery();
				}

				if (isEntyp)
				{
					cmd = FormHelper.MainForm.Sql.OrderPropInsertCommand;
					cmd.Transaction = tx;
					parameters1 = cmd.Parameters;
					parameters1["ORDERID"].Value = new_order_id;
					parameters1["PNAME"].Value = "S80WEBIO";
					parameters1["PVALUE"].Value = webio.ToString();
					cmd.ExecuteNonQuery();

					// && binds tighter than ||, so the cancellation test applies only to cancelled
					// documents of type 2, 4 or 7.
					if (entypon.docid == 2 || entypon.docid == 4 || entypon.docid == 7 || entypon.docid == (int)P_Type.Cancellation && (dispDocID == 2 || dispDocID == 4 || dispDocID == 7))
					{
						// Gives 0 for type 2 or for a cancellation of type 2 or 7, and 1
						// otherwise.
						short g11fdc = (short)((entypon.docid == 2 || (entypon.docid == (int)P_Type.Cancellation && (dispDocID == 2 || dispDocID == 7))) ? 0 : 1);
						// Due date is the save time plus the credit days; 30 days from the save
						// gives the date a month on.
						DateTime expdate = dt + new TimeSpan(ord_creditdays, 0, 0, 0);
						string docseq = entypon.seq + (entypon.num + 1).ToString();
						string[] names = new string[]{"G11FDC","G11RFN1","G11RFD","G11DUD","G11VAL","G11VAT","G11VAS","G11COM"};
						row = new object[]{g11fdc,docseq,dt,expdate,Totals[2],Totals[1],Totals[0],DBNull.Value};
						// Each value is first stored as an order property under the G11 column
						// name, then the same arrays bind the G11 parameters. names and row must
						// stay aligned; DBNull is stored as empty text.
						for(int i=0;i<names.Length && i<row.Length;++i)
						{
							parameters1["PNAME"].Value = names[i];
							parameters1["PVALUE"].Value = row[i].ToString();
							cmd.ExecuteNonQuery();
						}

						//ΚΑΤΑΧΩΡΗΣΗ ΣΤΗΝ G11
						cmd = FormHelper.MainForm.Sql.G11Command;
						cmd.Transaction = tx;
						parameters1 = cmd.Parameters;
						parameters1["G11IDN"].Value = FormHelper.MainForm.ReselID;
						parameters1["WEBIO"].Value = 1;
						parameters1["G11DAT"].Value = dt;
						parameters1["G11ACC"].Value = Login.Text;
						parameters1["G11TYP2"].Value = 100;
						for(int i=0;i<names.Length && i<row.Length;++i)
						{
							parameters1[names[i]].Value = row[i];
						}

						if (cmd.ExecuteNonQuery() != 1)
							throw excToThrow;

						//ΣΗΜΕΙΩΣΗ ΓΡΑΜΜΗΣ ΠΑΡΑΓΓΕΛΙΑΣ
						
						cmd = FormHelper.MainForm.Sql.GetLastG11RowCommand;
						cmd.Transaction = tx;
						new_g11_row = (int)cmd.ExecuteScalar();
						cmd = FormHelper.MainForm.Sql.OrderPropInsertCommand;
						cmd.Transaction = tx;
						parameters1 = cmd.Parameters;
						parameters1["ORDERID"].Value = new_order_id;
						parameters1["PNAME"].Value = "ORD_G11ROW";
						parameters1["PVALUE"].Value = new_g11_row.ToString();
						cmd.ExecuteNonQuery();
					}
				}

				if (isEntyp)
				{
					// Saves the next issue number for this document type and series; exactly one
					// row must change.
					cmd = FormHelper.MainForm.Sql.UpdateIssueNrCommand;
					cmd.Transaction = tx;
					parameters1 = cmd.Parameters;
					parameters1["ISSUENR"].Value = entypon.num + 1;
					parameters1["DOCID"].Value = entypon.docid;
					parameters1["ISSUESEQ"].Value = entypon.seq;
					if (cmd.ExecuteNonQuery() != 1)
						throw excToThrow;
				}

				bool suggestSend = false;

				//ΑΠΟΣΤΟΛΗ ΤΗΣ ΠΑΡΑΓΓΕΛΙΑΣ
				if (istemp || !iFunc.TryImmediateSend)
					rq = null;
				else
				{
					// The count includes the order just written in this transaction, hence cnt -
					// 1. A yes queues a send-orders sync only after the commit.
					int cnt = UnsentOrders(tx);

					if (cnt > 1)
					{
						string MsgTxt = string.Format("Υπάρχουν {0} παραγγελίες ή τιμολογήσεις που δεν έχουν αποσταλεί.Θα θέλατε να σταλούν τώρα;",
							cnt - 1);
						if (fh.ShowMsg(MsgTxt,FormHelper.MainForm.Text,
							MessageBoxButtons.YesNo,MessageBoxIcon.Question,
							MessageBoxDefaultButton.Button1) == DialogResult.Yes)
							suggestSend = true;
					}

					rq = new cISHOP1(iFunc.RemoteDB,iFunc.AlternateDB,iFunc.Cishop,iFunc.Gzip,iFunc.TimeoutPeriod);
					rq.ResellerId = FormHelper.MainForm.ReselID;
					// Built inside the transaction so the uncommitted rows are included; null
					// aborts the save.
					DataSet data = iFunc.MakeOrderDataSet(tx,new_order_id);
					if (data == null)
						throw excToThrow;

					rq.AddDataSet(data);

					rq.ToDo = orderflag;
					rq.ExecuteSync();
					// Failure means no result, no queries, or a failed first query. For
					// AllOrNothing or Available, the user may accept a backorder, which commits
					// the order unsent, or refuse, which rolls the save back. Other modes only
					// warn and commit unsent.
					if (!rq.ret || rq.nQueries == 0 || !rq[0].Ret)
					{
						if (orderflag == OrderHowTo.AllOrNothing || orderflag == OrderHowTo.Available)
						{
							if (fh.ShowMsg(String.Format("{0}\r\n{1}",nocomm_str,nocomm_wantbackorder_query),
								"Ερώτηση",MessageBoxButtons.YesNo,MessageBoxIcon.Question,MessageBoxDefaultButton.Button1) == DialogResult.Yes)
								orderflag = OrderHowTo.Backorder;
							else
								throw new Exception("Απορρίφθηκε");
						}
						else
							fh.ShowMsg(nocomm_str,FormHelper.MainForm.Text);
					}
					else
					{
						bool marksent = true;

						if (orderflag == OrderHowTo.AllOrNothing)
						{
							// For AllOrNothing, the order is kept only if the server completed it
							// in full.
							if(!rq.Done)
								throw new Exception("Δεν μπόρεσε να εκτελεστεί ολόκληρη η παραγγελία");
						}
						else if (orderflag == OrderHowTo.Available)
						{
							// From here the server holds the order, so a later failure shows a
							// warning that the local copy was not saved.
							needs_fix = true;
							// Local quantities are adjusted from the returned dataset; a result of
							// 0 leaves the order unmarked as sent.
							if (iFunc.UpdateQuantities(tx,new_order_id,rq[0].DataSet) == 0)
							{
								marksent = false;
							}
						}
						if (marksent)
							iFunc.MarkOrderAsSent(tx,new_order_id,rq.TransactionId);
					}
				}

				// The issue counter and any sync run only after the commit succeeds.
				tx.Commit();
				if (isEntyp) entypon.num++;
				ret = new_order_id;

				if (suggestSend)
					FormHelper.MainForm.DoSync(Form1.SyncEnum.SendOrders);
			}
			catch(Exception exc)
			{
				// Rollback discards every row of this save; ret stays 0.
				tx.Rollback();

				if (needs_fix)
				{
					fh.ShowMsg("Η παραγγελία έχει καταγραφεί στα κεντρικά \r\n\t\t\t\t\t\tαλλά όχι στην τοπική βάση.","ΣΟΒΑΡΟ ΛΑΘΟΣ ΣΥΓΧΡΟΝΙΣΜΟΥ",
						MessageBoxButtons.OK,MessageBoxIcon.Error,MessageBoxDefaultButton.Button1);
				}
				iFunc.ExcMessage  (exc);
			}
			tx = null;
			 return ret;
		}
		/// <summary>
		/// The left join keeps orders with no ORD_SENT property, leaving temporary ones out. A
		/// null, DBNull or unconvertible result gives 0.
		/// </summary>
		static int UnsentOrders(SqlCeTransaction tx)
		{
			int ret = 0;
			SqlCeCommand cmd;
			cmd = new SqlCeCommand(@"SELECT COUNT(*) FROM ORDER_MAIN t1 LEFT JOIN
					ORDER_PROP t2 ON (t1.ORDERID=t2.ORDERID AND PNAME='ORD_SENT')
					WHERE t2.ORDERID IS NULL AND STATE<>9999",iFunc.DB,tx);

			object val = cmd.ExecuteScalar();
			if (val != null && val != DBNull.Value)
			{
				try{ret = Convert.ToInt32(val);}
				catch{}
			}

			return ret;
		}

		private void DocID_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 is a plain order. A higher index selects a document type, enables Stock,
			// hides OrdTest and disables the order button.
			isEntyp = (Stock.Enabled = (DocID.SelectedIndex > 0));
			entypon = isEntyp ? (DocID.Items[DocID.SelectedIndex] as Form1.EntypAllowed) : null;
			// A delivery reason defaults to the first entry when a document is chosen with none
			// set.
			if (isEntyp && DlvReason.Text.Length == 0)
				DlvReason.SelectedIndex = 0;

			OrdTest.Visible = !isEntyp;
			FormHelper.MainForm[BToolType.OrderOK].Enabled = !isEntyp;

			UpdateButtons();
		}

		private void CreditDays_TextChanged(object sender, System.EventArgs e)
		{
			TextBox tb = sender as TextBox;
			// Empty or unparsable text gives 0.
			try {ord_creditdays = (tb == null) ? 0 : int.Parse(tb.Text);}
			catch {ord_creditdays = 0;}
		}
	}
	
}
