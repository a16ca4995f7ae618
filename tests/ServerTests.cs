using System;
using System.Data;
using com.bratanix;
using Xunit;

// The client classes of 001_HOST (ServerQueryClient, cISHOP1) against the company server's stand-in.
public class ServerTests : IClassFixture<ServerHost>
{
	ServerHost srv;

	public ServerTests(ServerHost h)
	{
		srv = h;
	}

	// the login query of Form1.TryLoginOnServer
	ServerQueryClient Login(int reselid, string passwd)
	{
		ServerQueryClient c = new ServerQueryClient(srv.Address, null, false, 60);
		c.AddQuery("SELECT * FROM RESELLER WHERE RESELID=? AND PASSWD=?");
		c.AddParam(reselid);
		c.AddParam(passwd);
		c.AddQuery("SELECT * FROM RESELPREF WHERE RESELID=?");
		c.AddParam(reselid);
		c.ExecuteSync();
		return c;
	}

	[Fact]
	public void LoginReturnsTheSalesman()
	{
		ServerQueryClient c = Login(10, "1234");
		Assert.True(c.ret);
		DataRow r = c[0].DataSet.Tables[0].Rows[0];
		Assert.Equal(1, c[0].nRecords);
		Assert.Equal("Παπαδόπουλος Γιώργος", (string)r["RE_NAME"]);
		Assert.Equal(1, (int)r["WAREHOUSEID"]);
		Assert.True(c[1].nRecords > 0);
	}

	[Fact]
	public void LoginWithWrongPasswordReturnsNoRow()
	{
		ServerQueryClient c = Login(10, "4321");
		Assert.True(c.ret);
		Assert.Equal(0, c[0].nRecords);
	}

	cISHOP1 Kartela(DateTime since, int page)
	{
		cISHOP1 k = new cISHOP1(srv.Address, null, 1, true, 60);
		k.ResellerId = 10;
		k.ToDo = OrderHowTo.GetGLKartela;
		k.PageSize = 300;
		k.RequestedPage = page;
		k.SetKartDate(since);
		k.ExecuteSync();
		return k;
	}

	[Fact]
	public void GLKartelaReturnsTheEntriesSinceADateOverTwoPages()
	{
		DateTime since = DateTime.Today.AddDays(-340);
		cISHOP1 p1 = Kartela(since, 1), p2 = Kartela(since, 2);
		Assert.True(p1.ret && p1[0].Ret && p2[0].Ret);
		Assert.Equal(2, p1[0].nPages);
		Assert.Equal(300, p1[0].nRecords);
		object n = srv.Query(@"SELECT COUNT(*) FROM G1100 WHERE G11DAT>=? AND G11ACC IN
			(SELECT LOGIN FROM ISHOP_MBR WHERE RESELID=10)", since.ToString("yyyy-MM-dd HH:mm:ss")).Rows[0][0];
		Assert.Equal(Convert.ToInt32(n), 300 + p2[0].nRecords);
		foreach (DataRow r in p2[0].DataSet.Tables[0].Rows)
			Assert.True((DateTime)r["G11DAT"] >= since);
	}

	[Fact]
	public void TestOnlyAnswersTheAvailableQuantity()
	{
		cISHOP1 t = new cISHOP1(srv.Address, null, 1, false, 60);
		t.ResellerId = 20;
		t.ToDo = OrderHowTo.TestOnly;
		t.AddQuantity("F100", "", 2m);
		t.ExecuteSync();
		Assert.True(t.ret && t[0].Ret);
		object q = srv.Query("SELECT S81QUA1 FROM ISHOP_S81 WHERE S81WAREHOUSE=2 AND S81COD1='F100'").Rows[0][0];
		DataRow r = t[0].DataSet.Tables[0].Rows[0];
		Assert.Equal("F100", (string)r["CODE"]);
		Assert.Equal(Convert.ToDecimal(q), (decimal)r["QUA2"]);
	}
}
