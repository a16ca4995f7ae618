/*
 * Sends Text2Print to the serial port "COMn:". It opens the port for writing, waits Delay
 * milliseconds if Delay is positive, writes the text in the system default code page and always
 * closes the handle. Failures are shown through the main form's BeginInvoke, so Work can run off
 * the UI thread.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using com.bratanix;
using OpenNETCF.IO;

namespace pocketerp
{
	/// <summary>
	/// Εκτύπωση σε σειριακό εκτυπωτή
	/// </summary>
	public class CommPrt
	{
		public int Delay;
		public string Text2Print;
		private string portName;

		public CommPrt(int port)
		{
			portName=String.Format("COM{0}:",port);
		}

		public void Work()
		{
			IntPtr hFile=FileHelper.CreateFile(portName, System.IO.FileAccess.Write, System.IO.FileShare.None,
				FileCreateDisposition.OPEN_EXISTING, 0);
			// Both INVALID_HANDLE_VALUE (-1) and a zero handle count as failure to open.
			if (hFile==new IntPtr(-1) || hFile==IntPtr.Zero)
			{
				FormHelper.MainForm.BeginInvoke((ThreadStart)delegate { MessageBox.Show(String.Format("Could not open {0}", portName)); });
				return;
			}
			try
			{
				if (Delay>0)
					Thread.Sleep(Delay);
				Byte[] bytesToWrite=System.Text.Encoding.Default.GetBytes(Text2Print);
				int dwBytesWritten=0;
				if (!FileHelper.WriteFile(hFile, bytesToWrite, bytesToWrite.Length, ref dwBytesWritten))
					FormHelper.MainForm.BeginInvoke((ThreadStart)delegate { MessageBox.Show(String.Format("Wrote {0} of {1} bytes.", dwBytesWritten, bytesToWrite.Length)); });
			}
			finally
			{
				FileHelper.CloseHandle(hFile);
			}
		}
	}
}
