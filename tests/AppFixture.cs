using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using com.bratanix;
using pocketerp;

// The program as a user runs it: the server stand-in, config.txt beside PocketERP.exe (RemoteDB = the server,
// DBPath = a fresh folder), Form1 created as MainClass creates it and run by its own message loop on its own
// thread, and a login through the login screen. Forms and controls live on that thread: touch them through Ui(),
// and Post() what may stop in a message box, then read the box with Message().
[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }

public class AppFixture : IDisposable
{
	public const string User = "10", Password = "1234";
	public ServerHost Server;
	public Form1 Main;
	public Form FirstScreen;
	public string DbDir;
	Thread ui;

	public AppFixture()
	{
		Server = ServerHost.Start();
		DbDir = Path.Combine(Path.GetTempPath(), "pocketerp-" + Guid.NewGuid().ToString("N"));
		WriteConfig();
		ManualResetEvent up = new ManualResetEvent(false);
		ui = new Thread(delegate()
		{
			Main = new Form1();
			Main.Load += delegate { up.Set(); };
			Application.Run(Main);
		});
		ui.IsBackground = true;
		ui.Start();
		up.WaitOne();
		WaitFor(() => Main.MainControls.Forms.Count > 1 && Main.InitMsg != null, "the first screen");
		FirstScreen = Top;
		LogIn(User, Password);
		WaitFor(() => Main.Func == 2, "the main choice");
	}

	void WriteConfig()
	{
		File.WriteAllText(Path.Combine(iFunc.AppPath, "config.txt"), File.ReadAllText(Path.Combine(iFunc.AppPath, "_config.txt"))
			.Replace("127.0.0.1:8080", Server.Address).Replace("DBPath=", "DBPath=" + DbDir));
	}

	public T Ui<T>(Func<T> f) { return (T)Main.Invoke(f); }
	public void Ui(Action a) { Main.Invoke(a); }
	public void Post(Action a) { Main.BeginInvoke(a); }

	// The form on top of the program's screens
	public Form Top { get { return Ui(() => Main.MainControls.Forms.Peek() as Form); } }

	// Runs until cond holds on the UI thread; fails at a message box nobody waits for, or after 30 s.
	public void WaitFor(Func<bool> cond, string what)
	{
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
		{
			if (Ui(cond)) return;
			string m = Ui(() => CloseMessage());
			if (m != null) throw new Exception("Waiting for " + what + ", a message box said: " + m);
		}
		throw new TimeoutException("Waiting for " + what + "; at " + Ui(() => Main.Func + " " + Main.MainControls.Forms.Peek().GetType().Name + " " + Main.InitMsg + " " + Main.LoginError));
	}

	// Waits for a message box, closes it and gives its text
	public string Message()
	{
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
		{
			string m = Ui(() => CloseMessage());
			if (m != null) return m;
		}
		throw new TimeoutException("Waiting for a message box");
	}

	static string CloseMessage()
	{
		foreach (Form f in Application.OpenForms)
			if (f.GetType().Name == "MessageBoxForm")
			{
				string s = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
				f.Close();
				return s;
			}
		return null;
	}

	// At the login screen: types the operator and password and presses "Είσοδος"
	public void LogIn(string user, string password)
	{
		WaitFor(() => Top is Login && ((Login)Top).Go.Enabled, "the login screen");
		Post(delegate
		{
			Login l = (Login)Main.MainControls.Forms.Peek();
			l.OperatorID.Text = user;
			l.Passwd.Text = password;
			l.Go.PerformClick();
		});
	}

	// The main choice, logging in first when the program waits at the login screen
	public Form2 MainChoice()
	{
		if (Ui(() => Main.MainControls.Forms.Peek() is Login && ((Login)Main.MainControls.Forms.Peek()).Go.Enabled))
			LogIn(User, Password);
		WaitFor(() => Main.Func == 2 && Top is Form2, "the main choice");
		return (Form2)Top;
	}

	// From the main choice back to the login screen ("Πίσω")
	public Login ToLogin()
	{
		Post(() => ((Form2)Main.MainControls.Forms.Peek()).Prev.PerformClick());
		WaitFor(() => Main.Func == 1 && Top is Login, "the login screen");
		return (Login)Top;
	}

	public void StopServer()
	{
		Server.Dispose();
	}

	// A fresh server stand-in; the program reads the new port from config.txt
	public void StartServer()
	{
		Server = ServerHost.Start();
		WriteConfig();
		Ui(() => iFunc.LoadConfig());
	}

	public void Dispose()
	{
		try
		{
			Post(delegate { if (iFunc.DB != null) iFunc.DB.Close(); Application.ExitThread(); });
			ui.Join(5000);
			Directory.Delete(DbDir, true);
		}
		catch { }
		Server.Dispose();
	}
}
