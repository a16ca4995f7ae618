using System.Windows.Forms;
using com.bratanix;

namespace pocketerp
{
	/// <summary>
	/// Βήματα αλλαγής ακέραιης και δεκαδικής ποσότητας (με τα δεκαδικά QuaDec του agent)
	/// </summary>
	public class integerUp : NumericUpDown
	{
		public integerUp()
		{
			Maximum = 99999;
		}
	}

	public class decimalUp : NumericUpDown
	{
		public decimalUp()
		{
			Maximum = 99999;
			if (FormHelper.MainForm != null) DecimalPlaces = FormHelper.MainForm.QuaDec;
		}
	}
}
