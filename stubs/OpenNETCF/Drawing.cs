// Stand-in for OpenNETCF.Drawing (Smart Device Framework): the ContentAlignment2 enum and its placement helper.
using System.Drawing;

namespace OpenNETCF.Drawing
{
	public enum ContentAlignment2
	{
		TopLeft = 1, TopCenter = 2, TopRight = 4,
		MiddleLeft = 16, MiddleCenter = 32, MiddleRight = 64,
		BottomLeft = 256, BottomCenter = 512, BottomRight = 1024
	}

	internal static class Align2
	{
		// where a box of size s lies inside r for alignment a
		internal static Point Place(Rectangle r, Size s, ContentAlignment2 a)
		{
			int v = (int)a, x = r.Left, y = r.Top;
			if ((v & 0x222) != 0) x += (r.Width - s.Width) / 2;
			else if ((v & 0x444) != 0) x = r.Right - s.Width;
			if ((v & 0x70) != 0) y += (r.Height - s.Height) / 2;
			else if ((v & 0x700) != 0) y = r.Bottom - s.Height;
			return new Point(x, y);
		}
	}
}
