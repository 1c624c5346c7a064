/*
 * Integration settings: an enabled flag plus two URL strings, held with no validation.
 */
namespace TalleRex.EnterpriseServer.Base.ManageEngine
{
    public class ManageEngineSdpPolicySettingsModel
    {
        public bool IntegrationEnabled { get;set;}
        public string ApiDomainUrl { get;set;}
        public string AccountsServerUrl { get;set;}
    }
}
