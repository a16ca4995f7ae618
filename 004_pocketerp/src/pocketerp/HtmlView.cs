// Stand-in for the device's HTML view (the WebBrowser of the Compact Framework), where Mono's WebBrowser has no
// browser engine: draws the plan calendar's HTML that the program writes for itself.
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Shows the HTML pages that the program writes for itself (the plan's month calendar: table rows of cells with
	/// text, bold text or links; link classes *_APP bold, TODAY* red, NOTTODAY_APP blue), as the device's HTML view
	/// did, where Mono has no browser engine. Tapping a link raises Navigating with its HREF.
	/// </summary>
	public class HtmlView : Control
	{
		public event WebBrowserNavigatingEventHandler Navigating;
		public event WebBrowserNavigatedEventHandler Navigated;
		ArrayList rows = new ArrayList();	// string[][]: text, href, class of each cell
		Uri url;
		Font bold;

		public Uri Url
		{
			get { return url; }
			set { Navigate(value); }
		}

		public void Navigate(Uri u)
		{
			const RegexOptions o = RegexOptions.IgnoreCase | RegexOptions.Singleline;
			rows.Clear();
			// A URI that is not a file clears the view but still updates Url and raises Navigated.
			if (u.IsFile)
				foreach (Match r in Regex.Matches(File.ReadAllText(u.LocalPath), "<TR[^>]*>(.*?)</TR>", o))
				{
					ArrayList cells = new ArrayList();
					foreach (Match c in Regex.Matches(r.Groups[1].Value, "<TD[^>]*>(.*?)</TD>", o))
					{
						// Only anchors written exactly as HREF then CLASS in double quotes become
						// links. Any other cell is plain text, with class "B" if it holds bold
						// markup and "" otherwise, so the class is never null when painting.
						Match a = Regex.Match(c.Groups[1].Value, "<A HREF=\"([^\"]*)\" CLASS=\"([^\"]*)\">(.*?)</A>", o);
						cells.Add(a.Success ? new string[] { Text(a.Groups[3].Value), a.Groups[1].Value, a.Groups[2].Value }
							: new string[] { Text(c.Groups[1].Value), null, Regex.IsMatch(c.Groups[1].Value, "<B\\b", o) ? "B" : string.Empty });
					}
					rows.Add(cells.ToArray(typeof(string[])));
				}
			url = u;
			Invalidate();
			if (Navigated != null) Navigated(this, new WebBrowserNavigatedEventArgs(u));
		}

		static string Text(string html)
		{
			return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim();
		}

		Rectangle Cell(int i, int j, int n)
		{
			// Rows share the height equally, and Max guards against dividing by zero when empty.
			// For example, a height of 200 with 7 rows gives 28 px rows, leaving 4 px unused.
			int h = Height / Math.Max(rows.Count, 1);
			// Multiplying before dividing spreads the rounding. For example, with width 240 and 7
			// cells, cell 6 starts at 205 and is 34 wide.
			return new Rectangle(j * Width / n, i * h, Width / n, h);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			// The bold font is built once from Font on the first paint.
			if (bold == null) bold = new Font(Font, FontStyle.Bold);
			for (int i = 0; i < rows.Count; i++)
			{
				string[][] r = (string[][])rows[i];
				for (int j = 0; j < r.Length; j++)
				{
					Rectangle b = Cell(i, j, r.Length);
					string cls = r[j][2];
					e.Graphics.DrawRectangle(Pens.Gray, b);
					TextRenderer.DrawText(e.Graphics, r[j][0], cls == "B" || cls.EndsWith("_APP") ? bold : Font, b,
						cls.StartsWith("TODAY") ? Color.Red : cls == "NOTTODAY_APP" ? Color.Blue : ForeColor);
				}
			}
			base.OnPaint(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			for (int i = 0; i < rows.Count; i++)
			{
				string[][] r = (string[][])rows[i];
				for (int j = 0; j < r.Length; j++)
					if (r[j][1] != null && Cell(i, j, r.Length).Contains(e.Location))
						Follow(r[j][1]);
			}
		}

		internal void Follow(string href)
		{
			if (Navigating != null) Navigating(this, new WebBrowserNavigatingEventArgs(new Uri(href, UriKind.Relative), string.Empty));
		}
	}
}
