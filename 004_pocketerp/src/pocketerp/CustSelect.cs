using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Επιλογή πελάτη (στάδιο 3)
	/// </summary>
	public class CustSelect : Form
	{
	}
}
