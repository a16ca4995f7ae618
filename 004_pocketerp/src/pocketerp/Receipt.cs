using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Είσπραξη από πελάτη
	/// </summary>
	public class Receipt : Form
	{
		public Receipt(string login)
		{
		}
	}
}
