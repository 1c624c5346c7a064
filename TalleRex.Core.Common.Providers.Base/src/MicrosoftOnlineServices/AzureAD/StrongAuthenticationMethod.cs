/*
 * One strong authentication method of a user: its method type text and whether it is the default.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class StrongAuthenticationMethod
    {
        [PsObjectProperty]
        public bool IsDefault { get; set; }
        [PsObjectProperty]
        public string MethodType { get; set; }
    }
}
