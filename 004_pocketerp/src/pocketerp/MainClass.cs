/*
 * Allows only one running instance through a system-wide named mutex. A later instance finds the
 * mutex already exists, releases its handle and shows a message instead of the main form.
 */
using System.Windows.Forms;
using System.Threading;

namespace pocketerp {
	/// <summary>
	/// Summary description for MainClass.
	/// </summary>
	public class MainClass {

		private static OpenNETCF.Threading.NamedMutex mtx;

		static MainClass() {
            try {
                bool createdNew;
                mtx = new OpenNETCF.Threading.NamedMutex(false, "Pocket.ERP Mutex", out createdNew);
                if (!createdNew) { mtx.Close(); mtx = null; }
            } catch {
            }

            Cursor.Current = Cursors.WaitCursor;
			Cursor.Show();
		}

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main() {
            // A null mutex means another instance holds it.
            if (mtx == null) MessageBox.Show("Η εφαρμογή τρέχει ήδη!");
            else {
                Application.Run(new Form1());
                mtx.Close();
            }
        }
	}
}
