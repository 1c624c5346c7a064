/*
 * Package operation: Install 0 (the default), Update 1, Uninstall 2.
 */
namespace TalleRex.EnterpriseServer.Base.RDS.Chocolatey
{
    public enum ChocoOperationType
    {
        Install = 0,
        Update = 1,
        Uninstall = 2,
    }
}
