/*
 * Names a security policy by id and name and holds its properties.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.SecurityCenter
{
    public class SecurityPolicy
    {
        public string Id {get; set; }

        public string Name { get; set; }

        public SecurityPolicyProperties Properties { get; set; }
    }
}
