namespace com.bratanix.IncaControls
{
	// WARNING: do not add here because of embedded coding (IncaTextBox2.cs)
	public enum IncaTextBoxInputStyle
	{
		/// <summary>
		/// Members take the implicit values 0 to 5 in declaration order.
		/// </summary>
		Normal,
		Caps,
		Numeric,
		NumericNegative,
		NumericDecimal,
		NumericNegativeDecimal
	}
}
