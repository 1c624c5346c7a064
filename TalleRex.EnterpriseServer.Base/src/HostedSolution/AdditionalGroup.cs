/*
 * Pairs a group's integer id with its name.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class AdditionalGroup
    {
        public int GroupId { get; set; }
        public string GroupName { get; set; }
    }
}
