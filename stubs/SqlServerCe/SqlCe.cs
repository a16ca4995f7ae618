// Stands in for SQL Server CE's System.Data.SqlServerCe (ADO.NET provider of the .sdf database) and hands on to
// SQLite through Mono.Data.Sqlite: the .sdf file is an SQLite file. Only the members the program calls.
using System;
using System.Collections;
using System.Data;

namespace System.Data.SqlServerCe
{
	public class SqlCeException : Exception
	{
		public SqlCeException(string msg, Exception inner) : base(msg, inner) {}
	}

	public sealed class SqlCeEngine : IDisposable
	{
		string cs;
		public SqlCeEngine(string connectionString) { cs = connectionString; }
		public void CreateDatabase() { throw new NotImplementedException(); }
		public void Compact(string connectionString) { throw new NotImplementedException(); }
		public void Dispose() {}
	}

	public sealed class SqlCeConnection : IDbConnection
	{
		string cs;
		public SqlCeConnection(string connectionString) { cs = connectionString; }
		public string ConnectionString { get { return cs; } set { cs = value; } }
		public int ConnectionTimeout { get { return 0; } }
		public string Database { get { return ""; } }
		public ConnectionState State { get { return ConnectionState.Closed; } }
		public void Open() { throw new NotImplementedException(); }
		public void Close() {}
		public void Dispose() { Close(); }
		public SqlCeTransaction BeginTransaction() { throw new NotImplementedException(); }
		public SqlCeCommand CreateCommand() { SqlCeCommand c = new SqlCeCommand(); c.Connection = this; return c; }
		IDbTransaction IDbConnection.BeginTransaction() { return BeginTransaction(); }
		IDbTransaction IDbConnection.BeginTransaction(IsolationLevel il) { return BeginTransaction(); }
		void IDbConnection.ChangeDatabase(string db) { throw new NotSupportedException(); }
		IDbCommand IDbConnection.CreateCommand() { return CreateCommand(); }
	}

	public sealed class SqlCeTransaction : IDbTransaction
	{
		public IDbConnection Connection { get { return null; } }
		public IsolationLevel IsolationLevel { get { return IsolationLevel.ReadCommitted; } }
		public void Commit() { throw new NotImplementedException(); }
		public void Rollback() { throw new NotImplementedException(); }
		public void Dispose() {}
	}

	public sealed class SqlCeParameter : IDataParameter
	{
		public SqlCeParameter() {}
		public SqlCeParameter(string name, object value) { ParameterName = name; Value = value; }
		public string ParameterName { get; set; }
		public object Value { get; set; }
		public SqlDbType SqlDbType { get; set; }
		public DbType DbType { get; set; }
		public int Size { get; set; }
		public string SourceColumn { get; set; }
		public DataRowVersion SourceVersion { get; set; }
		public ParameterDirection Direction { get { return ParameterDirection.Input; } set {} }
		public bool IsNullable { get { return true; } }
	}

	public sealed class SqlCeParameterCollection : IDataParameterCollection
	{
		ArrayList l = new ArrayList();
		public SqlCeParameter Add(SqlCeParameter p) { l.Add(p); return p; }
		public SqlCeParameter Add(string name, SqlDbType t) { SqlCeParameter p = new SqlCeParameter(); p.ParameterName = name; p.SqlDbType = t; return Add(p); }
		public SqlCeParameter Add(string name, object value) { return Add(new SqlCeParameter(name, value)); }
		public SqlCeParameter Add(string name, SqlDbType t, int size) { SqlCeParameter p = Add(name, t); p.Size = size; return p; }
		public SqlCeParameter Add(string name, SqlDbType t, int size, string src) { SqlCeParameter p = Add(name, t, size); p.SourceColumn = src; return p; }
		public void Clear() { l.Clear(); }
		public int Count { get { return l.Count; } }
		public SqlCeParameter this[int i] { get { return (SqlCeParameter)l[i]; } }
		public SqlCeParameter this[string name] { get { return (SqlCeParameter)l[IndexOf(name)]; } }
		public int IndexOf(string name) { for (int i = 0; i < l.Count; i++) if (string.Compare(this[i].ParameterName, name, true) == 0) return i; return -1; }
		public bool Contains(string name) { return IndexOf(name) >= 0; }
		public void RemoveAt(string name) { l.RemoveAt(IndexOf(name)); }
		object IDataParameterCollection.this[string name] { get { return this[name]; } set { l[IndexOf(name)] = value; } }
		object IList.this[int i] { get { return l[i]; } set { l[i] = value; } }
		int IList.Add(object o) { return l.Add(o); }
		bool IList.Contains(object o) { return l.Contains(o); }
		int IList.IndexOf(object o) { return l.IndexOf(o); }
		void IList.Insert(int i, object o) { l.Insert(i, o); }
		void IList.Remove(object o) { l.Remove(o); }
		void IList.RemoveAt(int i) { l.RemoveAt(i); }
		bool IList.IsReadOnly { get { return false; } }
		bool IList.IsFixedSize { get { return false; } }
		void ICollection.CopyTo(Array a, int i) { l.CopyTo(a, i); }
		object ICollection.SyncRoot { get { return l; } }
		bool ICollection.IsSynchronized { get { return false; } }
		IEnumerator IEnumerable.GetEnumerator() { return l.GetEnumerator(); }
	}

	public sealed class SqlCeCommand : IDbCommand
	{
		SqlCeParameterCollection pars = new SqlCeParameterCollection();
		public SqlCeCommand() {}
		public SqlCeCommand(string text, SqlCeConnection con) { CommandText = text; Connection = con; }
		public SqlCeCommand(string text, SqlCeConnection con, SqlCeTransaction tr) : this(text, con) { Transaction = tr; }
		public string CommandText { get; set; }
		public SqlCeConnection Connection { get; set; }
		public SqlCeTransaction Transaction { get; set; }
		public SqlCeParameterCollection Parameters { get { return pars; } }
		public int ExecuteNonQuery() { throw new NotImplementedException(); }
		public SqlCeDataReader ExecuteReader() { return ExecuteReader(CommandBehavior.Default); }
		public SqlCeDataReader ExecuteReader(CommandBehavior b) { throw new NotImplementedException(); }
		public object ExecuteScalar() { throw new NotImplementedException(); }
		public void Dispose() {}
		int IDbCommand.CommandTimeout { get { return 0; } set {} }
		CommandType IDbCommand.CommandType { get { return CommandType.Text; } set {} }
		IDbConnection IDbCommand.Connection { get { return Connection; } set { Connection = (SqlCeConnection)value; } }
		IDataParameterCollection IDbCommand.Parameters { get { return pars; } }
		IDbTransaction IDbCommand.Transaction { get { return Transaction; } set { Transaction = (SqlCeTransaction)value; } }
		UpdateRowSource IDbCommand.UpdatedRowSource { get { return UpdateRowSource.None; } set {} }
		void IDbCommand.Cancel() {}
		IDbDataParameter IDbCommand.CreateParameter() { throw new NotSupportedException(); }
		IDataReader IDbCommand.ExecuteReader() { throw new NotSupportedException(); }
		IDataReader IDbCommand.ExecuteReader(CommandBehavior b) { throw new NotSupportedException(); }
		void IDbCommand.Prepare() {}
	}

	public sealed class SqlCeDataReader : IDisposable
	{
		public bool Read() { throw new NotImplementedException(); }
		public void Close() {}
		public void Dispose() { Close(); }
		public int GetOrdinal(string name) { throw new NotImplementedException(); }
		public bool IsDBNull(int i) { throw new NotImplementedException(); }
		public object this[int i] { get { throw new NotImplementedException(); } }
		public object this[string name] { get { return this[GetOrdinal(name)]; } }
	}

	public sealed class SqlCeDataAdapter : IDisposable
	{
		public SqlCeDataAdapter(SqlCeCommand select) { SelectCommand = select; }
		public SqlCeDataAdapter(string text, SqlCeConnection con) : this(new SqlCeCommand(text, con)) {}
		public SqlCeCommand SelectCommand { get; set; }
		public SqlCeCommand InsertCommand { get; set; }
		public SqlCeCommand UpdateCommand { get; set; }
		public SqlCeCommand DeleteCommand { get; set; }
		public bool ContinueUpdateOnError { get; set; }
		public int Fill(DataSet ds) { return Fill(ds, "Table"); }
		public int Fill(DataSet ds, string table) { throw new NotImplementedException(); }
		public DataTable[] FillSchema(DataSet ds, SchemaType st, string table) { throw new NotImplementedException(); }
		public int Update(DataSet ds) { throw new NotImplementedException(); }
		public void Dispose() {}
	}

	public sealed class SqlCeCommandBuilder
	{
		SqlCeDataAdapter da;
		public SqlCeCommandBuilder(SqlCeDataAdapter adapter) { da = adapter; }
		public SqlCeCommand GetInsertCommand() { throw new NotImplementedException(); }
		public SqlCeCommand GetUpdateCommand() { throw new NotImplementedException(); }
		public SqlCeCommand GetDeleteCommand() { throw new NotImplementedException(); }
	}
}
