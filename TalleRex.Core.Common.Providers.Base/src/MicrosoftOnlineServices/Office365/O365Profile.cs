/*
 * Customer profile with names, an address, email, company, culture, language and a type string.
 */
using TalleRex.Core.Common.Attributes;

namespace TalleRex.Core.Common.Providers.Base.MicrosoftOnlineServices.Office365
{
    [AutoDataContract]
    public class O365Profile
    {
        public O365Profile()
        {
            // The address is created up front, so a new profile never has a null Address until a
            // setter replaces it.
            Address = new O365Address();
        }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public O365Address Address { get; set; }

        public string Email { get; set; }
        public string CompanyName { get; set; }
        public string Culture { get; set; }
        public string Language { get; set; }
        public string Type { get; set; }
    }
}
