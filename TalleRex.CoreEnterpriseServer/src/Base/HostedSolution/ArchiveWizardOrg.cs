/*
 * Carries an organization's ids and name, its user, package and storage space ids, and a count of
 * completed steps, all as plain settable properties.
 */
namespace TalleRex.CoreEnterpriseServer.Base.HostedSolution
{
	public class ArchiveWizardOrg
	{
		public int ItemId { get; set; }

		public string OrganizationId { get; set; }

		public string OrganizationName { get; set; }

		public int UserId { get; set; }

		public int PackageId { get; set; }

		public int StepsDone { get; set; }

		public int StorageSpaceId { get; set; }
	}
}
