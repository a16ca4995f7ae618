// Stand-in for OpenNETCF.Threading NamedMutex and Thread2 (Smart Device Framework).
using System;
using System.Threading;

namespace OpenNETCF.Threading
{
	// A named system mutex taken at creation; throws when another holder already has the name,
	// which is how the program finds that it runs already.
	public class NamedMutex
	{
		private Mutex m_Mutex;

		public NamedMutex(bool initiallyOwned, string name)
		{
			bool createdNew;
			Mutex m = new Mutex(true, name, out createdNew);
			if (!createdNew)
			{
				m.Close();
				throw new ApplicationException(name + " is held already");
			}
			m_Mutex = m;
		}

		public void Close()
		{
			if (m_Mutex == null) return;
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
