namespace pocketerp
{
	/// <summary>
	/// Είδος παραστατικού (DOCID)
	/// </summary>
	public enum P_Type
	{
		Order = 0,
		Cancellation = 5
	}
}
