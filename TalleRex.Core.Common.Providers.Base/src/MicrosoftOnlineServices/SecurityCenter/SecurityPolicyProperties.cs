/*
 * Groups a policy's recommendation settings with its security contact configuration.
 */
namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.SecurityCenter
{
    public class SecurityPolicyProperties
    {
        public Recommendations Recommendations { get; set; }
        public SecurityContactConfiguration SecurityContactConfiguration { get; set; }
    }
}
