/*
 * Groups a user principal name with that user's array of strong authentication methods and a
 * requirements object; all three carry PsObjectProperty and start as null.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class UserStrongAuthentication
    {
        [PsObjectProperty]
        public string UserPrincipalName { get; set; }
        [PsObjectProperty]
        public StrongAuthenticationMethod[] StrongAuthenticationMethods { get; set; }
        [PsObjectProperty]
        public StrongAuthenticationRequirements StrongAuthenticationRequirements { get; set; }
    }
}
