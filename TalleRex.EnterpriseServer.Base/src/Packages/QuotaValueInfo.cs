/*
 * Holds one quota's allocated and used values, an exhausted flag, name, description and ids; no
 * value is computed or checked here.
 */
namespace TalleRex.EnterpriseServer.Base.Packages
{
	public class QuotaValueInfo
	{
		public int QuotaAllocatedValue { get; set; }

		public int QuotaUsedValueCurrentOrganization { get; set; }

		public int QuotaUsedValue { get; set; }

		public bool QuotaExhausted { get; set; }

		public string QuotaName { get; set; }

		public string QuotaDescription { get; set; }

		public int QuotaId { get; set; }

		public int QuotaTypeId { get; set; }

		public int GroupId { get; set; }
	}
}
