using System.Windows.Forms;

namespace pocketerp
{
	/// <summary>
	/// Εμφάνιση τιμολογιακής πολιτικής
	/// </summary>
	public class Policies : Form
	{
		public Policies(PricingPolicy pol)
		{
		}
	}
}
