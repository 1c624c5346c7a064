/*
 * Holds one strong authentication method of a user: its type and whether it is the default, each
 * tagged with a null PsObjectProperty attribute.
 */
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    public class StrongAuthenticationMethod
    {

        [PsObjectProperty(null)]
        public bool IsDefault
        {
            get;
            set;
        }

        [PsObjectProperty(null)]
        public string MethodType
        {
            get;
            set;
        }
    }
}
