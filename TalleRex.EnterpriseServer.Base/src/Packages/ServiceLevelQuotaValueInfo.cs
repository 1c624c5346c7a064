/*
 * Holds a quota's value, its own and others' usage, available count, name, description and type
 * id; nothing ties the counts together.
 */
namespace TalleRex.EnterpriseServer.Base.Packages
{
	public class ServiceLevelQuotaValueInfo
	{
		public int QuotaValue { get; set; }

		public string QuotaDescription { get; set; }

		public string QuotaName { get; set; }

		public int QuotaTypeId { get; set; }

		public int QuotaUsedValue { get; set; }

		public int QuotaUsedOthersValue { get; set; }

		public int QuotaAvailable { get; set; }
	}
}
