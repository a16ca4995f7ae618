// Stand-in for Microsoft.WindowsCE.Forms.InputPanel (Compact Framework): the soft keyboard is not rebuilt;
// Enabled is kept and raises EnabledChanged when it changes; Bounds is a keyboard-sized strip at the screen's foot.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel
	{
		private const int PanelHeight = 80;
		private bool m_Enabled;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle Bounds
		{
			get
			{
				Rectangle s = Screen.PrimaryScreen.Bounds;
				return new Rectangle(s.Left, s.Bottom - PanelHeight, s.Width, PanelHeight);
			}
		}
	}
}
