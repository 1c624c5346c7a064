/*
 * Describes one organization in an archive wizard: its ids, owning user and package, storage
 * space, and a StepsDone counter.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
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
