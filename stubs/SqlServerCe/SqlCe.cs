// Stands in for SQL Server CE's System.Data.SqlServerCe (the ADO.NET provider of the .sdf database) and hands on to
// SQLite through Mono.Data.Sqlite: the .sdf file is an SQLite file. Only the members the program calls.
// It keeps the SQL CE behaviour the program relies on: CLR types by declared column types (NUMERIC stored as REAL,
// DATETIME as sortable text "yyyy-MM-dd HH:mm:ss.fffffff"), '?' parameters by position, DATEDIFF(s,..),
// CONVERT(INT,..), INSERT without INTO, case-insensitive text, SqlCeException for every database error.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
	/// <summary>
	/// SQL CE's exception also carries an Errors collection with native error numbers; here only
	/// the message, stripped of its SQLite prefix by Ce.Err, and the inner exception are kept.
	/// </summary>
	public class SqlCeException : Exception
	{
		internal SqlCeException(string msg, Exception inner) : base(msg, inner) {}
	}

	// type rules, SQL rewriting and schema look-ups shared by the classes below
	static class Ce
	{
		internal const string DateFmt = "yyyy-MM-dd HH:mm:ss.fffffff";
		internal static readonly CultureInfo inv = CultureInfo.InvariantCulture;
		const RegexOptions ic = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		static readonly Regex rxDate = new Regex(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{7}$");

		internal static bool Nul(object o) { return o == null || o is DBNull; }

		internal static Exception Err(Exception e) { return e is SqlCeException ? e : new SqlCeException(Regex.Replace(e.Message, @"^SQLite error\s*", ""), e); }

		internal static string DbFile(string cs)
		{
			foreach (string kv in cs.Split(';'))
			{
				int i = kv.IndexOf('=');
				if (i > 0 && string.Equals(kv.Substring(0, i).Replace(" ", ""), "DataSource", StringComparison.OrdinalIgnoreCase))
					return kv.Substring(i + 1).Trim();
			}
			throw new ArgumentException("Data Source is missing in the connection string");
		}

		// CLR type of a declared column type (null: an expression, typed by its value)
		internal static Type Ty(string decl)
		{
			string d = (decl ?? "").ToUpperInvariant();
			if (d.Length == 0) return null;
			if (d.Contains("TINYINT")) return typeof(byte);
			if (d.Contains("SMALLINT")) return typeof(short);
			if (d.Contains("INT")) return typeof(int);
			if (d.Contains("NUM") || d.Contains("DEC") || d.Contains("MONEY")) return typeof(decimal);
			if (d.Contains("DATE") || d.Contains("TIME")) return typeof(DateTime);
			if (d.Contains("IMAGE") || d.Contains("BIN") || d.Contains("BLOB")) return typeof(byte[]);
			return typeof(string);
		}

		internal static SqlDbType SqlTy(string decl)
		{
			Type t = Ty(decl);
			return t == typeof(byte) ? SqlDbType.TinyInt : t == typeof(short) ? SqlDbType.SmallInt : t == typeof(int) ? SqlDbType.Int :
				t == typeof(decimal) ? SqlDbType.Decimal : t == typeof(DateTime) ? SqlDbType.DateTime : t == typeof(byte[]) ? SqlDbType.Image : SqlDbType.NVarChar;
		}

		internal static int Scale(string decl)
		{
			Match m = Regex.Match(decl ?? "", @",\s*(\d+)\s*\)");
			return m.Success ? int.Parse(m.Groups[1].Value) : -1;
		}

		internal static DateTime Date(object v)
		{
			DateTime d;
			if (v is DateTime) return (DateTime)v;
			string s = Convert.ToString(v, inv);
			return DateTime.TryParseExact(s, DateFmt, inv, DateTimeStyles.None, out d) ? d : DateTime.Parse(s, inv);
		}

		// a value read from SQLite, as SQL CE returns it
		internal static object Conv(object v, Type t, int scale)
		{
			if (Nul(v)) return DBNull.Value;
			if (t == null)
			{
				if (v is long) return (long)v >= int.MinValue && (long)v <= int.MaxValue ? (object)(int)(long)v : v;
				if (v is double) return Convert.ToDecimal((double)v);
				return v is string && rxDate.IsMatch((string)v) ? Date(v) : v;
			}
			if (v.GetType() == t)
				return t == typeof(decimal) && scale >= 0 ? Math.Round((decimal)v, scale) + new decimal(0, 0, 0, false, (byte)scale) : v;
			if (t == typeof(DateTime)) return Date(v);
			if (t == typeof(byte[])) return v is string ? Encoding.UTF8.GetBytes((string)v) : v;
			return Conv(Convert.ChangeType(v, t, inv), t, scale);
		}

		// a parameter value as it is stored in SQLite
		internal static object Bind(SqlDbType t, object v)
		{
			if (Nul(v)) return DBNull.Value;
			switch (t)
			{
				case SqlDbType.DateTime: return Date(v).ToString(DateFmt, inv);
				case SqlDbType.Decimal: case SqlDbType.Money: case SqlDbType.Float: return Convert.ToDouble(v, inv);
				case SqlDbType.Int: case SqlDbType.SmallInt: case SqlDbType.TinyInt: case SqlDbType.BigInt: case SqlDbType.Bit: return Convert.ToInt64(v, inv);
				case SqlDbType.Image: return v;
			}
			return Convert.ToString(v, inv);
		}

		// SQL CE forms to SQLite; '?' to @p0, @p1 ... (n of them)
		internal static string Sql(string s, out int n)
		{
			s = Regex.Replace(s, @"^\s*INSERT\s+(?!INTO\b)", "INSERT INTO ", ic);
			s = Regex.Replace(s, @"\bDATEDIFF\s*\(\s*(\w+)\s*,", "DATEDIFF('$1',", ic);
			s = Regex.Replace(s, @"\bCONVERT\s*\(\s*INT\s*,", "CEINT(", ic);
			if (Regex.IsMatch(s, @"^\s*(CREATE|ALTER)\s+TABLE\b", ic))
			{
				s = Regex.Replace(s, @"\bINT\s+IDENTITY\s*(\([^)]*\))?(\s*NOT\s+NULL)?(\s*PRIMARY\s+KEY)?", "INTEGER PRIMARY KEY AUTOINCREMENT", ic);
				s = Regex.Replace(s, @"\b(NUMERIC|DECIMAL|MONEY)\b", "NUMREAL", ic);
				s = Regex.Replace(s, @"\b(NVARCHAR|NCHAR|NTEXT)\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE CEI", ic);
			}
			StringBuilder sb = new StringBuilder();
			bool q = false;
			n = 0;
			foreach (char c in s)
			{
				if (c == '\'') q = !q;
				if (c == '?' && !q) sb.Append("@p").Append(n++);
				else sb.Append(c);
			}
			return sb.ToString();
		}

		// the table of "SELECT * FROM table [WHERE ...]", else null
		internal static string Table(string sql)
		{
			Match m = Regex.Match(sql, @"^\s*SELECT\s+\*\s+FROM\s+(\w+)\s*(WHERE\b.*)?$", ic);
			return m.Success ? m.Groups[1].Value : null;
		}

		// columns of a table: name, declared type, position in the primary key (0: none), in key order last
		internal static List<string[]> Info(SqlCeConnection con, string table)
		{
			List<string[]> l = new List<string[]>();
			SqlCeDataReader r = new SqlCeCommand("PRAGMA table_info(" + table + ")", con).ExecuteReader();
			while (r.Read()) l.Add(new string[] { (string)r[1], (string)r[2], Convert.ToString(r[5], inv) });
			r.Close();
			return l;
		}
	}

	[SqliteFunction(Name = "CEI", FuncType = FunctionType.Collation)]
	sealed class CeCollate : SqliteFunction
	{
		public override int Compare(string a, string b) { return Ce.inv.CompareInfo.Compare(a, b, CompareOptions.IgnoreCase); }
	}

	[SqliteFunction(Name = "like", Arguments = -1, FuncType = FunctionType.Scalar)]
	sealed class CeLike : SqliteFunction
	{
		public override object Invoke(object[] a)
		{
			if (Ce.Nul(a[0]) || Ce.Nul(a[1])) return DBNull.Value;
			string p = Convert.ToString(a[0], Ce.inv), esc = a.Length > 2 ? Convert.ToString(a[2], Ce.inv) : "";
			StringBuilder sb = new StringBuilder("^");
			for (int i = 0; i < p.Length; i++)
			{
				char c = p[i];
				if (esc.Length > 0 && c == esc[0] && i + 1 < p.Length) sb.Append(Regex.Escape(p[++i].ToString()));
				else sb.Append(c == '%' ? ".*" : c == '_' ? "." : Regex.Escape(c.ToString()));
			}
			return Regex.IsMatch(Convert.ToString(a[1], Ce.inv), sb.Append('$').ToString(),
				RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant) ? 1 : 0;
		}
	}

	// DATEDIFF(s, from, to): seconds boundaries crossed (the program uses only the unit s)
	[SqliteFunction(Name = "DATEDIFF", Arguments = 3, FuncType = FunctionType.Scalar)]
	sealed class CeDateDiff : SqliteFunction
	{
		public override object Invoke(object[] a)
		{
			if (Ce.Nul(a[1]) || Ce.Nul(a[2])) return DBNull.Value;
			// The unit argument a[0] is ignored, so every unit yields seconds here, unlike SQL CE.
			return Ce.Date(a[2]).Ticks / TimeSpan.TicksPerSecond - Ce.Date(a[1]).Ticks / TimeSpan.TicksPerSecond;
		}
	}

	// CONVERT(INT, x); a text that is no integer gives NULL
	[SqliteFunction(Name = "CEINT", Arguments = 1, FuncType = FunctionType.Scalar)]
	sealed class CeInt : SqliteFunction
	{
		public override object Invoke(object[] a)
		{
			long l;
			if (a[0] is string) return long.TryParse(((string)a[0]).Trim(), NumberStyles.Integer, Ce.inv, out l) ? (object)l : DBNull.Value;
			return a[0] is double ? (long)(double)a[0] : a[0];
		}
	}

	public sealed class SqlCeEngine : IDisposable
	{
		string cs;
		public SqlCeEngine(string connectionString) { cs = connectionString; }

		public void CreateDatabase()
		{
			string f = Ce.DbFile(cs);
			if (File.Exists(f)) throw new SqlCeException("The database file already exists. [ " + f + " ]", null);
			SqliteConnection.CreateFile(f);
		}

		// writes a compacted copy of the database to the file of connectionString
		public void Compact(string connectionString)
		{
			// A null connectionString fails here inside Ce.DbFile, whereas SQL CE then compacts
			// the database in place.
			string f = Ce.DbFile(connectionString);
			if (File.Exists(f)) throw new SqlCeException("The destination database file already exists. [ " + f + " ]", null);
			SqlCeConnection c = new SqlCeConnection(cs);
			c.Open();
			try { new SqlCeCommand("VACUUM INTO '" + f.Replace("'", "''") + "'", c).ExecuteNonQuery(); }
			finally { c.Close(); }
		}

		public void Dispose() {}
	}

	// a connection may be used from the program's print threads too: its commands and readers take turns on it
	public sealed class SqlCeConnection : IDbConnection
	{
		internal SqliteConnection db;
		internal List<SqlCeDataReader> readers = new List<SqlCeDataReader>();
		int tn;

		static SqlCeConnection()
		{
			foreach (Type t in new Type[] { typeof(CeCollate), typeof(CeLike), typeof(CeDateDiff), typeof(CeInt) })
				SqliteFunction.RegisterFunction(t);
		}

		public SqlCeConnection(string connectionString) { ConnectionString = connectionString; }
		public string ConnectionString { get; set; }
		public ConnectionState State { get { return db == null ? ConnectionState.Closed : ConnectionState.Open; } }

		public void Open()
		{
			string f = Ce.DbFile(ConnectionString);
			if (!File.Exists(f)) throw new SqlCeException("The database file cannot be found. [ Data Source = " + f + " ]", null);
			db = new SqliteConnection("Data Source=" + f);
			db.Open();
		}

		public void Close()
		{
			while (readers.Count > 0) readers[0].Close();
			if (db != null) db.Close();
			db = null;
		}

		public void Dispose() { Close(); }

		// savepoints, so that a transaction may also begin inside another one
		public SqlCeTransaction BeginTransaction()
		{
			string name = "t" + ++tn;
			new SqlCeCommand("SAVEPOINT " + name, this).ExecuteNonQuery();
			return new SqlCeTransaction(this, name);
		}

		public SqlCeCommand CreateCommand() { return new SqlCeCommand(null, this); }

		int IDbConnection.ConnectionTimeout { get { return 0; } }
		string IDbConnection.Database { get { return ""; } }
		IDbTransaction IDbConnection.BeginTransaction() { return BeginTransaction(); }
		/// <summary>
		/// The isolation level is ignored: every transaction is a savepoint on the one SQLite
		/// connection, and its IsolationLevel always reports ReadCommitted, unlike SQL CE, which
		/// applies the level asked for.
		/// </summary>
		IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il) { return BeginTransaction(); }
		void IDbConnection.ChangeDatabase(string db) { throw new NotSupportedException(); }
		IDbCommand IDbConnection.CreateCommand() { return CreateCommand(); }
	}

	public sealed class SqlCeTransaction : IDbTransaction
	{
		SqlCeConnection con;
		string name;
		internal SqlCeTransaction(SqlCeConnection con, string name) { this.con = con; this.name = name; }

		public void Commit() { End("RELEASE " + name); }
		public void Rollback() { End("ROLLBACK TO " + name + "; RELEASE " + name); }

		void End(string sql)
		{
			if (name == null) throw new InvalidOperationException("This SqlCeTransaction has completed; it is no longer usable.");
			new SqlCeCommand(sql, con).ExecuteNonQuery();
			name = null;
		}

		IDbConnection IDbTransaction.Connection { get { return con; } }
		IsolationLevel IDbTransaction.IsolationLevel { get { return IsolationLevel.ReadCommitted; } }
		void IDisposable.Dispose() { if (name != null && con.db != null) Rollback(); }
	}

	public sealed class SqlCeParameter
	{
		SqlDbType? t;
		internal bool orig;		// bound to the original row version (WHERE of a built command)

		public SqlCeParameter(string name, object value) { ParameterName = name; Value = value; }
		internal SqlCeParameter(string name, SqlDbType type) { ParameterName = name; t = type; }

		public string ParameterName { get; set; }
		public object Value { get; set; }
		public int Size { get; set; }
		public string SourceColumn { get; set; }

		// the type given, else the one of the value
		public SqlDbType SqlDbType
		{
			get
			{
				if (t != null) return t.Value;
				switch (Convert.GetTypeCode(Value))
				{
					case TypeCode.Boolean: return SqlDbType.Bit;
					case TypeCode.Byte: return SqlDbType.TinyInt;
					case TypeCode.Int16: return SqlDbType.SmallInt;
					// An Int64 value is typed Int and a Double or Single value Decimal here, where
					// SQL CE infers BigInt and Float; Bind stores each pair the same way in
					// SQLite.
					case TypeCode.Int32: case TypeCode.Int64: return SqlDbType.Int;
					case TypeCode.Decimal: case TypeCode.Double: case TypeCode.Single: return SqlDbType.Decimal;
					case TypeCode.DateTime: return SqlDbType.DateTime;
					case TypeCode.Object: return SqlDbType.Image;
				}
				return SqlDbType.NVarChar;
			}
		}

		public DbType DbType
		{
			get
			{
				switch (SqlDbType)
				{
					case SqlDbType.Decimal: return DbType.Decimal;
					case SqlDbType.Float: return DbType.Double;
					case SqlDbType.Int: return DbType.Int32;
					case SqlDbType.SmallInt: return DbType.Int16;
					case SqlDbType.TinyInt: return DbType.Byte;
					case SqlDbType.DateTime: return DbType.DateTime;
					case SqlDbType.Image: return DbType.Binary;
				}
				return DbType.String;
			}
		}
	}

	public sealed class SqlCeParameterCollection : IDataParameterCollection
	{
		System.Collections.ArrayList l = new System.Collections.ArrayList();

		public SqlCeParameter Add(SqlCeParameter p) { l.Add(p); return p; }
		public SqlCeParameter Add(string name, SqlDbType type) { return Add(new SqlCeParameter(name, type)); }
		public SqlCeParameter Add(string name, object value) { return Add(new SqlCeParameter(name, value)); }
		public SqlCeParameter Add(string name, SqlDbType type, int size) { SqlCeParameter p = Add(name, type); p.Size = size; return p; }
		public SqlCeParameter Add(string name, SqlDbType type, int size, string sourceColumn)
		{
			SqlCeParameter p = Add(name, type, size);
			p.SourceColumn = sourceColumn;
			return p;
		}

		public void Clear() { l.Clear(); }
		public int Count { get { return l.Count; } }
		public SqlCeParameter this[int i] { get { return (SqlCeParameter)l[i]; } }
		public SqlCeParameter this[string name] { get { return this[IndexOf(name)]; } }

		int Find(string name)
		{
			for (int i = 0; i < l.Count; i++)
				if (string.Equals(this[i].ParameterName, name, StringComparison.OrdinalIgnoreCase)) return i;
			return -1;
		}

		int IndexOf(string name)
		{
			int i = Find(name);
			if (i < 0) throw new IndexOutOfRangeException("A SqlCeParameter with ParameterName '" + name + "' is not contained by this SqlCeParameterCollection.");
			return i;
		}

		bool IDataParameterCollection.Contains(string name) { return Find(name) >= 0; }
		int IDataParameterCollection.IndexOf(string name) { return Find(name); }
		void IDataParameterCollection.RemoveAt(string name) { l.RemoveAt(IndexOf(name)); }
		object IDataParameterCollection.this[string name] { get { return this[name]; } set { l[IndexOf(name)] = value; } }
		object System.Collections.IList.this[int i] { get { return l[i]; } set { l[i] = value; } }
		int System.Collections.IList.Add(object o) { return l.Add(o); }
		bool System.Collections.IList.Contains(object o) { return l.Contains(o); }
		int System.Collections.IList.IndexOf(object o) { return l.IndexOf(o); }
		void System.Collections.IList.Insert(int i, object o) { l.Insert(i, o); }
		void System.Collections.IList.Remove(object o) { l.Remove(o); }
		void System.Collections.IList.RemoveAt(int i) { l.RemoveAt(i); }
		bool System.Collections.IList.IsReadOnly { get { return false; } }
		bool System.Collections.IList.IsFixedSize { get { return false; } }
		void System.Collections.ICollection.CopyTo(Array a, int i) { l.CopyTo(a, i); }
		object System.Collections.ICollection.SyncRoot { get { return l; } }
		bool System.Collections.ICollection.IsSynchronized { get { return false; } }
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return l.GetEnumerator(); }
	}

	public sealed class SqlCeCommand : IDbCommand
	{
		SqlCeParameterCollection pars = new SqlCeParameterCollection();

		public SqlCeCommand() {}
		public SqlCeCommand(string text, SqlCeConnection con) { CommandText = text; Connection = con; }
		public SqlCeCommand(string text, SqlCeConnection con, SqlCeTransaction tx) : this(text, con) { Transaction = tx; }

		public string CommandText { get; set; }
		public SqlCeConnection Connection { get; set; }
		// all commands of a connection share its SQLite transaction
		public SqlCeTransaction Transaction { get; set; }
		public SqlCeParameterCollection Parameters { get { return pars; } }

		// values: one per parameter, null for the parameters' own
		SqliteCommand Prep(object[] values)
		{
			if (Connection == null || Connection.db == null) throw new InvalidOperationException("The connection is not open.");
			int n;
			SqliteCommand c = new SqliteCommand(Ce.Sql(CommandText, out n), Connection.db);
			for (int i = 0; i < n && i < pars.Count; i++)
				c.Parameters.Add(new SqliteParameter("@p" + i, Ce.Bind(pars[i].SqlDbType, values == null ? pars[i].Value : values[i])));
			return c;
		}

		internal int Execute(object[] values)
		{
			lock (Connection)
			{
				SqliteCommand c = Prep(values);
				try { return c.ExecuteNonQuery(); }
				catch (Exception e) { throw Ce.Err(e); }
				finally { c.Dispose(); }
			}
		}

		public int ExecuteNonQuery() { return Execute(null); }

		public SqlCeDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }

		/// <summary>
		/// The behavior flags are ignored, so CloseConnection or SingleRow have no effect here,
		/// unlike SQL CE.
		/// </summary>
		public SqlCeDataReader ExecuteReader(CommandBehavior b)
		{
			lock (Connection)
			{
				SqliteCommand c = Prep(null);
				try { return new SqlCeDataReader(Connection, c, c.ExecuteReader()); }
				catch (Exception e) { c.Dispose(); throw Ce.Err(e); }
			}
		}

		// null when there is no row
		public object ExecuteScalar()
		{
			SqlCeDataReader r = ExecuteReader();
			try { return r.Read() ? r[0] : null; }
			finally { r.Close(); }
		}

		public void Dispose() {}

		int IDbCommand.CommandTimeout { get { return 0; } set {} }
		/// <summary>
		/// The setter is ignored and Text is always reported, so the TableDirect type that SQL CE
		/// supports cannot be used.
		/// </summary>
		CommandType IDbCommand.CommandType { get { return CommandType.Text; } set {} }
		IDbConnection IDbCommand.Connection { get { return Connection; } set { Connection = (SqlCeConnection)value; } }
		IDataParameterCollection IDbCommand.Parameters { get { return pars; } }
		IDbTransaction IDbCommand.Transaction { get { return Transaction; } set { Transaction = (SqlCeTransaction)value; } }
		UpdateRowSource IDbCommand.UpdatedRowSource { get { return UpdateRowSource.None; } set {} }
		void IDbCommand.Cancel() {}
		/// <summary>
		/// This and the two IDbCommand ExecuteReader overloads throw NotSupportedException here,
		/// where SQL CE returns a new parameter and a reader.
		/// </summary>
		IDbDataParameter IDbCommand.CreateParameter() { throw new NotSupportedException(); }
		IDataReader IDbCommand.ExecuteReader() { throw new NotSupportedException(); }
		IDataReader IDbCommand.ExecuteReader(CommandBehavior b) { throw new NotSupportedException(); }
		void IDbCommand.Prepare() {}
	}

	public sealed class SqlCeDataReader : IDisposable
	{
		SqlCeConnection con;
		SqliteCommand cmd;
		SqliteDataReader r;
		Type[] ty;
		int[] sc;

		internal SqlCeDataReader(SqlCeConnection con, SqliteCommand cmd, SqliteDataReader r)
		{
			this.con = con; this.cmd = cmd; this.r = r;
			con.readers.Add(this);
			ty = new Type[r.FieldCount];
			sc = new int[ty.Length];
			for (int i = 0; i < ty.Length; i++)
			{
				string d = r.GetDataTypeName(i);
				ty[i] = Ce.Ty(d);
				sc[i] = Ce.Scale(d);
			}
		}

		internal int FieldCount { get { return ty.Length; } }
		internal string GetName(int i) { return r.GetName(i); }
		internal Type GetFieldType(int i) { return ty[i]; }

		public bool Read()
		{
			lock (con)
			{
				try { return r.Read(); }
				catch (Exception e) { throw Ce.Err(e); }
			}
		}

		public void Close()
		{
			lock (con)
			{
				if (r == null) return;
				r.Close();
				cmd.Dispose();
				con.readers.Remove(this);
				r = null;
			}
		}

		public void Dispose() { Close(); }

		// the first column of that name
		public int GetOrdinal(string name)
		{
			for (int i = 0; i < ty.Length; i++)
				if (string.Equals(r.GetName(i), name, StringComparison.OrdinalIgnoreCase)) return i;
			throw new IndexOutOfRangeException(name);
		}

		public bool IsDBNull(int i) { lock (con) return r.IsDBNull(i); }
		public object this[int i] { get { lock (con) return Ce.Conv(r.GetValue(i), ty[i], sc[i]); } }
		public object this[string name] { get { return this[GetOrdinal(name)]; } }
	}

	public sealed class SqlCeDataAdapter : IDisposable
	{
		public SqlCeDataAdapter(SqlCeCommand selectCommand) { SelectCommand = selectCommand; }
		public SqlCeDataAdapter(string selectCommandText, SqlCeConnection con) : this(new SqlCeCommand(selectCommandText, con)) {}

		public SqlCeCommand SelectCommand { get; set; }
		public SqlCeCommand InsertCommand { get; set; }
		public SqlCeCommand UpdateCommand { get; set; }
		public SqlCeCommand DeleteCommand { get; set; }
		public bool ContinueUpdateOnError { get; set; }

		public int Fill(DataSet ds) { return Fill(ds, "Table"); }

		// rows with the key of the table (after FillSchema) replace the loaded ones
		public int Fill(DataSet ds, string table)
		{
			SqlCeDataReader r = SelectCommand.ExecuteReader();
			try
			{
				List<object[]> rows = new List<object[]>();
				while (r.Read())
				{
					object[] a = new object[r.FieldCount];
					for (int i = 0; i < a.Length; i++) a[i] = r[i];
					rows.Add(a);
				}
				DataTable t = ds.Tables[table] ?? ds.Tables.Add(table);
				int[] map = Columns(t, r, rows);
				foreach (object[] a in rows)
				{
					object[] v = new object[t.Columns.Count];
					for (int i = 0; i < a.Length; i++) v[map[i]] = a[i];
					t.LoadDataRow(v, true);
				}
				return rows.Count;
			}
			finally { r.Close(); }
		}

		// columns of the result in t (later duplicates of a name become NAME1, NAME2 ...), their indexes in t
		static int[] Columns(DataTable t, SqlCeDataReader r, List<object[]> rows)
		{
			int n = r.FieldCount;
			string[] names = new string[n];
			int[] map = new int[n];
			for (int i = 0; i < n; i++)
			{
				string s = r.GetName(i), name = s;
				for (int k = 1; Array.FindIndex(names, 0, i, x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase)) >= 0; k++)
					name = s + k;
				names[i] = name;
				DataColumn c = t.Columns[name];
				if (c == null)
				{
					Type ty = r.GetFieldType(i);
					// a computed column: the type of its first value, decimal where a later value is one (SUM of 0 and 1.5)
					if (ty == null && rows != null)
						foreach (object[] a in rows)
							if (!Ce.Nul(a[i]) && (ty == null || a[i] is decimal)) ty = a[i].GetType();
					c = t.Columns.Add(name, ty ?? typeof(string));
				}
				map[i] = c.Ordinal;
			}
			return map;
		}

		/// <summary>
		/// The schemaType argument is ignored. A key is set only for a plain SELECT * FROM one
		/// table, and only when every key column is in the result, while SQL CE takes key
		/// information from the query's metadata.
		/// </summary>
		public DataTable[] FillSchema(DataSet ds, SchemaType schemaType, string table)
		{
			SqlCeDataReader r = SelectCommand.ExecuteReader();
			try
			{
				DataTable t = ds.Tables[table] ?? ds.Tables.Add(table);
				Columns(t, r, null);
				string bt = Ce.Table(SelectCommand.CommandText);
				if (bt != null && t.PrimaryKey.Length == 0)
				{
					List<string[]> cols = Ce.Info(SelectCommand.Connection, bt).FindAll(a => a[2] != "0");
					cols.Sort((a, b) => a[2].CompareTo(b[2]));
					DataColumn[] k = cols.ConvertAll(a => t.Columns[a[0]]).ToArray();
					if (k.Length > 0 && Array.IndexOf(k, null) < 0) t.PrimaryKey = k;
				}
				return new DataTable[] { t };
			}
			finally { r.Close(); }
		}

		// writes the changed rows of the table "Table"; a row that fails keeps its RowError under ContinueUpdateOnError
		public int Update(DataSet ds)
		{
			DataTable t = ds.Tables["Table"];
			if (t == null) throw new InvalidOperationException("Update unable to find TableMapping['Table'] or DataTable 'Table'.");
			DataRow[] rows = new DataRow[t.Rows.Count];
			t.Rows.CopyTo(rows, 0);
			int n = 0;
			foreach (DataRow row in rows)
			{
				DataRowState st = row.RowState;
				// A changed row whose command is not set is skipped and stays changed, where SQL
				// CE's adapter throws InvalidOperationException. An insert that affects no row is
				// not treated as a concurrency violation here.
				SqlCeCommand c = st == DataRowState.Added ? InsertCommand : st == DataRowState.Modified ? UpdateCommand : st == DataRowState.Deleted ? DeleteCommand : null;
				if (c == null) continue;
				try
				{
					object[] v = new object[c.Parameters.Count];
					for (int i = 0; i < v.Length; i++)
					{
						SqlCeParameter p = c.Parameters[i];
						int j = p.SourceColumn == null ? -1 : t.Columns.IndexOf(p.SourceColumn);
						v[i] = j < 0 ? p.Value : row[j, p.orig || st == DataRowState.Deleted ? DataRowVersion.Original : DataRowVersion.Current];
					}
					if (c.Execute(v) == 0 && st != DataRowState.Added)
						throw new DBConcurrencyException("Concurrency violation: the command affected 0 of the expected 1 records.");
					row.AcceptChanges();
					n++;
				}
				catch (Exception e)
				{
					if (!ContinueUpdateOnError) throw;
					row.RowError = e.Message;
				}
			}
			return n;
		}

		public void Dispose() {}
	}

	// INSERT/UPDATE/DELETE for an adapter on "SELECT * FROM table", the rows found by the table's key
	// (by all columns when the table has no key)
	public sealed class SqlCeCommandBuilder
	{
		SqlCeDataAdapter da;
		string table;
		List<string[]> cols, keys;

		/// <summary>
		/// Unlike SQL CE's builder, this one does not attach itself to the adapter, so the
		/// adapter's InsertCommand, UpdateCommand and DeleteCommand stay null until the results of
		/// the Get methods are assigned to them.
		/// </summary>
		public SqlCeCommandBuilder(SqlCeDataAdapter adapter) { da = adapter; }

		void Init()
		{
			if (cols != null) return;
			table = Ce.Table(da.SelectCommand.CommandText);
			if (table == null) throw new InvalidOperationException("Dynamic SQL generation is not supported for this SelectCommand.");
			cols = Ce.Info(da.SelectCommand.Connection, table);
			keys = cols.FindAll(a => a[2] != "0");
			keys.Sort((a, b) => a[2].CompareTo(b[2]));
			// With no primary key, rows are matched by all of their columns here, whereas SQL CE's
			// builder refuses to generate update and delete commands when the select returns no
			// key information.
			if (keys.Count == 0) keys = cols;
			else cols = cols.FindAll(a => !(a[2] != "0" && a[1].ToUpperInvariant() == "INTEGER"));	// not the identity
		}

		SqlCeCommand Make(StringBuilder sql, List<string[]> set, bool where)
		{
			SqlCeCommand c = new SqlCeCommand(null, da.SelectCommand.Connection, da.SelectCommand.Transaction);
			foreach (string[] a in set)
				c.Parameters.Add("p" + (c.Parameters.Count + 1), Ce.SqlTy(a[1]), 0, a[0]);
			if (where)
			{
				sql.Append(" WHERE ");
				for (int i = 0; i < keys.Count; i++)
				{
					sql.Append(i > 0 ? " AND " : "").Append(keys[i][0]).Append(" IS ?");
					c.Parameters.Add("p" + (c.Parameters.Count + 1), Ce.SqlTy(keys[i][1]), 0, keys[i][0]).orig = true;
				}
			}
			c.CommandText = sql.ToString();
			return c;
		}

		public SqlCeCommand GetInsertCommand()
		{
			Init();
			StringBuilder sb = new StringBuilder("INSERT INTO ").Append(table).Append(" (");
			sb.Append(string.Join(", ", cols.ConvertAll(a => a[0]).ToArray())).Append(") VALUES (");
			sb.Append(string.Join(", ", cols.ConvertAll(a => "?").ToArray())).Append(")");
			return Make(sb, cols, false);
		}

		public SqlCeCommand GetUpdateCommand()
		{
			Init();
			StringBuilder sb = new StringBuilder("UPDATE ").Append(table).Append(" SET ");
			sb.Append(string.Join(", ", cols.ConvertAll(a => a[0] + " = ?").ToArray()));
			return Make(sb, cols, true);
		}

		public SqlCeCommand GetDeleteCommand()
		{
			Init();
			return Make(new StringBuilder("DELETE FROM ").Append(table), new List<string[]>(), true);
		}
	}
}
