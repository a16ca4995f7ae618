namespace pocketerp
{
	/// <summary>
	/// Εκτύπωση σε σειριακό εκτυπωτή
	/// </summary>
	public class CommPrt
	{
		public int Delay;
		public string Text2Print;

		public CommPrt(int port)
		{
		}

		public void Work()
		{
		}
	}
}
