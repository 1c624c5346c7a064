using System;
using System.Linq;

// The domain registrar contract's data (GoDaddy is the registrar the code serves): the registrar
// provider fills it from the registrar's answers and the enterprise server sets it.
namespace TalleRex.Providers.Base.DomainRegistrar.Godaddy
{
    /// <summary>How the provider reaches the registrar's API.</summary>
    [Serializable]
    public class GodaddySettings
    {
        public string ApiUrl { get; set; }

        public string ApiKey { get; set; }

        public string ApiSecret { get; set; }

        /// <summary>Name servers a newly registered domain gets.</summary>
        public string[] NameServers { get; set; }
    }

    /// <summary>The registrar's customer account that holds a panel user's domains.</summary>
    [Serializable]
    public class Shopper
    {
        public int UserId { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string Company { get; set; }

        public string Address { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        public string Pin { get; set; }
    }

    /// <summary>A domain contact (registrant, admin, billing or technical).</summary>
    [Serializable]
    public class Contact
    {
        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Org { get; set; }

        public string JobTitle { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string Fax { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public string Country { get; set; }

        /// <summary>
        /// A panel phone number without its formatting: spaces, dashes, dots and brackets are
        /// dropped, a leading '+' is kept. Null or blank gives null.
        /// </summary>
        public static string ParsePhoneNumber(string phone)
        {
            if (string.IsNullOrWhiteSpace(phone))
                return null;

            string trimmed = phone.Trim();
            string digits = new string(trimmed.Where(char.IsDigit).ToArray());

            return trimmed.StartsWith("+") ? "+" + digits : digits;
        }

        /// <summary>
        /// A registrar phone number as the panel's address form shows it: the number the registrar holds (ParsePhoneNumber's
        /// form), trimmed; null or blank gives null (the portal's Contact control reads it back so).
        /// </summary>
        public static string FormatPhoneNumber(string phone)
        {
            return string.IsNullOrWhiteSpace(phone) ? null : phone.Trim();
        }
    }

    [Serializable]
    public class DomainAvailableResult
    {
        public string Name { get; set; }

        public bool Avail { get; set; }
    }

    [Serializable]
    public class TopLevelDomain
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }

    /// <summary>A legal agreement the registrant accepts for a registration or transfer.</summary>
    [Serializable]
    public class DomainAgreement
    {
        public string AgreementKey { get; set; }

        public string Title { get; set; }

        public string Url { get; set; }

        public string Content { get; set; }
    }

    /// <summary>A domain held at the registrar, with its state and contacts.</summary>
    [Serializable]
    public class RegistredDomain
    {
        public string DomainId { get; set; }

        public string Name { get; set; }

        public string Status { get; set; }

        public DateTime? Expires { get; set; }

        public bool ExpirationProtected { get; set; }

        public bool HoldRegistrar { get; set; }

        public bool Locked { get; set; }

        public bool Privacy { get; set; }

        public bool RenewAuto { get; set; }

        public bool Renewable { get; set; }

        public DateTime? RenewDeadline { get; set; }

        public bool TransferProtected { get; set; }

        public DateTime? CreatedAt { get; set; }

        public string AuthCode { get; set; }

        public string[] NameServers { get; set; }

        public Contact ContactRegistrant { get; set; }

        public Contact ContactBilling { get; set; }

        public Contact ContactAdmin { get; set; }

        public Contact ContactTech { get; set; }

        public bool Active { get; set; }
    }
}
