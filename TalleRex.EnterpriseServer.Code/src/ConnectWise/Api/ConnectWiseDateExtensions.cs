using System;
using System.Globalization;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
	/// <summary>
	/// Dates as ConnectWise conditions write them between square brackets: UTC, "yyyy-MM-ddTHH:mm:ssZ".
	/// </summary>
	public static class ConnectWiseDateExtensions
	{
		private const string CwDateFormat = "yyyy-MM-ddTHH:mm:ssZ";

		/// <summary>A local or unspecified time is taken as local and turned to UTC.</summary>
		public static string ToCwDate(this DateTime value) =>
			value.ToUniversalTime().ToString(CwDateFormat, CultureInfo.InvariantCulture);

		public static string ToCwDate(this DateTimeOffset value) =>
			value.UtcDateTime.ToString(CwDateFormat, CultureInfo.InvariantCulture);
	}
}
