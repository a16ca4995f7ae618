using System;
using System.Collections;
using System.Data;
using System.Data.SqlServerCe;
using com.bratanix;
using iADO = ServerQueryClient;

namespace pocketerp
{
	/// <summary>
	/// Λήψη ολόκληρων πινάκων του πωλητή από τον server
	/// και ενημέρωση της τοπικής βάσης
	/// </summary>
	public class iAdoExt : iADO
	{
		class TableData
		{
			public string name, where, extra;
			public int agentid;
			public ArrayList exparams = new ArrayList();
		}

		ArrayList tables = new ArrayList();
		int queryno = 0;

		public iAdoExt(string svr, string svr2, bool use_gz) : base(svr, svr2, use_gz)
		{
		}

		/// <summary>
		/// Η απάντηση του πρώτου πίνακα
		/// </summary>
		public int QueryNo
		{
			get { return queryno; }
			set { queryno = value; }
		}

		public void AddTable(string table, int agentid)
		{
			AddTable(table, agentid, null, false, null);
		}

		public void AddTable(string table, int agentid, string where)
		{
			AddTable(table, agentid, where, false, null);
		}

		/// <summary>
		/// Προσθήκη πίνακα για λήψη
		/// </summary>
		/// <param name="where">φίλτρο (με ?) για τον server και την τοπική βάση</param>
		/// <param name="incremental">όλοι οι πίνακες λαμβάνονται ολόκληροι (false)</param>
		/// <param name="extra">τοπικό φίλτρο των γραμμών που αντικαθίστανται (οι μη απεσταλμένες μένουν)</param>
		public void AddTable(string table, int agentid, string where, bool incremental, string extra)
		{
			TableData t = new TableData();
			t.name = table;
			t.agentid = agentid;
			t.where = where;
			t.extra = extra;
			tables.Add(t);
			// The same filter text is reused in the local DELETE, so its ? marks must match the
			// AddExParam values in order, after AGENTID.
			AddQuery(string.Format("SELECT * FROM {0} WHERE AGENTID=?{1}", table, where == null ? "" : " AND (" + where + ")"));
			AddParam(agentid);
		}

		/// <summary>
		/// Παράμετρος του φίλτρου του τελευταίου πίνακα
		/// </summary>
		public void AddExParam(object o)
		{
			((TableData)tables[tables.Count - 1]).exparams.Add(o);
			AddParam(o);
		}

		/// <summary>
		/// Γράφει στην τοπική βάση κάθε πίνακα που λήφθηκε
		/// </summary>
		/// <param name="total">οι γραμμές που λήφθηκαν</param>
		/// <returns>οι γραμμές που αποθηκεύτηκαν</returns>
		public int UpdateAllTables(SqlCeConnection con, SqlCeTransaction tx, out int total)
		{
			int stored = 0;
			total = 0;
			SetChunk(iFunc.RecordChunk);
			for (int i = 0; i < tables.Count; i++)
			{
				TableData t = (TableData)tables[i];
				// Entry i pairs with query QueryNo+i; a missing or failed query leaves that local
				// table untouched.
				iQuery q = queryno + i < nQueries ? this[queryno + i] : null;
				if (q == null || !q.Ret)
					continue;
				total += q.nRecords;
				// Without a caller transaction each table commits or rolls back alone and the loop
				// goes on; with one, an error is rethrown.
				SqlCeTransaction tr = tx == null ? con.BeginTransaction() : tx;
				try
				{
					int n = UpdateTable(t, q, con, tr);
					if (tx == null)
						tr.Commit();
					stored += n;
				}
				catch
				{
					if (tx != null)
						throw;
					tr.Rollback();
				}
			}
			return stored;
		}

		int UpdateTable(TableData t, iQuery q, SqlCeConnection con, SqlCeTransaction tr)
		{
			// Every local row of this agent that matches the filter, further narrowed by extra, is
			// deleted before the server rows are written, so rows outside extra stay.
			string s = "DELETE FROM " + t.name + " WHERE AGENTID=?";
			if (t.where != null)
				s += " AND (" + t.where + ")";
			if (t.extra != null)
				s += " AND (" + t.extra + ")";
			SqlCeCommand cmd = new SqlCeCommand(s, con, tr);
			cmd.Parameters.Add("AGENTID", t.agentid);
			for (int j = 0; j < t.exparams.Count; j++)
				cmd.Parameters.Add("P" + j, t.exparams[j]);
			cmd.ExecuteNonQuery();
			cmd.Dispose();

			SqlCeDataAdapter da = iFunc.CreateAdapter(t.name, con, tr);
			// Failing rows are skipped, so the stored count can be lower than the received total.
			da.ContinueUpdateOnError = true;
			DataSet lds = new DataSet();
			da.FillSchema(lds, SchemaType.Source, "Table");
			int n = 0;
			// With 650 records and a chunk of 300, parts 0, 1 and 2 are written.
			for (int part = 0; part * CHUNK < q.nRecords; part++)
				n += da.Update(q.DataSetPart(part, lds));
			da.Dispose();
			iFunc.UpdateTimes(t.name, t.agentid, q.ServerTime, tr);
			return n;
		}
	}
}
