/*
 * Holds the shapes that JSON replies from the registrar API are deserialized into, with property
 * names written the way the API spells its keys. Several classes have a method that copies their
 * values into the provider's own model types: agreements, top-level domains, availability,
 * contacts and domain details. The order, shopper and DNS-record classes have no such method and
 * are plain data holders.
 */
using Newtonsoft.Json;
using System;

namespace TalleRex.Providers.DomainRegistrar.Godaddy.Responses
{
    public class AgreementsReponse
    {
        public string url { get; set; }

        public string agreementKey { get; set; }

        public string title { get; set; }

        public string content { get; set; }

        /// <summary>
        /// Copies all four fields into a DomainAgreement, changing only the casing of the names.
        /// </summary>
        public DomainAgreement GetDomainAgreement()
        {
            return new DomainAgreement { Url = url, AgreementKey = agreementKey, Content = content, Title = title };
        }
    }

    public class AvailableTopLevelDomainsResponse
    {
        public string name { get; set; }

        public string type { get; set; }

        public TopLevelDomain GetTopLevelDomain()
        { 
            // Copies the name and type into a TopLevelDomain.
            return new TopLevelDomain {Type = type, Name = name };
        }
    }

    public class CheckDomainResponse
    {
        public bool available { get; set; }

        public string domain { get; set; }

        public bool definitive { get; set; }

        public int price { get; set; }

        public string currency { get; set; }

        public int period { get; set; }

        /// <summary>
        /// Carries over only availability and the domain name. The definitive, price, currency and
        /// period values are not copied.
        /// </summary>
        public DomainAvailableResult GetDomainAvail()
        {
            return new DomainAvailableResult {Avail = available, Name = domain};
        }
    }

    public class ContactResponse
    {
        public string nameFirst { get; set; }

        public string nameMiddle { get; set; }

        public string nameLast { get; set; }

        public string organization { get; set; }

        public string jobTitle { get; set; }

        public string email { get; set; }

        public string phone { get; set; }

        public string fax { get; set; }

        public Address addressMailing { get; set; }

        /// <summary>
        /// Flattens the nested mailing address into Contact's own address fields, with postalCode
        /// becoming Zip. addressMailing is read without a null check, so it must be present.
        /// </summary>
        public Contact GeContact()
        {
            return new Contact { FirstName = nameFirst, MiddleName = nameMiddle, LastName = nameLast, Org = organization,JobTitle = jobTitle, Email = email, Phone = phone, Fax = fax,
            Address1 = addressMailing.address1,
            Address2 = addressMailing.address2,
            City = addressMailing.city,
            State = addressMailing.state,
            Zip = addressMailing.postalCode,
            Country = addressMailing.country
            };
        }

        public class Address
        {
            public string address1 { get; set; }

            public string address2 { get; set; }

            public string city { get; set; }

            public string state { get; set; }

            public string postalCode { get; set; }

            public string country { get; set; }
        }
        
    }

    public class CreateShopperResponse
    {
        public string shopperId { get; set; }
    }
    

    public class DomainInfoResponse
    {
        public string domainId { get; set; }

        public string domain { get; set; }
        
        public string status { get; set; }

        /// <summary>
        /// Date fields are nullable so that absent values stay null, and Request's
        /// IsoDateTimeConverter reads ISO date strings into them.
        /// </summary>
        public DateTime? expires { get; set; }

        public bool expirationProtected { get; set; }
        
        public bool holdRegistrar { get; set; }

        public bool locked { get; set; }

        public bool privacy { get; set; }

        public bool renewAuto { get; set; }

        public bool renewable { get; set; }

        public DateTime? renewDeadline { get; set; }

        public bool transferProtected { get; set; }

        public DateTime? createdAt { get; set; }

        public string authCode { get; set; }

        public string[] nameServers { get; set; }

        public ContactResponse contactRegistrant { get; set; }

        public ContactResponse contactBilling { get; set; }

        public ContactResponse contactAdmin { get; set; }

        public ContactResponse contactTech { get; set; }

        /// <summary>
        /// Each contact block is converted only when present, using ?., so a reply that leaves out
        /// a contact gives a null contact instead of failing.
        /// </summary>
        public RegistredDomain GetDomainInfo()
        {
            return new RegistredDomain {
                DomainId = domainId,
                Name = domain,
                Status = status,
                Expires = expires,
                ExpirationProtected = expirationProtected,
                HoldRegistrar = holdRegistrar,
                Locked = locked,
                Privacy = privacy,
                RenewAuto = renewAuto,
                Renewable = renewable,
                RenewDeadline = renewDeadline,
                TransferProtected = transferProtected,
                CreatedAt=createdAt,
                AuthCode = authCode,
                NameServers = nameServers,
                ContactRegistrant = contactRegistrant?.GeContact(),
                ContactBilling = contactBilling?.GeContact(),
                ContactAdmin = contactAdmin?.GeContact(),
                ContactTech  = contactTech?.GeContact()
            };
        }

    }

    public class OrderDomainPrivacyResponse
    {
        /// <summary>
        /// orderId is a string here and in the renewal reply, but an int in the transfer and
        /// register replies, so code that reads it must match the class in use.
        /// </summary>
        public string orderId { get; set; }

        public int itemCount { get; set; }

        public int total { get; set; }

        public string currency { get; set; }
    }

    public class OrderDomainRenewalResponse
    {
        public string orderId { get; set; }

        public int itemCount { get; set; }

        public int total { get; set; }

        public string currency { get; set; }
    }

    public class OrderDomainTransferResponse
    {
        public int orderId { get; set; }

        public int itemCount { get; set; }

        public int total { get; set; }

        public string currency { get; set; }
    }
    

    public class RegisterDomainResponse
    {
        public int orderId { get; set; }

        public int itemCount { get; set; }

        public int total { get; set; }

        public string currency { get; set; }
    }

    /// <summary>
    /// Holds one DNS record. The optional numbers are nullable, so a record without a priority,
    /// port or weight keeps null instead of 0.
    /// </summary>
    public class RegistrarDnsRecordResponse
    {
        public string type { get; set; }

        public string name { get; set; }

        public string data { get; set; }

        public int ttl { get; set; }

        public int? priority { get; set; }

        public string service { get; set; }

        public string protocol { get; set; }

        public int? port { get; set; }

        public int? weight { get; set; }

        
        /// <summary>
        /// These are public fields rather than properties; Newtonsoft still fills them by name.
        /// </summary>
        public string expireLimit;
        public string minimumTimeToLive;
        public string primaryNsServer;
        public string primaryPerson;
        public string refreshInterval;
        public string retryInterval;
        public string serialNumber;
        public string timeToLive;
    }

    public class SuggestResponse
    {
        /// <summary>
        /// JsonProperty maps the API's "domain" key onto the Domain property.
        /// </summary>
        [JsonProperty("domain")]
        public string Domain { get; set; }
    }
}
