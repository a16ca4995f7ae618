using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Αρίθμηση εντύπων
	/// </summary>
	public class ChEntNum : Form
	{
		public ChEntNum(MenuItem m)
		{
		}
	}
}
