namespace pocketerp
{
	/// <summary>
	/// Βήματα αλλαγής ακέραιης και δεκαδικής ποσότητας
	/// </summary>
	public class integerUp
	{
	}

	public class decimalUp
	{
	}
}
