/*
 * Wraps the Azure AD Graph client library, plus a few raw HTTP calls, to read and write directory
 * objects for one tenant: service principals, users, groups, licenses, SKUs, contracts, devices,
 * domain DNS records and security policies. The constructor builds an ActiveDirectoryClient that
 * asks the inherited authenticator for a token through a delegate, and an HttpClient whose bearer
 * header is set once from a token taken at construction. Every public method is synchronous: async
 * library calls run inside Task.Run and are blocked on with Result or Wait, so library errors
 * reach callers wrapped in AggregateException unless a method rewraps them. User updates share one
 * shape: find the remote user (by object id, then immutable id, then UPN), change properties on
 * the returned object, then call UpdateAsync to send the changes. Paged reads either collect every
 * page into a list up front or yield one page at a time as the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.AccountManagement;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SecurityCenter;
using TalleRex.Providers.o365.Api.Authenticators;
using TalleRex.Providers.o365.Api.Entities.GraphApi;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Newtonsoft.Json;
using AssignedLicense = Microsoft.Azure.ActiveDirectory.GraphClient.AssignedLicense;
using User = Microsoft.Azure.ActiveDirectory.GraphClient.User;
using System.Net.Http;
using System.Net.Http.Headers;
using TalleRex.Providers.o365.Api.Interfaces;
using Newtonsoft.Json.Linq;

namespace TalleRex.Providers.o365.Api
{
    /// <summary>
    /// https://github.com/microsoft/azure-docs/blob/master/articles/active-directory/develop/GraphAPIResources.md
    /// </summary>
    public class GraphApiClient : AzureAuthenticator, IGraphApiClient
    {
        /// <summary>
        /// Tenant object id. It is the path segment appended to the directory client's service
        /// root, and GetTenantDetails uses it as the filter key.
        /// </summary>
        private readonly string _tenantId;
        /// <summary>
        /// Library client bound to this tenant. All typed queries, creates, updates and deletes in
        /// this class go through it or its Context.
        /// </summary>
        private readonly ActiveDirectoryClient _activeDirectoryClient;
        /// <summary>
        /// Domain path segment for the raw Graph URLs in RemoveUserManager,
        /// GetCompanyAdministrators and GetDomainDnsRecord. It is optional in the constructor;
        /// string interpolation of a null value gives an empty segment in those URLs.
        /// </summary>
        private readonly string _domain;
        /// <summary>
        /// HttpClient with BaseAddress set to resourceUrl and a fixed Authorization header.
        /// GetDomainDnsRecord, GetByIdAndName and Update send relative paths through it.
        /// </summary>
        private readonly HttpClient _authHttpClient;
        /// <summary>
        /// Template id that GetCompanyAdministrators looks for as plain text in each user's
        /// memberOf response to decide which users to report.
        /// </summary>
        private const string roleCATemplateId = "62e90394-69f5-4237-9190-012177145e10";

        /// <summary>
        /// The base constructor runs first, so the authenticator already holds authString,
        /// clientId, clientSecret, resourceUrl and accountId when GetAuthenticationToken is called
        /// at the end. The token fetched there is written into _authHttpClient's default headers,
        /// and the shown code never replaces it.
        /// </summary>
        public GraphApiClient(string tenantId, string authString, string clientId, string clientSecret, string resourceUrl, string accountId, string domain = null)
            : base(authString, clientId, clientSecret, resourceUrl, accountId)
        {
            _tenantId = tenantId;
            // Must run after _tenantId is available. The delegate passed inside is what later
            // supplies tokens to every library call.
            _activeDirectoryClient = GetActiveDirectoryClient(tenantId, resourceUrl);
            _domain = domain;
            _authHttpClient = GetAuthHttpClient(resourceUrl, GetAuthenticationToken());
        }

        private ActiveDirectoryClient GetActiveDirectoryClient(string tenantId, string resourceUrl)
        {
            return new ActiveDirectoryClient(new Uri(new Uri(resourceUrl), tenantId),
                                             () => GetAuthenticationTokenAsync());
        }

        /// <summary>
        /// Finds a service principal by AppId with a case-insensitive comparison. Only the first
        /// result page is read, and the method returns null when that page is empty.
        /// </summary>
        public IServicePrincipal GetServicePrincipal(string appId)
        {
            var task = Task.Run(async () => await _activeDirectoryClient
                .ServicePrincipals.Where(principal => principal.AppId.Equals(appId, StringComparison.OrdinalIgnoreCase))
                .ExecuteAsync());

            // Result blocks until the query completes. A failed request surfaces here as an
            // AggregateException, because this method does not rewrap it.
            return task.Result.CurrentPage.FirstOrDefault();
        }

        /// <summary>
        /// Works the same way as GetServicePrincipal, but matches DisplayName case-insensitively.
        /// If several principals share a name, the first one on the page is returned.
        /// </summary>
        public IServicePrincipal GetServicePrincipalByName(string appName)
        {
            var task = Task.Run(async () => await _activeDirectoryClient
                .ServicePrincipals.Where(principal => principal.DisplayName.Equals(appName, StringComparison.OrdinalIgnoreCase))
                .ExecuteAsync());

            return task.Result.CurrentPage.FirstOrDefault();
        }

        public void NewServicePrincipal(string appId)
        {
            // The false argument is the library's deferral flag, so the create is sent immediately
            // instead of waiting for a later SaveChanges. Wait rethrows any failure as an
            // AggregateException.
            Task.Run(async () => await _activeDirectoryClient.ServicePrincipals.AddServicePrincipalAsync(new ServicePrincipal() { AppId = appId }, false)).Wait();
        }

        /// <summary>
        /// Reads this tenant's detail object. Any failure, including an AggregateException from
        /// Result, is rewrapped with the tenant id in the message.
        /// </summary>
        public ITenantDetail GetTenantDetails()
        {
            try
            {
                var task = Task.Run(async () => await _activeDirectoryClient
                    .TenantDetails.Where(tenantDetail => tenantDetail.ObjectId.Equals(_tenantId))
                    .ExecuteAsync());

                // Returns null, rather than throwing, when no tenant detail matches _tenantId.
                return task.Result.CurrentPage.FirstOrDefault();
            }
            catch (Exception exception)
            {
                throw new Exception(String.Format("Error getting tenant with Id ='{0}'", _tenantId), exception);
            }
        }

        /// <summary>
        /// Creates a cloud user from an on-premises UserPrincipal. It copies the display name, UPN
        /// and each non-empty AD attribute, sends the create, then reloads the user by UPN so it
        /// can link a manager. The returned object is the locally built User, not the reloaded one.
        /// </summary>
        public IUser CreateUser(UserPrincipal user, bool syncImmutableId, string managerPrincipalName, string managerAzureObjectId, bool passwordNeverExpired = false)
        {
            var newUser = new User();

            newUser.DisplayName = user.DisplayName;

            newUser.UserPrincipalName = user.UserPrincipalName;

            newUser.AccountEnabled = true;

            // GeneratePassword(12, 3) gives a random 12-character password with at least 3
            // non-alphanumeric characters. It is not returned or logged here, and the user is not
            // forced to change it at first sign-in.
            newUser.PasswordProfile = new PasswordProfile()
            {
                Password = System.Web.Security.Membership.GeneratePassword(12, 3),
                ForceChangePasswordNextLogin = false
            };

            if (passwordNeverExpired)
            {
                // Sets the policy string that turns password expiry off. When passwordNeverExpired
                // is false, PasswordPolicies stays unset.
                newUser.PasswordPolicies = "DisablePasswordExpiration";
            }

            // Each AD attribute below is copied only when it is non-empty, so a missing attribute
            // leaves the Graph property unset instead of sending an empty string.
            var firstName = user.GetProperty("givenName");
            if (!String.IsNullOrEmpty(firstName))
            {
                newUser.GivenName = firstName;
            }

            var lastName = user.GetProperty("sn");
            if (!String.IsNullOrEmpty(lastName))
            {
                newUser.Surname = lastName;
            }

            var country = user.GetProperty("c");
            if (!String.IsNullOrEmpty(country))
            {
                // The AD "c" value feeds both UsageLocation and Country, so both properties are
                // set or neither is.
                newUser.UsageLocation = country; 

                newUser.Country = country;
            }

            var postalCode = user.GetProperty("postalCode");
            if (!String.IsNullOrEmpty(postalCode))
            {
                newUser.PostalCode = postalCode;
            }

            var state = user.GetProperty("st");
            if (!String.IsNullOrEmpty(state))
            {
                newUser.State = state;
            }

            //Set Address from AD - Town/City
            var city = user.GetProperty("l");
            if (!String.IsNullOrEmpty(city))
            {
                newUser.City = city;
            }

            //Set Address from AD - Street
            var streetAddress = user.GetProperty("streetAddress");
            if (!String.IsNullOrEmpty(streetAddress))
            {
                newUser.StreetAddress = streetAddress;
            }

            //Set Job Title from AD
            var jobTitle = user.GetProperty("title");
            if (!String.IsNullOrEmpty(jobTitle))
            {
                newUser.JobTitle = jobTitle;
            }

            //Set Department from AD
            var department = user.GetProperty("department");
            if (!String.IsNullOrEmpty(department))
            {
                newUser.Department = department;
            }

            //Set Office from AD
            var office = user.GetProperty("physicalDeliveryOfficeName");
            if (!String.IsNullOrEmpty(office))
            {
                newUser.PhysicalDeliveryOfficeName = office;
            }

            //Set Business Phone from AD
            var telephoneNumber = user.GetProperty("telephoneNumber");
            if (!String.IsNullOrEmpty(telephoneNumber))
            {
                newUser.TelephoneNumber = telephoneNumber;
            }

            //Set Mobile Phone from AD
            var mobilePhone = user.GetProperty("mobile");
            if (!String.IsNullOrEmpty(mobilePhone))
            {
                newUser.Mobile = mobilePhone;
            }

            //Set Fax from AD
            var fax = user.GetProperty("facsimileTelephoneNumber");
            if (!String.IsNullOrEmpty(fax))
            {
                newUser.FacsimileTelephoneNumber = fax;
            }

            // The immutable id links the cloud user to the AD object. It is set only when the
            // caller asks for sync.
            if (syncImmutableId)
            {
                // Derived from the AD object's Guid. When Guid is null, a fresh random Guid is
                // used instead, so that user's id matches no on-premises object.
                newUser.ImmutableId = GetImmutableId(user.Guid ?? Guid.NewGuid());
            }

            // MailNickname is the part of the UPN before the first '@'. For example, "user@domain"
            // gives "user". A UPN without '@' is used whole.
            newUser.MailNickname = user.UserPrincipalName.Split('@').First();

            // The create has to finish before the manager step, because the manager is set on the
            // reloaded user object, which only exists once the server has created the user.
            Task.Run(async () => await _activeDirectoryClient.Users.AddUserAsync(newUser, false)).Wait();

            // GetUser returns null when the new user is not found by UPN. In that case the manager
            // step is skipped without an error.
            var graphUser = GetUser(user.UserPrincipalName);

            //Set User's Manager
            if (graphUser != null)
            {
                // The manager is touched only when at least one of its identifiers is supplied.
                // Otherwise no second update is sent.
                if (!String.IsNullOrEmpty(managerPrincipalName) || !String.IsNullOrEmpty(managerAzureObjectId))
                {
                    // GetUserByObjectId tries the object id first and then the UPN. If neither
                    // resolves, Manager is set to null before the update.
                    graphUser.Manager = GetUserByObjectId(managerAzureObjectId, managerPrincipalName);
                    Task.Run(async () => await graphUser.UpdateAsync()).Wait();
                }
            }

            return newUser;
        }

        /// <summary>
        /// Creates a cloud-only user from a UPN and a country. The local part of the UPN becomes
        /// DisplayName, MailNickname and GivenName; for example, "user@domain" gives "user" for all
        /// three.
        /// </summary>
        public IUser CreateUserInAAD(string userPrincipalName, string country, bool passwordNeverExpired = false)
        {
            // Split always returns at least one element, so First() below never throws. For a UPN
            // that starts with '@', the first element is the empty string.
            var upnParts = userPrincipalName.Split('@');

            var newUser = new User()
            {
                DisplayName = upnParts.First(),
                MailNickname = upnParts.First(),

                UserPrincipalName = userPrincipalName,

                AccountEnabled = true,

                PasswordProfile = new PasswordProfile()
                {
                    Password = System.Web.Security.Membership.GeneratePassword(12, 3),
                    ForceChangePasswordNextLogin = false
                }
            };

            if (passwordNeverExpired)
            {
                newUser.PasswordPolicies = "DisablePasswordExpiration";
            }

            // First() is the same local part as DisplayName. It is empty only for a UPN beginning
            // with '@', and in that case GivenName stays unset.
            var firstName = upnParts.First();
            if (!String.IsNullOrEmpty(firstName))
            {
                newUser.GivenName = firstName;
            }

            // An empty country leaves both UsageLocation and Country unset, so the created user
            // has no usage location.
            if (!String.IsNullOrEmpty(country))
            {
                newUser.UsageLocation = country;
                newUser.Country = country;
            }
            
            // Sent immediately, because the deferral flag is false. The locally built object is
            // returned without reloading it.
            Task.Run(async () => await _activeDirectoryClient.Users.AddUserAsync(newUser, false)).Wait();
            
            return newUser;
        }

        /// <summary>
        /// Writes the immutable id derived from objectId onto the user found by UPN. The method
        /// returns quietly when the user is missing or already holds that exact value, which saves
        /// an update call.
        /// </summary>
        public void SetImmutableId(string userPrincipalName, Guid objectId)
        {
            var user = GetUser(userPrincipalName);
            if (user == null)
            {
                return;
            }

            // GetImmutableId is deterministic, so the string comparison below reliably detects
            // "already set".
            string immutableId = GetImmutableId(objectId);

            if (user.ImmutableId == immutableId)
            {
                return;
            }

            user.ImmutableId = immutableId;

            Task.Run(async () => await user.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Syncs only UsageLocation from the AD "c" attribute. Country is not touched here.
        /// </summary>
        public void SyncAttributes(UserPrincipal user)
        {
            var graphUser = GetUser(user.UserPrincipalName);
            if (graphUser == null)
            {
                return;
            }

            //Set User's Location
            var country = user.GetProperty("c");
            if (!String.IsNullOrEmpty(country))
            {
                graphUser.UsageLocation = country;
            }

            // The update is sent even when country was empty and nothing changed on the object.
            Task.Run(async () => await graphUser.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Pushes AD values onto the remote user found by object id, falling back to UPN. An AD
        /// attribute overwrites the remote one only when the AD value is non-empty, so empty AD
        /// values never clear remote data. DisplayName is always copied, even when it is null.
        /// </summary>
        public void UpdateAttributesToNotEmpty(UserPrincipal user, string objectId, string managerPrincipalName, string managerObjectId, bool syncImmutableId)
        {
            var graphUser = GetUserByObjectId(objectId, user.UserPrincipalName);
            if (graphUser == null)
            {
                return;
            }

            //Set User's Display Name using the user's Commonname from AD
            graphUser.DisplayName = user.DisplayName;            

            //Set User's Manager
            if (String.IsNullOrEmpty(managerPrincipalName) && String.IsNullOrEmpty(managerObjectId))
            {
                // With no manager identifiers, the manager link is removed by a separate raw HTTP
                // DELETE that is sent before, and independently of, the UpdateAsync at the end.
                RemoveUserManager(objectId);
            }
            else
            {
                // The manager is looked up by object id, then by UPN. If neither matches, Manager
                // becomes null on the object that is sent.
                graphUser.Manager = GetUserByObjectId(managerObjectId, managerPrincipalName);
            }

            //Set Firstname from AD
            var firstName = user.GetProperty("givenName");
            if (!String.IsNullOrEmpty(firstName))
            {
                graphUser.GivenName = firstName;
            }

            //Set Lastname from AD
            var lastName = user.GetProperty("sn");
            if (!String.IsNullOrEmpty(lastName))
            {
                graphUser.Surname = lastName;
            }

            //Set Country from AD
            var country = user.GetProperty("c");
            if (!String.IsNullOrEmpty(country))
            {
                graphUser.UsageLocation = country;

                graphUser.Country = country;
            }

            //Set Postal Code from AD
            var postalCode = user.GetProperty("postalCode");
            if (!String.IsNullOrEmpty(postalCode))
            {
                graphUser.PostalCode = postalCode;
            }

            //Set State/Province from AD
            var state = user.GetProperty("st");
            if (!String.IsNullOrEmpty(state))
            {
                graphUser.State = state;
            }

            //Set Town/City from AD
            var city = user.GetProperty("l");
            if (!String.IsNullOrEmpty(city))
            {
                graphUser.City = city;
            }

            //Set Address from AD - Street
            var streetAddress = user.GetProperty("streetAddress");
            if (!String.IsNullOrEmpty(streetAddress))
            {
                graphUser.StreetAddress = streetAddress;
            }

            //Set Job Title from AD
            var jobTitle = user.GetProperty("title");
            if (!String.IsNullOrEmpty(jobTitle))
            {
                graphUser.JobTitle = jobTitle;
            }

            //Set Department from AD
            var department = user.GetProperty("department");
            if (!String.IsNullOrEmpty(department))
            {
                graphUser.Department = department;
            }

            //Set Office from AD
            var office = user.GetProperty("physicalDeliveryOfficeName");
            if (!String.IsNullOrEmpty(office))
            {
                graphUser.PhysicalDeliveryOfficeName = office;
            }

            //Set Business Phone from AD
            var telephoneNumber = user.GetProperty("telephoneNumber");
            if (!String.IsNullOrEmpty(telephoneNumber))
            {
                graphUser.TelephoneNumber = telephoneNumber;
            }

            //Set Mobile Phone from AD
            var mobilePhone = user.GetProperty("mobile");
            if (!String.IsNullOrEmpty(mobilePhone))
            {
                graphUser.Mobile = mobilePhone;
            }

            //Set Fax from AD
            var fax = user.GetProperty("facsimileTelephoneNumber");
            if (!String.IsNullOrEmpty(fax))
            {
                graphUser.FacsimileTelephoneNumber = fax;
            }

            //Set Enabled condition from AD
            if (user.Enabled != null)
            {
                // Enabled is nullable on UserPrincipal. AccountEnabled is copied only when AD
                // reports a value; otherwise the remote state is kept.
                graphUser.AccountEnabled = user.Enabled;
            }

            // When immutable-id sync is on, this overwrites any existing remote value. A null AD
            // Guid produces a new random id on every call.
            if (syncImmutableId)
            {
                graphUser.ImmutableId = GetImmutableId(user.Guid ?? Guid.NewGuid());
            }
            
            // All changed properties go out in one update. Wait rethrows failures as an
            // AggregateException.
            Task.Run(async () => await graphUser.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Mirrors the portal's OrganizationUser onto the remote user. Unlike
        /// UpdateAttributesToNotEmpty, every attribute is assigned and an empty portal value
        /// becomes null, so the update clears it remotely. adUser is consulted only for the
        /// immutable id.
        /// </summary>
        public void UpdateAttributes(UserPrincipal adUser, OrganizationUser orgUser, string objectId, string managerPrincipalName, string managerObjectId, bool syncImmutableId)
        {
            var graphUser = GetUserByObjectId(objectId, orgUser.UserPrincipalName);
            if (graphUser == null)
            {
                return;
            }

            //Set User's Display Name from portal
            graphUser.DisplayName = orgUser.DisplayName;            

            //Set User's Manager
            if (String.IsNullOrEmpty(managerPrincipalName) && String.IsNullOrEmpty(managerObjectId))
            {
                // Same as in UpdateAttributesToNotEmpty: no manager identifiers means the link is
                // deleted through a raw request before the update.
                RemoveUserManager(objectId);
            }
            else
            {
                graphUser.Manager = GetUserByObjectId(managerObjectId, managerPrincipalName);
            }

            // Each line maps an empty portal string to null. For example, FirstName "" sets
            // GivenName to null, and FirstName "Ann" sets "Ann".
            graphUser.GivenName = !String.IsNullOrEmpty(orgUser.FirstName) ? orgUser.FirstName : null;
            graphUser.Surname = !String.IsNullOrEmpty(orgUser.LastName) ? orgUser.LastName : null;
            // Portal Country fills both UsageLocation and Country, so an empty portal country
            // clears both.
            graphUser.UsageLocation = !String.IsNullOrEmpty(orgUser.Country) ? orgUser.Country : null;
            graphUser.Country = !String.IsNullOrEmpty(orgUser.Country) ? orgUser.Country : null;
            graphUser.PostalCode = !String.IsNullOrEmpty(orgUser.Zip) ? orgUser.Zip : null;
            graphUser.State = !String.IsNullOrEmpty(orgUser.State) ? orgUser.State : null;
            graphUser.City = !String.IsNullOrEmpty(orgUser.City) ? orgUser.City : null;
            graphUser.StreetAddress = !String.IsNullOrEmpty(orgUser.Address) ? orgUser.Address : null;
            graphUser.JobTitle = !String.IsNullOrEmpty(orgUser.JobTitle) ? orgUser.JobTitle : null;
            graphUser.Department = !String.IsNullOrEmpty(orgUser.Department) ? orgUser.Department : null;
            graphUser.PhysicalDeliveryOfficeName = !String.IsNullOrEmpty(orgUser.Office) ? orgUser.Office : null;
            graphUser.TelephoneNumber = !String.IsNullOrEmpty(orgUser.BusinessPhone) ? orgUser.BusinessPhone : null;
            graphUser.Mobile = !String.IsNullOrEmpty(orgUser.MobilePhone) ? orgUser.MobilePhone : null;
            graphUser.FacsimileTelephoneNumber = !String.IsNullOrEmpty(orgUser.Fax) ? orgUser.Fax : null;
            // AccountEnabled is the negation of the portal's Disabled flag and is always written.
            graphUser.AccountEnabled = !orgUser.Disabled;

            if (syncImmutableId && (adUser != null || String.IsNullOrEmpty(graphUser.ImmutableId)))
            {
                // A null adUser gives a random ImmutableId only while none is set yet. A missing
                // Guid gives a random ImmutableId, which replaces any existing one.
                graphUser.ImmutableId = adUser == null ? GetImmutableId(Guid.NewGuid()) : GetImmutableId(adUser.Guid ?? Guid.NewGuid());
            }
            
            // One update carries every change above. Wait rethrows failures as an
            // AggregateException.
            Task.Run(async () => await graphUser.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Fills only those remote attributes that are currently empty, using portal values; remote
        /// values that are already set are kept. Values come from orgUser, and the user is looked
        /// up by azureObjectId, then by orgUser's UPN.
        /// </summary>
        public void UpdateEmptyAttributes(UserPrincipal adUser, OrganizationUser orgUser, string azureObjectId)
        {
            var graphUser = GetUserByObjectId(azureObjectId, orgUser.UserPrincipalName);
            if (graphUser == null)
            {
                return;
            }

            // DisplayName is the one field where an empty portal value is copied as is, not turned
            // into null.
            graphUser.DisplayName = string.IsNullOrEmpty(graphUser.DisplayName) ? orgUser.DisplayName : graphUser.DisplayName;
            // Each line keeps a non-empty remote value and otherwise takes the portal value, with
            // "" mapped to null. For example, remote City "" with portal City "Oslo" becomes
            // "Oslo", while a remote City of "Bergen" stays "Bergen".
            graphUser.GivenName = string.IsNullOrEmpty(graphUser.GivenName) ? (!String.IsNullOrEmpty(orgUser.FirstName) ? orgUser.FirstName : null) : graphUser.GivenName;
            graphUser.Surname = string.IsNullOrEmpty(graphUser.Surname) ? (!String.IsNullOrEmpty(orgUser.LastName) ? orgUser.LastName : null) : graphUser.Surname;
            // UsageLocation and Country are checked separately, so one can be filled from the
            // portal country while the other keeps its own remote value.
            graphUser.UsageLocation = string.IsNullOrEmpty(graphUser.UsageLocation) ? (!String.IsNullOrEmpty(orgUser.Country) ? orgUser.Country : null) : graphUser.UsageLocation;
            graphUser.Country = string.IsNullOrEmpty(graphUser.Country) ? (!String.IsNullOrEmpty(orgUser.Country) ? orgUser.Country : null) : graphUser.Country;
            graphUser.PostalCode = string.IsNullOrEmpty(graphUser.PostalCode) ? (!String.IsNullOrEmpty(orgUser.Zip) ? orgUser.Zip : null) : graphUser.PostalCode;
            graphUser.State = string.IsNullOrEmpty(graphUser.State) ? (!String.IsNullOrEmpty(orgUser.State) ? orgUser.State : null) : graphUser.State;
            graphUser.City = string.IsNullOrEmpty(graphUser.City) ? (!String.IsNullOrEmpty(orgUser.City) ? orgUser.City : null) : graphUser.City;
            graphUser.StreetAddress = string.IsNullOrEmpty(graphUser.StreetAddress) ? (!String.IsNullOrEmpty(orgUser.Address) ? orgUser.Address : null) : graphUser.StreetAddress;
            graphUser.JobTitle = string.IsNullOrEmpty(graphUser.JobTitle) ? (!String.IsNullOrEmpty(orgUser.JobTitle) ? orgUser.JobTitle : null) : graphUser.JobTitle;
            graphUser.Department = string.IsNullOrEmpty(graphUser.Department) ? (!String.IsNullOrEmpty(orgUser.Department) ? orgUser.Department : null) : graphUser.Department;
            graphUser.PhysicalDeliveryOfficeName = string.IsNullOrEmpty(graphUser.PhysicalDeliveryOfficeName) ? (!String.IsNullOrEmpty(orgUser.Office) ? orgUser.Office : null) : graphUser.PhysicalDeliveryOfficeName;
            graphUser.TelephoneNumber = string.IsNullOrEmpty(graphUser.TelephoneNumber) ? (!String.IsNullOrEmpty(orgUser.BusinessPhone) ? orgUser.BusinessPhone : null) : graphUser.TelephoneNumber;
            graphUser.Mobile = string.IsNullOrEmpty(graphUser.Mobile) ? (!String.IsNullOrEmpty(orgUser.MobilePhone) ? orgUser.MobilePhone : null) : graphUser.Mobile;
            graphUser.FacsimileTelephoneNumber = string.IsNullOrEmpty(graphUser.FacsimileTelephoneNumber) ? (!String.IsNullOrEmpty(orgUser.Fax) ? orgUser.Fax : null) : graphUser.FacsimileTelephoneNumber;
            
            // The update is sent even when every remote field was already set and nothing changed.
            Task.Run(async () => await graphUser.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Sets or clears only the mobile number. An empty or null mobilePhone is sent as null,
        /// which clears the remote value.
        /// </summary>
        public void UpdateMobilePhone(string userPrincipalName, string objectId, string mobilePhone)
        {
            var graphUser = GetUserByObjectId(objectId, userPrincipalName);
            if (graphUser == null)
            {
                return;
            }

            graphUser.Mobile = !String.IsNullOrEmpty(mobilePhone) ? mobilePhone : null;

            Task.Run(async () => await graphUser.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Sets or clears only the office name. An empty or null office is sent as null, which
        /// clears the remote value.
        /// </summary>
        public void UpdateOffice(string userPrincipalName, string objectId, string office)
        {
            var graphUser = GetUserByObjectId(objectId, userPrincipalName);
            if (graphUser == null)
            {
                return;
            }

            graphUser.PhysicalDeliveryOfficeName = !String.IsNullOrEmpty(office) ? office : null;

            Task.Run(async () => await graphUser.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Fills empty remote attributes from non-empty AD values and returns a log of
        /// "Name=value;" pairs for each change. With checkOnly true, the changes are made only on
        /// the in-memory object and never sent, so the string describes what a real run would
        /// change. For example, remote GivenName empty and AD givenName "Ann" adds
        /// "GivenName=Ann;".
        /// </summary>
        public string UpdateAttributesRemoteEmptyOnly(UserPrincipal adUser, string objectId, bool checkOnly)
        {
            string syncResult = "";

            var aadUser = GetUserByObjectId(objectId, adUser.UserPrincipalName);
            if (aadUser == null)
            {
                // A user who is not found also yields an empty string, the same result as "nothing
                // to change", so callers cannot tell the two apart from the return value.
                return string.Empty;
            }

            //Set User's Display Name using the user's Commonname from AD
            if (!String.IsNullOrEmpty(adUser.DisplayName) && String.IsNullOrEmpty(aadUser.DisplayName))
            {
                aadUser.DisplayName = adUser.DisplayName;
                syncResult += "DisplayName=" + adUser.DisplayName + ";";
            }

            //Set Firstname from AD
            var firstName = adUser.GetProperty("givenName");
            if (!String.IsNullOrEmpty(firstName) && String.IsNullOrEmpty(aadUser.GivenName))
            {
                aadUser.GivenName = firstName;
                syncResult += "GivenName=" + firstName + ";";
            }

            //Set Lastname from AD
            var lastName = adUser.GetProperty("sn");
            if (!String.IsNullOrEmpty(lastName) && String.IsNullOrEmpty(aadUser.Surname))
            {
                aadUser.Surname = lastName;
                syncResult += "Surname=" + lastName + ";";
            }

            //Set Country from AD
            var country = adUser.GetProperty("c");
            // The one AD country value is tested separately against UsageLocation and Country.
            // With both empty and AD "NO", the log gets "UsageLocation=NO;Country=NO;".
            if (!String.IsNullOrEmpty(country) && String.IsNullOrEmpty(aadUser.UsageLocation))
            {
                aadUser.UsageLocation = country;
                syncResult += "UsageLocation=" + country + ";";
            }

            if (!String.IsNullOrEmpty(country) && String.IsNullOrEmpty(aadUser.Country))
            {
                aadUser.Country = country;
                syncResult += "Country=" + country + ";";
            }

            //Set Postal Code from AD
            var postalCode = adUser.GetProperty("postalCode");
            if (!String.IsNullOrEmpty(postalCode) && String.IsNullOrEmpty(aadUser.PostalCode))
            {
                aadUser.PostalCode = postalCode;
                syncResult += "PostalCode=" + postalCode + ";";
            }

            //Set State/Province from AD
            var state = adUser.GetProperty("st");
            if (!String.IsNullOrEmpty(state) && String.IsNullOrEmpty(aadUser.State))
            {
                aadUser.State = state;
                syncResult += "State=" + state + ";";
            }

            //Set Town/City from AD
            var city = adUser.GetProperty("l");
            if (!String.IsNullOrEmpty(city) && String.IsNullOrEmpty(aadUser.City))
            {
                aadUser.City = city;
                syncResult += "City=" + city + ";";
            }

            //Set Address from AD - Street
            var streetAddress = adUser.GetProperty("streetAddress");
            if (!String.IsNullOrEmpty(streetAddress) && String.IsNullOrEmpty(aadUser.StreetAddress))
            {
                aadUser.StreetAddress = streetAddress;
                syncResult += "StreetAddress=" + streetAddress + ";";
            }

            //Set Job Title from AD
            var jobTitle = adUser.GetProperty("title");
            if (!String.IsNullOrEmpty(jobTitle) && String.IsNullOrEmpty(aadUser.JobTitle))
            {
                aadUser.JobTitle = jobTitle;
                syncResult += "JobTitle=" + jobTitle + ";";
            }

            //Set Department from AD
            var department = adUser.GetProperty("department");
            if (!String.IsNullOrEmpty(department) && String.IsNullOrEmpty(aadUser.Department))
            {
                aadUser.Department = department;
                syncResult += "Department=" + department + ";";
            }

            //Set Office from AD
            var office = adUser.GetProperty("physicalDeliveryOfficeName");
            if (!String.IsNullOrEmpty(office) && String.IsNullOrEmpty(aadUser.PhysicalDeliveryOfficeName))
            {
                aadUser.PhysicalDeliveryOfficeName = office;
                syncResult += "PhysicalDeliveryOfficeName=" + office + ";";
            }

            //Set Business Phone from AD
            var telephoneNumber = adUser.GetProperty("telephoneNumber");
            if (!String.IsNullOrEmpty(telephoneNumber) && String.IsNullOrEmpty(aadUser.TelephoneNumber))
            {
                aadUser.TelephoneNumber = telephoneNumber;
                syncResult += "TelephoneNumber=" + telephoneNumber + ";";
            }

            //Set Mobile Phone from AD
            var mobilePhone = adUser.GetProperty("mobile");
            if (!String.IsNullOrEmpty(mobilePhone) && String.IsNullOrEmpty(aadUser.Mobile))
            {
                aadUser.Mobile = mobilePhone;
                syncResult += "Mobile=" + mobilePhone + ";";
            }

            //Set Fax from AD
            var fax = adUser.GetProperty("facsimileTelephoneNumber");
            if (!String.IsNullOrEmpty(fax) && String.IsNullOrEmpty(aadUser.FacsimileTelephoneNumber))
            {
                aadUser.FacsimileTelephoneNumber = fax;
                syncResult += "FacsimileTelephoneNumber=" + fax + ";";
            }

            // Nothing is sent in check mode, so the object returned by GetUserByObjectId is simply
            // discarded with its local changes.
            if (!checkOnly)
            {
                Task.Run(async () => await aadUser.UpdateAsync()).Wait();
            }

            return syncResult;
        }

        /// <summary>
        /// Convenience overload that reads AD attributes through the UserPrincipal's GetProperty,
        /// passed as a method group.
        /// </summary>
        public string SetAadUserLocationAttributes(UserPrincipal adUser, string objectId) =>
            SetAadUserLocationAttributes(adUser.UserPrincipalName, adUser.GetProperty, objectId);

        /// <summary>
        /// As above, the AD attributes (c, postalCode, st, l, streetAddress) read through adAttribute.
        /// </summary>
        public string SetAadUserLocationAttributes(string userPrincipalName, Func<string, string> adAttribute, string objectId)
        {
            string syncResult = "";

            // The user is looked up by object id, falling back to UPN. Not found gives an empty
            // string, the same as a skipped run.
            var aadUser = GetUserByObjectId(objectId, userPrincipalName);
            if (aadUser == null)
            {
                return string.Empty;
            }

            // This method only runs when the remote UsageLocation is empty. If it is set, nothing
            // is written and "" is returned, even when the city or postal code is empty. Once it
            // does run, every non-empty AD location value overwrites the remote one, whether or
            // not the remote value was set.
            if (!String.IsNullOrEmpty(aadUser.UsageLocation))
            {
                return syncResult;
            }

            //Set Country from AD
            var country = adAttribute("c");
            if (!String.IsNullOrEmpty(country))
            {
                aadUser.UsageLocation = country;
                syncResult += "UsageLocation=" + country + ";";
            }

            // Repeats the country test so that Country gets its own log entry. An AD country "SE"
            // gives "UsageLocation=SE;Country=SE;".
            if (!String.IsNullOrEmpty(country))
            {
                aadUser.Country = country;
                syncResult += "Country=" + country + ";";
            }

            //Set Postal Code from AD
            var postalCode = adAttribute("postalCode");
            if (!String.IsNullOrEmpty(postalCode))
            {
                aadUser.PostalCode = postalCode;
                syncResult += "PostalCode=" + postalCode + ";";
            }

            //Set State/Province from AD
            var state = adAttribute("st");
            if (!String.IsNullOrEmpty(state))
            {
                aadUser.State = state;
                syncResult += "State=" + state + ";";
            }

            //Set Town/City from AD
            var city = adAttribute("l");
            if (!String.IsNullOrEmpty(city))
            {
                aadUser.City = city;
                syncResult += "City=" + city + ";";
            }

            //Set Address from AD - Street
            var streetAddress = adAttribute("streetAddress");
            if (!String.IsNullOrEmpty(streetAddress))
            {
                aadUser.StreetAddress = streetAddress;
                syncResult += "StreetAddress=" + streetAddress + ";";
            }

            // The update is sent even when no AD value was present and the log stays empty.
            Task.Run(async () => await aadUser.UpdateAsync()).Wait();
            
            return syncResult;
        }

        /// <summary>
        /// Builds a portal OrganizationUser from the remote user, including its manager. Returns
        /// null when the remote user cannot be found, even though orgUser was already started.
        /// </summary>
        public OrganizationUser GetADUserFromAADUser(string userPrincipalName, string azureObjectId)
        {
            var orgUser = new OrganizationUser
            {
                AzureObjectId = azureObjectId,
                UserPrincipalName = userPrincipalName
            };

            // Uses the lookup that expands Manager, so aadUser.Manager can be read below without
            // another request when that expansion succeeds.
            var aadUser = GetUserByObjectIdWithManager(azureObjectId, userPrincipalName);
            if (aadUser == null)
            {
                return null;
            }

            orgUser.DisplayName = aadUser.DisplayName;
            // Manager is always a non-null OrganizationUser. Without a manager, both its fields
            // are null: GetUserByObjectId(null, "") skips the id and immutable-id steps, then
            // returns null at the empty-UPN check without making any query.
            orgUser.Manager = new OrganizationUser 
            { 
                AzureObjectId = aadUser.Manager?.ObjectId,
                UserPrincipalName = GetUserByObjectId(aadUser.Manager?.ObjectId, "")?.UserPrincipalName
            };
            orgUser.FirstName = aadUser.GivenName;
            orgUser.LastName = aadUser.Surname;
            // The portal Country is taken from UsageLocation, not from the remote Country
            // property.
            orgUser.Country = aadUser.UsageLocation;
            orgUser.Zip = aadUser.PostalCode;
            orgUser.State = aadUser.State;
            orgUser.City = aadUser.City;
            orgUser.Address = aadUser.StreetAddress;
            orgUser.JobTitle = aadUser.JobTitle;
            orgUser.Department = aadUser.Department;
            orgUser.Office = aadUser.PhysicalDeliveryOfficeName;
            orgUser.BusinessPhone = aadUser.TelephoneNumber;
            orgUser.MobilePhone = aadUser.Mobile;
            orgUser.Fax = aadUser.FacsimileTelephoneNumber;
            // A null AccountEnabled counts as enabled, so Disabled becomes false. Only an explicit
            // false gives Disabled true.
            orgUser.Disabled = !(aadUser.AccountEnabled ?? true);

            return orgUser;
        }

        /// <summary>
        /// Deletes the user's manager link with a raw DELETE to the Graph 1.6 "$links/manager" URL.
        /// It uses a new token and a new HttpClient each time, and the response is stored locally
        /// without being inspected.
        /// </summary>
        private void RemoveUserManager(string objectId)
        {
            var token = GetAuthenticationToken();

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            var removeManagerUrl = $"https://graph.windows.net/{_domain}/users/{objectId}/$links/manager?api-version=1.6";
            
            var result = Task.Run(async () => await httpClient.DeleteAsync(removeManagerUrl)).Result;
        }

        /// <summary>
        /// Returns the users whose memberOf listing contains roleCATemplateId, as SpoUser with
        /// DisplayName and Mail as LoginName. It makes one sequential GET per user in the tenant,
        /// after loading every user first.
        /// </summary>
        public IEnumerable<SpoUser> GetCompanyAdministrators()
        {
            // GetUsersPaged is lazy, so ToList forces every page to be fetched before any
            // membership request starts.
            var users = GetUsersPaged().SelectMany(x=> x).ToList();
            var token = GetAuthenticationToken();

            HttpClient httpClient = new HttpClient();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            List<SpoUser> companyAdmins = new List<SpoUser>();
            users.ForEach(u =>
            {
                // Built per user from _domain and the user's ObjectId, against the same Graph 1.6
                // endpoint family as RemoveUserManager.
                var getMembershipUrl = $"https://graph.windows.net/{_domain}/users/{u.ObjectId}/memberOf?api-version=1.6";

                var roleResult = Task.Run(async () => await httpClient.GetAsync(getMembershipUrl)).Result;

                var roleContent = string.Empty;

                if (roleResult.IsSuccessStatusCode)
                {
                    roleContent = Task.Run(async () => await roleResult.Content.ReadAsStringAsync()).Result;
                }

                // A failed membership request is skipped, so that user is left out instead of
                // causing an exception. The test is a plain substring match on the JSON text, not
                // a parsed check.
                if (roleResult.IsSuccessStatusCode && roleContent.Contains(roleCATemplateId))
                {
                    companyAdmins.Add(new SpoUser { DisplayName = u.DisplayName, LoginName = u.Mail });
                }

                // Each response is disposed inside the loop, and the shared HttpClient is disposed
                // once after all users are processed.
                roleResult.Dispose();
            });
            httpClient.Dispose();

            return companyAdmins;
        }

        /// <summary>
        /// Returns the first group on the first result page whose DisplayName equals groupName, or
        /// null. The filter uses Equals without a comparison type, unlike the UPN lookups.
        /// </summary>
        public Microsoft.Azure.ActiveDirectory.GraphClient.Group GetGroup(string groupName)
        {
            var task = Task.Run(async () => await _activeDirectoryClient
                .Groups.Where(group => group.DisplayName.Equals(groupName))
                .ExecuteAsync());

            // The "as" cast gives null if the result is not the concrete Group type, which callers
            // treat as "not found".
            return task.Result.CurrentPage.ToList().FirstOrDefault() as Microsoft.Azure.ActiveDirectory.GraphClient.Group;
        }

        /// <summary>
        /// Finds a group by object id and falls back to its display name. Any error in the id
        /// lookup is swallowed so that the name lookup still runs. Errors in the name lookup are
        /// rewrapped with objectId in the message.
        /// </summary>
        public Microsoft.Azure.ActiveDirectory.GraphClient.Group GetGroupByObjectId(string objectId, string groupName)
        {
            try
            {
                IGroup group = null;

                if (!string.IsNullOrEmpty(objectId))
                {
                    try
                    {
                        var groupTask = Task.Run(async () => await _activeDirectoryClient
                            .Groups.Where(g => g.ObjectId.Equals(objectId))
                            .ExecuteAsync());
                        group = groupTask.Result.CurrentPage.FirstOrDefault();
                    }
                    catch (Exception)
                    {

                    }
                }

                // A found group is returned at once, without checking that its name matches
                // groupName.
                if (group != null)
                {
                    return group as Microsoft.Azure.ActiveDirectory.GraphClient.Group;
                }

                var byName = Task.Run(async () => await _activeDirectoryClient
                    .Groups.Where(g => g.DisplayName.Equals(groupName))
                    .ExecuteAsync());
                return byName.Result.CurrentPage.FirstOrDefault() as Microsoft.Azure.ActiveDirectory.GraphClient.Group;
            }
            catch (Exception exception)
            {
                throw new Exception("Error getting user with ObjectId ='" + objectId + "'", exception);
            }
        }

        /// <summary>
        /// Deletes the user with this UPN, compared case-insensitively. A missing user is a quiet
        /// no-op, and any failure is rewrapped with the UPN.
        /// </summary>
        public void DeleteUser(string userPrincipleName)
        {
            try
            {
                var user = Task.Run(async () => await _activeDirectoryClient
                    .Users.Where(iuser => iuser.UserPrincipalName.Equals(userPrincipleName, StringComparison.InvariantCultureIgnoreCase))
                    .ExecuteAsync()).Result.CurrentPage.FirstOrDefault();

                if (user == null)
                {
                    return;
                }

                Task.Run(async () => await user.DeleteAsync()).Wait();
            }
            catch (Exception exception)
            {
                throw new Exception(String.Format("Error deleting user with UPN ='{0}'", userPrincipleName), exception);
            }
        }

        /// <summary>
        /// Creates a group that is, by default, security-enabled and not mail-enabled. mailNickname
        /// is sent even when mail is disabled, and Description is set only when non-empty.
        /// </summary>
        public void CreateGroup(string groupName, string description, string mailNickname, bool mailEnabled = false, bool securityEnabled = true)
        {
            var newGroup = new Microsoft.Azure.ActiveDirectory.GraphClient.Group()
            {
                DisplayName = groupName,
                MailNickname = mailNickname,
                MailEnabled = mailEnabled,
                SecurityEnabled = securityEnabled
            };

            if (!String.IsNullOrEmpty(description))
            {
                newGroup.Description = description;
            }

            Task.Run(async () => await _activeDirectoryClient.Groups.AddGroupAsync(newGroup, false)).Wait();
        }

        /// <summary>
        /// Deletes the group found by display name through GetGroup. A missing group is ignored. If
        /// several groups share the name, only the first one returned is deleted.
        /// </summary>
        public void DeleteGroup(string groupName)
        {
            var group = GetGroup(groupName);

            if (group != null)
            {
                Task.Run(async () => await group.DeleteAsync()).Wait();
            }
        }

        /// <summary>
        /// Eagerly collects every page of groups into one list before returning it.
        /// </summary>
        public List<IGroup> GetAllGroups()
        {
            var groups = new List<IGroup>();

            var pages = Task.Run(async () => await _activeDirectoryClient.Groups.ExecuteAsync()).Result;
            groups.AddRange(pages.CurrentPage);
            while (pages.MorePagesAvailable)
            {
                pages = Task.Run(async () => await pages.GetNextPageAsync()).Result;
                groups.AddRange(pages.CurrentPage);
            }

            return groups;
        }

        /// <summary>
        /// Loads every user in the tenant, then flattens their assigned licenses. A SKU held by
        /// several users appears once per user. SelectMany is deferred over the already loaded
        /// list.
        /// </summary>
        public IEnumerable<AssignedLicense> GetAllLicenses()
        {
            var users = new List<IUser>();

            var pages = Task.Run(async () => await _activeDirectoryClient.Users.ExecuteAsync()).Result;
            users.AddRange(pages.CurrentPage);
            while (pages.MorePagesAvailable)
            {
                pages = Task.Run(async () => await pages.GetNextPageAsync()).Result;
                users.AddRange(pages.CurrentPage);
            }

            return users.SelectMany(u => u.AssignedLicenses);
        }

        /// <summary>
        /// Reconciles a group's membership against two lists. It adds each new member that is not
        /// already in the group, then removes each old member that is missing from newMembers and
        /// still present in the group. Returns one log line per change. Throws when the group is
        /// not found.
        /// </summary>
        public List<string> SetGroupMembers(string groupName, List<ExchangeAccount> newMembers, List<ExchangeAccount> oldMembers, bool deleteUnmatchedUsers = false)
        {
            var log = new List<string>();

            var group = GetGroup(groupName);
            if (group == null)
            {
                throw new Exception("Group not found");
            }

            // The member list is read once, before any changes. Both loops compare against this
            // snapshot.
            var groupMembers = GetGroupUsers(groupName).ToList();

            // Add
            foreach (var member in newMembers)
            {
                // A member counts as present if either its object id or its UPN matches, compared
                // case-insensitively. It is added only when neither matches any current member.
                if (groupMembers.All(x => x.ObjectId.Equals(member.AzureObjectId, StringComparison.InvariantCultureIgnoreCase) == false && x.UserPrincipalName.Equals(member.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase) == false))
                {
                    AddUserToGroup(group, member.UserPrincipalName, member.AzureObjectId);
                    log.Add($"'{member.UserPrincipalName}' added to AAD group '{group.DisplayName}'");
                }
            }

            // Remove
            foreach (var member in oldMembers.Where(x => newMembers.All(z => z.AzureObjectId != x.AzureObjectId && z.UserPrincipalName != x.UserPrincipalName)))
            {
                // The outer filter keeps old members whose object id and UPN both differ from
                // every new member, using ordinal comparison. For example, old {id A, upn x} and
                // new {id A, upn y} share id A, so A is not removed.
                if (groupMembers.Any(x => x.ObjectId.Equals(member.AzureObjectId, StringComparison.InvariantCultureIgnoreCase) || x.UserPrincipalName.Equals(member.UserPrincipalName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    RemoveUserFromGroup(group, member.UserPrincipalName, member.AzureObjectId);
                    log.Add($"'{member.UserPrincipalName}' removed from AAD group '{group.DisplayName}'");
                }
            }

            return log;
        }

        /// <summary>
        /// Resolves the user by object id, then by UPN, and throws if neither finds it, before
        /// delegating to the overload below.
        /// </summary>
        public void RemoveUserFromGroup(Microsoft.Azure.ActiveDirectory.GraphClient.Group group, string upn, string objectId)
        {
            var user = GetUserByObjectId(objectId, upn);
            if (user == null)
            {
                throw new Exception("Attempt to add non-o365 user to group");
            }

            RemoveUserFromGroup(group, user);
        }

        /// <summary>
        /// Removes membership through the library's lower-level data context. It loads the internal
        /// group and user entities by path, marks the "members" link between them for deletion, and
        /// then SaveChanges sends the delete. First() throws if either path query returns nothing.
        /// </summary>
        public void RemoveUserFromGroup(Microsoft.Azure.ActiveDirectory.GraphClient.Group group, IUser user)
        {
            Microsoft.Azure.ActiveDirectory.GraphClient.Internal.Group groupHolder =
                _activeDirectoryClient.Context.CreateQuery<Microsoft.Azure.ActiveDirectory.GraphClient.Internal.Group>(
                    "groups/" + group.ObjectId).ToList().First();

            Microsoft.Azure.ActiveDirectory.GraphClient.Internal.User memberHolder =
                _activeDirectoryClient.Context.CreateQuery<Microsoft.Azure.ActiveDirectory.GraphClient.Internal.User>(
                    "users/" + user.ObjectId).ToList().First();

            // DeleteLink only records the change in the context. Without the SaveChanges that
            // follows, nothing would reach the server.
            _activeDirectoryClient.Context.DeleteLink(groupHolder, "members", memberHolder);
            _activeDirectoryClient.Context.SaveChanges();
        }

        public void AddUserToGroup(Microsoft.Azure.ActiveDirectory.GraphClient.Group group, string upn, string objectId = null)
        {
            // A null objectId uses the case-insensitive UPN lookup only. An empty but non-null
            // objectId goes to GetUserByObjectId, which then falls back to UPN.
            var user = objectId == null ? GetUser(upn) : GetUserByObjectId(objectId, upn);
            if (user == null)
            {
                throw new Exception("Attempt to add non-o365 user to group");
            }

            // The user is added to the group's local Members collection, and UpdateAsync sends the
            // new link.
            group.Members.Add(user as DirectoryObject);
            Task.Run(async () => await group.UpdateAsync()).Wait();
        }

        /// <summary>
        /// Returns every user that is a direct member of the named group, across all pages. Throws
        /// when the group is not found.
        /// </summary>
        public IEnumerable<IUser> GetGroupUsers(string groupName)
        {
            var group = GetGroup(groupName);

            var users = new List<IUser>();

            if (group == null)
            {
                throw new Exception("Group not found");
            }

            // The cast to IGroupFetcher exposes Members as a query that can be executed, instead
            // of the collection loaded on the Group object.
            var fetcher = (IGroupFetcher)group;

            var pages = Task.Run(async () => await fetcher.Members.ExecuteAsync()).Result;
            // Only IUser members are kept, so nested groups and other directory objects are left
            // out of the result.
            users.AddRange((pages.CurrentPage.Where(x => x is IUser)).Cast<IUser>());
            while (pages.MorePagesAvailable)
            {
                pages = Task.Run(async () => await pages.GetNextPageAsync()).Result;
                users.AddRange((pages.CurrentPage.Where(x => x is IUser)).Cast<IUser>());
            }

            return users;
        }

        /// <summary>
        /// Encodes the Guid's 16-byte ToByteArray form as base64, which always gives 24 characters
        /// ending in "==". ToByteArray stores the first three Guid fields little-endian, so the
        /// bytes are not in the textual hex order.
        /// </summary>
        public string GetImmutableId(Guid objectId)
        {
            return Convert.ToBase64String(objectId.ToByteArray());
        }

        /// <summary>
        /// Looks up a user by UPN with a case-insensitive comparison. Returns the first match on
        /// the first page, or null. Any failure is rewrapped with the UPN.
        /// </summary>
        public IUser GetUser(string userPrincipleName)
        {
            try
            {
                var task = Task.Run(async () => await _activeDirectoryClient
                    .Users.Where(user => user.UserPrincipalName.Equals(userPrincipleName, StringComparison.InvariantCultureIgnoreCase))
                    .ExecuteAsync());

                return task.Result.CurrentPage.FirstOrDefault();
            }
            catch (Exception exception)
            {
                throw new Exception(String.Format("Error getting user with UPN ='{0}'", userPrincipleName), exception);
            }
        }

        /// <summary>
        /// Looks up a user in three steps: object id, then immutable id if still not found, then
        /// UPN. Errors in the first two steps are swallowed so the next step can run. With an empty
        /// UPN, it returns whatever the earlier steps found, possibly null, without querying by
        /// UPN.
        /// </summary>
        public IUser GetUserByObjectId(string objectId, string userPrincipalName, string immutableId = null)
        {
            try
            {
                IUser user = null;

                if (!string.IsNullOrEmpty(objectId))
                {
                    try
                    {
                        var userTask = Task.Run(async () => await _activeDirectoryClient
                            .Users.Where(u => u.ObjectId.Equals(objectId))
                            .ExecuteAsync());
                        user = userTask.Result.CurrentPage.FirstOrDefault();
                    }
                    catch (Exception)
                    {

                    }
                }

                if (user == null && !string.IsNullOrEmpty(immutableId))
                {
                    try
                    {
                        // This step runs only when the id lookup gave nothing and an immutable id
                        // was passed. A failure here, such as for a cloud-only user, is swallowed.
                        var userTask = Task.Run(async () => await _activeDirectoryClient
                            .Users.Where(iuser => iuser.ImmutableId.Equals(immutableId)) // Cannot call this API for an object that is not synced from the on-premisedirectory
                            .ExecuteAsync());
                        user = userTask.Result.CurrentPage.FirstOrDefault();
                    }
                    catch (Exception)
                    {

                    }
                }

                // Callers such as GetADUserFromAADUser pass "" to get an id-only lookup that
                // returns null instead of searching by name.
                if (string.IsNullOrEmpty(userPrincipalName))
                {
                    return user;
                }

                if (user != null)
                {
                    return user;
                }

                // The UPN fallback uses Equals without a comparison type, unlike GetUser's
                // case-insensitive match. Errors here are not swallowed and are rewrapped with
                // objectId.
                var usersTask = Task.Run(async () => await _activeDirectoryClient
                    .Users.Where(iuser => iuser.UserPrincipalName.Equals(userPrincipalName))
                    .ExecuteAsync());
                return usersTask.Result.CurrentPage.FirstOrDefault();
            }
            catch (Exception exception)
            {
                throw new Exception("Error getting user with ObjectId ='" + objectId + "'", exception);
            }
        }
        
        /// <summary>
        /// Works like GetUserByObjectId without the immutable-id step, but first asks the server to
        /// expand Manager. If the expanded query fails, the same query is repeated without
        /// expansion, and Manager is then not loaded. The UPN fallback is also made without
        /// expansion.
        /// </summary>
        private IUser GetUserByObjectIdWithManager(string objectId, string userPrincipalName)
        {
            try
            {
                IUser user = null;

                if (!string.IsNullOrEmpty(objectId))
                {
                    try
                    {
                        try
                        {
                            var userTask = Task.Run(async () =>
                                await _activeDirectoryClient
                                    .Users.Where(u => u.ObjectId.Equals(objectId))
                                    .Expand(m => m.Manager)
                                    .ExecuteAsync()
                            );
                            user = userTask.Result.CurrentPage.FirstOrDefault();
                        }
                        catch (Exception)
                        {
                            // Runs only when the expanded query throws. If this retry also throws,
                            // the outer catch swallows it and the UPN step decides the result.
                            var plainTask = Task.Run(async () =>
                                await _activeDirectoryClient
                                    .Users.Where(u => u.ObjectId.Equals(objectId))
                                    .ExecuteAsync()
                            );
                            user = plainTask.Result.CurrentPage.FirstOrDefault();
                        }
                    }
                    catch (Exception)
                    {

                    }
                }

                if (string.IsNullOrEmpty(userPrincipalName))
                {
                    return user;
                }

                if (user != null)
                {
                    return user;
                }
                
                var byName = Task.Run(async () => await _activeDirectoryClient
                    .Users.Where(iuser => iuser.UserPrincipalName.Equals(userPrincipalName))
                    .ExecuteAsync());
                return byName.Result.CurrentPage.FirstOrDefault();
            }
            catch (Exception exception)
            {
                throw new Exception("Error getting user with ObjectId ='" + objectId + "'", exception);
            }
        }

        /// <summary>
        /// Sets a new password without forcing a change at next sign-in. It uses the id-then-UPN
        /// lookup when an object id is given and the UPN lookup otherwise, and throws when neither
        /// finds the user. Update failures are rewrapped with the UPN and the id.
        /// </summary>
        public void SetUserPassword(string userPrincipleName, string password, string azureObjectId)
        {
            IUser user;

            if (!String.IsNullOrEmpty(azureObjectId))
            {
                user = GetUserByObjectId(azureObjectId, userPrincipleName);
            }
            else
            {
                user = GetUser(userPrincipleName);
            }            

            if (user == null)
            {
                throw new Exception("User with UPN='" + userPrincipleName + "' and ObjectId='" + azureObjectId + "' not found");
            }

            PasswordProfile passwordProfile = new PasswordProfile()
            {
                Password = password,
                ForceChangePasswordNextLogin = false
            };

            user.PasswordProfile = passwordProfile;

            try
            {
                Task.Run(async () => await user.UpdateAsync()).Wait();
            }
            catch (Exception exception)
            {
                throw new Exception("Error setting user password with UPN='" + userPrincipleName + "' and ObjectId='" + azureObjectId + "'", exception);
            }
        }

        /// <summary>
        /// Sets AccountEnabled with the same lookup and not-found rules as SetUserPassword. Update
        /// failures are rewrapped, with the message text shown below.
        /// </summary>
        public void SetUserEnabling(string userPrincipleName, string azureObjectId, bool isEnable)
        {
            var user = !string.IsNullOrEmpty(azureObjectId) ? GetUserByObjectId(azureObjectId, userPrincipleName) : GetUser(userPrincipleName);

            if (user == null)
            {
                throw new Exception("User with UPN='" + userPrincipleName + "' and ObjectId='" + azureObjectId +
                                    "' not found");
            }

            user.AccountEnabled = isEnable;

            try
            {
                Task.Run(async () => await user.UpdateAsync()).Wait();
            }
            catch (Exception exception)
            {
                throw new Exception("Error setting user password with UPN='" + userPrincipleName + "' and ObjectId='" + azureObjectId + "'", exception);
            }
        }

        /// <summary>
        /// Iterator method, so the first request is sent on the first MoveNext, not when the method
        /// is called. Each later page is fetched only when the caller advances past the previous
        /// one, so stopping early saves the remaining requests.
        /// </summary>
        public IEnumerable<IReadOnlyList<IUser>> GetUsersPaged()
        {
            var usersPaged = Task.Run(async () => await _activeDirectoryClient.Users.ExecuteAsync()).Result;

            yield return usersPaged.CurrentPage;

            while (usersPaged.MorePagesAvailable)
            {
                usersPaged = Task.Run(async () => await usersPaged.GetNextPageAsync()).Result;
                yield return usersPaged.CurrentPage;
            }
        }

        /// <summary>
        /// Contracts are read as directory objects filtered to IContract, and are yielded lazily
        /// page by page in the same way as GetUsersPaged.
        /// </summary>
        public IEnumerable<IReadOnlyList<IContract>> GetContractsPaged()
        {
            var contractsPaged = Task.Run(async () => await _activeDirectoryClient
                .DirectoryObjects.OfType<IContract>()
                .ExecuteAsync()).Result;

            yield return contractsPaged.CurrentPage;

            while (contractsPaged.MorePagesAvailable)
            {
                contractsPaged = Task.Run(async () => await contractsPaged.GetNextPageAsync()).Result;
                yield return contractsPaged.CurrentPage;
            }
        }

        /// <summary>
        /// Yields the tenant's subscribed SKUs lazily, one page per step, in the same way as
        /// GetUsersPaged.
        /// </summary>
        public IEnumerable<IReadOnlyList<ISubscribedSku>> GetSubscribedSkusPaged()
        {
            var paged = Task.Run(async () => await _activeDirectoryClient.SubscribedSkus.ExecuteAsync()).Result;

            yield return paged.CurrentPage;

            while (paged.MorePagesAvailable)
            {
                paged = Task.Run(async () => await paged.GetNextPageAsync()).Result;
                yield return paged.CurrentPage;
            }
        }

        /// <summary>
        /// Returns the user's license assignments, with the UPN as the first argument. Throws when
        /// the id-then-UPN lookup finds nothing.
        /// </summary>
        public IEnumerable<AssignedLicense> GetUserAssignedLicenses(string userPrincipalName, string azureObjectId)
        {
            var user = GetUserByObjectId(azureObjectId, userPrincipalName);

            if(user == null)
            {
                throw new Exception("user not found");
            }

            return user.AssignedLicenses;
        }

        /// <summary>
        /// Same result as GetUserAssignedLicenses, with the argument order reversed and both
        /// identifiers included in the not-found message.
        /// </summary>
        public IEnumerable<AssignedLicense> GetUserAssignedLicensesByObjectId(string objectId, string userPrincipalName)
        {
            var user = GetUserByObjectId(objectId, userPrincipalName);

            if (user == null)
            {
                throw new Exception("User with licenses not found, id: " + objectId + " name: " + userPrincipalName);
            }

            return user.AssignedLicenses;
        }

        public ISubscribedSku GetSubscribedSkuBySkuId(Guid skuId)
        {
            // Because the pages are lazy, enumeration stops at the first matching SkuId, and later
            // pages are never requested. Returns null when no SKU matches.
            return GetSubscribedSkusPaged().SelectMany(page => page).FirstOrDefault(sku => sku.SkuId == skuId);
        }

        /// <summary>
        /// Reads a domain's service configuration records through a relative GET on
        /// _authHttpClient. _domain is the path segment and the domain argument is the key. The
        /// JSON body is read into GraphCollection, and its Items are returned.
        /// </summary>
        public IEnumerable<DomainDnsRecord> GetDomainDnsRecord(string domain)
        {
            var response = Task.Run(async () => await _authHttpClient.GetAsync($"{_domain}/domains('{domain}')/serviceConfigurationRecords?api-version=1.6")).Result;
            IEnumerable<DomainDnsRecord> records;
            if (response.IsSuccessStatusCode)
            {
                using (var stream = Task.Run(async () => await response.Content.ReadAsStreamAsync()).Result)
                {
                    // Deserializes into GraphCollection and casts the result back. If the body
                    // does not map to that type, JsonConvert's exception propagates unwrapped.
                    records = ((GraphCollection<DomainDnsRecord>)JsonConvert.DeserializeObject(new StreamReader(stream).ReadToEnd(), typeof(GraphCollection<DomainDnsRecord>))).Items;
                }
            }
            else
            {
                // A non-success response throws with the HTTP reason phrase, not the response
                // body.
                throw new Exception("Error getting dns records for domain ='" + domain + "'. " + response.ReasonPhrase);
            }
            return records;
        }

        /// <summary>
        /// Builds a client for relative requests against baseUri. The header value is the literal
        /// "Bearer " plus the token, added through the collection initializer.
        /// </summary>
        private HttpClient GetAuthHttpClient(string baseUri, string authToken)
        {
            return new HttpClient()
            {
                BaseAddress = new Uri(baseUri),
                DefaultRequestHeaders =
                {
                    {
                        "Authorization", "Bearer " + authToken
                    }
                }
            };
        }

        /// <summary>
        /// GETs a security policy by subscription id and policy name with the 2015-06-01-preview
        /// api-version. A non-success status throws inside the try, so the caller receives the
        /// subscription-id message with the inner exception attached.
        /// </summary>
        public SecurityPolicy GetByIdAndName(string id, string name)
        {
            try
            {
                var result = Task.Run(async () => await _authHttpClient.GetAsync($"subscriptions/{id}/providers/microsoft.Security/policies/{name}?api-version=2015-06-01-preview")).Result;
                if (!result.IsSuccessStatusCode)
                {
                    throw new Exception("Error getting SecurityPolicy");
                }

                using (var stream = Task.Run(async () => await result.Content.ReadAsStreamAsync()).Result)
                {
                    // The stream is disposed by the using block. The StreamReader around it is not
                    // separately disposed.
                    return JsonConvert.DeserializeObject<SecurityPolicy>(new StreamReader(stream).ReadToEnd());
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Error getting SecurityPolicy for subscription " + id, exception);
            }
        }

        /// <summary>
        /// PUTs securityPolicy as JSON to the policy URL built from the subscription id in
        /// orgSettings. A non-success status throws and is rewrapped with the subscription id. A
        /// null OrganizationAzureSettings would throw while building the URL.
        /// </summary>
        public void Update(OrganizationO365Settings orgSettings, SecurityPolicy securityPolicy, string name)
        {
            try
            {
                var result = Task.Run(async () => await _authHttpClient.PutAsJsonAsync($"subscriptions/{orgSettings.OrganizationAzureSettings.SubscriptionId}/providers/microsoft.Security/policies/{name}?api-version=2015-06-01-preview", securityPolicy)).Result;
                if (!result.IsSuccessStatusCode)
                {
                    throw new Exception("Error getting SecurityPolicy");
                }
            }
            catch (Exception exception)
            {
                throw new Exception("Error updating SecurityPolicy for subscription " + orgSettings.OrganizationAzureSettings.SubscriptionId, exception);
            }
        }

        /// <summary>
        /// Reads every device page and keeps only the compliance flag and the display name.
        /// pageCount counts the pages fetched.
        /// </summary>
        public AadDevice[] GetAllDevices()
        {
            var result = new List<AadDevice>();

            var pages = Task.Run(async () => await _activeDirectoryClient.Devices.ExecuteAsync()).Result;
            var pageCount = 1;
            result.AddRange(pages.CurrentPage.Select(o => new AadDevice{IsCompliant = o.IsCompliant, DisplayName = o.DisplayName}));

            while (pages.MorePagesAvailable)
            {
                pageCount++;
                pages = Task.Run(async () => await pages.GetNextPageAsync()).Result;
                result.AddRange(pages.CurrentPage.Select(o => new AadDevice { IsCompliant = o.IsCompliant, DisplayName = o.DisplayName }));

                // The check runs after each extra page is added. A tenant with 9 pages returns all
                // of them; at 10 or more pages, the method throws right after fetching the tenth,
                // and the devices collected so far are discarded.
                if (pageCount >= 10)
                {
                    throw new Exception("GetAllDevices pages count >= 10");
                }
            }

            return result.ToArray();
        }

    }
}
