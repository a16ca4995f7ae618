// Stand-in for OpenNETCF.IO.FileHelper (Smart Device Framework): Win32-style file handles over FileStreams.
// A device path such as "LPT1:" is opened as a file of that name (relative to the current directory).
using System;
using System.Collections.Generic;
using System.IO;

namespace OpenNETCF.IO
{
	public enum FileCreateDisposition
	{
		OPEN_EXISTING = 3
	}

	public static class FileHelper
	{
		private static readonly Dictionary<IntPtr, FileStream> handles = new Dictionary<IntPtr, FileStream>();
		private static int lastHandle;
		private static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

		public static void SetAttributes(string fileName, FileAttributes attributes)
		{
			File.SetAttributes(fileName, attributes);
		}

		// the port stands as a file that always exists: it is created if missing and written at its end
		public static IntPtr CreateFile(string fileName, FileAccess access, FileShare share, FileCreateDisposition disposition, int flags)
		{
			try
			{
				FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate, access, share);
				if (fs.CanSeek) fs.Seek(0, SeekOrigin.End);
				lock (handles)
				{
					IntPtr h = new IntPtr(++lastHandle);
					handles[h] = fs;
					return h;
				}
			}
			catch
			{
				return INVALID_HANDLE_VALUE;
			}
		}

		public static bool WriteFile(IntPtr hFile, byte[] buffer, int numBytesToWrite, ref int numBytesWritten)
		{
			FileStream fs;
			lock (handles) if (!handles.TryGetValue(hFile, out fs)) return false;
			try
			{
				fs.Write(buffer, 0, numBytesToWrite);
				fs.Flush();
				numBytesWritten = numBytesToWrite;
				return true;
			}
			catch
			{
				return false;
			}
		}

		public static bool CloseHandle(IntPtr hObject)
		{
			FileStream fs;
			lock (handles)
			{
				if (!handles.TryGetValue(hObject, out fs)) return false;
				handles.Remove(hObject);
			}
			fs.Close();
			return true;
		}
	}
}
