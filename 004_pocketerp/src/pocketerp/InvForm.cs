using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Απογραφή
	/// </summary>
	public class InvForm : Form
	{
	}
}
