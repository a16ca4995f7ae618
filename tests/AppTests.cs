/*
 * Runs against the one program the shared App fixture keeps open, so each test starts wherever the
 * previous one left it. Most tests therefore begin with MainChoice() and put back any rows or
 * server they change. They cover the first screen and local database, the single-instance mutex,
 * server and local login, and the licence refusal after the main choice.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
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
	public void SecondCopyFindsTheFirstRunning()
	{
		bool created;
		// While this test holds the named mutex, the test expects MainClass's static constructor
		// to leave its mtx field null.
		OpenNETCF.Threading.NamedMutex first = new OpenNETCF.Threading.NamedMutex(false, "Pocket.ERP Mutex", out created);
		try
		{
			// Runs through Ui(), so the class constructor runs on the program's UI thread.
			F.Ui(() => RuntimeHelpers.RunClassConstructor(typeof(MainClass).TypeHandle));
			Assert.Null(typeof(MainClass).GetField("mtx", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
		}
		finally
		{
			first.Close();
		}
	}

	[Fact]
	public void LoginOnServerOpensMainChoiceWithBasicFiles()
	{
		F.MainChoice();
		F.ToLogin();
		// Emptying these tables and TBLUPDATES makes the next login fetch them from the server
		// again.
		string[] basic = { "RESELLER", "AGENTS", "AGENT_MAIN", "MENUREP", "ISSUEDOC", "RESELDOC" };
		foreach (string t in basic)
			F.Exec("DELETE FROM " + t);
		F.Exec("DELETE FROM TBLUPDATES");
		F.LogIn(AppFixture.User, AppFixture.Password);
		F.MainChoice();
		// On CE the operator's name shows in the status bar, elsewhere in the footer.
		Assert.Equal("Παπαδόπουλος Γιώργος, ΔΙΑΝΟΜΕΣ ΑΙΓΑΙΟΥ Α.Ε.", F.Ui(() => F.Main.IsCE ? F.Main.MainControls.Status.Text : F.Main.MainControls.Footer.Text));
		foreach (string t in basic)
			Assert.True(F.Count("SELECT COUNT(*) FROM " + t) > 0, t);
		// One update row is expected for each of the five tables named here, so RESELLER is not
		// counted.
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
		// Logs in with the right password, so the next test starts at the main choice.
		F.MainChoice();
	}

	[Fact]
	public void WithServerStoppedLocalLoginUsesStoredReseller()
	{
		F.MainChoice();
		F.ToLogin();
		object name = F.Scalar("SELECT RE_NAME FROM RESELLER WHERE RESELID=10");
		// The changed name tells the local row apart from the server's answer.
		F.Exec("UPDATE RESELLER SET RE_NAME='Τοπικός Πωλητής' WHERE RESELID=10");
		// With FAgentID cleared, the agent must come from the local RESELLER row.
		F.Set("FAgentID", 0);
		F.StopServer();
		try
		{
			F.MainChoice();
			Assert.Equal("Τοπικός Πωλητής, ΔΙΑΝΟΜΕΣ ΑΙΓΑΙΟΥ Α.Ε.", F.Ui(() => F.Main.IsCE ? F.Main.MainControls.Status.Text : F.Main.MainControls.Footer.Text));
			Assert.Equal(F.Count("SELECT AGENTID FROM RESELLER WHERE RESELID=10"), F.Main.AgentID);
		}
		finally
		{
			F.Exec("UPDATE RESELLER SET RE_NAME=? WHERE RESELID=10", name);
			// Restarting writes the new server port into config.txt and reloads it.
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
		// The licence check refuses here, so Next ends in this box. Message() closes it.
		Assert.Equal("Πρόβλημα με την άδεια!", F.Message());
		F.WaitFor(() => F.Main.Func == 2 && F.Top == f2 && f2.Visible, "the main choice again");
		// Form2 must be on the forms stack exactly once after coming back.
		Assert.Equal(1, F.Ui(() => Array.FindAll(F.Main.MainControls.Forms.ToArray(), o => o == f2).Length));
	}
}
