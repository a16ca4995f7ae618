/*
 * Runs IncaGlobal.CheckTablesByXML against a new SQL CE file in the temp directory. The first run
 * must create every table of chktable.xml, each of them empty. A second run must leave both the
 * stored schema and an inserted row unchanged. A definition whose command fails on an existing
 * table must make the check return false. Schema joins the stored table definitions into one
 * string so the two runs can be compared.
 */
using System;
using System.Data.SqlServerCe;
using System.IO;
using System.Xml;
using com.bratanix;
using Xunit;

public class SchemaTests
{
	// iFunc.InitDB: a new database gets every table of chktable.xml; a second run changes nothing
	[Fact]
	public void CheckTablesByXML_CreatesEveryTableOnce()
	{
		string xml = Path.Combine(AppContext.BaseDirectory, "chktable.xml");
		string db = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".sdf");
		string cs = "Data Source=" + db;
		new SqlCeEngine(cs).CreateDatabase();
		SqlCeConnection con = new SqlCeConnection(cs);
		con.Open();
		try
		{
			Assert.True(IncaGlobal.CheckTablesByXML(con, xml, new SqlCeCommand()));
			XmlDocument xd = new XmlDocument();
			xd.Load(xml);
			XmlNodeList tables = xd.GetElementsByTagName("table");
			Assert.Equal("TBLUPDATES", tables[0].Attributes["name"].Value);
			foreach (XmlNode n in tables)
				Assert.Equal(0, new SqlCeCommand("SELECT COUNT(*) FROM " + n.Attributes["name"].Value, con).ExecuteScalar());

			// A row is inserted so the second run can be seen to keep data and not recreate the
			// table.
			new SqlCeCommand("INSERT INTO TBLUPDATES (AGENTID, TABLENAME, LASTUPDATE) VALUES (1, 'ISHOP_ITEM', '2020-01-01 00:00:00.0000000')", con).ExecuteNonQuery();
			string schema = Schema(con);
			Assert.True(IncaGlobal.CheckTablesByXML(con, xml, new SqlCeCommand()));
			Assert.Equal(schema, Schema(con));
			Assert.Equal(1, new SqlCeCommand("SELECT COUNT(*) FROM TBLUPDATES", con).ExecuteScalar());

			// a failed command on an existing table fails the check, also when the table has column commands
			string bad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
			// AGENTID already exists in TBLUPDATES, as the insert above uses it, so the ADD
			// command fails.
			File.WriteAllText(bad, "<tables><table name=\"TBLUPDATES\"><excommand>ALTER TABLE TBLUPDATES ADD AGENTID INT</excommand>"
				+ "<notexccommand column=\"LASTUPDATE\">ALTER TABLE TBLUPDATES ADD LASTUPDATE DATETIME</notexccommand></table></tables>");
			Assert.False(IncaGlobal.CheckTablesByXML(con, bad, new SqlCeCommand()));
			File.Delete(bad);
		}
		finally
		{
			// The connection is closed before the database file is deleted.
			con.Close();
			File.Delete(db);
		}
	}

	static string Schema(SqlCeConnection con)
	{
		string s = "";
		// Reads the sql column of sqlite_master ordered by name, one definition per line.
		SqlCeDataReader r = new SqlCeCommand("SELECT sql FROM sqlite_master ORDER BY name", con).ExecuteReader();
		while (r.Read()) s += r[0] + "\n";
		r.Close();
		return s;
	}
}
