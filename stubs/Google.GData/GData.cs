// Stand-in for Google's GData contacts library (packages Google.GData.Client / Google.GData.Contacts /
// Google.GData.Extensions, which no registry here serves). The contact types hold their fields for real; the Domain
// Shared Contacts service is a cloud API and is not rebuilt: every request throws GDataRequestException as an
// unreachable service would, so callers take their own failure paths. Only the members TalleRex.EnterpriseServer.Code's Google sync
// (GoogleApi/GoogleApiClientBase, GoogleApiClientDomainSharedContacts, Google/GoogleDomainSharedContactsSyncTaskLogic) calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Google.GData.Client
{
    /// <summary>The OAuth 2.0 client and tokens a request signs with.</summary>
    public class OAuth2Parameters
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
    }

    /// <summary>The application name and credentials every request of a ContactsRequest carries.</summary>
    public class RequestSettings
    {
        public RequestSettings(string applicationName, OAuth2Parameters parameters)
        {
            Application = applicationName;
            OAuth2Parameters = parameters;
        }

        public string Application { get; }
        public OAuth2Parameters OAuth2Parameters { get; }
    }

    /// <summary>A failed request, with the service's answer as text.</summary>
    public class GDataRequestException : Exception
    {
        public GDataRequestException(string message, string responseString) : base(message)
        {
            ResponseString = responseString;
        }

        public string ResponseString { get; }
    }

    public enum FeedRequestType
    {
        Next,
        Prev,
        Refresh
    }

    /// <summary>One page of a feed.</summary>
    public class Feed<T>
    {
        public Feed(IEnumerable<T> entries)
        {
            Entries = entries?.ToList() ?? new List<T>();
        }

        public IEnumerable<T> Entries { get; }
    }
}

namespace Google.GData.Contacts
{
    /// <summary>A query of a contacts feed: its address, the page size and the first entry's index.</summary>
    public class ContactsQuery
    {
        public ContactsQuery(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
        public int NumberToRetrieve { get; set; }
        public int StartIndex { get; set; }

        /// <summary>The full contacts feed of a user or (for shared contacts) a domain.</summary>
        public static string CreateContactsUri(string userOrDomain)
        {
            return "https://www.google.com/m8/feeds/contacts/" + System.Uri.EscapeDataString(userOrDomain ?? string.Empty) + "/full";
        }
    }
}

namespace Google.GData.Extensions
{
    public class Name
    {
        public string GivenName { get; set; }
        public string FamilyName { get; set; }
        public string AdditionalName { get; set; }
    }

    public class EMail
    {
        public string Address { get; set; }
        public string Rel { get; set; }
        public string Label { get; set; }
        public bool Primary { get; set; }
    }

    public class PhoneNumber
    {
        public string Value { get; set; }
        public string Rel { get; set; }
        public bool Primary { get; set; }
    }

    public class Organization
    {
        public string Title { get; set; }
        public string Name { get; set; }
        public string Department { get; set; }
        public string Location { get; set; }
        public string Rel { get; set; }
        public bool Primary { get; set; }
    }

    public class StructuredPostalAddress
    {
        public string Street { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Region { get; set; }
        public string Postcode { get; set; }
    }
}

namespace Google.Contacts
{
    using Google.GData.Client;
    using Google.GData.Contacts;
    using Google.GData.Extensions;

    /// <summary>A contact entry: its id, name, notes, e-mails, phones, organizations and postal addresses.</summary>
    public class Contact
    {
        public string Id { get; set; }
        public Name Name { get; set; }
        public string Content { get; set; }
        public List<EMail> Emails { get; } = new List<EMail>();
        public List<PhoneNumber> Phonenumbers { get; } = new List<PhoneNumber>();
        public List<Organization> Organizations { get; } = new List<Organization>();
        public List<StructuredPostalAddress> PostalAddresses { get; } = new List<StructuredPostalAddress>();

        /// <summary>The e-mail marked primary; null when none is.</summary>
        public EMail PrimaryEmail => Emails.FirstOrDefault(e => e.Primary);
    }

    /// <summary>Reads and writes contacts feeds; the service cannot be reached from here.</summary>
    public class ContactsRequest
    {
        private readonly RequestSettings _settings;

        public ContactsRequest(RequestSettings settings)
        {
            _settings = settings;
        }

        public Feed<T> Get<T>(ContactsQuery query) where T : Contact => throw Unreachable(query?.Uri);

        public Feed<T> Get<T>(Feed<T> feed, FeedRequestType requestType) where T : Contact => throw Unreachable(requestType.ToString());

        public T Insert<T>(Uri feedUri, T entry) where T : Contact => throw Unreachable(feedUri?.ToString());

        public T Update<T>(T entry) where T : Contact => throw Unreachable(entry?.Id);

        public void Delete(Contact entry) => throw Unreachable(entry?.Id);

        private GDataRequestException Unreachable(string target)
        {
            return new GDataRequestException(
                $"The Google contacts service cannot be reached ({_settings?.Application}: {target}).", string.Empty);
        }
    }
}
