/*
 * Data holder for a guest user: a Guid id, four identifying strings, and nullable creation and
 * expiration times that stay null unless set.
 */
using System;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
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
