/*
 * Loads a stored order from the local SQL CE database into this form and handles the form's
 * cancel, navigation and field-sync events. DisplayOrder reads the order header, properties,
 * signature and lines, then decides from the document type and cancel permissions whether the
 * cancel button shows. For a positive id it also locks the form. The cancel path either cancels an
 * order remotely and deletes it locally, or reverses the lines into a cancellation document
 * through UpdateFiles and prints it. The code shares form state across these handlers, mainly
 * dispOrder, dispDocID, dispOrderSent, dispCancelSeq and ItemLines.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlServerCe;
using System.Data;
using com.bratanix;
using com.bratanix.IncaControls;

namespace pocketerp
{
	public partial class Invoice : System.Windows.Forms.Form, IIncaForm
	{
		/// <summary>
		/// The sign of order selects the mode and its absolute value is the ORDERID. For example,
		/// -42 and 42 both load order 42. Only 42 builds read-only labels and locks the form
		/// afterwards. Zero loads nothing and leaves the form as it is.
		/// </summary>
		public void DisplayOrder(int order)
		{
			if (order == 0) return;
			
			SqlCeDataReader rs = null;
			try
			{
				ItemLine oli = new ItemLine();
				ItemLines.Clear();
				SqlCeCommand cmd = iFunc.DB.CreateCommand();
				// Each result row is one order line, with the header, signature and stock columns
				// repeated on every row. That is why header fields are read from the first row
				// only.
				cmd.CommandText = @"SELECT *,ol.DISCOUNT as OL_DISCOUNT FROM ORDER_MAIN om
					LEFT JOIN ORDER_SIG os ON (om.ORDERID=os.ORDERID) 					
					LEFT JOIN ORDER_LINE ol ON (om.ORDERID=ol.ORDERID)
					LEFT JOIN ISHOP_S81 s81 ON (om.AGENTID=s81.AGENTID AND ol.ICODE=S81COD1
						AND ol.ISUBCODE=S81SUBCOD AND S81WAREHOUSE=?) WHERE om.AGENTID=? AND om.ORDERID=?";
				// The placeholders are positional, so parameters must be added in the order
				// warehouse, agent, order to match the three '?' in the query.
				cmd.Parameters.Add("S81WAREHOUSE",
					SqlDbType.Int).Value = FormHelper.MainForm.WarehouseID;
				cmd.Parameters.Add("AGENTID",
					SqlDbType.Int).Value = FormHelper.MainForm.AgentID;
				cmd.Parameters.Add("ORDERID", SqlDbType.Int).Value = (order < 0) ? -order : order;
				DataSet ds = new DataSet();

				// The ORDER_PROP rows for this order go into ds, which the later FindValue,
				// FormatCustomerData and UpdateCustomerData calls read from.
				SqlCeCommand select = new SqlCeCommand("SELECT * FROM ORDER_PROP WHERE ORDERID=?",iFunc.DB);
				select.Parameters.Add("ORDERID",SqlDbType.Int).Value = (order < 0) ? -order : order;
				SqlCeDataAdapter da = new SqlCeDataAdapter(select);
				da.Fill(ds);
								
				DataSet ods = null;
				DataTable ot = null;
				// The item lookup command and its adapter are built once before the loop and
				// reused for each line, with only CODE changing per row.
				select = new SqlCeCommand("SELECT * FROM ISHOP_ITEM WHERE AGENTID=? AND CODE=?",iFunc.DB);
				SqlCeParameterCollection sp = select.Parameters;
				sp.Add("AGENTID", FormHelper.MainForm.AgentID);
				sp.Add("CODE", SqlDbType.NVarChar);
				da = new SqlCeDataAdapter(select);
				
				rs = cmd.ExecuteReader();
				int i = 0;
				bool discountcalc = false;
				decimal gdiscount = 0;
				string reason = string.Empty;
				while (rs.Read())
				{
					if (i == 0)
					{
						// Because of the LEFT JOIN, an order with no lines still returns one row
						// with a null ORDLINE. Breaking here leaves ItemLines empty and the header
						// fields untouched.
						if (Convert.IsDBNull(rs["ORDLINE"])) break;

						Login.Text = (string)rs["MBR_LOGIN"];
						dispDocID = (int)rs["DOCID"];
						
						reason = (string)rs["DLVREASON"];

						// An editable copy selects the stored document type and delivery reason in
						// the existing combos, and any selection error is ignored.
						if (order < 0)
						{
							try {DocID.SelectedIndex = dispDocID;} catch {}

							try {DlvReason.SelectedIndex = DlvReason.Items.IndexOf(reason);}
							catch {}
						}
						else
						{
							// A printed order gets plain labels over the document and reason
							// controls instead. At this point dispSeq and dispNr still hold their
							// earlier values, so the text is rebuilt after they are read.
							docstr = new Label();
							docstr.Location = DocLabel.Location;
							docstr.Size = DocLabel.Size;
							docstr.Width = base.Width;
							string t = string.Format("{0} {1} {2}",iFunc.GetEntypDesc(dispDocID),
								dispSeq,dispNr);
							docstr.Text = t.Trim();
							dlvr = new Label();
							dlvr.Location = DlvReason.Location;
							dlvr.Size = DlvReason.Size;
							dlvr.Text = reason;
							tabPage0.Controls.Add(docstr);
							tabPage0.Controls.Add(dlvr);
						}

						dispSeq = iFunc.FindValue(ds, "ORD_ISSUESEQ");
						try
						{
							// A missing or non-numeric ORD_ISSUENR makes dispNr 0.
							dispNr = Convert.ToInt32(iFunc.FindValue(ds, "ORD_ISSUENR"));
						}
						catch
						{
							dispNr = 0;
						}
						if (docstr != null) docstr.Text = string.Format("{0} {1} {2}", iFunc.GetEntypDesc(dispDocID), dispSeq, dispNr).Trim();
						DlvCost.Text = Convert.ToDecimal(rs["DLVCOST"]).ToString(iFunc.PriceFormat);
						CreditDays.Text = ((int)rs["CREDITDAYS"]).ToString();

						// check once!
						try
						{ if (Convert.IsDBNull(rs["DISCOUNTCALC"])) discountcalc = false;
							else discountcalc = !((short)rs["DISCOUNTCALC"] == 0); }
						catch {discountcalc = false;}

						try 
						{
							if (Convert.IsDBNull(rs["DISCOUNT"])) gdiscount = 0;
							else gdiscount = Convert.ToDecimal(rs["DISCOUNT"]);
						}
						catch
						{
							gdiscount = 0;
						}
						tdiscount.Text = gdiscount.ToString(iFunc.DiscPercFormat);

						Comments.Text = (string)rs["COMMENT"];

						CustomerData.Text = iFunc.FormatCustomerData(ds);
						VatNo.Text = iFunc.FindValue(ds, "MBR_VATNO");
						Doy.Text = iFunc.FindValue(ds, "MBR_DOY");

						iFunc.UpdateCustomerData(FormHelper.MainForm, ds);

						// The first two Int16 values of the blob are taken as the signature width
						// and height before the whole blob is loaded. Any failure clears the
						// signature.
						object bitmap = rs["ORDSIGN"];
						try
						{
							byte[] b = bitmap as byte[];
							if (b != null)
							{
								signature1.Width = BitConverter.ToInt16(b,0);
								signature1.Height = BitConverter.ToInt16(b,2);
								signature1.LoadSignatureEx(b);
							}
						}
						catch
						{
							signature1.Clear();
						}
									
						string check = string.Empty;
						string val = string.Empty;

						// DlvTb mixes property-name strings with controls, and each string sets
						// the key for the controls that follow it. For example, "X", tb1, cb1
						// fills both from property X. A combo takes the value as an integer and
						// matches it against MenuRepRec IDs, or uses it directly as the index.
						// Empty combos and per-control errors are skipped.
						foreach (object o in DlvTb)
						{
							try
							{
								if (o is string)
									check = o as string;
								else if (o is TextBox || o is ComboBox)
								{
									val = iFunc.FindValue(ds, check);
									TextBox tb = o as TextBox;						
									ComboBox cb = o as ComboBox;
									if (tb != null) tb.Text = val;
									if (cb != null)
									{
										if (cb.Items.Count <= 0) continue;
										int cbi = -1;
										try
										{
											cbi = Convert.ToInt32(val.Trim());
											if (cb.Items[0] is MenuRepRec)
											{
												int j = -1;
												foreach (MenuRepRec mr in cb.Items)
												{
													j++;
													if (mr.ID == cbi)
													{
														cb.SelectedIndex = j;
														break;
													}
												}
											}
											else cb.SelectedIndex = cbi;
										}
										catch 
										{}
									}
								}
							}
							catch
							{}
						}
						
						try
						{
							// If ORD_SENT is missing or not numeric, dispOrderSent keeps its
							// previous value.
							dispOrderSent = Convert.ToInt32(iFunc.FindValue(ds, "ORD_SENT"));
						}
						catch { }
					}

					oli.clear();
					oli.code = iFunc.Str(rs,"ICODE");
					oli.subcode = iFunc.Str(rs,"ISUBCODE");
					oli.desc = iFunc.Str(rs,"INAME");
					oli.unit = iFunc.Str(rs,"UNIT");
					oli.vatperc = Convert.ToDecimal(rs["VATPER"]);
					oli.price = Convert.ToDecimal(rs["PRICE"]);
					oli.discount = Convert.ToDecimal(rs["OL_DISCOUNT"]);
					oli.Calc = discountcalc;
					oli.GDiscount = gdiscount;
					oli.qua = Convert.ToDecimal(rs["QUANTITY"]);
					// The item master row is only used as a fallback when the line has no stored
					// weight or volume.
					try
					{
						ods = new DataSet();
						select.Parameters["CODE"].Value = rs["ICODE"];
						da.Fill(ods);
						ot = ods.Tables[0];
					}
					catch {}
					if (rs["SWEIGHT"] == DBNull.Value)
					{
						oli.weight = 0;
						if (ot != null)
						{
							try {oli.weight = (decimal)ot.Rows[0]["SWEIGHT"];}
							catch {}
						}
					}
					else oli.weight = Convert.ToDecimal(rs["SWEIGHT"]) / oli.qua;
					if (rs["SVOLUME"] == DBNull.Value)
					{
						oli.volume = 0;
						if (ot != null)
						{
							try {oli.volume = (decimal)ot.Rows[0]["SVOLUME"];}
							catch {}
						}
					}
					else oli.volume = Convert.ToDecimal(rs["SVOLUME"]) / oli.qua;
					// The stock columns are null when no ISHOP_S81 row matched for this warehouse,
					// and are then read as 0. Available stock is on-hand minus ordered, for
					// example 10 - 3 = 7.
					oli.itemqua = rs.IsDBNull(rs.GetOrdinal("S81QUA1")) ? 0 : Convert.ToDecimal(rs["S81QUA1"]);
					oli.orderedqua = rs.IsDBNull(rs.GetOrdinal("S81ORDQ1")) ? 0 : Convert.ToDecimal(rs["S81ORDQ1"]);
					oli.availqua = oli.itemqua - oli.orderedqua;
					ItemLines.Add(oli);
					i++;
				}

				rs.Close();
			}
			catch (Exception e)
			{
				// On any failure the reader is closed and the login and lines are cleared.
				// Execution still continues to the list refresh and button setup below.
				if (rs != null) rs.Close();
				Login.Text = "";
				ItemLines.Clear();
				iFunc.ExcMessage(e);
			}
			UpdateListView();
			
			// The cancel button is hidden when dispOrder is non-negative and the document is
			// neither a cancellable order nor a cancellable invoice, or when it already has a
			// cancellation. Otherwise CancelOrder takes Finish's position and Ok is enabled.
			if (dispOrder >= 0 && (dispDocID!=(int)P_Type.Order || !AllowCancel) &&
				(!(CanCancelInvoice && dispDocID != (int)P_Type.Cancellation)
				|| IsEntypCancelled() != 0))
			{
				Cancel.Left = (base.Width - Cancel.Width) / 2;
				CancelOrder.Visible = false;
				FormHelper.MainForm[BToolType.Ok].Enabled = false;
			}
			else
			{
				CancelOrder.Location = Finish.Location;
				CancelOrder.Visible = true;
				FormHelper.MainForm[BToolType.Ok].Enabled = true;
			}

			if (order > 0)		// printed order: no editing is possible
			{
				lv.CheckBoxes = false;
				lv.ContextMenu = null;
				FormHelper.SetVisible(false,DocLabel,DocID,
					tabPage1,button3,DlvCb,DlvReason,
					Finish,OrdTest,ClearSig);
				// The item-entry tab is removed entirely, not just hidden.
				tabControl1.TabPages.RemoveAt(tabControl1.TabPages.IndexOf(tabPage1));
				FormHelper.MainForm[BToolType.Plus].Enabled = FormHelper.MainForm[BToolType.Minus].Enabled = false;
				signature1.Enabled = false;
				fh.SetReadOnly(true, Login,DlvAddr1,DlvAddr2,DlvZip,DlvCity,
					DlvPhone,DlvFax,DlvCost,Comments,Depart,CreditDays,tdiscount);
			}
		}
	
		/// <summary>
		/// Finds an order whose ORD_CANCELED_ORDERID property equals dispOrder as text and returns
		/// that order's ID, or 0 when there is none.
		/// </summary>
		private int IsEntypCancelled()
		{
			SqlCeCommand cmd = new SqlCeCommand(@"SELECT ORDERID FROM ORDER_PROP WHERE PNAME='ORD_CANCELED_ORDERID'
				AND PVALUE=?",iFunc.DB);
			cmd.Parameters.Add("PVALUE",SqlDbType.NVarChar).Value = dispOrder.ToString();
			object o = cmd.ExecuteScalar();
			if (o != null) return (int)o;
			return 0;
		}

		private void FillDlvReason()
		{
			FillMenuRepCombo(DlvReason,4,1,false);
		}

		/// <summary>
		/// With how 0 the combo is cleared before reading, even if no rows come back. With how &gt;
		/// 0 it is cleared only when the first row arrives, so an empty result keeps the old items.
		/// The sorted flag picks the command ordered by description instead of by ID.
		/// </summary>
		private void FillMenuRepCombo(ComboBox cb, int menutype, int how, bool sorted)
		{
			SqlCeCommand readmenu = sorted ? FormHelper.MainForm.Sql.ReadMenuRepCommandByDes :
				FormHelper.MainForm.Sql.ReadMenuRepCommandById;
			readmenu.Parameters["MENUTYPE"].Value = menutype;
			SqlCeDataReader rs = readmenu.ExecuteReader();
			int k = 0;
			if (how == 0) cb.Items.Clear();
			while (rs.Read())
			{
				if (how > 0 && k == 0) cb.Items.Clear();
				cb.Items.Add(new MenuRepRec((int)rs["MENUID"],(string)rs["MENUDES"]));
				k++;
			}
			rs.Close();
		}

		/// <summary>
		/// Selects the first MenuRepRec whose ID equals val and skips items of any other type. It
		/// ends with no selection if nothing matches.
		/// </summary>
		private static void SelectApprIndex(ComboBox cb, int val)
		{
			int i, n = cb.Items.Count;
			for (i = 0; i < n; i++)
			{
				MenuRepRec mr = cb.Items[i] as MenuRepRec;
				if (mr == null) continue;
				if (val == mr.ID)
				{
					cb.SelectedIndex = i;
					return;
				}
			}
			cb.SelectedIndex = -1;
		}

		private void lv_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (lv.SelectedIndices.Count > 0)
			{
				Code.Text = lv.Items[lv.SelectedIndices[0]].Text;
				// Subitem 7 of the list row holds the subcode text that SubcodeLocator matches.
				SubcodeLocator = lv.Items[lv.SelectedIndices[0]].SubItems[7].Text;
			}
		}

		/// <summary>
		/// The setter matches on the SUBCODE column of each item's row, treating null as empty.
		/// When nothing matches it clears both the selection and the typed text.
		/// </summary>
		public string SubcodeLocator
		{
			set
			{
				int k = 0;
				foreach (subcode s in Subcode.Items)
				{
					string val = s.r.IsNull("SUBCODE") ? string.Empty : (string)s.r["SUBCODE"];
					if (val == value)
					{
						Subcode.SelectedIndex = k;
						return;
					}
					k++;
				}
				Subcode.SelectedIndex = -1;
				Subcode.Text = string.Empty;
			}
		}

		/// <summary>
		/// Sends every line's quantity to the remote service as a test-only request. On success the
		/// first result's DataSet is shown next to the lines.
		/// </summary>
		private void RemoteOrder_Click(object sender, System.EventArgs e)
		{
			cISHOP1 ish = new cISHOP1(iFunc.RemoteDB,iFunc.AlternateDB,
										iFunc.Cishop,iFunc.Gzip,iFunc.TimeoutPeriod);
			ish.ResellerId = FormHelper.MainForm.ReselID;
			ish.ToDo = OrderHowTo.TestOnly;

			foreach (ItemLine r in ItemLines)
				ish.AddQuantity(r.code,r.subcode,r.qua);

			ish.ExecuteSync();

			if (!ish.ret)
				fh.ShowMsg(test_failed, "Λάθος", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error, 
					MessageBoxDefaultButton.Button1);
			else
				RemoteOrder.Show(true,FormHelper.MainForm,
					ItemLines,ish[0].DataSet);
		}

		private void DlvCb_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 leaves the address fields editable. Index 1 clears them and index 2 or above
			// copies the chosen delivery entry, with both of those making the fields read-only.
			fh.SetReadOnly(DlvCb.SelectedIndex > 0, DlvAddr1,DlvAddr2,DlvZip,
				DlvCity,DlvPhone,DlvFax);
			if (DlvCb.SelectedIndex == 1)
			{
				DlvAddr1.Text = DlvAddr2.Text = DlvZip.Text = DlvCity.Text =
					DlvPhone.Text = DlvFax.Text = "";
			}
			else if (DlvCb.SelectedIndex > 1)
			{
				delivery d = (delivery)DlvCb.Items[DlvCb.SelectedIndex];
				DlvAddr1.Text = d.addr1; DlvAddr2.Text = d.addr2;
				DlvCity.Text = d.city; DlvZip.Text = d.zip;
				DlvPhone.Text = d.phone; DlvFax.Text = d.fax;
			}
		}

		/// <summary>
		/// Orders go through CancelDisplayedOrder, while document ids 1 to 4 and 7 become
		/// cancellation documents. Any other id does nothing after the confirmation. The series
		/// menu is shown above the button only when it has more than one entry, and choosing an
		/// item sets dispCancelSeq through mi_Click.
		/// </summary>
		private void CancelOrder_Click(object sender, System.EventArgs e)
		{
			if (IncaGlobal.Confirm("Ακύρωση " + 
				(dispDocID == (int)P_Type.Order ? "παραγγελίας" : "εντύπου"))
				!= DialogResult.Yes) return;
			if (dispDocID == (int)P_Type.Order)
				CancelDisplayedOrder(null,true);
			else if ((dispDocID >= 1 && dispDocID <= 4) ||
				dispDocID == 7)
			{
				if (CancelMenu.MenuItems.Count > 1)
					CancelMenu.Show(CancelOrder.Parent,
						new Point(CancelOrder.Location.X,
						CancelOrder.Location.Y -
						CancelOrder.Size.Height * CancelMenu.MenuItems.Count));
				CancelDisplayedInvoice();
			}
		}

		private void CancelDisplayedOrder(SqlCeTransaction tx, bool closeorderform)
		{
			// An order already sent must be cancelled remotely first. If that fails, the method
			// returns and the local row stays.
			if (dispOrderSent > 0)
			{
				cISHOP1 ish = new cISHOP1(iFunc.RemoteDB,iFunc.AlternateDB,iFunc.Cishop,
					iFunc.Gzip,iFunc.TimeoutPeriod);
				ish.ResellerId = FormHelper.MainForm.ReselID;
				ish.ToDo = OrderHowTo.CancelOrder;
				ish.AddOrderToCancel(dispOrderSent);
				ish.ExecuteSync();
				if (!ish.ret)
				{
					fh.ShowMsg(cancelorder_failed, "Λάθος", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error, 
						MessageBoxDefaultButton.Button1);
					return;
				}
			}

			try
			{
				// The delete uses the absolute order id and the given transaction, which may be
				// null. The failure message differs depending on whether the remote copy was
				// already cancelled.
				SqlCeCommand purge_order = new SqlCeCommand("DELETE FROM ORDER_MAIN WHERE ORDERID=?",
					iFunc.DB,tx);
				purge_order.Parameters.Add("ORDERID",SqlDbType.Int).Value = 
					(dispOrder < 0) ? -dispOrder : dispOrder;
				purge_order.ExecuteNonQuery();
			}
			catch
			{
				if (dispOrderSent > 0)
					fh.ShowMsg(@"Η παραγγελία έχει διαγραφεί από τα κεντρικά 
						αλλά όχι από την τοπική βάση.", "ΣΟΒΑΡΟ ΛΑΘΟΣ ΣΥΓΧΡΟΝΙΣΜΟΥ", 
						MessageBoxButtons.OK, 
						MessageBoxIcon.Error, 
						MessageBoxDefaultButton.Button1);
				else
					fh.ShowMsg("Η παραγγελία δεν μπόρεσε να διαγραφεί", "Λάθος", 
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error, 
					MessageBoxDefaultButton.Button1);
			}

			// InvoiceOnClosed is attached to Closed before Cancel_Click so the caller is notified
			// when the form closes.
			if (closeorderform)
			{
				if (InvoiceOnClosed != null) 
					base.Closed += InvoiceOnClosed;
				Cancel_Click(Cancel,null);
			}
		}
		
		private void CancelDisplayedInvoice()
		{
			// orderflag is set before the confirmation, so it stays Invoicing even if the user
			// declines.
			orderflag = OrderHowTo.Invoicing;

			if (IncaGlobal.Confirm("Οριστική καταχώρηση")
				!= DialogResult.Yes) return;

			// Negating each quantity makes the new document reverse the original. For example, a
			// line of 5 becomes -5.
			for (int i=0; i<ItemLines.Count; i++)
			{
				ItemLine o = (ItemLine)ItemLines[i];
				o.qua = -o.qua;
				ItemLines[i] = o;
			}
			UpdateTotals();
			isEntyp = true;
			// Picks the allowed cancellation document whose series equals dispCancelSeq. If none
			// matches, entypon keeps its previous value.
			foreach (Form1.EntypAllowed e in FormHelper.MainForm.EntypList)
				if (e.docid == (int)P_Type.Cancellation &&
					e.seq == dispCancelSeq)
				{
					entypon = e;
					break;
				}
			cISHOP1 ish;
			// UpdateFiles returning a positive id means the document was stored, and only then is
			// it printed and the form closed.
			int ordid = UpdateFiles(false,orderflag,out ish);
			if (ordid > 0)
			{
				Printer.print_order(FormHelper.MainForm,ordid);
				if (InvoiceOnClosed != null)
					base.Closed += InvoiceOnClosed;
				Cancel_Click(Cancel,null);
			}
		}

		public DialogResult DeeperResult
		{
			set
			{
				// After a nested dialog returns OK, the quantity text is selected so the next
				// input overwrites it.
				if (value == DialogResult.OK)
				{
					Quantity.Focus();
					Quantity.Select(0,Quantity.Text.Length);
				}
			}
		}

		private void mi_Click(object sender, System.EventArgs e)
		{
			try
			{
				dispCancelSeq = (sender as MenuItem).Text;
			}
			catch {}
		}

		private void Invoice_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Saves the list's column widths under "Invoice" and pops the toolbar state on
			// closing.
			iFunc.StoreListViewColumnWidths(lv,"Invoice");

			BTool.PopState();
		}

		public EventHandler InvoiceOnClosed
		{
			get { return m_OnClosed; }
			set 
			{ 
				// A handler is kept only while dispOrder is positive, so for other orders nothing
				// is attached to Closed.
				if (dispOrder > 0)
					m_OnClosed = value; 
				else
					m_OnClosed = null;
			}
		}

		private void Left_Click(object sender, System.EventArgs e)
		{
			// Moving left from the first tab wraps to the last tab.
			if (tabControl1.SelectedIndex == 0)
				tabControl1.SelectedIndex = tabControl1.TabPages.Count - 1;
			else tabControl1.SelectedIndex -= 1;
		}

		private void Right_Click(object sender, System.EventArgs e)
		{
			// Moving right from the last tab wraps to the first, and the newly selected page gets
			// focus.
			if (tabControl1.SelectedIndex == tabControl1.TabPages.Count - 1)
				tabControl1.SelectedIndex = 0;
			else tabControl1.SelectedIndex += 1;
			tabControl1.TabPages[tabControl1.SelectedIndex].Focus();
		}

		private void OnTabEvent()
		{
			// While dispOrder is positive the toolbar's Add button is left unchanged. Otherwise
			// tab 0 and tab 1 each wire it to a different handler, and any other tab removes its
			// handler.
			if (dispOrder > 0) return;
			int i = tabControl1.SelectedIndex;
			BTool plus = FormHelper.MainForm[BToolType.Add];

			if (i == 0)
			{
				plus.Handler = new EventHandler(button3_Click);
				plus.Enabled = true;
				DocID.Focus();
			}
			else if (i == 1)
			{
				plus.Handler = new EventHandler(button2_Click);
				plus.Enabled = true;
				Code.Focus();
			}
			else
				plus.Handler = null;
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			OnTabEvent();
		}

		private void ClearSig_Click(object sender, System.EventArgs e)
		{
			signature1.Clear();
		}

		private void Caps_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			iFunc.CapsKeyPress(sender,e);
		}

		private void minus_Click(object sender, System.EventArgs e)
		{
			AddQuantity(true);
		}
		
		private void tdiscount_TextChanged(object sender, System.EventArgs e)
		{
			decimal d = 0;
			// Text that cannot be parsed counts as a 0% discount. The value is stored in every
			// line, and each changed line is written back into the list.
			try {d = decimal.Parse(tdiscount.Text.Trim());} catch {}
			int i,n = ItemLines.Count;
			for (i=0; i<n; i++)
			{
				ItemLine o = (ItemLine)ItemLines[i];
				o.GDiscount = d;
				ItemLines[i] = o;
			}
			UpdateListView();
		}

		private void tabControl1_GotFocus(object sender, System.EventArgs e)
		{
			OnTabEvent();
		}

		private void OnComboSelectedIndexChanged(object sender, System.EventArgs e)
		{
			ComboBox cb = sender as ComboBox;
			if (cb == null) return;
			TextBox tb;
			// Only the Payment and DlvMode combos are mirrored into their text boxes, and the box
			// is emptied when nothing is selected.
			if (cb.Equals(Payment)) tb = PaymentText;
				else if (cb.Equals(DlvMode)) tb = DlvModeText;
				else return;
			if (cb.SelectedIndex >= 0)
				tb.Text = cb.Text;
			else
				tb.Text = string.Empty;
		}
	}
}
