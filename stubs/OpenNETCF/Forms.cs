// Stand-in for the smaller OpenNETCF.Windows.Forms classes (Smart Device Framework): Clipboard2, GroupBox,
// SystemInformation2; and for OpenNETCF.Logging and OpenNETCF.Diagnostics, which the program only imports.
using System;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public static class Clipboard2
	{
		public static string GetText()
		{
			try { return Clipboard.GetText() ?? ""; }
			catch { return ""; }
		}
	}

	public class GroupBox : System.Windows.Forms.GroupBox
	{
	}

	public static class SystemInformation2
	{
		public static int CaptionHeight { get { return SystemInformation.CaptionHeight; } }
		public static int VerticalScrollBarWidth { get { return SystemInformation.VerticalScrollBarWidth; } }
	}
}

namespace OpenNETCF.Logging
{
	internal static class NamespaceMarker { }
}

namespace OpenNETCF.Diagnostics
{
	internal static class NamespaceMarker { }
}
