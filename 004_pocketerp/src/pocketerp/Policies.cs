/*
 * Shows the price and discount tiers of a PricingPolicy in a five-column list and closes when its
 * own Prev button or the main form's Prev toolbar button is pressed. IncaInit saves the shared
 * BTool state with PushState, clears all handlers, routes the toolbar Prev here and then refills
 * the list. The Closing handler pops that state, so each IncaInit must be matched by one close of
 * the form.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using OpenNETCF.Windows.Forms;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Εμφάνιση τιμολογιακής πολιτικής: οι κλίμακες τιμών και εκπτώσεων του είδους
	/// </summary>
	public class Policies : Form, IIncaForm
	{
		private ListView lv;
		private Button2 Prev;
		private PricingPolicy pol;

		public Policies(PricingPolicy pol)
		{
			this.pol = pol;
			lv = new ListView();
			lv.View = View.Details;
			lv.FullRowSelect = true;
			lv.Location = new Point(8, 8);
			lv.Size = new Size(224, 208);
			foreach (string s in new string[] {"Από", "Έως", "Τιμή", "Έκπτ.1", "Έκπτ.2"})
				lv.Columns.Add(s, 44, HorizontalAlignment.Right);
			Prev = new Button2();
			Prev.Text = "Πίσω";
			Prev.Location = new Point(8, 224);
			Prev.Size = new Size(72, 24);
			Prev.Click += new EventHandler(Prev_Click);
			Controls.Add(Prev);
			Controls.Add(lv);
			Text = "Τιμολογιακή πολιτική";
			Closing += new System.ComponentModel.CancelEventHandler(Policies_Closing);
		}

		public void IncaInit()
		{
			BTool.PushState();
			BTool.ClearAllHandlers();
			BTool B = FormHelper.MainForm[BToolType.Prev];
			B.Handler = new EventHandler(Prev_Click);
			B.Enabled = true;
			// A QuaDec of 2 gives "F02", so a quantity of 5 shows as 5.00. A tier whose qua2 is
			// decimal.MaxValue shows an empty upper bound.
			string qds = string.Format("F{0:00}", FormHelper.MainForm.QuaDec);
			lv.Items.Clear();
			if (pol == null) return;
			foreach (ArrayList al in pol.ptables)
				foreach (PricingPolicy.PriceData pd in al)
					lv.Items.Add(new ListViewItem(new string[] {pd.qua1.ToString(qds),
						pd.qua2 == decimal.MaxValue ? string.Empty : pd.qua2.ToString(qds), pd.price.ToString(iFunc.PriceFormat),
						pd.disc1.ToString(iFunc.DiscPercFormat), pd.disc2.ToString(iFunc.DiscPercFormat)}));
		}

		private void Prev_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void Policies_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			BTool.PopState();
		}
	}
}
