using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Mono.Data.Sqlite;

// Runs the company server's stand-in (PocketServer.exe, copied beside the tests by the project reference)
// under mono on a free 127.0.0.1 port with a fresh database in a temporary folder; Dispose stops it.
// Address is what config.txt's RemoteDB takes. Usable as an xunit fixture (IClassFixture<ServerHost>).
public class ServerHost : IDisposable
{
	/// <summary>
	/// Port and DbPath are set before the server starts; Address is only valid once the constructor
	/// has returned.
	/// </summary>
	public int Port;
	public string DbPath;
	public string Address { get { return "127.0.0.1:" + Port; } }
	Process proc;
	string dir;

	public static ServerHost Start()
	{
		return new ServerHost();
	}

	public ServerHost()
	{
		dir = Path.Combine(Path.GetTempPath(), "pocketserver-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		DbPath = Path.Combine(dir, "server.db");
		// Port 0 lets the system pick a free port; the listener is stopped again so the server can
		// bind that port itself.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		Port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PocketServer.exe");
		ProcessStartInfo si = new ProcessStartInfo("mono", string.Format("\"{0}\" {1} \"{2}\"", exe, Port, DbPath));
		si.UseShellExecute = false;
		proc = Process.Start(si);
		// Up to 300 tries 100 ms apart, about 30 seconds; the loop ends early once mono has
		// exited.
		for (int i = 0; i < 300 && !proc.HasExited; i++)
		{
			try
			{
				// A connection that succeeds means the server is listening; the client is closed
				// at once.
				using (new TcpClient("127.0.0.1", Port))
					return;
			}
			catch (SocketException)
			{
				Thread.Sleep(100);
			}
		}
		// The caller never gets the object, so the process and folder are cleaned up here before
		// throwing.
		Dispose();
		throw new Exception(exe + " did not start");
	}

	// runs a query on the server's database (for checks)
	public DataTable Query(string sql, params object[] args)
	{
		using (SqliteConnection c = new SqliteConnection("Data Source=" + DbPath + ";Version=3"))
		{
			c.Open();
			SqliteCommand cmd = c.CreateCommand();
			cmd.CommandText = sql;
			foreach (object a in args)
				cmd.Parameters.Add(new SqliteParameter { Value = a });
			DataTable t = new DataTable();
			t.Load(cmd.ExecuteReader());
			return t;
		}
	}

	public void Dispose()
	{
		// Errors are ignored so that the folder is still deleted when the process has already
		// gone.
		try
		{
			if (!proc.HasExited) proc.Kill();
			proc.WaitForExit(5000);
		}
		catch { }
		try
		{
			Directory.Delete(dir, true);
		}
		catch { }
	}
}
