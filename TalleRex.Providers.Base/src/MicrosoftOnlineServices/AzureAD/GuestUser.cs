/*
 * Settable record of a guest user's object id, names, email and sign-in name; creation and
 * expiration times are nullable, so either can be absent.
 */
using System;

namespace TalleRex.Providers.MicrosoftOnlineServices.AzureAD
{
    public class GuestUser
    {
        public Guid ObjectId { get; set; }

        public string DisplayName { get; set; }

        public string UserPrincipalName { get; set; }

        public string EmailAddress { get; set; }

        public string SignInName { get; set; }

        public DateTime? WhenCreated { get; set; }

        public DateTime? ExpirationTime { get; set; }
    }
}
