/*
 * Handles the item lines of the invoice form: typing a quantity with tiered pricing, changing
 * quantities in bulk, filling the cart from warehouse stock, emptying it, and laying out the
 * controls on resize. Quantity_TextChanged parses the quantity. In barcode mode it may treat the
 * text as a barcode and click button1. Otherwise it adds the quantity already in the cart for the
 * same code and subcode, then takes a price and discount from the pricing policy tables.
 * ChQuaCurr_Click opens a quantity box whose callback writes into ItemLines and refreshes the
 * list. The first resize stores a DataSnapshot of the form's fields, so a later snapshot can be
 * compared against it with ==.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlServerCe;
using OpenNETCF.Windows.Forms;
using com.bratanix.IncaControls;
using com.bratanix;

namespace pocketerp {
	public partial class Invoice : Form, IIncaForm {
		#region inner classes, structs and enums

		public class delivery {
			public string branch;
			public string addr1;
			public string addr2;
			public string city;
			public string zip;
			public string phone;
			public string fax;
			public string state;
			public string country;
			public string email;

			/// <summary>
			/// Every field becomes string.Empty rather than null, so code reading a cleared
			/// delivery gets empty text.
			/// </summary>
			public void clear() {
				branch = addr1 = addr2 = city = zip =
					phone = fax = state = country = email = string.Empty;
			}

			/// <summary>
			/// A list control holding delivery objects shows only the branch.
			/// </summary>
			public override string ToString()
			{
				return branch;
			}
		}

		/// <summary>
		/// Holds copies of the form's field values and item lines, so two snapshots can be compared
		/// field by field to tell whether the user changed anything.
		/// </summary>
		private struct DataSnapshot {
			private string login;
			private string addr1, addr2, zip, city, phone, fax, cost, comment, depart, creditdays, tdiscount, payment, dlvmode;
			private int docid;
			private int dlvreason, dlvcb;
			private byte[] sign;
			private ArrayList ilcodes, ilqua, ildisc;

			/// <summary>
			/// The struct is passed by ref so the caller's copy is filled. Fresh ArrayLists are
			/// made on each call, so one snapshot never shares its lists with another or with
			/// ItemLines.
			/// </summary>
			public static void Fill(Invoice i, ref DataSnapshot ds) {
				ds.login = i.Login.Text;
				ds.docid = i.DocID.SelectedIndex;
				ds.dlvreason = i.DlvReason.SelectedIndex;
				ds.dlvcb = i.DlvCb.SelectedIndex;
				ds.addr1 = i.DlvAddr1.Text;
				ds.addr2 = i.DlvAddr2.Text;
				ds.zip = i.DlvZip.Text;
				ds.city = i.DlvCity.Text;
				ds.phone = i.DlvPhone.Text;
				ds.fax = i.DlvFax.Text;
				ds.dlvmode = i.DlvModeText.Text;
				ds.cost = i.DlvCost.Text;
				ds.comment = i.Comments.Text;
				ds.depart = i.Depart.Text;
				ds.creditdays = i.CreditDays.Text;
				ds.payment = i.PaymentText.Text;
				ds.tdiscount = i.tdiscount.Text;
				ds.sign = i.signature1.GetSignatureEx();
				ds.ilcodes = new ArrayList(); ds.ilqua = new ArrayList(); ds.ildisc = new ArrayList();
				foreach (ItemLine l in i.ItemLines) {
					ds.ilcodes.Add(l.code);
					ds.ilqua.Add(l.qua);
					ds.ildisc.Add(l.discount);
				}
			}

			public override int GetHashCode() {
				return base.GetHashCode ();
			}

			/// <summary>
			/// The right operand is an object, so a DataSnapshot on the right is boxed and then
			/// handled by Equals. != is simply its negation.
			/// </summary>
			public static bool operator == (DataSnapshot d1, object obj) {
				return d1.Equals(obj);
			}

			public static bool operator != (DataSnapshot d1, object obj) {
				return !(d1.Equals(obj));
			}

			/// <summary>
			/// Returns false on the first differing field. Any exception, such as a cast from a
			/// non-DataSnapshot or a null list or signature, is swallowed and leaves ret false.
			/// </summary>
			public override bool Equals(object obj) {
				if (obj == null) return false;
				bool ret = false;
				try {
					DataSnapshot d = (DataSnapshot) obj;
					if (login != d.login) return false;
					if (docid != d.docid) return false;
					if (dlvreason != d.dlvreason) return false;
					if (dlvcb != d.dlvcb) return false;
					if (addr1 != d.addr1) return false;
					if (addr2 != d.addr2) return false;
					if (zip != d.zip) return false;
					if (city != d.city) return false;
					if (phone != d.phone) return false;
					if (fax != d.fax) return false;
					if (dlvmode != d.dlvmode) return false;
					if (cost != d.cost) return false;
					if (comment != d.comment) return false;
					if (depart != d.depart) return false;
					if (payment != d.payment) return false;
					if (creditdays != d.creditdays) return false;
					if (tdiscount != d.tdiscount) return false;
					// Lengths and counts are checked before the element loops, so those loops can
					// index the other snapshot's arrays without going out of range.
					if (sign.Length != d.sign.Length) return false;
					if (ilcodes.Count != d.ilcodes.Count) return false;
					if (ildisc.Count != d.ildisc.Count) return false;
					if (ilqua.Count != d.ilqua.Count) return false;
					int i = 0;
					// Each loop breaks at the first mismatch, so i ending below Count means a
					// difference. For example, quantities 2 and 3 at index 1 stop the loop at i =
					// 1.
					for (; i < ilcodes.Count; i++) if ((string) ilcodes[i] != (string) d.ilcodes[i]) break;
					if (i < ilcodes.Count) return false;
					i = 0;
					for (; i < ildisc.Count; i++) if ((decimal) ildisc[i] != (decimal) d.ildisc[i]) break;
					if (i < ildisc.Count) return false;
					i = 0;
					for (; i < ilqua.Count; i++) if ((decimal) ilqua[i] != (decimal) d.ilqua[i]) break;
					if (i < ilqua.Count) return false;
					i = 0;
					for (; i < sign.Length; i++) if (sign[i] != d.sign[i]) break;
					if (i < sign.Length) return false;
					ret = true;
				}
				catch {}
				return ret;
			}
		}

		/// <summary>
		/// Wraps a subitem row so a list control can show its description and the code can still
		/// reach the row.
		/// </summary>
		private class subcode {
			DataRow m_r;

			public subcode(DataRow r) {
				m_r = r;
			}

			public DataRow r {
				get {return m_r;}
			}

			/// <summary>
			/// Example: SUBCODE "A1", SUBCOLOR "RED", SUBSIZE null, dimensions 10, 0 and 5 give "10
			/// x 5". The result is "A1 RED  10 x 5"; Trim removes only leading and trailing spaces,
			/// not the double space in the middle.
			/// </summary>
			public override string ToString() {
				if (m_r == null) return string.Empty;
				decimal[] d = new decimal[] {0M, 0M, 0M};
				string[] cols = new string[] {"SUBWIDTH", "SUBHEIGHT", "SUBDEPTH"};
				for (int i = 0; i < 3; i++) {
					// A missing column or a non-decimal value is swallowed and left as 0, so that
					// dimension is left out of the text.
					try {if (!m_r.IsNull(cols[i])) d[i] = (decimal) m_r[cols[i]];} catch {}
				}
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				if (d[0] != 0) sb.Append(d[0].ToString());
				if (d[0] != 0 && (d[1] != 0 || d[2] != 0)) sb.Append(" x ");
				if (d[1] != 0) sb.Append(d[1].ToString());
				if (d[1] != 0 && d[2] != 0) sb.Append(" x ");
				if (d[2] != 0) sb.Append(d[2].ToString());
				return string.Format("{0} {1} {2} {3}", SubCode,
					m_r.IsNull("SUBCOLOR") ? string.Empty : (string) m_r["SUBCOLOR"],
					m_r.IsNull("SUBSIZE") ? string.Empty : (string) m_r["SUBSIZE"],
					sb.ToString()).Trim();
			}

			public string SubCode {
				get {return m_r.IsNull("SUBCODE") ? string.Empty : (string) m_r["SUBCODE"];}
			}
		}

		#endregion inner classes, structs and enums

		#region private static members

		/// <summary>
		/// These are static, so their values are shared by every Invoice form.
		/// </summary>
		private static bool inItemCodeChanged = false;
		private static bool isItemSelected = false;
		/// <summary>
		/// Origin point used to open the column-click context menu at the list view's top-left
		/// corner.
		/// </summary>
		private static Point p0 = new Point(0, 0);

		#endregion private static members

		#region private members

		private void Quantity_TextChanged(object sender, System.EventArgs e) {
			// The handler sets Quantity.Text itself in barcode mode, so this flag stops the
			// re-entrant TextChanged call.
			if (inquachange) return;
			inquachange = true;
			decimal d = -1M;
			decimal disc = 0M;
			decimal totalqua = 0;
			bool matched;
			try {
				string qs = Quantity.Text.Trim();
				// Empty text counts as 0. If parsing fails, d stays -1 in barcode mode and becomes
				// 0 otherwise.
				if (qs.Length == 0) d = 0M; else d = Convert.ToDecimal(qs);
			}
			catch { if (!iFunc.BarcodeQua) d = 0M; }
			// In barcode mode, text that is not a number, is negative or is above 99999 is treated
			// as a barcode. A long scanned number parses as a decimal far above 99999 and so goes
			// this way.
			if (iFunc.BarcodeQua && (d < 0M || d > 99999)) {
				string s = Quantity.Text.Trim();
				bool found = false;
				object[] codes = ParseCode(s);
				barcodecmd.Parameters["BARCODE"].Value = codes[0];
				try {
					SqlCeDataReader r = barcodecmd.ExecuteReader(CommandBehavior.SingleRow);
					found = r.Read();
					r.Close();
				}
				catch (Exception ex) { iFunc.ExcMessage(ex); }
				// The quantity typed before focus (saved in Quantity_GotFocus) is restored before
				// button1 is clicked. Only after that does Code receive the scanned text.
				Quantity.Text = qua_on_enter;
				if (found) {
					button1.PerformClick();
					Code.Text = s;
				}
				else if (came_from_qua) {
					came_from_qua = false;
					Quantity.Focus();
					Quantity.SelectAll();
				}
				inquachange = false;
				return;
			}
			// The tier is chosen on the cart total for this code and subcode. Example: 8 already
			// in the cart and 5 typed give 13, which matches a 10 to 20 tier.
			foreach (ItemLine l in ItemLines) {
				if (l.code == cil.code && l.subcode == cil.subcode) {
					totalqua = l.qua;
					break;
				}
			}
			totalqua += d;
			// The customer's base discount is the default. Within a table, every matching tier
			// with a price sets cil.price. Scanning stops at the first matching tier with a
			// nonzero discount, and the outer loop ends after any table that matched.
			if (cil.PricingPolicy != null) {
				disc = FormHelper.MainForm.Customer.BaseDiscount;
				matched = false;
				foreach (ArrayList al in cil.PricingPolicy.ptables) {
					foreach (PricingPolicy.PriceData pd in al) {
						if (totalqua >= pd.qua1 && totalqua <= pd.qua2) {
							if (pd.price > 0) {
								cil.price = pd.price;
								matched = true;
							}
							if (pd.hasdisc) {
								if (pd.disc1 == 0 && pd.disc2 == 0) continue;
								if (pd.disc1 != 0 && pd.disc2 != 0) {
									// Additive tiers sum the two discounts. Otherwise they
									// compound: 10 and 5 give 100 - 100*0.9*0.95 = 14.5.
									if (pd.add) disc = pd.disc1 + pd.disc2; else disc =
										100 - 100*(1 - pd.disc1/100)*(1 - pd.disc2/100);
								}
								else if (pd.disc1 != 0) disc = pd.disc1; else disc = pd.disc2;
								matched = true;
								break;
							}
						}
					}
					if (matched) break;
				}
			}
			// Without a pricing policy, the displayed discount is 0.
			Discount.Text = disc.ToString(iFunc.DiscPercFormat);
			inquachange = false;
		}

		private void EmpPolBtn_Click(object sender, System.EventArgs e) {
			Form f = new Policies(cil.PricingPolicy);
			FormHelper.ShowForm(f);
		}

		/// <summary>
		/// Rounds the entered quantity to the configured decimals and writes the changed line back
		/// through the indexer, so ItemLines holds the new value. Any error leaves the lines
		/// unchanged.
		/// </summary>
		private void OnSuccessCurrent(object sender, System.EventArgs e) {
			try {
				decimal d = Decimal.Round(chquabox.Result, FormHelper.MainForm.QuaDec);
				if (lv.SelectedIndices.Count > 0) {
					ItemLine l = (ItemLine) ItemLines[lv.SelectedIndices[0]];
					l.qua = d;
					ItemLines[lv.SelectedIndices[0]] = l;
				}
				UpdateListView();
			}
			catch {}
		}

		/// <summary>
		/// Relies on list view rows and ItemLines sharing the same indices. Every checked row gets
		/// the same rounded quantity.
		/// </summary>
		private void OnSuccessSelected(object sender, System.EventArgs e) {
			try {
				decimal d = Decimal.Round(chquabox.Result, FormHelper.MainForm.QuaDec);
				for (int i = lv.Items.Count - 1; i >= 0; i--) {
					if (lv.Items[i].Checked) {
						ItemLine l = (ItemLine) ItemLines[i];
						l.qua = d;
						ItemLines[i] = l;
					}
				}
				UpdateListView();
			}
			catch {}
		}

		/// <summary>
		/// Both callbacks are created once and reused. -1 is passed as the starting quantity when
		/// changing checked rows or when no row is selected.
		/// </summary>
		private void ChQuaCurr_Click(object sender, System.EventArgs e) {
			if (OnSuccessSelectedHandler == null)
				OnSuccessSelectedHandler = new EventHandler(OnSuccessSelected);
			if (OnSuccessCurrentHandler == null)
				OnSuccessCurrentHandler = new EventHandler(OnSuccessCurrent);
			decimal qua;
			bool iscurr = sender.Equals(ChQuaCurr);
			if (iscurr && lv.SelectedIndices.Count > 0)
				qua = ((ItemLine) ItemLines[lv.SelectedIndices[0]]).qua;
			else qua = -1M;
			chquabox = new ChQuaBox(iscurr ? OnSuccessCurrentHandler : OnSuccessSelectedHandler, qua);
			chquabox.IncaInit();
			chquabox.ShowBox();
		}

		/// <summary>
		/// Lays controls out bottom-up from the tab page bottom th, with f as the running top and
		/// each row placed one margin above the previous one. In portrait on a larger screen the
		/// buttons sit below the tabs; otherwise they form a right-hand column.
		/// </summary>
		private void Invoice_Resize(object sender, EventArgs e) {
			if (FormHelper.MainForm == null) return;
			int margin = 4;
			int aw = FormHelper.MainForm.AbsWidth - margin;
			int setoffset;
			int th = tabControl1.TabPages[0].ClientRectangle.Bottom, f;
			if (Form1.isPortrait && !Form1.isSmallBox) {
				setoffset = FormHelper.MainForm.AbsHeight - Cancel.Height - 2*margin;
				th -= margin;
			}
			else {
				f =  tabControl1.Height - tabControl1.TabPages[0].Height;
				setoffset = FormHelper.MainForm.AbsHeight + f;
			}
			tabControl1.Height = setoffset;
			// Chained assignment aligns a label and its field and moves f in one step.
			ReasonLabel.Top = DlvReason.Top = f = th - DlvReason.Height;
			if (dlvr != null) dlvr.Top = f;
			DocLabel.Top = DocID.Top = f = f - DocID.Height - margin;
			if (docstr != null) docstr.Top = f;
			DoyLabel.Top = Doy.Top = VatNo.Top = VATLabel.Top = f = f - VatNo.Height - margin;
			f -= margin;
			CustomerData.Height = f - CustomerData.Top;
			ItemData.Height = th - ItemData.Top;
			GrandTotal.Top = Total.Top = TotalVAT.Top = f = th - GrandTotal.Height;
			TotalLabel.Top = f - TotalLabel.Height;
			GrandTotalLabel.Top = TotalVATLabel.Top = f - GrandTotalLabel.Height;
			lv.Height = TotalLabel.Top - lv.Top;
			DlvModeText.Top = DlvMode.Top = f = th - DlvMode.Height;
			DlvLabel.Top = DlvCost.Top = f = f - DlvCost.Height - margin;
			TelLabel.Top = DlvPhone.Top = DlvFax.Top = f = f - DlvPhone.Height - margin;
			CityLabel.Top = DlvZip.Top = DlvCity.Top = f = f - DlvCity.Height - margin;
			f -= DlvAddr2.Height + margin;
			if (Form1.isPortrait && !Form1.isSmallBox) {
				DlvAddr2.Left = DlvMode.Left;
				DlvAddr2.Width = DlvAddr1.Width = DlvMode.Width;
				DlvAddr2.Top = f;
				DlvAddr1.Top = f - DlvAddr1.Height;
			}
			else {
				// In landscape, the two address boxes share one row at half width each (>> 1
				// halves it).
				DlvAddr2.Width = DlvAddr1.Width = DlvMode.Width >> 1;
				DlvAddr2.Left = DlvAddr1.Right;
				DlvAddr2.Top = DlvAddr1.Top = f;
			}
			label13.Top = DlvAddr1.Top - label13.Height;
			f = th - tweight.Height;
			tweight.Top = tvolume.Top = tdiscount.Top = f;
			tdiscLabel.Top = f - tdiscLabel.Height;
			twLabel.Top = tvolLabel.Top = f - tvolLabel.Height;
			f = tdiscLabel.Top - (PayLabel.Height + margin);
			PayLabel.Top = Payment.Top = PaymentText.Top = f;
			f -= Depart.Height + margin;
			CreditDays.Top = Depart.Top = f;
			f = f - DepartLabel.Height;
			CreditLabel.Top = DepartLabel.Top = f;
			Comments.Height = f - Comments.Top;
			signature1.Height = th - signature1.Top;
			if (Form1.isPortrait) {
				tabControl1.Width = aw - tabControl1.Left;
				Cancel.Top = OrdTest.Top = Finish.Top = f = tabControl1.Bottom + margin;
				Cancel.Left = margin;
				Finish.Left = aw - Finish.Width;
				CancelOrder.Left = aw - CancelOrder.Width;
				CancelOrder.Top = Finish.Top;
			}
			else {
				tabControl1.Width = aw - tabControl1.Left - Cancel.Width - margin;
				CancelOrder.Width = Finish.Width = OrdTest.Width = f = Cancel.Width;
				Cancel.Left = OrdTest.Left = Finish.Left = CancelOrder.Left = f = aw - Cancel.Width;
				Cancel.Top = margin;
				OrdTest.Top = Cancel.Bottom + margin;
				Finish.Top = OrdTest.Bottom + margin;
				CancelOrder.Top = Finish.Bottom + margin;
			}
			// The initial snapshot is taken only once, on the first resize, and the flag prevents
			// later resizes from overwriting it.
			if (!initsnapshotfilled) {DataSnapshot.Fill(this, ref InitSnapshot); initsnapshotfilled = true;}
		}

		private void Quantity_GotFocus(object sender, EventArgs e) {
			qua_on_enter = Quantity.Text;
		}

		/// <summary>
		/// Ctrl+V and Ctrl+W both paste clipboard text into the box. Enter, line feed and Tab are
		/// marked handled, so their default action is suppressed.
		/// </summary>
		private void Code_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyData == (Keys.Control | Keys.V) ||
				e.KeyData == (Keys.Control | Keys.W)) {
				IncaTextBox2 t = sender as IncaTextBox2;
				if (t != null) t.Text = Clipboard2.GetText();
			}
			else if (e.KeyData == Keys.Return || e.KeyData == Keys.LineFeed || e.KeyData == Keys.Tab) {
				// Focus moves to Quantity only after an item has been selected in Code.
				if (sender.Equals(Code) && isItemSelected) {
					Quantity.Focus();
					Quantity.SelectAll();
				}
				else if (sender.Equals(Quantity)) {
					came_from_qua = true;
				}
				e.Handled = true;
			}
		}

		private void AutoFillCart() {
			EmptyCart();
		}

		/// <summary>
		/// Items are removed from the end so that list view rows and ItemLines, removed in step,
		/// keep matching indices.
		/// </summary>
		private void EmptyCart() {
			for (int i = lv.Items.Count - 1; i >= 0; i--) {
				lv.Items.RemoveAt(i);
				ItemLines.RemoveAt(i);
			}
			UpdateListView();
		}


		private void menuItem4_Click(object sender, System.EventArgs e) {
			if (IncaGlobal.Confirm(menuItem4.Text) == DialogResult.Yes) EmptyCart();
		}

		/// <summary>
		/// Loads stock with positive quantity in the agent's warehouse for catalog-listed items.
		/// Each row is replayed as manual entry: Code, subcode, quantity, then button1.
		/// </summary>
		private void Stock_Click(object sender, System.EventArgs e) {
			Cursor.Current = Cursors.WaitCursor;
			string sql = @"SELECT * FROM ISHOP_S81 t1 LEFT JOIN ISHOP_ITEM t2 ON 
				(t1.AGENTID=t2.AGENTID AND S81COD1=t2.CODE) 
				LEFT JOIN ISHOP_SUBITEM t3 ON (t1.AGENTID=t3.AGENTID AND 
				S81COD1=t3.CODE AND S81SUBCOD=SUBCODE) 
				WHERE S81WAREHOUSE=? AND t1.AGENTID=? AND S81QUA1>0 AND LISTINCAT<>0";
			SqlCeCommand cmd = new SqlCeCommand(sql, iFunc.DB);
			SqlCeParameterCollection p = cmd.Parameters;
			// The ? placeholders are positional, so the warehouse parameter must be added before
			// the agent.
			p.Add("S81WAREHOUSE", FormHelper.MainForm.WarehouseID);
			p.Add("AGENTID", FormHelper.MainForm.AgentID);
			DataSet ds = new DataSet();
			SqlCeDataAdapter a = new SqlCeDataAdapter(cmd);
			// On failure the wait cursor is reset before rethrowing. The adapter and command are
			// disposed either way.
			try { a.Fill(ds); }
			catch { Cursor.Current = Cursors.Default; throw; }
			finally { a.Dispose(); cmd.Dispose(); }
			if (ds.Tables.Count == 0) return;
			string code;
			int count;
			foreach (DataRow r in ds.Tables[0].Rows) {
				Code.Text = (string) r["CODE"];
				if (!r.IsNull("S81SUBCOD")) {
					// The matching subcode is looked up by SubCode among the items present after
					// Code is set. If none matches, the previous selection stays.
					if ((count = Subcode.Items.Count) > 0) {
						code = (string) r["S81SUBCOD"];
						for (int i = 0; i < count; i++) {
							subcode s = (subcode) Subcode.Items[i];
							if (s.SubCode == code) {
								Subcode.SelectedIndex = i;
								break;
							}
						}
					}
				}
				// With QuaDec 2 the format is "F02", so 3.5 becomes "3.50".
				Quantity.Text = ((decimal) r["S81QUA1"]).ToString(string.Format("F{0:00}", FormHelper.MainForm.QuaDec));
				button1.PerformClick();
			}
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Pairs a numeric id with a description. ToString shows the description, or empty when it
		/// is null.
		/// </summary>
		internal class MenuRepRec { 
			private int id;
			private string des;

			internal MenuRepRec(int id, string des) {
				this.id = id;
				this.des = des;
			}

			public override string ToString() {return des == null ? string.Empty : des;}

			internal int ID {get {return id;}}
		}

		/// <summary>
		/// Clicking any column header opens contextMenu1 at the list view's top-left corner.
		/// </summary>
		private void lv_ColumnClick(object sender, ColumnClickEventArgs e)
		{
			contextMenu1.Show(lv, p0);
		}

		#endregion private members
	}
}
