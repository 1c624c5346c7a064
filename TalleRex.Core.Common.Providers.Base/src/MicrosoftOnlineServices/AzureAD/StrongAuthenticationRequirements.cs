/*
 * Wraps a single State string, marked with PsObjectProperty, for a user.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class StrongAuthenticationRequirements
    {
        [PsObjectProperty]
        public string State { get; set; }
    }
}
