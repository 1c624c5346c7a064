using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    /// <summary>
    /// Authorization policy settings. GuestUserRole is derived from GuestUserRoleId.
    /// </summary>
    public class AuthorizationPolicy
    {
        /// <summary>
        /// "  User" role. The Authorization Policy says this permission is the most similar to the current default,
        ///    allowing all users inside and outside the organization to be invited.
        /// </summary>
        public const string GuestUserRole_User = "A0B1B346-4D3E-4E8B-98F8-753987BE4970";

        /// <summary>
        /// "  Guest User" role. - The Authorization Policy says restricts guest access to their own directory objects.
        ///     Guest users in this role can read a limited set of directory information:
        ///         - Guest users have the same access as members (can read all directory information), with one exception:
        ///           Guest users do not have access to any directory information about users and contacts, 
        ///           except their own.
        ///         - Guest users can be members of groups and discoverable in Office 365 clients (such as Outlook), 
        ///           but they cannot read information about the groups they are members of.
        ///         - Guest users cannot create new Azure AD-applications.
        /// </summary>
        public const string GuestUserRole_GuestUser = "10DAE51F-B6AF-4016-8D66-8C2A99B929B3";

        /// <summary>
        /// "  Restricted Guest User" role. - The Authorization Policy says denies guest access to 
        /// any other users or groups, 
        /// with exception to only their own directory objects.
        /// </summary>
        public const string GuestUserRole_RestrictedGuestUser = "2AF84B1E-32C8-42B7-82BC-DAA82404023B";



        /// <summary>
        /// The guest user role guid
        /// </summary>
        public System.Guid GuestUserRoleId { get; set; }

        /// <summary>
        /// Whether guest self-service sign-up is enabled.
        /// </summary>
        public bool EnableGuestSelfServiceSignUp { get; set; }

        /// <summary>
        /// The guest user role resolved from GuestUserRoleId.
        /// </summary>
        public AuthorizationPolicyGuestUserRoleEnum GuestUserRole
        {
            get
            {
                // The constants are upper-case, so the GUID is upper-cased before the switch;
                // without that, Guid.ToString's lower-case output would never match. An
                // unrecognised id, including Guid.Empty, falls back to User.
                switch (GuestUserRoleId.ToString().ToUpper())
                {
                    case GuestUserRole_User:
                        return AuthorizationPolicyGuestUserRoleEnum.User;
                    case GuestUserRole_GuestUser:
                        return AuthorizationPolicyGuestUserRoleEnum.GuestUser;
                    case GuestUserRole_RestrictedGuestUser:
                        return AuthorizationPolicyGuestUserRoleEnum.RestrictedGuestUser;
                    default:
                        return AuthorizationPolicyGuestUserRoleEnum.User;

                }

            }           
        }

        /// <summary>
        /// New way the api consider user consent authorization policy
        /// </summary>
        public AuthorizationPolicyUserConsent UserConsent { get; set; }

    }
}
