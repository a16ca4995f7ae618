namespace pocketerp
{
	/// <summary>
	/// Form3 starts in Customer. Personal1 and Personal2 are the two pages switched by NextPage and
	/// PrevPage.
	/// </summary>
	public enum Form3State
	{
		Customer,
		Personal1,
		Personal2
	}

	/// <summary>
	/// Ενδιάμεση διαχαιρίσιμη φόρμα
	/// </summary>
	public interface IIncaForm
	{
		/// <summary>
		/// Ενεργοποίηση φόρμας ως προς το toolbar
		/// </summary>
		void IncaInit();
	}

	/// <summary>
	/// Ενδιάμεση διαχαιρίσιμη φόρμα που είναι ταυτόχρονα και bubble
	/// </summary>
	public interface IIncaBox : IIncaForm
	{
		/// <summary>
		/// Εμφάνιση της φόρμας ως bubble
		/// Δεν μπορούν να εμφανιστούν δύο μαζί
		/// </summary>
		void ShowBox();
	}
}
