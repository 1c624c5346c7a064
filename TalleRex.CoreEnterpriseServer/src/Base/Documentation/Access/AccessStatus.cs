/*
 * Access states, where NotSet is 0 and is therefore the default value.
 */
namespace TalleRex.CoreEnterpriseServer.Base.Documentation.Access
{
    public enum AccessStatus
    {
        NotSet = 0,
        Pending = 1,
        Open = 2
    }
}
