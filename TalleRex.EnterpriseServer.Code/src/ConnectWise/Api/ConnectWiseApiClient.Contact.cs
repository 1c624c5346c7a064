/*
 * Reads ConnectWise companies and contacts through the generated proxy held in `_connectwiseApi`,
 * converts the proxy `Company` and `Contact` objects into the client's own company and contact
 * types, and writes contacts back. Read methods build condition strings, quote each value through
 * `ConnectWiseCondition.DoubleQuoted`, and send them with `_clientId`. Multi-page contact lists go
 * through `RequestHelper.GetAllPages`. The synchronous variants block on the async proxy calls
 * with `GetAwaiter().GetResult()` or `Task.Run(...).Result`. Updates follow a read-modify-write
 * sequence: fetch the stored contact by id, overwrite selected fields, pass it through
 * `FixSocialMediasLinksForConnectWiseCompanyContact`, then PUT the whole record.
 */
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.Base.Extensions;
using TalleRex.EnterpriseServer.Base.ConnectWise;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using TalleRex.EnterpriseServer.Code.ConnectWise.Services;
using MonitorCompany = TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompany;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

/// <summary>
/// The ConnectWise api client.
/// </summary>
public partial class ConnectWiseApiClient
{
    /// <summary>
    /// Retrieves Company data.
    /// Calls GET /api/service/company/companies
    /// </summary>
    public MonitorCompany GetCompany(string companyIdentifier)
    {
        // The identifier is placed inside double quotes in the condition. Only the first returned
        // company is converted, so any further companies sharing that identifier are dropped.
        var options = _connectwiseApi.GetCompanyCompaniesAsync("identifier=\"" + ConnectWiseCondition.DoubleQuoted(companyIdentifier) + "\"", string.Empty, string.Empty, string.Empty, String.Empty, null, null, null, _clientId).GetAwaiter().GetResult();
        // A null or empty response yields null instead of an exception, so callers must check for
        // null.
        if (options == null || !options.Any())
        {
            return null;
        }

        return ConvertCompany(options.First());
    }

    /// <summary>
    /// Retrieves Company data.
    /// Calls GET /api/service/company/companies
    /// </summary>
    public async Task<MonitorCompany> GetCompanyAsync(string companyIdentifier)
    {
        // Same query as GetCompany, but it awaits the proxy call instead of blocking the calling
        // thread.
        var options = await _connectwiseApi.GetCompanyCompaniesAsync("identifier=\"" + ConnectWiseCondition.DoubleQuoted(companyIdentifier) + "\"", string.Empty, string.Empty, string.Empty, String.Empty, null, null, null, _clientId);
        if (options == null || !options.Any())
        {
            return null;
        }

        return ConvertCompany(options.First());
    }

    /// <summary>
    /// Retrieves Company list data.
    /// Calls GET /api/service/company/companies
    /// </summary>
    public List<MonitorCompany> GetCompanies()
    {
        // This is one request with empty conditions. It passes null where GetCompanyContacts
        // passes page and page size, and it does not go through RequestHelper.GetAllPages.
        var options = _connectwiseApi.GetCompanyCompaniesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId).GetAwaiter().GetResult();
        if (options == null || !options.Any())
        {
            // No companies yields null rather than an empty list.
            return null;
        }

        return options.Select(c => ConvertCompany(c)).ToList();
    }

    /// <summary>
    /// Converts a Company to ConnectWiseApiCompany.
    /// </summary>
    private static MonitorCompany ConvertCompany(Company company)
    {
        if (company == null)
        {
            return null;
        }

        // The default contact goes through the ContactReference overload, so it carries only Id
        // and the reference name, which is stored in FirstName.
        var result = new MonitorCompany
        {
            Id = company.Id,
            Name = company.Name,
            Identifier = company.Identifier,
            PhoneNumber = company.PhoneNumber,
            DefaultContact = ConvertCompanyContact(company.DefaultContact)
        };

        // TimeZone stays unset when the company has no time zone setup.
        if (company.TimeZoneSetup != null)
        {
            result.TimeZone = company.TimeZoneSetup.Name;
        }

        return result;
    }

    /// <summary>
    /// Retrieves the Company List of contacts for the designated Company.
    /// Calls GET /api/service/company/contacts
    /// </summary>
    public IEnumerable<ConnectWiseApiCompanyContact> GetCompanyContacts(string companyIdentifier, bool? inactiveFlag)
    {
        var conditions = "company/identifier=\"" + ConnectWiseCondition.DoubleQuoted(companyIdentifier) + "\"";

        if (inactiveFlag != null)
        {
            // A bool? interpolates as "True" or "False". For example, false appends " AND
            // inactiveFlag=False"; null adds no inactive filter at all.
            conditions += $" AND inactiveFlag={inactiveFlag}";
        }

        // Each page request blocks through Task.Run(...).Result. The trailing Select is deferred,
        // so contacts are converted only when the caller enumerates the result.
        return RequestHelper.GetAllPages((page, pageSize) =>
            Task.Run(async () => await _connectwiseApi.GetCompanyContactsAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId)).Result).Select(ConvertCompanyContact);
    }

    /// <summary>
    /// Retrieves the contact of the specified company that has the specified email.
    /// </summary>
    public ConnectWiseApiCompanyContact GetContactByEmail(string email, string companyId)
    {
        // The email filter is sent as child conditions on communication items, restricted to items
        // of Email type.
        var childConditions =
            $"communicationItems/value=\"{ConnectWiseCondition.DoubleQuoted(email)}\" AND communicationItems/communicationType=\"{ContactCommunicationItemCommunicationType.Email}\"";

        // Only the email is filtered by the service. The company is filtered locally by comparing
        // each contact's Company.Identifier with companyId through EqualsCI, and the first contact
        // that passes is kept.
        var contact = _connectwiseApi.GetCompanyContactsAsync(string.Empty, childConditions, string.Empty, string.Empty, string.Empty, null, null, null, _clientId).GetAwaiter().GetResult()
            .FirstOrDefault(c => c.Company.Identifier.EqualsCI(companyId));

        if (contact == null)
        {
            return null;
        }

        return ConvertCompanyContact(contact);
    }

    /// <summary>
    /// Retrieves ConnectWise contact that matches specified email.
    /// </summary>
    public ConnectWiseApiCompanyContact GetCompanyContactByEmail(string companyIdentifier, string email)
    {
        // Runs the match with null criteria and returns only the matched contact.
        return FindCompanyContactByEmail(companyIdentifier, email).Contact;
    }

    /// <summary>
    /// Retrieves ConnectWise contact that matches specified email.
    /// </summary>
    public async Task<ConnectWiseApiCompanyContact> GetCompanyContactByEmailAsync(string companyIdentifier, string email)
    {
        return (await FindCompanyContactByEmailAsync(companyIdentifier, email)).Contact;
    }

    /// <summary>
    /// Finds a ConnectWise contact match for the specified sender email and support criteria.
    /// </summary>
    public ConnectWiseContactMatch FindCompanyContactByEmail(string companyIdentifier, string email, ConnectWiseContactMatchCriteria criteria = null)
    {
        // The company condition and the email child conditions are both sent to the service in one
        // unpaged request. The response is then passed to MatchCompanyContacts.
        return MatchCompanyContacts(
            _connectwiseApi.GetCompanyContactsAsync(
                GetCompanyConditions(companyIdentifier),
                GetEmailChildConditions(email),
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                null,
                null,
                _clientId)
                .GetAwaiter()
                .GetResult(),
            email,
            criteria);
    }

    /// <summary>
    /// Finds a ConnectWise contact match for the specified sender email and support criteria.
    /// </summary>
    public async Task<ConnectWiseContactMatch> FindCompanyContactByEmailAsync(string companyIdentifier, string email, ConnectWiseContactMatchCriteria criteria = null)
    {
        // Async counterpart of FindCompanyContactByEmail with identical conditions.
        return MatchCompanyContacts(
            await _connectwiseApi.GetCompanyContactsAsync(
                GetCompanyConditions(companyIdentifier),
                GetEmailChildConditions(email),
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                null,
                null,
                _clientId),
            email,
            criteria);
    }

    /// <summary>
    /// Builds the conditions that select the contacts of the specified company.
    /// </summary>
    private static string GetCompanyConditions(string companyIdentifier)
    {
        // Produces the same condition string that GetCompanyContacts builds inline.
        return "company/identifier=\"" + ConnectWiseCondition.DoubleQuoted(companyIdentifier) + "\"";
    }

    /// <summary>
    /// Builds the child conditions that select the contacts having the specified email.
    /// </summary>
    private static string GetEmailChildConditions(string email)
    {
        // Produces the same child conditions that GetContactByEmail builds inline.
        return $"communicationItems/value=\"{ConnectWiseCondition.DoubleQuoted(email)}\" AND communicationItems/communicationType=\"{ContactCommunicationItemCommunicationType.Email}\"";
    }

    /// <summary>
    /// Matches the retrieved contacts against the specified email and criteria.
    /// </summary>
    private static ConnectWiseContactMatch MatchCompanyContacts(IEnumerable<Contact> contacts, string email, ConnectWiseContactMatchCriteria criteria)
    {
        return ConnectWiseContactMatcher.Match(
            (contacts ?? Enumerable.Empty<Contact>())
                .Where(x => x != null)
                .Select(x => new ConnectWiseContactMatchCandidate
                {
                    Contact = ConvertCompanyContact(x),
                    IsEmailDefault = x.CommunicationItems?.Any(c =>
                        c.CommunicationType == ContactCommunicationItemCommunicationType.Email
                        && c.DefaultFlag == true
                        && string.Equals(c.Value?.Trim(), email?.Trim(), StringComparison.OrdinalIgnoreCase)) ?? false
                }),
            criteria);
    }

    /// <summary>
    /// Retrieves the Company List of contacts for the designated company with a certain site.
    /// Calls GET /api/service/company/contacts
    /// </summary>
    public List<ConnectWiseApiCompanyContact> GetCompanyContactsBySite(string companyIdentifier, int siteId)
    {
        // siteId is inserted as an unquoted number.
        var conditions = $"company/identifier=\"{ConnectWiseCondition.DoubleQuoted(companyIdentifier)}\" AND site/id={siteId}";

        // Unlike GetCompanyContacts, each page blocks directly with GetAwaiter().GetResult(), and
        // the result is materialized into a list.
        return RequestHelper.GetAllPages((page, pageSize) =>
            _connectwiseApi.GetCompanyContactsAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult()).Select(x => ConvertCompanyContact(x)).ToList();
    }

    /// <summary>
    /// Checks for active contacts with the same site
    /// </summary>
    public bool GetCompanyActiveContactsExistsBySite(string companyIdentifier, int siteId)
    {
        // Adds inactiveFlag=false, so only active contacts on the site are counted.
        var conditions = $"company/identifier=\"{ConnectWiseCondition.DoubleQuoted(companyIdentifier)}\" AND site/id={siteId} AND inactiveFlag=false";

        // Uses the count endpoint, so no contact records are transferred. Any count of one or more
        // returns true.
        var count = Task.Run(async () => await _connectwiseApi.GetCompanyContactsCountAsync(conditions, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId)).Result;

        return count.Count1 > 0;
    }

    /// <summary>
    /// Retrieves the list of service ticket priorities as names ordered by their ConnectWise id.
    /// </summary>
    public async Task<List<string>> GetServicePriorityNamesOrderedAsync()
    {
        var priorities = await _connectwiseApi.GetServicePrioritiesAsync(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId);
        // Priorities with blank names are dropped and the rest are ordered by Id. A null response
        // yields an empty list rather than null.
        return priorities?
            .Where(p => !string.IsNullOrWhiteSpace(p.Name))
            .OrderBy(p => p.Id)
            .Select(p => p.Name)
            .ToList() ?? new List<string>();
    }

    #region POST

    /// <summary>
    /// Creates the Company contact.
    /// Calls POST /api/service/company/contacts
    /// </summary>
    public int CreateCompanyContact(ConnectWiseApiCompanyContact contact)
    {
        // Built with false here, while UpdateCompanyContact passes true.
        var connectWiseContact = BuildConnectWiseCompanyContact(contact, false);
        // Social media links are adjusted before the contact is posted, as on every write path in
        // this class.
        FixSocialMediasLinksForConnectWiseCompanyContact(connectWiseContact);

        // Returns the Id that the service assigns to the created contact.
        return _connectwiseApi.PostCompanyContactsAsync(_clientId, connectWiseContact).GetAwaiter().GetResult().Id;
    }

    #endregion POST

    #region PUT

    /// <summary>
    /// Updates the Company contact.
    /// Calls PUT /api/service/company/contacts
    /// </summary>
    public void UpdateCompanyContact(ConnectWiseApiCompanyContact contact, bool? ignoreDuplicates = null)
    {
        // The requested values are built first; only some of them are copied onto the stored
        // record below.
        var newData = BuildConnectWiseCompanyContact(contact, true);

        // The stored contact is fetched so that fields not touched here keep their current values
        // when the whole record is PUT back.
        var oldData = _connectwiseApi.GetCompanyContactsByIdAsync(contact.Id, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId).GetAwaiter().GetResult();
        // Only these scalar fields are taken from the new data.
        oldData.FirstName = newData.FirstName;
        oldData.LastName = newData.LastName;
        oldData.Title = newData.Title;
        oldData.Department = newData.Department;
        oldData.Types = newData.Types;
        oldData.Site = newData.Site;
        oldData.InactiveFlag = newData.InactiveFlag;

        // Update communication items
        var itemsList = new List<ContactCommunicationItem>(oldData.CommunicationItems ?? Enumerable.Empty<ContactCommunicationItem>());
        // Items are merged by type name, trimmed and compared case-insensitively. An existing item
        // with an empty new value is removed, and one with a non-empty value is overwritten. A new
        // type is added only if its value is not blank. This means a value of "  " overwrites an
        // existing item but is never added as a new one.
        foreach (var item in newData.CommunicationItems)
        {
            // Only the first stored item with a given type name is changed. Items added earlier in
            // this loop can be matched by later ones.
            var property = itemsList.FirstOrDefault(x => string.Equals(x.Type.Name?.Trim(), item.Type.Name?.Trim(), StringComparison.InvariantCultureIgnoreCase));
            if (property != null)
            {
                if (string.IsNullOrEmpty(item.Value))
                {
                    itemsList.Remove(property);
                }
                else
                {
                    property.Value = item.Value;
                }
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(item.Value))
                {
                    itemsList.Add(item);
                }
            }
        }

        // The merged list replaces the stored items, keeping stored types that the new data did
        // not mention.
        oldData.CommunicationItems = itemsList;

        // Update custom fields
        if (newData.CustomFields != null && oldData.CustomFields != null)
        {
            // Custom fields are matched by Id and only their values are updated. Fields missing
            // from the stored record are not added, and nothing happens if either list is null.
            foreach (var customField in newData.CustomFields)
            {
                var property = oldData.CustomFields.FirstOrDefault(x => x.Id == customField.Id);
                if (property != null)
                {
                    property.Value = customField.Value;
                }
            }
        }

        // An explicit ignoreDuplicates is used as given, and false leaves the stored flag
        // unchanged. When it is null, all of the company's contacts are paged in, and the flag is
        // set only if exactly one active contact has this Email. For example, two active matches
        // give a count of 2, so the flag is left unset.
        if (ignoreDuplicates ?? GetCompanyContacts(contact.CompanyIdentifier, null).Where(x => x.Email == contact.Email).Count(x => !x.Inactive) == 1)
        {
            oldData.IgnoreDuplicates = true;
        }

        FixSocialMediasLinksForConnectWiseCompanyContact(oldData);

        // PUT sends the whole modified stored record, not just the changed fields.
        _connectwiseApi.PutCompanyContactsByIdAsync(contact.Id, _clientId, oldData).GetAwaiter().GetResult();
    }

    /// <summary>
    /// Updates the company's contact 'InactiveFlag' field.
    /// </summary>
    public void UpdateCompanyContactInactiveFlag(int contactId, bool inactive)
    {
        // Same read-modify-write pattern as UpdateCompanyContact, but only the inactive flag
        // changes.
        var options = _connectwiseApi.GetCompanyContactsByIdAsync(contactId, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, null, null, null, _clientId).GetAwaiter().GetResult();
        options.InactiveFlag = inactive;

        FixSocialMediasLinksForConnectWiseCompanyContact(options);

        _connectwiseApi.PutCompanyContactsByIdAsync(contactId, _clientId, options).GetAwaiter().GetResult();
    }

    #region

    /// <summary>
    /// Converts a Contact to ConnectWiseApiCompanyContact.
    /// </summary>
    private static ConnectWiseApiCompanyContact ConvertCompanyContact(Contact contact)
    {
        if (contact == null)
        {
            return null;
        }

        // Email is the first Email-type item. Types becomes null rather than an empty list when
        // there are none. Inactive defaults to false when the flag is null. LastUpdated is derived
        // from the contact's _info.
        return new ConnectWiseApiCompanyContact
        {
            Id = contact.Id,
            FirstName = contact.FirstName,
            LastName = contact.LastName,
            Title = contact.Title,
            Email = GetContactEmail(contact),
            MobileNumber = GetContactMobileNumber(contact),
            DirectPhone = GetContactDirectPhone(contact),
            Department = ConvertCompanyContactsDepartment(contact.Department),
            Types = contact.Types != null && contact.Types.Any() ? contact.Types.Select(x => ConvertCompanyContactsType(x)).ToList() : null,
            Inactive = contact.InactiveFlag ?? false,
            PortalSecurityLevel = contact.PortalSecurityLevel,
            AllEmails = GetContactEmails(contact),
            CustomFields = contact.CustomFields?.Select(ConvertCustomFieldValue),
            LastUpdated = GetLastUpdatedFromInfo(contact._info)
        };
    }

    /// <summary>
    /// Converts ContactReference to ConnectWiseApiCompanyContact.
    /// </summary>
    private static ConnectWiseApiCompanyContact ConvertCompanyContact(ContactReference contact)
    {
        // A reference without an Id yields null, because the conversion needs a non-null Id for
        // the cast.
        if (contact == null || contact.Id == null)
        {
            return null;
        }

        // Only Id and the reference name are available, so all other contact fields keep their
        // defaults.
        return new ConnectWiseApiCompanyContact
        {
            Id = (int)contact.Id,
            FirstName = contact.Name,
        };
    }

    /// <summary>
    /// Gets the contact's default email.
    /// </summary>
    private static string GetContactEmail(Contact contact)
    {
        // This is the first Email item in the stored order, not necessarily the one flagged as
        // default.
        var emails = GetContactEmails(contact);
        if (emails == null || !emails.Any())
        {
            return null;
        }

        return emails[0];
    }

    /// <summary>
    /// Gets all contact's emails.
    /// </summary>
    private static string[] GetContactEmails(Contact contact)
    {
        // No communication items yields null. Items that exist but include no Email type yield an
        // empty array, which GetContactEmail also maps to null.
        if (contact.CommunicationItems == null || !contact.CommunicationItems.Any())
        {
            return null;
        }

        var emails = contact.CommunicationItems
            .Where(x => x.CommunicationType == ContactCommunicationItemCommunicationType.Email)
            .Select(x => x.Value)
            .ToArray();

        return emails;
    }
    #endregion
}
#endregion
