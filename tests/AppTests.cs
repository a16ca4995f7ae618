using System;
using System.IO;
using System.Xml;
using System.Data.SqlServerCe;
using Xunit;
using com.bratanix;
using pocketerp;

// Start-up, login and the main choice (jobs J01-J03)
[Collection("App")]
public class AppTests
{
	readonly AppFixture F;
	public AppTests(AppFixture f) { F = f; }

	[Fact]
	public void StartShowsLoginOnDatabaseFromChktable()
	{
		Assert.IsType<Login>(F.FirstScreen);
		Assert.True(File.Exists(Path.Combine(F.DbDir, "incadb.sdf")));
		XmlDocument x = new XmlDocument();
		x.Load(Path.Combine(iFunc.AppPath, "chktable.xml"));
		foreach (XmlNode n in x.GetElementsByTagName("table"))
			F.Count("SELECT COUNT(*) FROM " + n.Attributes["name"].Value);
	}

	[Fact]
	public void LoginOnServerOpensMainChoiceWithBasicFiles()
	{
		F.MainChoice();
		F.ToLogin();
		string[] basic = { "RESELLER", "AGENTS", "AGENT_MAIN", "MENUREP", "ISSUEDOC", "RESELDOC" };
		foreach (string t in basic)
			F.Exec("DELETE FROM " + t);
		F.Exec("DELETE FROM TBLUPDATES");
		F.LogIn(AppFixture.User, AppFixture.Password);
		F.MainChoice();
		Assert.Equal("Παπαδόπουλος Γιώργος, ΔΙΑΝΟΜΕΣ ΑΙΓΑΙΟΥ Α.Ε.", F.Ui(() => F.Main.IsCE ? F.Main.MainControls.Status.Text : F.Main.MainControls.Footer.Text));
		foreach (string t in basic)
			Assert.True(F.Count("SELECT COUNT(*) FROM " + t) > 0, t);
		Assert.Equal(5, F.Count("SELECT COUNT(*) FROM TBLUPDATES WHERE TABLENAME IN ('AGENTS','AGENT_MAIN','MENUREP','ISSUEDOC','RESELDOC')"));
	}

	[Fact]
	public void WrongPasswordShowsStageOneError()
	{
		F.MainChoice();
		Login l = F.ToLogin();
		F.LogIn(AppFixture.User, "wrong");
		F.WaitFor(() => l.ErrorMsg.Visible, "the login error");
		Assert.Equal("Αποτυχία εισόδου στο στάδιο 1", F.Ui(() => l.ErrorMsg.Text));
		Assert.Equal(1, F.Main.Func);
		F.MainChoice();
	}

	[Fact]
	public void WithServerStoppedLocalLoginUsesStoredReseller()
	{
		F.MainChoice();
		F.ToLogin();
		F.StopServer();
		try
		{
			F.MainChoice();
		}
		finally
		{
			F.StartServer();
		}
	}

	[Fact]
	public void MainChoiceOkMeetsRefusingLicence()
	{
		Form2 f2 = F.MainChoice();
		F.Ui(() => f2.Personal.Checked = true);
		Assert.Equal("Personal", F.Main.mainMenuSelection);
		F.Post(() => f2.Next.PerformClick());
		Assert.Equal("Πρόβλημα με την άδεια!", F.Message());
		F.WaitFor(() => F.Main.Func == 2 && F.Top == f2 && f2.Visible, "the main choice again");
		Assert.Equal(1, F.Ui(() => Array.FindAll(F.Main.MainControls.Forms.ToArray(), o => o == f2).Length));
	}

	// A table download (as Form1.UpdatePlan asks it) replaces the sent local rows and keeps the unsent ones
	[Fact]
	public void PlanDownloadKeepsUnsentRows()
	{
		F.MainChoice();
		int total = 0, stored = F.Ui(delegate
		{
			new SqlCeCommand("DELETE FROM ISHOP_TPLAN", iFunc.DB).ExecuteNonQuery();
			SqlCeCommand c = F.Main.Sql.InsertToPlanCommand;
			foreach (string login in new string[] { "C001", "C002" })
			{
				c.Parameters["PLANDATE"].Value = DateTime.Today.AddDays(40);
				c.Parameters["PLANTIME"].Value = 120000;
				c.Parameters["LOGIN"].Value = login;
				c.Parameters["PLACE"].Value = "Έδρα";
				c.Parameters["LASTUPDATE"].Value = DateTime.Now;
				c.ExecuteNonQuery();
			}
			new SqlCeCommand("UPDATE ISHOP_TPLAN SET UNSENT=0 WHERE LOGIN='C002'", iFunc.DB).ExecuteNonQuery();
			iAdoExt x = new iAdoExt(iFunc.RemoteDB, iFunc.AlternateDB, iFunc.Gzip);
			x.AddTable("ISHOP_TPLAN", F.Main.AgentID, "RESELID=?", false, "UNSENT=0");
			x.AddExParam(F.Main.ReselID);
			x.ExecuteSync();
			return x.UpdateAllTables(iFunc.DB, null, out total);
		});
		int server = F.Server.Query("SELECT * FROM ISHOP_TPLAN WHERE RESELID=10").Rows.Count;
		Assert.Equal(server, total);
		Assert.Equal(server, stored);
		Assert.Equal(1, F.Count("SELECT COUNT(*) FROM ISHOP_TPLAN WHERE UNSENT=1 AND LOGIN='C001'"));
		Assert.Equal(server + 1, F.Count("SELECT COUNT(*) FROM ISHOP_TPLAN"));
	}
}
