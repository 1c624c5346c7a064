/*
 * Maps ConnectWise contacts, contact departments and types, company sites, countries, states and
 * portal security levels between the generated proxy types and the local ConnectWiseApi models,
 * and wraps the proxy calls that read and write them. Each public method calls the shared
 * `_connectwiseApi` proxy with `_clientId` and blocks on the returned task, so callers get plain
 * synchronous results. List reads hand a page-fetching delegate to RequestHelper.GetAllPages and
 * convert each returned item through a static Convert method. The site update methods fetch the
 * stored site first, change fields on it and send it back, so they cost two requests each.
 */
using ConnectWiseProxy.GeneratedProxy;
using TalleRex.EnterpriseServer.Base.ConnectWise.Api;
using TalleRex.EnterpriseServer.Code.ConnectWise.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api
{
    public partial class ConnectWiseApiClient
    {
        #region Static Helper Methods

        /// <summary>
        /// Returns the Value of the first phone item whose type name, trimmed and compared without
        /// case, equals the enum name "Mobile"; for example a Type.Name of " mobile " matches. An
        /// item with a null Type or Name compares null to "Mobile" and is skipped, and the result
        /// is null when nothing matches.
        /// </summary>
        static string GetContactMobileNumber(Contact contact)
        {
            // Null or empty CommunicationItems give null without running the search.
            if (contact.CommunicationItems == null || !contact.CommunicationItems.Any())
            {
                return null;
            }

            return contact.CommunicationItems.FirstOrDefault(x => 
                    x.CommunicationType == ContactCommunicationItemCommunicationType.Phone && 
                    String.Equals(x.Type?.Name?.Trim(), ConnectWiseApiCompanyCommunicationTypeEnum.Mobile.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ?.Value;
        }

        /// <summary>
        /// Same search as GetContactMobileNumber, but for a phone item whose type name is "Direct";
        /// Extension is not read, so only the number is returned.
        /// </summary>
        static string GetContactDirectPhone(ConnectWiseProxy.GeneratedProxy.Contact contact)
        {
            if (contact.CommunicationItems == null || !contact.CommunicationItems.Any())
            {
                return null;
            }

            return contact.CommunicationItems.FirstOrDefault(x => 
                    x.CommunicationType == ContactCommunicationItemCommunicationType.Phone && 
                    String.Equals(x.Type?.Name?.Trim(), ConnectWiseApiCompanyCommunicationTypeEnum.Direct.ToString(), StringComparison.InvariantCultureIgnoreCase))
                ?.Value;
        }

        /// <summary>
        /// Builds a new proxy Contact from the local model for sending to ConnectWise. Optional
        /// parts (department, types, site, custom fields) are set only when present, so absent ones
        /// stay unset on the proxy. The flag decides whether mobile and direct phone items are
        /// still written when their values are blank.
        /// </summary>
        static ConnectWiseProxy.GeneratedProxy.Contact BuildConnectWiseCompanyContact(ConnectWiseApiCompanyContact contact, bool addCommunicationItemsWithEmptyValues = false)
        {
            // The company is referenced by Identifier here, while BuildConnectWiseCompanySite
            // references the company by Id.
            var conncetWiseCompanyContact = new ConnectWiseProxy.GeneratedProxy.Contact()
            {
                Company = new CompanyReference { Identifier = contact.CompanyIdentifier },
                FirstName = contact.FirstName,
                LastName = contact.LastName,                
                Title = contact.Title,
                InactiveFlag = contact.Inactive,
                PortalSecurityLevel = contact.PortalSecurityLevel
            };

            // Check if department is specified and add to ConnectWiseProxy object
            if (contact.Department != null)
            {
                // Only the department Id is sent; the name on the local model is not copied.
                conncetWiseCompanyContact.Department = new ContactDepartmentReference { Id = contact.Department.Id };
            }

            // Check if types are specified and add to ConnectWiseProxy object
            if (contact.Types != null && contact.Types.Any())
            {
                // Each contact type becomes a reference carrying only its Id, in the order given.
                conncetWiseCompanyContact.Types = contact
                    .Types.Select(x => new ContactTypeReference { Id = x.Id })
                    .ToList();
            }

            // Check if site is specified and add to ConnectWiseProxy object
            if (contact.Site != null)
            {
                // Only the site Id is sent.
                conncetWiseCompanyContact.Site = new SiteReference() { Id = contact.Site.Id };
            }

            // Prepare communication items
            // ========================================

            // There is always at  least one communication item used for email
            var communicationItems = new List<ContactCommunicationItem>()
            {
                new ContactCommunicationItem()
                {
                    // The email item is added even when contact.Email is null or empty, so the
                    // array always holds at least this item and it is always first.
                    Type = new CommunicationTypeReference { Name = ConnectWiseApiCompanyCommunicationTypeEnum.Email.ToString() },
                    CommunicationType = ContactCommunicationItemCommunicationType.Email,
                    Value = contact.Email
                }
            };

            // Add communication item for mobile if not empty or if empty communication items are allowed
            if (addCommunicationItemsWithEmptyValues || !String.IsNullOrWhiteSpace(contact.MobileNumber))
            {
                // With the flag false, a MobileNumber of "   " is skipped; with the flag true, the
                // item is added holding "   " or null as given.
                communicationItems.Add(new ContactCommunicationItem()
                {
                    Type = new CommunicationTypeReference { Name = ConnectWiseApiCompanyCommunicationTypeEnum.Mobile.ToString() },
                    CommunicationType = ContactCommunicationItemCommunicationType.Phone,
                    Value = contact.MobileNumber
                });
            }

            // Add communication item for direct phone if not empty or if empty communication items are allowed
            if (addCommunicationItemsWithEmptyValues || !String.IsNullOrWhiteSpace(contact.DirectPhone))
            {
                // Added after the mobile item, so the order is email, mobile, direct. A
                // whitespace-only DirectPhoneExtenstion is sent as null rather than as blanks.
                communicationItems.Add(new ContactCommunicationItem()
                {
                    Type = new CommunicationTypeReference { Name = ConnectWiseApiCompanyCommunicationTypeEnum.Direct.ToString() },
                    CommunicationType = ContactCommunicationItemCommunicationType.Phone,
                    Value = contact.DirectPhone,
                    Extension = !String.IsNullOrWhiteSpace(contact.DirectPhoneExtenstion) ? contact.DirectPhoneExtenstion : null
                });
            }

            // The list is turned into an array because the proxy property takes an array.
            conncetWiseCompanyContact.CommunicationItems = communicationItems.ToArray();

            // Add custom fields
            // ========================================
            if (contact.CustomFields != null && contact.CustomFields.Any())
            {
                // Each custom field is copied as an Id and Value pair. When the model has none,
                // CustomFields stays unset on the proxy.
                conncetWiseCompanyContact.CustomFields = contact.CustomFields
                    .Select(x => new CustomFieldValue()
                    {
                        Id = x.Id,
                        Value = x.Value
                    })
                    .ToArray();
            }

            // The returned object is newly built and is not sent anywhere by this method.
            return conncetWiseCompanyContact;
        }

        /// <summary>
        /// Changes the given contact in place, replacing each null social media URL with an empty
        /// string; non-null values are left as they are.
        /// </summary>
        static void FixSocialMediasLinksForConnectWiseCompanyContact(Contact contact)
        {
            contact.LinkedInUrl = FixSocialMediaLink(contact.LinkedInUrl);
            contact.TwitterUrl = FixSocialMediaLink(contact.TwitterUrl);
            contact.FacebookUrl = FixSocialMediaLink(contact.FacebookUrl);
        }

        /// <summary>
        /// Null becomes String.Empty; any other value, including whitespace, is returned unchanged.
        /// </summary>
        static string FixSocialMediaLink(string socialMediaLink)
        {
            return socialMediaLink ?? String.Empty;
        }

        #endregion

        #region Contact Management Methods


        /// <summary>
        /// Gets all company contacts departments.
        /// </summary>
        /// <returns>The contacts departments.</returns>
        public List<ConnectWiseApiCompanyContactsDepartment> GetCompanyContactsDepartments()
        {
            // The five empty strings and the null fill the proxy's optional request arguments, and
            // only page and pageSize change between calls. Each page call blocks with
            // GetAwaiter().GetResult(), so a failed request throws its own exception rather than
            // an AggregateException.
            return RequestHelper.GetAllPages((page, pageSize) => _connectwiseApi.GetCompanyContactsDepartmentsAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult())
                .Select(x => ConvertCompanyContactsDepartment(x))
                .ToList();
        }

        /// <summary>
        /// Converts a full department record. Null input gives null, so the list from
        /// GetCompanyContactsDepartments can hold null entries if the proxy returned any.
        /// </summary>
        static ConnectWiseApiCompanyContactsDepartment ConvertCompanyContactsDepartment(ConnectWiseProxy.GeneratedProxy.ContactDepartment contactDepartment)
        {
            // Guards against null items in the proxy results.
            if (contactDepartment  == null)
            {
                return null;
            }

            return new ConnectWiseApiCompanyContactsDepartment()
            {
                Id = contactDepartment.Id,
                Name = contactDepartment.Name
            };            
        }

        /// <summary>
        /// Converts a department reference. The reference Id is nullable, so a reference without an
        /// Id gives null rather than a department with Id 0.
        /// </summary>
        static ConnectWiseApiCompanyContactsDepartment ConvertCompanyContactsDepartment(ConnectWiseProxy.GeneratedProxy.ContactDepartmentReference contactDepartment)
        {
            // Both checks are needed before Id.Value is read, which would throw on a null Id.
            if (contactDepartment == null || contactDepartment.Id == null)
            {
                return null;
            }

            return new ConnectWiseApiCompanyContactsDepartment()
            {
                Id = contactDepartment.Id.Value,
                Name = contactDepartment.Name
            };
        }

        /// <summary>
        /// Gets all company contacts types.
        /// </summary>
        /// <returns>The company contacts types.</returns>
        public List<ConnectWiseApiCompanyContactsType> GetCompanyContactsTypes()
        {
            // Pages through contact types in the same way as departments, blocking on each page
            // request.
            return RequestHelper.GetAllPages((page, pageSize) => _connectwiseApi.GetCompanyContactsTypesAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult())
                .Select(x => ConvertCompanyContactsType(x))
                .ToList();
        }

        /// <summary>
        /// The full type record has no Name here; Description fills the local Name instead.
        /// </summary>
        static ConnectWiseApiCompanyContactsType ConvertCompanyContactsType(ConnectWiseProxy.GeneratedProxy.ContactType contactType)
        {
            if (contactType == null)
            {
                return null;
            }

            return new ConnectWiseApiCompanyContactsType()
            {
                Id = contactType.Id,
                Name = contactType.Description
            };
        }

        /// <summary>
        /// A reference has Name, unlike the full record, so Name is copied directly; a missing Id
        /// gives null.
        /// </summary>
        static ConnectWiseApiCompanyContactsType ConvertCompanyContactsType(ConnectWiseProxy.GeneratedProxy.ContactTypeReference contactType)
        {
            if (contactType == null || contactType.Id == null)
            {
                return null;
            }

            return new ConnectWiseApiCompanyContactsType()
            {
                Id = contactType.Id.Value,
                Name = contactType.Name
            };
        }

        /// <summary>
        /// Gets all sites for company by company identifier.
        /// </summary>
        /// <returns>The company sites.</returns>
        /// <param name="companyId">Company identifier.</param>
        public IEnumerable<ConnectWiseApiCompanySite> GetCompanySites(int companyId)
        {
            // Unlike the other list reads, each page request runs through Task.Run and .Result, so
            // a failure reaches the caller wrapped in an AggregateException. The results are
            // materialised with ToList, so the returned sequence is not re-queried when
            // enumerated.
            return RequestHelper.GetAllPages((page, pageSize) => Task.Run(async () => await _connectwiseApi.GetCompanyCompaniesByParentIdSitesAsync(companyId, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId)).Result)
                .Select(ConvertCompanySite)
                .ToList();
        }

        /// <summary>
        /// Gets a single company site.
        /// </summary>
        /// <returns>The company site or null if not found.</returns>
        /// <param name="companyId">Company identifier.</param>
        /// <param name="siteName">The name of the site.</param>
        public ConnectWiseApiCompanySite GetCompanySiteByName(int companyId, string siteName)
        {
            // Builds a ConnectWise conditions filter that quotes the site name; for the name Main
            // it yields name="Main". The name is inserted as given.
            string conditions = String.Format(@"name=""{0}""", siteName);

            // Page and pageSize are null, so this is a single request with no paging loop.
            var sites = (_connectwiseApi.GetCompanyCompaniesByParentIdSitesAsync(companyId, conditions, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId).
                GetAwaiter().GetResult());

            // When several sites match, only the first one returned is converted; no match or a
            // null response gives null.
            return sites != null && sites.Any()
                ? ConvertCompanySite(sites.First()) : null;
        }

        /// <summary>
        /// Creates the company site.
        /// </summary>
        /// <returns>The identifier of the new created company site.</returns>
        /// <param name="site">Site to create.</param>
        public int CreateCompanySite(ConnectWiseApiCompanySite site)
        {
            // Builds the proxy site from the local model, including the company reference and the
            // country and state Ids.
            var siteBuilded = BuildConnectWiseCompanySite(site);

            // The company Id picks the parent in the request path as well as the Company reference
            // inside the body.
            var createdSite = _connectwiseApi.PostCompanyCompaniesByParentIdSitesAsync(site.CompanyId, _clientId, siteBuilded).
                GetAwaiter().GetResult();

            // Only the new Id is returned; other fields set by the server on the created site are
            // dropped.
            return createdSite.Id;
        }

        /// <summary>
        /// Updates the company site.
        /// </summary>
        /// <param name="site">Site to update.</param>
        public void UpdateCompanySite(ConnectWiseApiCompanySite site)
        {
            // Built only to supply field values; this object is not sent itself.
            var siteBuilded = BuildConnectWiseCompanySite(site);

            // Fetches the stored site so that fields not copied below keep their server values
            // when it is sent back.
            var existentSite = _connectwiseApi.GetCompanyCompaniesByParentIdSitesByIdAsync(site.Id, site.CompanyId, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId).
                GetAwaiter().GetResult();

            // Set the values from the current site, the conext one
            existentSite.Name = siteBuilded.Name;
            // Each assignment overwrites the stored value, so a null in the local model clears the
            // field on the server.
            existentSite.AddressLine1 = siteBuilded.AddressLine1;
            existentSite.AddressLine2 = siteBuilded.AddressLine2;
            existentSite.City = siteBuilded.City;
            existentSite.PhoneNumber = siteBuilded.PhoneNumber;
            existentSite.FaxNumber = siteBuilded.FaxNumber;
            existentSite.Zip = siteBuilded.Zip;            
            // Country and StateReference are null on siteBuilded when the local site has none, so
            // such an update clears the stored country or state.
            existentSite.Country = siteBuilded.Country;
            existentSite.InactiveFlag = siteBuilded.InactiveFlag;
            existentSite.StateReference = siteBuilded.StateReference;
            

            // Sends the changed stored object back, addressed by the fetched site's Id and the
            // local CompanyId.
            _connectwiseApi.PutCompanyCompaniesByParentIdSitesByIdAsync(existentSite.Id, site.CompanyId, _clientId, existentSite).
                GetAwaiter().GetResult();
        }

        /// <summary>
        /// Changes only the inactive flag with a read, change and write, leaving every other stored
        /// field as it was.
        /// </summary>
        public void UpdateCompanySiteInactiveFlag(int companyId, int siteId, bool inactive)
        {
            // Note the argument order: the site Id comes before the company Id in both the get and
            // the put calls.
            var existentSite = _connectwiseApi.GetCompanyCompaniesByParentIdSitesByIdAsync( siteId, companyId, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, null, null, null, _clientId).
                GetAwaiter().GetResult();

            // Set the values from the current site, the conext one
            existentSite.InactiveFlag = inactive;

            // Sends the full stored site back with only InactiveFlag changed.
            _connectwiseApi.PutCompanyCompaniesByParentIdSitesByIdAsync(siteId, companyId, _clientId, existentSite).
                GetAwaiter().GetResult();
        }

        /// <summary>
        /// Converts a ConnectWiseProxy.GeneratedProxy.CompanySite instance to a TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanySite instance.
        /// </summary>
        /// <returns>The converted TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanySite instance.</returns>
        /// <param name="companySite">ConnectWiseProxy.GeneratedProxy.CompanySite instance to convert.</param>
        static ConnectWiseApiCompanySite ConvertCompanySite(ConnectWiseProxy.GeneratedProxy.CompanySite companySite)
        {
            // Null input gives null, which ConvertCompanySite passes on into the lists from
            // GetCompanySites.
            if (companySite == null)
            {
                return null;
            }

            // A null InactiveFlag becomes false. Country and State go through the reference
            // overloads, so either is null when the reference is missing or has no Id.
            return new ConnectWiseApiCompanySite()
            {
                Id = companySite.Id,
                Name = companySite.Name,
                AddressLine1 = companySite.AddressLine1,
                AddressLine2 = companySite.AddressLine2,
                City = companySite.City,                
                FaxNumber = companySite.FaxNumber,
                PhoneNumber = companySite.PhoneNumber,
                Zip = companySite.Zip,
                Inactive = companySite.InactiveFlag.GetValueOrDefault(),
                Country = ConvertCompanyCountry(companySite.Country),
                State = ConvertCompanyState(companySite.StateReference),
                LastUpdated = GetLastUpdatedFromInfo(companySite._info)
            };
        }

        /// <summary>
        /// Converts a local TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanySite instance to a ConnectWiseProxy.GeneratedProxy.CompanySite instance.
        /// </summary>
        /// <returns>The ConnectWiseProxy.GeneratedProxy.CompanySite instance.</returns>
        /// <param name="site">ConnectWiseApiCompanySite instance to convert.</param>
        static CompanySite BuildConnectWiseCompanySite(ConnectWiseApiCompanySite site)
        {
            // Company is referenced by Id, not by Identifier as in BuildConnectWiseCompanyContact.
            var companySite = new CompanySite()
            {
                Company = new CompanyReference() { Id = site.CompanyId },
                Name = site.Name,
                AddressLine1 = site.AddressLine1,
                AddressLine2 = site.AddressLine2,
                City = site.City,
                PhoneNumber = site.PhoneNumber,
                FaxNumber = site.FaxNumber,
                Zip = site.Zip,
                InactiveFlag = site.Inactive

            };

            // Only the country Id is sent; the name and code on the local model are not copied.
            if (site.Country != null)
            {
                companySite.Country = new CountryReference() { Id = site.Country.Id};
            }

            // Only the state Id is sent, into StateReference, the same property UpdateCompanySite
            // copies.
            if (site.State != null)
            {
                companySite.StateReference = new StateReference() { Id = site.State.Id };
            }

            // Country and StateReference stay null when the local site has none.
            return companySite;
        }

        #endregion

        #region Country Management Methods

        /// <summary>
        /// Gets all countries.
        /// </summary>
        /// <returns>List of countries.</returns>
        public List<ConnectWiseApiCompanyCountry> GetCompanyCountries()
        {
            // Pages through all countries; null items in a page come back as null entries.
            return RequestHelper.GetAllPages((page, pageSize) => _connectwiseApi.GetCompanyCountriesAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult())
                .Select(x => ConvertCompanyCountry(x))
                .ToList();
        }

        /// <summary>
        /// Converts a ConnectWiseProxy.GeneratedProxy.Country instance to a TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyCountry instance.
        /// </summary>
        /// <returns>The converted TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyCountry instance.</returns>
        /// <param name="country">ConnectWiseProxy.GeneratedProxy.Country instance to convert.</param>
        static ConnectWiseApiCompanyCountry ConvertCompanyCountry(ConnectWiseProxy.GeneratedProxy.Country country)
        {
            // A full country record carries its CountryCode directly.
            if (country == null)
            {
                return null;
            }

            // Id is not nullable on the full record, so no Id check is needed, unlike the
            // reference overload.
            return new ConnectWiseApiCompanyCountry()
            {
                Id = country.Id,
                Name = country.Name,
                CountryCode = country.CountryCode
            };
        }

        /// <summary>
        /// Converts a ConnectWiseProxy.GeneratedProxy.CountryReference instance to a TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyCountry instance.
        /// </summary>
        /// <returns>The converted TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyCountry instance.</returns>
        /// <param name="country">ConnectWiseProxy.GeneratedProxy.CountryReference instance to convert.</param>
        static ConnectWiseApiCompanyCountry ConvertCompanyCountry(ConnectWiseProxy.GeneratedProxy.CountryReference country)
        {
            // A reference without an Id gives null.
            if (country == null || country.Id == null)
            {
                return null;
            }

            // On a reference the code lives in Identifier, which is mapped to the local
            // CountryCode so both overloads fill the same field.
            return new ConnectWiseApiCompanyCountry()
            {
                Id = country.Id.Value,
                CountryCode = country.Identifier,
                Name = country.Name
            };
        }

        #endregion

        #region State Management Methods

        /// <summary>
        /// Gets all states.
        /// </summary>
        /// <returns>List of states.</returns>
        public List<ConnectWiseApiCompanyState> GetCompanyStates()
        {
            // Pages through all states in the same way as countries.
            return RequestHelper.GetAllPages((page, pageSize) => _connectwiseApi.GetCompanyStatesAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult())
                .Select(x => ConvertCompanyState(x))
                .ToList();
        }

        /// <summary>
        /// Converts a ConnectWiseProxy.GeneratedProxy.State instance to a TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyState instance.
        /// </summary>
        /// <returns>The converted TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyState instance.</returns>
        /// <param name="state">ConnectWiseProxy.GeneratedProxy.State instance to convert.</param>
        static ConnectWiseApiCompanyState ConvertCompanyState(ConnectWiseProxy.GeneratedProxy.State state)
        {
            // Null input gives null.
            if (state == null)
            {
                return null;
            }

            // The country is converted too, so states from GetCompanyStates carry their country
            // when the proxy sets one.
            return new ConnectWiseApiCompanyState()
            {
                Id = state.Id,
                Identifier = state.Identifier,
                Name = state.Name,
                Country = ConvertCompanyCountry(state.Country)
            };
        }

        /// <summary>
        /// Converts a ConnectWiseProxy.GeneratedProxy.StateReference instance to a TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyState instance.
        /// </summary>
        /// <returns>The converted TalleRex.EnterpriseServer.Base.ConnectWise.Api.ConnectWiseApiCompanyState instance.</returns>
        /// <param name="state">ConnectWiseProxy.GeneratedProxy.StateReference instance to convert.</param>
        static ConnectWiseApiCompanyState ConvertCompanyState(ConnectWiseProxy.GeneratedProxy.StateReference state)
        {
            // Both checks are needed before Id.Value is read.
            if (state == null || state.Id == null)
            {
                return null;
            }

            // A state built from a reference has no Country, unlike one built from a full State
            // record.
            return new ConnectWiseApiCompanyState()
            {
                Id = state.Id.Value,
                Identifier = state.Identifier,
                Name = state.Name
            };
        }

        #endregion

        #region Company Portal Security Levels Management

        /// <summary>
        /// Gets all company portal security levels.
        /// </summary>
        /// <returns>List of company portal security levels.</returns>
        public List<ConnectWiseApiCompanyPortalSecurityLevel> GetCompanyPortalSecurityLevels()
        {
            // Pages through all portal security levels; each page request blocks on the proxy
            // call.
            return RequestHelper.GetAllPages((page, pageSize) => _connectwiseApi.GetCompanyPortalSecurityLevelsAsync(String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, page, pageSize, null, _clientId).GetAwaiter().GetResult())
                .Select(x => CompanyPortalSecurityLevel(x))
                .ToList();
        }

        /// <summary>
        /// Copies Id, Caption and CaptionIdentifier; null input gives null.
        /// </summary>
        static ConnectWiseApiCompanyPortalSecurityLevel CompanyPortalSecurityLevel(PortalSecurityLevel portalSecurityLevel)
        {
            // Guards against null items in the proxy results.
            if (portalSecurityLevel == null)
            {
                return null;
            }

            // Only these three fields are carried into the local model.
            return new ConnectWiseApiCompanyPortalSecurityLevel()
            {
                Id = portalSecurityLevel.Id,
                Caption = portalSecurityLevel.Caption,                
                CaptionIdentifier = portalSecurityLevel.CaptionIdentifier
            };
        }

        #endregion
    }
}
