/*
 * Holds a batch of users and a DeltaLink string; a new instance starts with an empty Users list
 * rather than null.
 */
using System.Collections.Generic;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.AzureAD
{
    public class UsersResponse
    {
        public List<User> Users { get; set; }
        public string DeltaLink { get; set; }

        public UsersResponse()
        {
            this.Users = new List<User>();
        }
    }
}
