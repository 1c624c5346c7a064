/*
 * Request data for creating a customer: domain, user name, password and a profile.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365CreateCustomer
    {
        public O365CreateCustomer()
        {
            // A new request starts with an empty profile, which in turn builds its own address, so
            // nested fields can be set directly.
            Profile = new O365Profile();
        }

        public string Domain { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public O365Profile Profile { get; set; }
    }
}
