/*
 * Holds the strong authentication details of one user, keyed by user principal name.
 */
using TalleRex.Providers.Common.Attributes;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    public class UserStrongAuthentication
    {

        [PsObjectProperty(null)]
        public string UserPrincipalName
        {
            get;
            set;
        }

        /// <summary>
        /// Holds an array of methods and a single requirements object, both reference types that
        /// stay null until set.
        /// </summary>
        [PsObjectProperty(null)]
        public StrongAuthenticationMethod[] StrongAuthenticationMethods
        {
            get;
            set;
        }

        [PsObjectProperty(null)]
        public StrongAuthenticationRequirements StrongAuthenticationRequirements
        {
            get;
            set;
        }
    }
}
