using System;

namespace TalleRex.CoreEnterpriseServer.Base.Ecommerce
{
	/// <summary>
	/// Price interval unit.
	/// </summary>
	public enum PriceIntervalUnit
	{
		/// <summary>
		/// Month
		/// </summary>
		Month = 0,
		/// <summary>
		/// Day
		/// </summary>
		Day = 1,
		/// <summary>
		/// Year
		/// </summary>
		Year = 2,
	}

	/// <summary>
	/// Pricing scheme types.
	/// </summary>
	public enum PricingScheme
	{
		/// <summary>
		/// The per unit type.
		/// </summary>
		PerUnit = 0,

		/// <summary>
		/// The volume type.
		/// </summary>
		Volume = 1,

		/// <summary>
		/// The Tiered type.
		/// </summary>
		Tiered = 2,

		/// <summary>
		/// The stairstep type.
		/// </summary>
		Stairstep = 3
	}

	/// <summary>
	/// Type of the ProductPriceLog value (price or setup fee)
	/// </summary>
	public enum ProductPriceValueType
	{
		/// <summary>
		/// Price
		/// </summary>
		Price,

		/// <summary>
		/// SetupFee
		/// </summary>
		SetupFee
	}
}
