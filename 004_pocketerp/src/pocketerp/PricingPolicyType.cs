namespace pocketerp
{
	/// <summary>
	/// Μορφές τιμολογιακής πολιτικής
	/// </summary>
	enum PricingPolicyType
	{
		/// <summary>
		/// Members take the values 0 and 1 in declaration order; reordering them changes those
		/// values.
		/// </summary>
		Teldarel,
		Bravoto
	}
}
