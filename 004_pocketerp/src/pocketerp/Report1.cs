using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Καταστάσεις πωλήσεων (0) και αποθήκης (1)
	/// </summary>
	public class Report1 : Form
	{
		public Report1(string title, int kind)
		{
		}
	}
}
