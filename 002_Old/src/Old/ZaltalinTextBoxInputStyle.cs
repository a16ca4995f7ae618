namespace com.bratanix.ZaltalinControls
{
	// WARNING: do not add here because of embedded coding (ZaltalinTextBox.cs)
	public enum ZaltalinTextBoxInputStyle
	{
		Normal,
		Caps,
		Numeric,
		NumericNegative,
		NumericDecimal,
		NumericNegativeDecimal
	}
}
