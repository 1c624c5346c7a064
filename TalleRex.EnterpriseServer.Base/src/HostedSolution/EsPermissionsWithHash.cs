/*
 * Pairs an ESPermission array with an accompanying Hash string.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public class EsPermissionsWithHash
    {
        public ESPermission[] Permissions { get; set; }
        public string Hash { get; set; }
    }
}
