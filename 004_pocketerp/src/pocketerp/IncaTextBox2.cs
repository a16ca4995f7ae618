/*
 * A TextBox that filters keys by InputStyle, ignores edits while locked, swaps its text color
 * while focused, opens the on-screen keyboard on focus and clamps its value when focus leaves. The
 * static fields are shared by all instances: m_FocusedControl tracks the focused box and AppActive
 * gates the keyboard. SetSIP must run after a form's controls exist, because it assigns the panel
 * only to the boxes it finds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace com.bratanix.IncaControls
{
	/// <summary>
	/// TextBox με μορφή εισαγωγής, κλείδωμα και όρια τιμής
	/// </summary>
	public class IncaTextBox2 : TextBox
	{
		/// <summary>
		/// Shared by every instance, so FocusedControl reports the last box of this type that got
		/// focus.
		/// </summary>
		static Control m_FocusedControl;
		static bool m_AppActive;

		IncaTextBoxInputStyle m_InputStyle = IncaTextBoxInputStyle.Normal;
		bool m_IsLocked;
		Color m_FocusedForeColor = Color.Empty, m_SavedForeColor;
		InputPanel m_Sip;

		public double MaxValue, MinValue;
		public bool MaxValueValid, MinValueValid;

		public static Control FocusedControl { get { return m_FocusedControl; } }

		public static bool AppActive
		{
			get { return m_AppActive; }
			set { m_AppActive = value; }
		}

		public IncaTextBoxInputStyle InputStyle
		{
			get { return m_InputStyle; }
			set { m_InputStyle = value; }
		}

		/// <summary>
		/// Κλειδωμένο: δεν αλλάζει από το πληκτρολόγιο, αλλά διαβάζεται και επιλέγεται
		/// </summary>
		public bool IsLocked
		{
			get { return m_IsLocked; }
			set { m_IsLocked = value; }
		}

		public Color FocusedForeColor
		{
			get { return m_FocusedForeColor; }
			set { m_FocusedForeColor = value; }
		}

		/// <summary>
		/// Τα πλαίσια της φόρμας ανοίγουν το πληκτρολόγιο οθόνης όταν παίρνουν το focus
		/// </summary>
		public static void SetSIP(Form f, InputPanel ip)
		{
			SetSIP((Control)f, ip);
		}

		/// <summary>
		/// Recurses into child controls so that boxes inside panels also get the panel.
		/// </summary>
		static void SetSIP(Control c, InputPanel ip)
		{
			foreach (Control cc in c.Controls)
			{
				IncaTextBox2 t = cc as IncaTextBox2;
				if (t != null)
					t.m_Sip = ip;
				SetSIP(cc, ip);
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// A locked box ignores its input style. The base call still runs afterwards, so
			// KeyPress handlers see the event with any Handled flag already set.
			if (m_IsLocked)
				iFunc.ReadOnlyKeyPress(this, e);
			else switch (m_InputStyle)
			{
				case IncaTextBoxInputStyle.Caps:
					iFunc.CapsKeyPress(this, e);
					break;
				case IncaTextBoxInputStyle.Numeric:
					iFunc.KeyPressForNumeric(this, e);
					break;
				case IncaTextBoxInputStyle.NumericNegative:
					// In NumericNegative a minus goes through the negative-decimal filter and
					// every other key through the plain numeric one.
					if (e.KeyChar == '-')
						iFunc.KeyPressForNegativeDecimal(this, e);
					else
						iFunc.KeyPressForNumeric(this, e);
					break;
				case IncaTextBoxInputStyle.NumericDecimal:
					iFunc.KeyPressForDecimal(this, e);
					break;
				case IncaTextBoxInputStyle.NumericNegativeDecimal:
					iFunc.KeyPressForNegativeDecimal(this, e);
					break;
			}
			base.OnKeyPress(e);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (m_IsLocked)
				iFunc.ReadOnlyKeyDown(this, e);
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (m_IsLocked)
				iFunc.ReadOnlyKeyUp(this, e);
			base.OnKeyUp(e);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			m_FocusedControl = this;
			if (m_FocusedForeColor != Color.Empty)
			{
				// The current color is saved so OnLostFocus can put it back.
				m_SavedForeColor = ForeColor;
				ForeColor = m_FocusedForeColor;
			}
			// The keyboard opens only when a panel is set, the app is active and the box is
			// editable.
			if (m_Sip != null && m_AppActive && !m_IsLocked && !ReadOnly)
				m_Sip.Enabled = true;
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// The static reference is cleared only if it still points at this box.
			if (m_FocusedControl == this)
				m_FocusedControl = null;
			if (m_FocusedForeColor != Color.Empty)
				ForeColor = m_SavedForeColor;
			// Clamping happens on leaving the box, so out-of-range text is allowed while typing.
			CheckLimits();
			base.OnLostFocus(e);
		}

		/// <summary>
		/// Φέρνει την τιμή μέσα στα όρια που ισχύουν
		/// </summary>
		void CheckLimits()
		{
			double v;
			// With MaxValue 100 and MaxValueValid set, "150" becomes "100". Non-numeric text, or
			// no valid limit, leaves the text as it is. The maximum is checked before the minimum.
			if (!(MaxValueValid || MinValueValid) || !Double.TryParse(Text, out v))
				return;
			if (MaxValueValid && v > MaxValue)
				Text = MaxValue.ToString();
			else if (MinValueValid && v < MinValue)
				Text = MinValue.ToString();
		}
	}
}
