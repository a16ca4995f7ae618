using System;
using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Αλλαγή ποσότητας (bubble)
	/// </summary>
	public class ChQuaBox : Form, IIncaBox
	{
		public decimal Result;

		public ChQuaBox(EventHandler onSuccess, decimal qua)
		{
		}

		public void IncaInit()
		{
		}

		public void ShowBox()
		{
		}
	}
}
