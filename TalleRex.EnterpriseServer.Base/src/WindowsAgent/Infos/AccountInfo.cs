/*
 * Holds a single full-name string for an account, with no behavior.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.Infos
{
    public class AccountInfo
    {
        public string FullName { get; set; }
    }
}
