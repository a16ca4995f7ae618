using System;
using System.Data;
using System.Data.SqlServerCe;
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
		// Main is assigned on the UI thread, and Invoke needs its window handle, which exists by
		// Load. Waiting here keeps every later Ui() call from reaching a null or handle-less form.
		ManualResetEvent up = new ManualResetEvent(false);
		ui = new Thread(delegate()
		{
			Main = new Form1();
			Main.Load += delegate { up.Set(); };
			Application.Run(Main);
		});
		// A background thread, so a message loop that never ends cannot keep the test process
		// alive.
		ui.IsBackground = true;
		ui.Start();
		up.WaitOne();
		// FirstScreen is read only once a second form is on the stack, so Top is not the form at
		// the bottom.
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
	/// <summary>
	/// BeginInvoke returns at once, so the test thread is not held when the action stops in a modal
	/// message box.
	/// </summary>
	public void Post(Action a) { Main.BeginInvoke(a); }
	public void Press(BToolType t) { Post(() => Main[t].Handler(null, EventArgs.Empty)); }

	// The form on top of the program's screens
	public Form Top { get { return Ui(() => Main.MainControls.Forms.Peek() as Form); } }

	// Runs until cond holds on the UI thread; fails at a message box nobody waits for, or after 30 s.
	public void WaitFor(Func<bool> cond, string what)
	{
		for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end; Thread.Sleep(50))
		{
			if (Ui(cond)) return;
			// A box that comes up while waiting is closed and fails the wait at once. Where a box
			// is expected, read it with Message() before any WaitFor.
			string m = Ui(() => CloseMessage());
			if (m != null) throw new Exception("Waiting for " + what + ", a message box said: " + m);
		}
		throw new TimeoutException("Waiting for " + what + "; at " + Ui(() => Main.Func + " " + Main.MainControls.Forms.Peek().GetType().Name + " " + Main.InitMsg + " " + Main.LoginError));
	}

	// Waits for a message box, answers it with that button (None: closes it) and gives its text
	public string Message(DialogResult answer = DialogResult.None)
	{
		for (DateTime end = DateTime.Now.AddSeconds(60); DateTime.Now < end; Thread.Sleep(50))
		{
			string m = Ui(() => CloseMessage(answer));
			if (m != null) return m;
		}
		throw new TimeoutException("Waiting for a message box");
	}

	// The open message box, or null
	public static Form Box()
	{
		foreach (Form f in Application.OpenForms)
			if (f.GetType().Name == "MessageBoxForm") return f;
		return null;
	}

	/// <summary>
	/// Reads the box's private field by reflection; if the field is renamed, Field throws
	/// NullReferenceException because GetField returns null.
	/// </summary>
	public static string BoxText(Form b) { return Field<string>(b, "msgbox_text"); }

	static string CloseMessage(DialogResult answer = DialogResult.None)
	{
		Form f = Box();
		if (f == null) return null;
		string s = BoxText(f);
		// Setting DialogResult on a form shown modally closes it with that result.
		if (answer == DialogResult.None) f.Close();
		else f.DialogResult = answer;
		return s;
	}

	public const BindingFlags Priv = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;
	public static T Field<T>(object o, string n) { return (T)o.GetType().GetField(n, Priv).GetValue(o); }
	/// <summary>
	/// The value's type must match the field's type, or SetValue throws ArgumentException.
	/// </summary>
	public void Set(string n, object v) { typeof(Form1).GetField(n, Priv).SetValue(Main, v); }

	// The local database: a command with its ? parameters (run it on the UI thread), and its runs through Ui()
	public static SqlCeCommand Cmd(string sql, object[] args)
	{
		SqlCeCommand c = new SqlCeCommand(sql, iFunc.DB);
		// Parameters take the order of args, named p0, p1, ….
		foreach (object a in args) c.Parameters.Add("p" + c.Parameters.Count, a);
		return c;
	}

	/// <summary>
	/// A literal null as the only argument binds as args = null, and the foreach in Cmd throws.
	/// </summary>
	public void Exec(string sql, params object[] args) { Ui(() => Cmd(sql, args).ExecuteNonQuery()); }
	public object Scalar(string sql, params object[] args) { return Ui(() => Cmd(sql, args).ExecuteScalar()); }
	/// <summary>
	/// ExecuteScalar gives null when there is no row, and Convert.ToInt32(null) is 0; a DBNull
	/// value throws instead.
	/// </summary>
	public int Count(string sql, params object[] args) { return Convert.ToInt32(Scalar(sql, args)); }

	public DataTable Rows(string sql, params object[] args)
	{
		return Ui(delegate
		{
			DataSet d = new DataSet();
			new SqlCeDataAdapter(Cmd(sql, args)).Fill(d);
			return d.Tables[0];
		});
	}

	// Waits for the printout at the serial printer of the config (COM1:, a file here) and the printer's end; gives it
	public const string Port = "COM1:";
	public string Printout()
	{
		// The file can exist before the printer is done, hence the wait on IsNotPrinting as well.
		WaitFor(() => File.Exists(Port), "the printout");
		Assert.True(Printer.IsNotPrinting.WaitOne(30000));
		// Set again after the wait, so the event is signalled afterwards whatever kind of event it
		// is.
		Printer.IsNotPrinting.Set();
		return File.ReadAllText(Port);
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

	// Stage 3 as MainWorkA opens it once the licence check has passed (here it refuses): the main choice left with
	// that selection as MainWorkB leaves it, Form1's fields set as MainWorkA sets them, and the screen make() builds shown
	public T Stage3<T>(string selection, Func<T> make) where T : Form
	{
		Form2 f2 = MainChoice();
		return Ui(delegate
		{
			bool inv = selection == "Inventory";
			Main.mainMenuSelection = selection;
			FormHelper.RemoveForm(f2);
			f2.Hide();
			Field<ToolBarButton>(Main, "AppControl").Visible = true;
			T f = make();
			// The values follow MainWorkA for the selection: doDestroy for "Inventory" and "plan",
			// noOK and isInventory for "Inventory" only.
			Set("FFunc", 3);
			Set("f", f);
			Set("doDestroy", inv || selection == "plan");
			Set("noOK", inv);
			Set("isInventory", inv);
			Set("repeat", false);
			FormHelper.ShowForm(f);
			return f;
		});
	}

	// From the main choice to the customer's tasks (stage 4) as after the licence check and the customer selection,
	// then the task choose() checks and OK: MainWorkA opens its screen at stage 5
	public T Task<T>(string customer, Action<Form3> choose) where T : Form
	{
		Form2 f2 = MainChoice();
		Ui(delegate
		{
			FormHelper.RemoveForm(f2);
			f2.Hide();
			FormHelper.SelectCustomer(Main, customer);
			Main.mainMenuSelection = "CustRadio";
			// Func is set last, once the customer and the selection are in place.
			Main.Func = 4;
		});
		WaitFor(() => Top is Form3, "the customer's tasks");
		Form3 f3 = (Form3)Top;
		Ui(() => choose(f3));
		Post(() => Main[BToolType.OK].Handler(null, EventArgs.Empty));
		WaitFor(() => Top is T, typeof(T).Name);
		return (T)Top;
	}

	// Back to the main choice the ways the screens go back, one step at a time, closing the boxes that come up
	public void Home()
	{
		// At most 30 steps; it stops at the main choice with no box open.
		for (int i = 0; i < 30 && !Ui(() => Main.Func == 2 && Top is Form2 && Box() == null); i++)
		{
			ManualResetEvent done = new ManualResetEvent(false);
			Post(delegate
			{
				Form t = Top;
				if (Box() != null) Box().Close();
				else if (t is Config || t is Backup || t is InsPlanOrVisit) t.Close();
				else if (t is SCust) Main[BToolType.F8ListO].Handler(null, EventArgs.Empty);
				else if (t is SItem) Main[BToolType.MDUnSel].Handler(null, EventArgs.Empty);
				else if (Main.Func > 2) Main.Result = DialogResult.Cancel;
				done.Set();
			});
			// A step may stop in a modal box; that box's message loop still runs Invoke calls, so
			// boxes are closed from here until the step returns.
			while (!done.WaitOne(100))
				Ui(delegate { if (Box() != null) Box().Close(); });
		}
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
			// The database is closed before the thread exits and before its folder is deleted; an
			// open database keeps its file in use.
			Post(delegate { if (iFunc.DB != null) iFunc.DB.Close(); Application.ExitThread(); });
			ui.Join(5000);
			Directory.Delete(DbDir, true);
		}
		catch { }
		// Outside the try, so the server is disposed even when closing the program or deleting the
		// folder fails.
		Server.Dispose();
	}
}
