using System.Collections;

namespace pocketerp
{
	/// <summary>
	/// Τιμολογιακή πολιτική ενός είδους
	/// </summary>
	public class PricingPolicy
	{
		public ArrayList ptables = new ArrayList();

		public class PriceData
		{
			public decimal qua1, qua2, price, disc1, disc2;
			public bool flag, add;
		}
	}
}
