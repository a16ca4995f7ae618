// Stand-in for OpenNETCF.WindowsCE DeviceManagement and SystemInfo (Smart Device Framework).
// OpenNETCF.WindowsCE.Forms is only imported by the program.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace OpenNETCF.WindowsCE
{
	public class SystemInfo
	{
		// no device processor to read; a plain value other than the 8 the program tests for
		public int ProcessorLevel { get { return 0; } }
	}

	public static class DeviceManagement
	{
		public static SystemInfo SystemInformation { get { return new SystemInfo(); } }

		// a stable id of this machine: its machine-id, else a hash of its name
		public static string GetDeviceID()
		{
			string id = "";
			try { if (File.Exists("/etc/machine-id")) id = File.ReadAllText("/etc/machine-id").Trim(); } catch { }
			if (id.Length > 0) return id.ToUpperInvariant();
			using (MD5 md5 = MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "");
		}
	}
}

namespace OpenNETCF.WindowsCE.Forms
{
	internal static class NamespaceMarker { }
}
