using System;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices
{
    /// <summary>The customer's person who accepted the Microsoft Customer Agreement.</summary>
    [Serializable]
    public class AgreementContact
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }
    }
}
