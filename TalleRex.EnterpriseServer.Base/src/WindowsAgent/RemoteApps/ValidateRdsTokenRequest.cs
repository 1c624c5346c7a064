/*
 * Login name and token hash sent for RDS token validation.
 */
namespace TalleRex.EnterpriseServer.Base.WindowsAgent.RemoteApps
{
    public class ValidateRdsTokenRequest
    {
        public string Login { get; set; }
        public string TokenHash { get; set; }
    }
}
