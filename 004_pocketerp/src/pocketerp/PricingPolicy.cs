using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Τιμολογιακή πολιτική ενός είδους για τον επιλεγμένο πελάτη.
	/// price: η τιμή του τιμοκαταλόγου του πελάτη (αλλιώς η PRICE2 του είδους).
	/// ptables: με την εμπορική πολιτική του agent, οι πίνακες κατά σειρά προτεραιότητας: τιμή πελάτη (ISHOP_CPRICE),
	/// κλίμακες ποσότητας (ISHOP_QUAPOLICY), έκπτωση πελάτη σε ομάδα ειδών (ISHOP_CGDISC), έκπτωση ομάδας πελατών
	/// σε ομάδα ειδών (ISHOP_DISCOUNT). Ισχύει η πρώτη γραμμή που ταιριάζει στην ποσότητα.
	/// </summary>
	public class PricingPolicy
	{
		public ArrayList ptables = new ArrayList();
		public decimal price;
		bool add;

		public class PriceData
		{
			public decimal qua1, qua2, price, disc1, disc2;
			public bool hasdisc, add;
		}

		internal PricingPolicy(Form1 mf, DataRow item)
		{
			string code = iFunc.Str(item, "CODE"), grp = iFunc.Str(item, "PAGENO");
			// The starting price is PRICE2, or 0 when it is null. A non-null result from the
			// customer's price list then replaces it.
			price = item.IsNull("PRICE2") ? 0 : Convert.ToDecimal(item["PRICE2"]);
			add = !mf.DiscountCalc;
			MainCommands sql = mf.Sql;
			SqlCeCommand cmd = sql.GetPricingCommand;
			cmd.Parameters["PRLISTNO"].Value = mf.Customer.PriceList;
			cmd.Parameters["CODE"].Value = code;
			object o = cmd.ExecuteScalar();
			if (o != null && o != DBNull.Value) price = Convert.ToDecimal(o);
			// With EmpPol zero no tables are loaded, so ptables stays empty and only price
			// applies.
			if (mf.EmpPol == 0) return;

			DateTime now = DateTime.Now;
			int igrp = 0;
			// A PAGENO that is not a number leaves igrp at 0.
			try {igrp = Convert.ToInt32(grp);} catch {}
			// The order of these calls sets the priority order in ptables. A query with no rows
			// adds nothing, so an index in ptables does not identify which table a list came from.
			Load(sql.GetCustomerItemPrice, "CCODE", mf.Customer.Login, "ICODE", code, now);
			Load(sql.GetItemPrice, "ICODE", code, null, null, now);
			Load(sql.GetCustomerSalesGrpPrice, "MBR_LOGIN", mf.Customer.Login, "ISALESOMA1", grp, now);
			Load(sql.GetCategoryPriceWithTimeDifference, "CSALESGRP1", mf.Customer.SalesGrp, "ISALESGRP1", igrp, now);
		}

		private void Load(SqlCeCommand cmd, string p1, object v1, string p2, object v2, DateTime now)
		{
			cmd.Parameters[p1].Value = v1;
			if (p2 != null) cmd.Parameters[p2].Value = v2;
			cmd.Parameters["CDATE"].Value = now;
			DataSet ds = new DataSet();
			new SqlCeDataAdapter(cmd).Fill(ds);
			DataTable t = ds.Tables[0];
			ArrayList al = new ArrayList();
			foreach (DataRow r in t.Rows)
			{
				PriceData pd = new PriceData();
				pd.qua1 = Val(r, "QUA1", 0);
				// A missing or null QUA1 means a range starting at 0. A missing or null QUA2 means
				// the range has no upper limit.
				pd.qua2 = Val(r, "QUA2", decimal.MaxValue);
				pd.price = Val(r, "PRICE", 0);
				// A zero or negative row price falls back to the base price, so price must be
				// final before any Load call.
				if (pd.price <= 0) pd.price = price;
				pd.disc1 = Val(r, "DISC1", 0);
				pd.disc2 = Val(r, "DISC2", 0);
				pd.hasdisc = pd.disc1 != 0 || pd.disc2 != 0;
				pd.add = add;
				al.Add(pd);
			}
			if (al.Count > 0) ptables.Add(al);
		}

		private static decimal Val(DataRow r, string col, decimal def)
		{
			// A column the query does not return is treated like a null value and gets the
			// default.
			return r.Table.Columns.Contains(col) && !r.IsNull(col) ? Convert.ToDecimal(r[col]) : def;
		}
	}
}
