/*
 * Holds a postal address with a numeric id.
 */
using System;

namespace TalleRex.Providers.Ecommerce
{
	[Serializable]
	public class TaxJarAddress
	{
		public int Id { get; set; }

		/// <summary>
		/// Computed from Id on every read and not stored, so Id 42 gives "42".
		/// </summary>
		public string IdString
		{
			get
			{
				return this.Id.ToString();
			}
		}

		public string City { get; set; }
		public string Country { get; set; }
		public string State { get; set; }
		public string Street { get; set; }
		public string Zip { get; set; }
	}
}
