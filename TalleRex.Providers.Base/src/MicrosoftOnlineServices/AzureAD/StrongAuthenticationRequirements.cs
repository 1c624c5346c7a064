/*
 * Holds the strong authentication requirement state as a string, tagged with a null
 * PsObjectProperty attribute.
 */
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    public class StrongAuthenticationRequirements
    {

        [PsObjectProperty(null)]
        public string State
        {
            get;
            set;
        }
    }
}
