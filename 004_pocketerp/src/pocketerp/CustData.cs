/*
 * Holds the selected customer's details. Clear sets the defaults, UpdateFrom loads the first row
 * of a query result over those defaults, and ToString builds the text block shown on screen.
 * MakeCopy and GetValuesFrom copy all fields, so a customer can be saved and restored.
 */
using System;
using System.Data;
using System.Text;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Στοιχεία του επιλεγμένου πελάτη
	/// </summary>
	public class CustData
	{
		public string Login, Company, Name, Job, Addr1, Addr2, City, State, Zip, VatNo, Doy, Phone, Fax;
		public byte VATCode;
		public decimal VATPerc, BaseDiscount;
		public int PriceList, SalesGrp, DlvMethod, PayMethod;
		public DateTime LastVisit;

		public CustData()
		{
			Clear();
		}

		public void Clear()
		{
			Login = Company = Name = Job = Addr1 = Addr2 = City = State = Zip = VatNo = Doy = Phone = Fax = string.Empty;
			// These defaults are also what UpdateFrom keeps for any column that is NULL.
			VATCode = 2;
			VATPerc = BaseDiscount = 0;
			PriceList = SalesGrp = 0;
			DlvMethod = PayMethod = -1;
			LastVisit = iFunc.NEVER;
		}

		public CustData MakeCopy()
		{
			// A shallow copy is enough here because every field is a string or a value type.
			return (CustData)MemberwiseClone();
		}

		public void GetValuesFrom(CustData c)
		{
			Login = c.Login; Company = c.Company; Name = c.Name; Job = c.Job;
			Addr1 = c.Addr1; Addr2 = c.Addr2; City = c.City; State = c.State; Zip = c.Zip;
			VatNo = c.VatNo; Doy = c.Doy; Phone = c.Phone; Fax = c.Fax;
			VATCode = c.VATCode; VATPerc = c.VATPerc; BaseDiscount = c.BaseDiscount;
			PriceList = c.PriceList; SalesGrp = c.SalesGrp; DlvMethod = c.DlvMethod; PayMethod = c.PayMethod;
			LastVisit = c.LastVisit;
		}

		/// <summary>
		/// Παίρνει τα στοιχεία από τις γραμμές ISHOP_MBR (+ ISHOP_MBR_PROP) του πελάτη
		/// </summary>
		/// <returns>Η επωνυμία του πελάτη</returns>
		public string UpdateFrom(DataRowCollection rows, DateTime lastVisit)
		{
			// rows must hold at least one row, or the indexer throws. Any rows after the first are
			// ignored.
			DataRow r = rows[0];
			// Clearing first means that no value from the previous customer survives a NULL
			// column.
			Clear();
			Login = iFunc.Str(r, "LOGIN");
			Company = iFunc.Str(r, "COMPANY");
			Name = iFunc.Str(r, "NAME");
			Job = iFunc.Str(r, "JOB");
			Addr1 = iFunc.Str(r, "ADDR1");
			Addr2 = iFunc.Str(r, "ADDR2");
			City = iFunc.Str(r, "CITY");
			State = iFunc.Str(r, "STATE");
			Zip = iFunc.Str(r, "ZIP");
			VatNo = iFunc.Str(r, "VATNO");
			Doy = iFunc.Str(r, "DOY");
			Phone = iFunc.Str(r, "PHONE");
			Fax = iFunc.Str(r, "FAX");
			if (!r.IsNull("VATCODE"))
				VATCode = Convert.ToByte(r["VATCODE"]);
			// A code outside 1..4, for example 7, becomes 2. VATPerc is read only for code 4 and
			// stays 0 for the other codes.
			if (VATCode < 1 || VATCode > 4)
				VATCode = 2;
			if (VATCode == 4 && !r.IsNull("VATPER"))
				VATPerc = Convert.ToDecimal(r["VATPER"]);
			if (!r.IsNull("PRLISTNO")) PriceList = Convert.ToInt32(r["PRLISTNO"]);
			if (!r.IsNull("CSALESGRP1")) SalesGrp = Convert.ToInt32(r["CSALESGRP1"]);
			if (!r.IsNull("DLVMETHOD")) DlvMethod = Convert.ToInt32(r["DLVMETHOD"]);
			if (!r.IsNull("PAYMETHOD")) PayMethod = Convert.ToInt32(r["PAYMETHOD"]);
			if (!r.IsNull("BASEDISC")) BaseDiscount = Convert.ToDecimal(r["BASEDISC"]);
			LastVisit = lastVisit;
			return Company;
		}

		/// <summary>
		/// Το μπλοκ στοιχείων του πελάτη, μία πληροφορία ανά γραμμή
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			Line(sb, Company);
			Line(sb, Name);
			Line(sb, Job);
			Line(sb, Addr1);
			Line(sb, Addr2);
			// Trim drops the outer space when Zip or State is empty.
			Line(sb, string.Format("{0} {1} {2}", Zip, City, State).Trim());
			Line(sb, Pair("Τηλ.", Phone, "Fax", Fax));
			Line(sb, Pair("ΑΦΜ", VatNo, "ΔΟΥ", Doy));
			// The last visit is shown only when it is later than the NEVER value that Clear sets.
			if (LastVisit > iFunc.NEVER)
				Line(sb, "Τελ. επίσκεψη " + LastVisit.ToShortDateString());
			return sb.ToString().TrimEnd();
		}

		/// <summary>
		/// Phone "210" with an empty Fax gives "Τηλ. 210". An empty Phone with Fax "123" gives "Fax
		/// 123". If both are empty the result is empty and Line skips it.
		/// </summary>
		static string Pair(string t1, string v1, string t2, string v2)
		{
			string s = v1 == null || v1.Length == 0 ? string.Empty : t1 + " " + v1;
			if (v2 != null && v2.Length != 0)
				s = (s + " " + t2 + " " + v2).Trim();
			return s;
		}

		static void Line(StringBuilder sb, string s)
		{
			// Blank values add no line. Each line ends in CRLF, and ToString's TrimEnd removes the
			// last one.
			if (s != null && s.Trim().Length != 0)
				sb.Append(s.Trim()).Append("\r\n");
		}
	}
}
