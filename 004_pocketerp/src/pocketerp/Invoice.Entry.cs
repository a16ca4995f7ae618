/*
 * Handles entry for the Invoice form. IncaInit wires the toolbar, prepares the item, barcode,
 * subitem and stock commands, and fills the document types and the cancellation menu. It then
 * shows a saved order (dispOrder) or starts a new entry, and takes InitSnapshot. A customer change
 * runs CustomerChanged, which loads delivery addresses and repeats the item lookup.
 * ItemCodeChanged selects the typed item into the current line cil through SelectItem. AddQuantity
 * merges cil into ItemLines, and UpdateListView redraws the basket, totals and buttons.
 * Finish_Click reads stock for every line and saves through UpdateFiles.
 */
using System;
using System.Data;
using System.Data.SqlServerCe;
using System.Windows.Forms;
using com.bratanix;

namespace pocketerp
{
	public partial class Invoice
	{
		/// <summary>
		/// The quantity format is "F" plus QuaDec as two digits, so QuaDec 3 gives "F03". It is set
		/// in IncaInit.
		/// </summary>
		string qds;

		/// <summary>
		/// Πρόσημο της κίνησης αποθέματος του νέου εντύπου: έξοδος για παραγγελία και εντύπους 1, 2, 7, είσοδος για 3, 4
		/// </summary>
		int StockSign
		{
			get
			{
				int d = isEntyp ? entypon.docid : (int)P_Type.Order;
				// Docid 3 or 4 gives +1, docid 2 or less or 7 gives -1, and any other value, such
				// as 5, gives 0. A new order uses (int)P_Type.Order in the same test.
				return d == 3 || d == 4 ? 1 : (d <= 2 || d == 7 ? -1 : 0);
			}
		}

		public void IncaInit()
		{
			Form1 F = FormHelper.MainForm;
			BTool.PushState();
			BTool.ClearAllHandlers();
			SetTool(BToolType.Left, new EventHandler(Left_Click));
			SetTool(BToolType.Right, new EventHandler(Right_Click));
			SetTool(BToolType.Cancel, new EventHandler(Cancel_Click));
			// When a saved order is shown, Ok cancels it and Print reprints it; for a new entry,
			// Ok finishes.
			SetTool(BToolType.Ok, dispOrder > 0 ? new EventHandler(CancelOrder_Click) : new EventHandler(Finish_Click));
			if (dispOrder > 0)
				SetTool(BToolType.Print, new EventHandler(Print_Click));
			SetTool(BToolType.RTest, new EventHandler(RemoteOrder_Click));
			SetTool(BToolType.Plus, new EventHandler(plus_Click));
			SetTool(BToolType.Minus, new EventHandler(minus_Click));

			qds = string.Format("F{0:00}", F.QuaDec);
			// ItemCodeChanged binds the same code to both CODE and BARCODE of this shared command.
			itemcmd = F.Sql.InvCmd;
			barcodecmd = new SqlCeCommand("SELECT CODE FROM ISHOP_ITEM WHERE AGENTID=? AND BARCODE=?", iFunc.DB);
			barcodecmd.Parameters.Add("AGENTID", F.AgentID);
			barcodecmd.Parameters.Add("BARCODE", SqlDbType.NVarChar);
			subitemcmd = new SqlCeCommand("SELECT * FROM ISHOP_SUBITEM WHERE AGENTID=? AND CODE=? ORDER BY SUBCODE", iFunc.DB);
			subitemcmd.Parameters.Add("AGENTID", F.AgentID);
			subitemcmd.Parameters.Add("CODE", SqlDbType.NVarChar);
			stockcmd = new SqlCeCommand(@"SELECT * FROM ISHOP_S81 WHERE AGENTID=? AND S81WAREHOUSE=?
				AND S81COD1=? AND S81SUBCOD=?", iFunc.DB);
			stockcmd.Parameters.Add("AGENTID", F.AgentID);
			stockcmd.Parameters.Add("S81WAREHOUSE", SqlDbType.Int);
			stockcmd.Parameters.Add("S81COD1", SqlDbType.NVarChar);
			stockcmd.Parameters.Add("S81SUBCOD", SqlDbType.NVarChar);

			// Cancellation series go only to CancelMenu, and docid 11 is skipped. Sel keeps the
			// first ProposedDocId entry, unless a later one also matches ProposedSeq. Example:
			// with entries [2, 1/A, 1/B], ProposedDocId 1 and ProposedSeq B, sel becomes 1 and
			// then 2; with seq C it stays 1.
			int sel = 0;
			CancelMenu = new ContextMenu();
			foreach (Form1.EntypAllowed ea in F.EntypList)
			{
				if (ea.docid == (int)P_Type.Cancellation)
				{
					MenuItem mi = new MenuItem();
					mi.Text = ea.seq;
					mi.Click += new EventHandler(mi_Click);
					CancelMenu.MenuItems.Add(mi);
					if (dispCancelSeq == null) dispCancelSeq = ea.seq;
				}
				else if (ea.docid != 11)
				{
					DocID.Items.Add(ea);
					if (ea.docid == iFunc.ProposedDocId && (sel == 0 || ea.seq == iFunc.ProposedSeq))
						sel = DocID.Items.Count - 1;
				}
			}
			// Cancelling an invoice needs both AllowCancel and at least one cancellation series.
			CanCancelInvoice = AllowCancel && CancelMenu.MenuItems.Count > 0;
			FillDlvReason();
			FillMenuRepCombo(DlvMode, 2, 1, false);
			FillMenuRepCombo(Payment, 3, 1, false);
			iFunc.GetListViewColumnWidths(lv, "Invoice");

			if (dispOrder != 0)
				DisplayOrder(dispOrder);
			else
			{
				DocID.SelectedIndex = sel;
				Login.Text = dispCustomer;
			}
			UpdateButtons();
			OnTabEvent();
			// The snapshot is taken after all initial filling, so Cancel_Click asks for
			// confirmation only when the user has changed something.
			DataSnapshot.Fill(this, ref InitSnapshot);
			initsnapshotfilled = true;
			Cursor.Current = prev_cursor;
		}

		private static void SetTool(BToolType t, EventHandler h)
		{
			BTool B = FormHelper.MainForm[t];
			B.Handler = h;
			B.Enabled = true;
		}

		private void Cancel_Click(object sender, EventArgs e)
		{
			if (dispOrder != 0)
			{
				Close();
				return;
			}
			DataSnapshot.Fill(this, ref FinishSnapshot);
			if (!FinishSnapshot.Equals(InitSnapshot) &&
				IncaGlobal.Confirm("Ακύρωση καταχώρησης") != DialogResult.Yes) return;
			fh.SetMainResult(DialogResult.Cancel);
		}

		private void CustomerChanged(object sender, EventArgs e)
		{
			Form1 F = FormHelper.MainForm;
			string s = Login.Text.Trim();
			// The same trimmed text does nothing, so repeated change events do not reload the
			// delivery addresses.
			if (s == prev_cust) return;
			prev_cust = s;
			bIsCustomerSelected = s.Length != 0 && FormHelper.SelectCustomer(F, s) != null;
			CustomerData.Text = bIsCustomerSelected ? iFunc.FormatCustomerData(F) : string.Empty;
			VatNo.Text = bIsCustomerSelected ? F.Customer.VatNo : string.Empty;
			Doy.Text = bIsCustomerSelected ? F.Customer.Doy : string.Empty;
			while (DlvCb.Items.Count > 2) DlvCb.Items.RemoveAt(2);
			// Keeps the customer's delivery rows that have no reseller (NULL or 0) or that belong
			// to the current ReselID.
			SqlCeCommand cmd = new SqlCeCommand(@"SELECT * FROM ISHOP_DELIVERY WHERE AGENTID=? AND MBR_LOGIN=?
				AND (RESELID IS NULL OR RESELID=0 OR RESELID=?)", iFunc.DB);
			cmd.Parameters.Add("AGENTID", F.AgentID);
			cmd.Parameters.Add("MBR_LOGIN", s);
			cmd.Parameters.Add("RESELID", F.ReselID);
			DataSet ds = new DataSet();
			using (SqlCeDataAdapter a = new SqlCeDataAdapter(cmd)) a.Fill(ds);
			cmd.Dispose();
			foreach (DataRow r in ds.Tables[0].Rows)
			{
				delivery d = new delivery();
				d.branch = iFunc.Str(r, "BRANCH"); d.addr1 = iFunc.Str(r, "ADDR1"); d.addr2 = iFunc.Str(r, "ADDR2");
				d.city = iFunc.Str(r, "CITY"); d.zip = iFunc.Str(r, "ZIP"); d.phone = iFunc.Str(r, "PHONE");
				d.fax = iFunc.Str(r, "FAX"); d.state = iFunc.Str(r, "STATE"); d.country = iFunc.Str(r, "COUNTRY");
				d.email = iFunc.Str(r, "EMAIL");
				DlvCb.Items.Add(d);
			}
			DlvCb.SelectedIndex = 1;
			SelectApprIndex(DlvMode, F.Customer.DlvMethod);
			SelectApprIndex(Payment, F.Customer.PayMethod);
			// Forgetting the previous code forces ItemCodeChanged to look the item up again.
			// Pricing and VAT depend on the customer, and the lookup needs bIsCustomerSelected.
			prev_code = null;
			ItemCodeChanged(Code, EventArgs.Empty);
		}

		private void CustomerData_TextChanged(object sender, EventArgs e)
		{
			string[] l = CustomerData.Lines;
			Customer.Text = Customer2.Text = Customer3.Text = Customer4.Text = Customer5.Text =
				l.Length > 0 ? l[0] : string.Empty;
		}

		private void Finish_Click(object sender, EventArgs e)
		{
			if (!Finish.Enabled) return;
			// Documents always use Invoicing. An order uses Backorder when AutoBackorder is set or
			// the user answers yes. Otherwise a yes to the second question gives Available and a
			// no gives AllOrNothing.
			if (isEntyp)
				orderflag = OrderHowTo.Invoicing;
			else if (iFunc.AutoBackorder || Ask(backorder_query))
				orderflag = OrderHowTo.Backorder;
			else
				orderflag = Ask(allornothing_query) ? OrderHowTo.Available : OrderHowTo.AllOrNothing;
			// Each line is read, given fresh stock by ReadStock and written back at index i, so
			// UpdateFiles sees the current figures.
			for (int i = 0; i < ItemLines.Count; i++)
			{
				ItemLine l = (ItemLine)ItemLines[i];
				ReadStock(ref l);
				ItemLines[i] = l;
			}
			cISHOP1 ish;
			int ordid = UpdateFiles(false, orderflag, out ish);
			if (ordid <= 0) return;
			// Documents are always printed; orders are printed only when OrderPrinting is set.
			if (isEntyp || iFunc.OrderPrinting)
				Printer.print_order(FormHelper.MainForm, ordid);
			if (dispOrder != 0)
				Close();
			else
				fh.SetMainResult(DialogResult.OK);
		}

		// επανεκτύπωση του αποθηκευμένου παραστατικού
		private void Print_Click(object sender, EventArgs e)
		{
			Printer.print_order(FormHelper.MainForm, dispOrder);
		}

		private bool Ask(string q)
		{
			return fh.ShowMsg(q, "Ερώτηση", MessageBoxButtons.YesNo, MessageBoxIcon.Question,
				MessageBoxDefaultButton.Button1) == DialogResult.Yes;
		}

		private void ItemCodeChanged(object sender, EventArgs e)
		{
			// The flag stops nested runs while this handler changes the Subcode and text controls.
			if (inItemCodeChanged) return;
			inItemCodeChanged = true;
			try
			{
				// "A100/RED" gives code A100 and subcode RED; text without a slash gives subcode
				// null.
				object[] codes = ParseCode(Code.Text);
				string cd = (string)codes[0];
				// Only a change of the base code repeats the lookup. A change of the subcode alone
				// keeps the selected item.
				if (cd != prev_code)
				{
					prev_code = cd;
					prev_subcode = null;
					isItemSelected = false;
					cil.clear();
					Subcode.SelectedIndex = -1;
					Subcode.Items.Clear();
					Subcode.Text = ItemData.Text = AvailQua.Text = string.Empty;
					itemDS = new DataSet();
					// The lookup waits for a customer because SelectItem takes VAT and pricing
					// from F.Customer. Only the first matching row is used.
					if (cd.Length != 0 && bIsCustomerSelected)
					{
						itemcmd.Parameters["CODE"].Value = itemcmd.Parameters["BARCODE"].Value = cd;
						new SqlCeDataAdapter(itemcmd).Fill(itemDS);
						if (itemDS.Tables[0].Rows.Count > 0) SelectItem(itemDS.Tables[0].Rows[0]);
					}
				}
				if (codes[1] != null) SubcodeLocator = (string)codes[1];
				subcode sc = Subcode.SelectedItem as subcode;
				if (sc != prev_subcode)
				{
					prev_subcode = sc;
					cil.subcode = sc == null ? string.Empty : sc.SubCode;
				}
				UpdateButtons();
				Quantity_TextChanged(Quantity, EventArgs.Empty);
			}
			catch (Exception ex) { iFunc.ExcMessage(ex); }
			inItemCodeChanged = false;
		}

		/// <summary>
		/// Το είδος της γραμμής r γίνεται τρέχον: τιμή και πολιτική για τον πελάτη, ΦΠΑ κατά τον κωδικό ΦΠΑ του πελάτη, υποκωδικοί
		/// </summary>
		private void SelectItem(DataRow r)
		{
			Form1 F = FormHelper.MainForm;
			isItemSelected = true;
			cil.code = iFunc.Str(r, "CODE");
			cil.desc = iFunc.Str(r, "NAME");
			cil.unit = iFunc.Str(r, "UNIT");
			cil.weight = r.IsNull("SWEIGHT") ? 0 : Convert.ToDecimal(r["SWEIGHT"]);
			cil.volume = r.IsNull("SVOLUME") ? 0 : Convert.ToDecimal(r["SVOLUME"]);
			cil.vatcode = F.Customer.VATCode;
			// VAT code 4 uses the customer's own percentage. Any other code indexes PercList from
			// 1, so code 2 reads PercList[1].
			cil.vatperc = cil.vatcode == 4 ? F.Customer.VATPerc : (decimal)F.PercList[cil.vatcode - 1];
			PricingPolicy pol = new PricingPolicy(F, r);
			cil.price = pol.price;
			cil.PricingPolicy = pol;
			cil.Calc = F.DiscountCalc;
			cil.GDiscount = Dec(tdiscount.Text);
			EmpPolBtn.Visible = pol.ptables.Count > 0;
			ItemData.Text = string.Format("{0}\r\n{1} - {2}\r\nΤιμή {3}", cil.code, cil.desc, cil.unit,
				cil.price.ToString(iFunc.PriceFormat));
			subitemcmd.Parameters["CODE"].Value = cil.code;
			DataSet ds = new DataSet();
			new SqlCeDataAdapter(subitemcmd).Fill(ds);
			foreach (DataRow s in ds.Tables[0].Rows) Subcode.Items.Add(new subcode(s));
			if (Subcode.Items.Count > 0) Subcode.SelectedIndex = 0;
		}

		/// <summary>
		/// Απόθεμα του είδους στην αποθήκη που κινεί το έντυπο (του πωλητή) ή η παραγγελία (κεντρική, 0)
		/// </summary>
		private void ReadStock(ref ItemLine l)
		{
			SqlCeParameterCollection p = stockcmd.Parameters;
			// Documents move the agent's WarehouseID; orders read warehouse 0.
			p["S81WAREHOUSE"].Value = isEntyp ? FormHelper.MainForm.WarehouseID : 0;
			p["S81COD1"].Value = l.code;
			p["S81SUBCOD"].Value = l.subcode;
			// The quantities are zeroed first, so a missing row or NULL columns leave 0.
			l.itemqua = l.orderedqua = l.supplierqua = 0;
			SqlCeDataReader r = stockcmd.ExecuteReader(CommandBehavior.SingleRow);
			if (r.Read())
			{
				if (!r.IsDBNull(r.GetOrdinal("S81QUA1"))) l.itemqua = Convert.ToDecimal(r["S81QUA1"]);
				if (!r.IsDBNull(r.GetOrdinal("S81ORDQ1"))) l.orderedqua = Convert.ToDecimal(r["S81ORDQ1"]);
				if (!r.IsDBNull(r.GetOrdinal("S81SUPQ1"))) l.supplierqua = Convert.ToDecimal(r["S81SUPQ1"]);
			}
			r.Close();
			// Ordered quantity is subtracted from stock on hand, so 10 on hand and 3 ordered gives
			// 7; the supplier quantity is not counted.
			l.availqua = l.itemqua - l.orderedqua;
		}

		/// <summary>
		/// Any text that fails to convert, including empty text, gives 0.
		/// </summary>
		private static decimal Dec(string s)
		{
			decimal d = 0;
			try {d = Convert.ToDecimal(s.Trim());} catch {}
			return d;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.LoadSItem(this, FormHelper.MainForm.WarehouseID, true);
		}

		private void button3_Click(object sender, EventArgs e)
		{
			FormHelper.MainForm.LoadSCust(Login);
		}

		private void DelChecked_Click(object sender, EventArgs e)
		{
			if (IncaGlobal.Confirm(DelChecked.Text) != DialogResult.Yes) return;
			// The loop runs backwards so that RemoveAt does not shift indexes still to be checked.
			// It relies on UpdateListView keeping the list items in ItemLines order.
			for (int i = lv.Items.Count - 1; i >= 0; i--)
				if (lv.Items[i].Checked) ItemLines.RemoveAt(i);
			UpdateListView();
		}

		private void plus_Click(object sender, EventArgs e)
		{
			AddQuantity(false);
		}

		private void DlvCost_KeyPress(object sender, KeyPressEventArgs e)
		{
			iFunc.KeyPressForDecimal(sender, e);
		}

		/// <summary>
		/// Προσθέτει (ή αφαιρεί) την ποσότητα του τρέχοντος είδους στο καλάθι, με την τιμή και την έκπτωση που δείχνει
		/// </summary>
		private void AddQuantity(bool minus)
		{
			if (!isItemSelected) return;
			// The quantity is rounded to QuaDec places, so with QuaDec 2 the text 1.236 becomes
			// 1.24.
			decimal q = Decimal.Round(Dec(Quantity.Text), FormHelper.MainForm.QuaDec);
			if (q < 0 || q == 0 && !iFunc.AllowZeroQua) return;
			// Searches from the end for a line with the same code and subcode; a match is updated
			// instead of a second line being added.
			int i = ItemLines.Count - 1;
			for (; i >= 0; i--)
			{
				ItemLine o = (ItemLine)ItemLines[i];
				if (o.code == cil.code && o.subcode == cil.subcode) break;
			}
			ItemLine l = i < 0 ? cil : (ItemLine)ItemLines[i];
			if (i < 0)
			{
				// Subtracting an item that is not in the basket does nothing. MaxItemLines limits
				// only new lines.
				if (minus) return;
				if (iFunc.MaxItemLines > 0 && ItemLines.Count >= iFunc.MaxItemLines)
				{
					fh.ShowMsg("Μέγιστος αριθμός ειδών στο καλάθι", Text);
					return;
				}
				l.qua = 0;
			}
			// Example: an existing 5 minus 2 leaves 3. Adding also takes the price and discount
			// now shown, replacing those stored on the line.
			l.qua += minus ? -q : q;
			if (!minus)
			{
				l.price = cil.price;
				l.discount = Dec(Discount.Text);
			}
			l.GDiscount = Dec(tdiscount.Text);
			// A line is kept when its quantity is positive, or when it is zero while adding with
			// AllowZeroQua. Otherwise it is removed, so 3 minus 3 drops the line.
			if (i < 0) ItemLines.Add(l);
			else if (l.qua > 0 || l.qua == 0 && iFunc.AllowZeroQua && !minus) ItemLines[i] = l;
			else ItemLines.RemoveAt(i);
			UpdateListView();
		}

		private void UpdateListView()
		{
			lv.BeginUpdate();
			lv.Items.Clear();
			foreach (ItemLine l in ItemLines)
				lv.Items.Add(new ListViewItem(new string[] {l.code, l.desc, l.qua.ToString(qds),
					l.price.ToString(iFunc.PriceFormat), l.fval.ToString(iFunc.PriceFormat),
					l.discount.ToString(iFunc.DiscPercFormat), l.val.ToString(iFunc.PriceFormat), l.subcode}));
			lv.EndUpdate();
			UpdateTotals();
			UpdateButtons();
		}

		/// <summary>
		/// Totals: καθαρή αξία, ΦΠΑ, σύνολο, βάρος, όγκος
		/// </summary>
		private void UpdateTotals()
		{
			// Slots are 0 net value, 1 VAT, 2 their sum, 3 weight and 4 volume. They are cleared
			// because the loop only accumulates.
			Array.Clear(Totals, 0, Totals.Length);
			foreach (ItemLine l in ItemLines)
			{
				Totals[0] += l.val;
				Totals[1] += l.vatval;
				Totals[3] += l.total_weight;
				Totals[4] += l.total_volume;
			}
			Totals[2] = Totals[0] + Totals[1];
			Total.Text = Totals[0].ToString(iFunc.PriceFormat);
			TotalVAT.Text = Totals[1].ToString(iFunc.PriceFormat);
			GrandTotal.Text = Totals[2].ToString(iFunc.PriceFormat);
			tweight.Text = Totals[3].ToString("F03");
			tvolume.Text = Totals[4].ToString("F03");
		}

		private void UpdateButtons()
		{
			// Returns early for a saved order, and before IncaInit has built stockcmd, which
			// ReadStock needs.
			if (dispOrder > 0 || stockcmd == null) return;
			Form1 F = FormHelper.MainForm;
			bool ok = bIsCustomerSelected && ItemLines.Count > 0;
			Finish.Enabled = F[BToolType.Ok].Enabled = ok;
			// The remote test is offered only for orders, not for documents.
			OrdTest.Enabled = F[BToolType.RTest].Enabled = ok && !isEntyp;
			button1.Enabled = buttonEx1.Enabled = F[BToolType.Plus].Enabled = F[BToolType.Minus].Enabled = isItemSelected;
			AvailQua.Visible = AvailQuaLabel.Visible = isEntyp && isItemSelected;
			if (!isItemSelected) return;
			ReadStock(ref cil);
			AvailQua.Text = cil.availqua.ToString(qds);
		}

		/// <summary>
		/// Κωδικός ή barcode, προαιρετικά με υποκωδικό μετά από «/»
		/// </summary>
		private object[] ParseCode(string code)
		{
			// The split is at the first slash, so "A/B/C" gives A and "B/C", and "/X" gives an
			// empty code and X.
			code = code.Trim();
			int i = code.IndexOf('/');
			return i < 0 ? new object[] {code, null} : new object[] {code.Substring(0, i), code.Substring(i + 1)};
		}
	}
}
