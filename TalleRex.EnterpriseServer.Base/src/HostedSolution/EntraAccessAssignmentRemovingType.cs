/*
 * When an Entra access assignment is removed: immediately (0, the default) or after five minutes.
 */
namespace TalleRex.EnterpriseServer.Base.HostedSolution
{
    public enum EntraAccessAssignmentRemovingType
    {
        Immediately,
        After5Minutes,
    }
}
