using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Πληροφορίες παραστατικών και εισπράξεων
	/// </summary>
	public class Info1 : Form
	{
		public enum Infojob
		{
			Orders,
			Receipts,
			IssueCancel
		}

		public Info1(Infojob job, string login)
		{
		}
	}
}
