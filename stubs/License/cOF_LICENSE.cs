// Stand-in for the licence library (of_license.cOF_LICENSE). No licence server is reachable, so the check
// always refuses: show_form returns false, shows nothing and never throws.
using System.Windows.Forms;

namespace of_license
{
	public class cOF_LICENSE
	{
		public static bool show_form(bool showAlways, int product, string title, string version, MainMenu menu, object owner)
		{
			return false;
		}
	}
}
