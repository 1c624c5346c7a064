/*
 * Plain data holder for one quota row, which the licensing control fills from the admin package's
 * quota table and groups by group id.
 */
namespace TalleRex.Portal
{
	public class LicenseQuotaModel
	{
		public int QuotaId { get; set; }

		public int GroupId { get; set; }
		public string GroupName { get; set; }

		public string QuotaName { get; set; }
		public string QuotaDescription { get; set; }
		public int QuotaTypeID { get; set; }
		public int QuotaValue { get; set; }
		public int QuotaUsedValue { get; set; }
		public int QuotaAvailable { get; set; }

	}
}
