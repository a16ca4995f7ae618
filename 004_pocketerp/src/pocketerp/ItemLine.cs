/*
 * Holds one item line: quantity, price, line and global discounts, VAT rate, unit volume and
 * weight, and further quantities. Each input setter stores its value and calls recompute, which
 * rebuilds gross value, net value, VAT, total volume and total weight so the derived values stay
 * in step. Being a struct, it is copied on assignment, so changes to a copy leave the original
 * alone.
 */
using com.bratanix;


namespace pocketerp
{
	internal struct ItemLine
	{
		private decimal m_qua,
						m_price,
						m_val,
						m_vatperc,
						m_vatval,
						m_discount,
						m_fval,
						m_vol,
						m_weight,
						m_tvol,
						m_tweight,
						m_gdiscount;

		private bool m_calc;

		internal string
			code,
			subcode,
			desc,
			unit;

		internal decimal
			availqua,
			itemqua,
			orderedqua,
			supplierqua;

		internal int
			creditdays;

		internal byte
			vatcode;

		internal PricingPolicy m_pol;

		internal void clear()
		{
			code = subcode = desc = unit = "";
			// Assigning price and qua through their setters runs recompute, so the derived values
			// become zero too; m_calc keeps its value.
			price = qua = vatperc = itemqua = availqua = orderedqua = supplierqua = m_discount = m_fval = m_vol = m_weight = m_tvol = m_tweight = m_gdiscount = 0;
			creditdays = 0;
			vatcode = 2;
			m_pol = null;
		}

		internal void Add(ItemLine i)
		{
			// Only quantity is merged, floored at zero; the other fields of i are ignored.
			qua += i.qua;
			if (qua < 0) qua = 0;
		}

		private void recompute()
		{

			m_fval = decimal.Round(m_qua * m_price, iFunc.PriDec);

			decimal dis;
			// When m_calc is false the two discounts are added; when true they are compounded. For
			// example, 10% and 5% give 15 when added, or 100 - 100*0.9*0.95 = 14.5 when
			// compounded; the result is then clamped to 0..100.
			if (!m_calc)
				dis = m_discount + m_gdiscount;
			else
				dis = 100 - 100 * (1 - m_discount/100) * (1 - m_gdiscount/100);

			if (dis < 0) dis = 0; else if (dis > 100) dis = 100;
			
			// With qua 3, price 10, PriDec 2 and a discount of 15, fval is 30.00 and val is 25.50;
			// at vatperc 24, vatval is 6.12.
			m_val = decimal.Round(m_fval * (1 - dis / 100), iFunc.PriDec);

			m_vatval = decimal.Round(m_val * (m_vatperc / 100), iFunc.PriDec);

			m_tvol = decimal.Round(m_qua * m_vol, 3);
			m_tweight = decimal.Round(m_qua * m_weight, 3);
		}

		internal bool Calc
		{
			get { return this.m_calc; }
			set { this.m_calc = value; this.recompute(); }
		}

		internal decimal GDiscount
		{
			get { return m_gdiscount; }
			set { m_gdiscount = value; this.recompute(); }
		}

		internal decimal total_volume
		{
			get { return m_tvol;  }
		}

		internal decimal total_weight
		{
			get { return m_tweight; }
		}

		internal decimal volume
		{
			get { return m_vol; }
			set { m_vol = value; this.recompute(); }
		}

		internal decimal weight
		{
			get { return m_weight; }
			set { m_weight = value; this.recompute(); }
		}

		internal decimal qua
		{
			get { return m_qua; }
			set { m_qua = value; recompute(); }
		}

		internal decimal price
		{
			get { return m_price;  }
			set { m_price = value; recompute(); }
		}

		internal decimal discount
		{
			get { return m_discount; }
			set { m_discount = value; recompute(); }
		}

		internal decimal vatperc
		{
			get { return m_vatperc; }
			// Only VAT is refreshed, from the current val; the other derived values are unchanged.
			set { m_vatperc = value; m_vatval = decimal.Round(val * (m_vatperc / 100), iFunc.PriDec); }
		}

		internal decimal val
		{
			get { return m_val; }
		}

		internal decimal vatval
		{
			get { return m_vatval;}
		}

		internal decimal fval
		{
			get { return m_fval; }
		}

		internal PricingPolicy PricingPolicy
		{
			get { return this.m_pol; }
			set { this.m_pol = value; recompute(); }
		}
	}
}
