// Stand-in for OpenNETCF.Threading NamedMutex and Thread2 (Smart Device Framework).
using System;
using System.IO;
using System.Threading;

namespace OpenNETCF.Threading
{
	// A named system mutex taken at creation; as CreateMutex on the device, it does not throw when another
	// holder already has the name, but createdNew is false then, which is how the program finds that it runs
	// already. Mono keeps named mutexes inside one process, so a locked file of the same name in the temp
	// folder guards across processes.
	public class NamedMutex
	{
		private Mutex m_Mutex;
		private FileStream m_Lock;

		public NamedMutex(bool initiallyOwned, string name, out bool createdNew)
		{
			Mutex m = new Mutex(true, name, out createdNew);
			if (!createdNew)
			{
				m.Close();
				return;
			}
			try
			{
				m_Lock = new FileStream(Path.Combine(Path.GetTempPath(), name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				m_Lock.Lock(0, 1);
			}
			catch
			{
				if (m_Lock != null) m_Lock.Close();
				m.ReleaseMutex();
				m.Close();
				createdNew = false;
				return;
			}
			m_Mutex = m;
		}

		public void Close()
		{
			if (m_Mutex == null) return;
			m_Lock.Close();
			try { m_Mutex.ReleaseMutex(); } catch { }
			m_Mutex.Close();
			m_Mutex = null;
		}
	}

	// A thread running its ThreadStart; background, so it ends with the program as on the device.
	public class Thread2
	{
		private Thread m_Thread;

		public Thread2(ThreadStart start)
		{
			m_Thread = new Thread(start);
			m_Thread.IsBackground = true;
		}

		public void Start()
		{
			m_Thread.Start();
		}
	}
}
