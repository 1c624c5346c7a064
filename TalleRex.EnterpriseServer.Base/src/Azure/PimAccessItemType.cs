/*
 * PIM access item kind: Group 1 or Role 2; 0 is unnamed.
 */
namespace TalleRex.EnterpriseServer.Base.Azure
{
    public enum PimAccessItemType
    {
        Group = 1,
        Role = 2
    }
}
