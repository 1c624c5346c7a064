/*
 * Chocolatey package operations: Install is 0, Update 1 and Uninstall 2.
 */
namespace TalleRex.CoreEnterpriseServer.Base.RDS.Chocolatey
{
    public enum ChocoOperationType
    {
        Install = 0,
        Update = 1,
        Uninstall =2
    }
}
