/*
 * Holds a module's type, license type and optional end date.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.Belnetia
{
	public class GsmSitesModule
	{
		public string Type { get; set; }
		public string LicenseType { get; set; }
		public DateTime? EndDate { get; set; }
	}
}
