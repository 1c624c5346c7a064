/*
 * Answers tenant-level questions about Microsoft online services and turns the raw results into
 * the provider's own entities. Service health and event queries go to a communication API client
 * for the tenant's domains whose Status is true. OneDrive usage is read per user through a
 * SharePoint Online client. Exchange Online and MSOnline work goes through PowerShell runspaces:
 * each such method opens a runspace, connects, runs commands and closes the runspace in finally.
 * Failures are handled in different ways: some methods log and throw, others log and return false,
 * an empty list or an empty object.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using TalleRex.Core;
using TalleRex.Providers.Base;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.CommunicationService;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Entities.CrestApi;
using TalleRex.Providers.o365.Api.Interfaces;

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        /// <summary>
        /// Picks one of two auth paths from UseRefreshTokenForApiAuth. When it is off, the shared
        /// client in _communicationApiClient is used. When it is on, a CommunicationApiClient2 is
        /// built for this call, scoped to the tenant and carrying ApiAuthRefreshToken. The domain
        /// names are computed first, so both paths query the same set.
        /// </summary>
        public ServiceInformationList GetServiceInformationForTenant(OrganizationO365Settings settings,
            string locale)
        {
            Log.WriteStart("GetServiceInformationForTenant");
            try
            {
                var displayNames = GetO365AllTenantDomains(settings)
                    .Where(d => d.Status)
                    .Select(d => d.Name)
                    .ToArray();
                
                if (!UseRefreshTokenForApiAuth)
                {
                    return new ServiceInformationList(
                        _communicationApiClient.Value.GetServiceInformationForDomains(displayNames, locale));
                }
                
                // Only the refresh-token path needs the tenant ID, so a missing TenantId fails
                // here and not in the shared-client path.
                if (settings.TenantId == null)
                {
                    throw new ApplicationException("TenantId is not defined");
                }
                
                // Format "D" yields 32 hex digits in hyphenated groups (8-4-4-4-12) without
                // braces.
                var apiClient = new CommunicationApiClient2(CSPartnerId, settings.TenantId.Value.ToString("D"),
                                    TalleRexApplicationClientId, TalleRexApplicationClientSecret,
                                    TalleRexApplicationDisplayName, ApiAuthRefreshToken);
                
                return new ServiceInformationList(apiClient.GetServiceInformationForDomains(displayNames, locale));
            }
            catch (Exception ex)
            {
                Log.WriteError("GetServiceInformationForTenant", ex);
                // The exception is logged under the method name first, then whatever Throw(ex)
                // returns is thrown to the caller.
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetServiceInformationForTenant");
            }
        }

        /// <summary>
        /// Follows the same two-path pattern as GetServiceInformationForTenant, adding the event
        /// types and a look-back window in days.
        /// </summary>
        public TenantDomainEventList GetEventsForTenant(OrganizationO365Settings settings,
            EventType[] eventTypes, int pastDays, string locale)
        {
            Log.WriteStart("GetEventsForTenant");
            try
            {
                var displayNames = GetO365AllTenantDomains(settings)
                    .Where(d => d.Status)
                    .Select(d => d.Name)
                    .ToArray();
                
                if (!UseRefreshTokenForApiAuth)
                {
                    return new TenantDomainEventList(
                        _communicationApiClient.Value.GetEventsForDomains(displayNames, eventTypes, pastDays, locale));
                }
                
                if (settings.TenantId == null)
                {
                    throw new ApplicationException("TenantId is not defined");
                }
                
                var apiClient = new CommunicationApiClient2(CSPartnerId, settings.TenantId.Value.ToString("D"),
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret,
                    TalleRexApplicationDisplayName, ApiAuthRefreshToken);
                
                // In this branch the client's result is returned as is, while the shared-client
                // branch wraps its result in a new TenantDomainEventList.
                return apiClient.GetEventsForDomains(displayNames, eventTypes, pastDays, locale);

            }
            catch (Exception ex)
            {
                Log.WriteError("GetEventsForTenant", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetEventsForTenant");
            }
        }

        /// <summary>
        /// Reads drive usage without item counts, so an item check runs only for drives reporting 1
        /// MB or less.
        /// </summary>
        public List<O365OneDriveInfo> GetO365OneDrivesInfo(OrganizationO365Settings o365Settings, string[] usersPrincipalNames)
        {
            return GetOneDrives(o365Settings, usersPrincipalNames, "GetO365OneDrivesInfo");
        }

        /// <summary>
        /// Returns an empty list when the user names are null, the settings are null, or the
        /// password is empty. Each name in usersPrincipalNames gets its own SharePoint client, and
        /// each successful read adds one entry. The flag isNeedItemsInfo switches on item counting
        /// for every drive.
        /// </summary>
        private List<O365OneDriveInfo> GetOneDrives(OrganizationO365Settings o365Settings, string[] usersPrincipalNames, string logTitle, bool isNeedItemsInfo = false)
        {
            Log.WriteStart(logTitle);
            var resultList = new List<O365OneDriveInfo>();
            if (usersPrincipalNames == null)
            {
                return resultList;
            }
            if (o365Settings == null)
            {
                return resultList;
            }
            if (string.IsNullOrEmpty(o365Settings.Password))
            {
                return resultList;
            }
            try
            {
                var o365OrgPrefix = o365Settings.Username.Split('@')[1].Split('.')[0];
                var siteCollectionUrl = $"https://{o365OrgPrefix}-admin.sharepoint.com/";
                foreach (var user in usersPrincipalNames)
                {
                    var userPrincipalName = user.Replace("@", "_").Replace(".", "_");
                    var odProperties =
                        $"https://{o365OrgPrefix}-my.sharepoint.com/personal/{userPrincipalName}";
                    // Leaves out the tenant prefix, so the stored UrlTitle is the host-independent
                    // tail of the personal site URL.
                    var odPrSearchPattern = $"my.sharepoint.com/personal/{userPrincipalName}";
                    // Each user has its own try, so one failing drive does not stop the others.
                    // The failing user is simply left out of the result. A WebException is logged
                    // as info and anything else as an error.
                    try
                    {
                        using (
                            var spoApiClient = new SharePointOnlineApiClient(
                                odProperties, o365Settings.Username, o365Settings.Password, user))
                        {
                            // Runs before the drive is read, so the admin account is added to the
                            // site collection admins before GetDriveInfo.
                            spoApiClient.AddSiteCollectionAdminIfNotYet(siteCollectionUrl, o365Settings.Username);
                            var oneDriveInfo = spoApiClient.GetDriveInfo();
                            oneDriveInfo.UrlTitle = odPrSearchPattern;
                            // A drive reporting 1 MB or less, or any drive when counts are
                            // requested, gets an item check. If the check finds no items, usage is
                            // forced to 0. Example: 1 MB with no items becomes 0, while 1 MB with
                            // items stays 1. With counts requested, ItemsNumber 0 zeroes even 250
                            // MB.
                            if (oneDriveInfo.StorageUsageCurrentMB <= 1 || isNeedItemsInfo)
                            {
                                var isExistsOneDriveItems = false;
                                if (isNeedItemsInfo)
                                {
                                    oneDriveInfo.ItemsNumber = spoApiClient.GetItemsNumber();
                                    isExistsOneDriveItems = oneDriveInfo.ItemsNumber > 0;
                                }
                                else
                                {
                                    isExistsOneDriveItems = spoApiClient.IsExistsOneDriveItems();
                                }
                                oneDriveInfo.StorageUsageCurrentMB = !isExistsOneDriveItems
                                    ? 0
                                    : oneDriveInfo.StorageUsageCurrentMB;
                            }
                            resultList.Add(oneDriveInfo);
                        }
                    }
                    catch (WebException wex)
                    {
                        Log.WriteInfo(wex.Message);
                    }
                    catch (Exception exc)
                    {
                        Log.WriteError(exc);
                    }
                }
                // All users are processed before the list is returned, so it holds only the drives
                // that were read without error.
                return resultList;
            }
            catch (Exception e)
            {
                // Any failure outside the per-user loop, such as a malformed admin user name,
                // returns a fresh empty list.
                Log.WriteError(e);
                return new List<O365OneDriveInfo>();
            }
            finally
            {
                Log.WriteEnd(logTitle);
            }
        }

        /// <summary>
        /// Same as GetO365OneDrivesInfo, but ItemsNumber is filled for every drive, and usage
        /// becomes 0 whenever the count is zero.
        /// </summary>
        public List<O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(OrganizationO365Settings o365Settings, string[] usersPrincipalNames)
        {
            return GetOneDrives(o365Settings, usersPrincipalNames, "GetO365OneDrivesInfoWithItemsNumber", true);
        }

        /// <summary>
        /// Looks up the partner account itself: no tenant ID is passed, and the password policy is
        /// read for DefaultDomain.
        /// </summary>
        public MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo()
        {
            return GetMsolUserPasswordExpiryInfo(PartnerUserName, "GetPartnerPasswordExpiryInfo", null, DefaultDomain);
        }
        /// <summary>
        /// Scopes both MSOnline queries to the customer tenant, and the policy domain is taken from
        /// the part of the user name after '@'.
        /// </summary>
        public MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            return GetMsolUserPasswordExpiryInfo(userPrincipalName, "GetUserPasswordExpiryInfo", o365Settings.TenantId);
        }

        /// <summary>
        /// Returns true when an ApplicationImpersonation assignment for the admin already exists or
        /// is created now. Returns false when the password is empty, the Exchange Online session
        /// reports errors, creating the assignment reports errors, or anything throws.
        /// </summary>
        public bool OrgAdminImpersonationAssignmentIfNotYet(OrganizationO365Settings o365Settings)
        {
            Log.WriteStart("OrgAdminImpersonationAssignmentIfNotYet");
            if (string.IsNullOrEmpty(o365Settings?.Password))
            {
                return false;
            }
            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.OpenExchangeOnlineSession(
                    runspace, o365Settings.Username, o365Settings.Password, o365Settings.TenantDefaultDomain,
                    out errors);
                // Any error from opening the session stops the method before the
                // existing-assignment check runs.
                if (errors.Length > 0)
                {
                    return false;
                }

                if (!IsOrgAdminImpersonationAssigned(o365Settings, runspace))
                {
                    // The errors from this command are not inspected. The errors array is
                    // reassigned by the next ExecuteShellCommand call, so only
                    // New-ManagementRoleAssignment decides the result.
                    var enableOrgCustomizationCommand = new Command("Enable-OrganizationCustomization");
                    _runspaceHelper.ExecuteShellCommand(runspace, enableOrgCustomizationCommand, false, out errors);

                    var newRoleAssignmentCommand = new Command("New-ManagementRoleAssignment");
                    // This name must stay in step with IsOrgAdminImpersonationAssigned, which
                    // looks for this exact prefix, or a second assignment would be attempted on
                    // every call.
                    newRoleAssignmentCommand.Parameters.Add("Name", "impersntnAsgmnt" + o365Settings.Username);
                    newRoleAssignmentCommand.Parameters.Add("Role", "ApplicationImpersonation");
                    newRoleAssignmentCommand.Parameters.Add("User", o365Settings.Username);

                    _runspaceHelper.ExecuteShellCommand(runspace, newRoleAssignmentCommand, false,
                        out errors);
                    if (errors.Length > 0)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return false;
            }
            finally
            {
                // Runs on every exit, including the early false returns, so the runspace opened
                // above is always handed back to _runspaceHelper.
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("OrgAdminImpersonationAssignmentIfNotYet");
            }
        }

        /// <summary>
        /// Lists the ApplicationImpersonation assignments and matches names exactly and
        /// case-sensitively. Either the prefix "impersonationAssignment" or "impersntnAsgmnt"
        /// counts. For example, the user admin@x matches "impersntnAsgmntadmin@x". Errors from the
        /// query are not checked; only a matching entry makes the result true.
        /// </summary>
        private bool IsOrgAdminImpersonationAssigned(OrganizationO365Settings o365Settings, Runspace runspace)
        {
            object[] errors;

            var getManagementRoleAssignmentCmd = new Command("Get-ManagementRoleAssignment");
            getManagementRoleAssignmentCmd.Parameters.Add("Role", "ApplicationImpersonation");
            var managementRoleAssignments =
                _runspaceHelper.ExecuteShellCommand(runspace, getManagementRoleAssignmentCmd, false, out errors);

            var existedManagementRoleAssignment = managementRoleAssignments.FirstOrDefault(
                p => (string)p.Properties["Name"].Value == "impersonationAssignment" + o365Settings.Username ||
                     (string)p.Properties["Name"].Value == "impersntnAsgmnt" + o365Settings.Username);

            return existedManagementRoleAssignment != null;
        }

        /// <summary>
        /// Lists every mailbox with an unfiltered Get-Mailbox and compares each UserPrincipalName
        /// to the given one with an invariant, case-insensitive comparison. Session errors and
        /// exceptions both return false, so a failed lookup cannot be told apart from a user
        /// without a mailbox.
        /// </summary>
        public bool O365UserHasMailbox(OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            Log.WriteStart("O365UserHasMailbox");

            Runspace runspace = null;
            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                object[] errors;
                _runspaceHelper.OpenExchangeOnlineSession(
                    runspace, o365Settings.Username, o365Settings.Password, o365Settings.TenantDefaultDomain,
                    out errors);
                if (errors.Length > 0)
                {
                    return false;
                }

                var getMailboxCmd = new Command("Get-Mailbox");
                var mailboxes = _runspaceHelper.ExecuteShellCommand(runspace, getMailboxCmd, false, out errors);

                var mailbox = mailboxes.FirstOrDefault(p =>
                    ((string) p.Properties["UserPrincipalName"].Value).Equals(userPrincipalName, StringComparison.InvariantCultureIgnoreCase));
                return mailbox != null;
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return false;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd("O365UserHasMailbox");
            }
        }

        /// <summary>
        /// Always connects with the partner credentials (PartnerUserName and PartnerPassword). The
        /// optional tenantId scopes both commands to a customer tenant. On connection errors,
        /// command errors or exceptions, an empty MsolUserPasswordExpiryInfo is returned instead of
        /// throwing.
        /// </summary>
        private MsolUserPasswordExpiryInfo GetMsolUserPasswordExpiryInfo(string userPrincipalName, string logMessage, Guid? tenantId = null, string organizationDomainName = null)
        {
            Log.WriteStart(logMessage);

            var passwordExpiryInfo = new MsolUserPasswordExpiryInfo();
            Runspace runspace = null;

            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                _runspaceHelper.ConnectToMsol(runspace, PartnerUserName, PartnerPassword, out object[] errors,
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken,
                    UseRefreshTokenForApiAuth);
                if (errors.Length > 0)
                {
                    return passwordExpiryInfo;
                }

                Log.WriteInfo("Connected to MsolService");

                var domainName = organizationDomainName ?? userPrincipalName.Split('@')[1];

                var msolUserCommand = new Command("Get-MsolUser");
                msolUserCommand.Parameters.Add("UserPrincipalName", userPrincipalName);
                if (tenantId != null)
                {
                    msolUserCommand.Parameters.Add("TenantId", tenantId);
                }

                var msolPasswordPolicyCommand = new Command("Get-MsolPasswordPolicy");
                msolPasswordPolicyCommand.Parameters.Add("DomainName", domainName);
                if (tenantId != null)
                {
                    msolPasswordPolicyCommand.Parameters.Add("TenantId", tenantId);
                }

                // The user query runs before the policy query. Either one reporting errors ends
                // the method with the empty result.
                var msolUserResult = _runspaceHelper.ExecuteShellCommand(runspace, msolUserCommand, false, out errors)
                    .FirstOrDefault();
                if (errors.Length > 0)
                {
                    return passwordExpiryInfo;
                }

                var msolPasswordPolicyResult = _runspaceHelper.ExecuteShellCommand(runspace, msolPasswordPolicyCommand, false, out errors)
                    .FirstOrDefault();
                if (errors.Length > 0)
                {
                    return passwordExpiryInfo;
                }

                // Only the first object from each command is used.
                return ConvertToMsolUserPasswordExpiryInfo(msolUserResult, msolPasswordPolicyResult);
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return passwordExpiryInfo;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
                Log.WriteEnd(logMessage);
            }
        }

        /// <summary>
        /// Connects with the caller's own admin credentials rather than the partner's. Errors from
        /// the connection or from Get-MsolUser become an ApplicationException carrying the text of
        /// the first error. The catch logs and rethrows with throw;, which keeps the original stack
        /// trace.
        /// </summary>
        public MsolUser GetMsolUser(
            string adminUserName, string adminPassword, string userPrincipalName, Guid? tenantId = null)
        {

            Runspace runspace = null;

            try
            {
                runspace = _runspaceHelper.OpenRunspace();

                _runspaceHelper.ConnectToMsol(runspace, adminUserName, adminPassword, out object[] errors,
                    TalleRexApplicationClientId, TalleRexApplicationClientSecret, ApiAuthRefreshToken,
                    UseRefreshTokenForApiAuth);
                if (errors.Length > 0)
                {
                    throw new ApplicationException(errors[0].ToString());
                }

                var msolUserCommand = new Command("Get-MsolUser");
                msolUserCommand.Parameters.Add("UserPrincipalName", userPrincipalName);
                if (tenantId != null)
                {
                    msolUserCommand.Parameters.Add("TenantId", tenantId);
                }

                var msolUserResult = _runspaceHelper.ExecuteShellCommand(runspace, msolUserCommand, false, out errors)
                    .FirstOrDefault();
                if (errors.Length > 0)
                {
                    throw new ApplicationException(errors[0].ToString());
                }

                return ConvertToMsolUser(msolUserResult);
            }
            catch (Exception ex)
            {
                Log.WriteError("GetMsolUser", ex);
                throw;
            }
            finally
            {
                _runspaceHelper.CloseRunspace(runspace);
            }
        }

        /// <summary>
        /// AccountName is filled from DisplayName as well, because the group source has no separate
        /// account name here.
        /// </summary>
        private OrganizationSecurityGroup Convert(IGroup group)
        {
            OrganizationSecurityGroup orgGroup = new OrganizationSecurityGroup
            {
                DisplayName = group.DisplayName,
                AccountName = group.DisplayName,
                AzureObjectId = group.ObjectId,
                Notes = group.Description
            };
            return orgGroup;
        }

        /// <summary>
        /// A null AccountEnabled counts as enabled. True gives Disabled false, false gives Disabled
        /// true, and null gives Disabled false.
        /// </summary>
        private ExchangeAccount Convert(IUser iUser)
        {
            var account = new ExchangeAccount
            {
                UserPrincipalName = iUser.UserPrincipalName,
                DisplayName = iUser.DisplayName,
                Country = iUser.UsageLocation,
                AzureObjectId = iUser.ObjectId
            };
            account.Disabled = !(iUser.AccountEnabled ?? true);
            return account;
        }

        /// <summary>
        /// UsageLocation, not a postal country field, fills Country. Disabled follows the same
        /// null-as-enabled rule as the ExchangeAccount conversion.
        /// </summary>
        private OrganizationUser ConvertToUser(IUser iUser)
        {
            var user = new OrganizationUser
            {
                UserPrincipalName = iUser.UserPrincipalName,
                AzureObjectId = iUser.ObjectId,
                DisplayName = iUser.DisplayName,
                FirstName = iUser.GivenName,
                LastName = iUser.Surname,
                Address = iUser.StreetAddress,
                City = iUser.City,
                State = iUser.State,
                Zip = iUser.PostalCode,
                Country = iUser.UsageLocation,
                JobTitle = iUser.JobTitle,
                Company = iUser.CompanyName,
                Department = iUser.Department,
                Office = iUser.PhysicalDeliveryOfficeName,
                BusinessPhone = iUser.TelephoneNumber,
                Fax = iUser.FacsimileTelephoneNumber,
                MobilePhone = iUser.Mobile
            };
            user.Disabled = !(iUser.AccountEnabled ?? true);
            return user;
        }

        /// <summary>
        /// CustomerContextId becomes the contract's TenantId.
        /// </summary>
        private O365Contract Convert(IContract iContract)
        {
            return new O365Contract
            {
                TenantId = iContract.CustomerContextId,
                DisplayName = iContract.DisplayName,
                DefaultDomainName = iContract.DefaultDomainName
            };
        }

        /// <summary>
        /// Reads the contract from PowerShell properties. The TenantId, Name and DefaultDomainName
        /// casts are not guarded, so a wrong type throws to the caller. Only ContractType is parsed
        /// in a protected way.
        /// </summary>
        private O365Contract Convert(PSObject iContract)
        {
            var contract = new O365Contract();
            contract.TenantId = (Guid)_runspaceHelper.GetPSObjectProperty(iContract, "TenantId");
            contract.DisplayName = (string)_runspaceHelper.GetPSObjectProperty(iContract, "Name");
            contract.DefaultDomainName = (string)_runspaceHelper.GetPSObjectProperty(iContract, "DefaultDomainName");
            try
            {
                // Any failure to parse ContractType, such as a missing property or a name not in
                // O365ContractTypes, leaves Type as Unknown.
                contract.Type = (O365ContractTypes)Enum.Parse(typeof(O365ContractTypes), _runspaceHelper.GetPSObjectProperty(iContract, "ContractType").ToString());
            }
            catch (Exception)
            {
                contract.Type = O365ContractTypes.Unknown;
            }

            return contract;
        }

        private ISubscribedSku GetSubscribedSkuByOffer(
            OrganizationO365Settings settings, O365Offer offer)
        {
            return GetSubscribedSkuByOfferUrl(settings, offer.OfferUrl);
        }

        /// <summary>
        /// First resolves the product ID through the partner API, then walks the Graph
        /// subscribed-SKU pages and stops at the first page containing a SKU whose SkuId equals
        /// that ID. If no page has a match, an exception naming the product ID is thrown, logged,
        /// and passed through Throw.
        /// </summary>
        private ISubscribedSku GetSubscribedSkuByOfferUrl(OrganizationO365Settings settings, string offerUrl)
        {
            Log.WriteStart("GetSubscribedSkuByOfferId");
            try
            {
                var productId = GetOfferProductId(settings, offerUrl);
                Log.WriteWarning($"Product ID: {productId}");

                var graphApi = GetGraphApiClient(settings);

                ISubscribedSku subscribedSku = null;
                // Paging stops early through break, so pages after the match are never requested.
                foreach (var subscribedSkus in graphApi.GetSubscribedSkusPaged())
                {
                    var sku = subscribedSkus
                        .FirstOrDefault(x => x.SkuId == productId);

                    if (sku != null)
                    {
                        subscribedSku = sku;
                        break;
                    }
                }

                if (subscribedSku == null)
                {
                    throw new Exception($"Subscribed sku not found with productId = {productId}");
                }

                return subscribedSku;
            }
            catch (Exception ex)
            {
                Log.WriteError("GetSubscribedSkuByOfferId", ex);
                throw Throw(ex);
            }
            finally
            {
                Log.WriteEnd("GetSubscribedSkuByOfferId");
            }
        }

        /// <summary>
        /// Declared virtual, so a derived class can replace the lookup. Both partner API calls
        /// block on their async tasks through Task.Run(...).Result, so their failures surface
        /// wrapped in an AggregateException.
        /// </summary>
        protected virtual Guid? GetOfferProductId(OrganizationO365Settings settings, string offerUrl)
        {
            var partnerClient = GetPartnerApiClient(settings);

            var subscriptions =
                System.Threading.Tasks.Task.Run(async () =>
                    await partnerClient.CrestSubscriptionCollection.ExecuteAsync()).Result;

            // Offer URLs are compared case-insensitively through ToLower. First throws
            // InvalidOperationException when no subscription matches.
            var subscription = subscriptions
                .First(x => x.OfferUri.ToLower() == offerUrl.ToLower());

            // The product ID is the last path segment of the entitlement's product link. For
            // example, ".../products/<guid>" yields that GUID, and a segment that is not a GUID
            // throws FormatException.
            return new Guid(
                System.Threading.Tasks.Task.Run(async () => await partnerClient
                .CrestEntitlementsCollection
                .GetByLink(subscription.Links.Entitlement)).Result
                .Links.Product.Href
                .Split('/').Last());
        }

        /// <summary>
        /// Status is true for any status text other than "Unverified", so "Verified" gives true.
        /// Authentication is parsed without a fallback, so an unknown value throws.
        /// </summary>
        private O365DomainInfo ConvertToO365DomainInfo(PSObject psObject)
        {
            return new O365DomainInfo
            {
                Authentication =
                    (MosDomainTypes)
                        Enum.Parse(typeof(MosDomainTypes),
                            _runspaceHelper.GetPSObjectProperty(psObject, "Authentication").ToString()),
                IsDefault = (bool)_runspaceHelper.GetPSObjectProperty(psObject, "IsDefault"),
                IsInitial = (bool)_runspaceHelper.GetPSObjectProperty(psObject, "IsInitial"),
                Name = (string)_runspaceHelper.GetPSObjectProperty(psObject, "Name"),
                RootDomain = (string)_runspaceHelper.GetPSObjectProperty(psObject, "RootDomain"),
                Status =
                    _runspaceHelper.GetPSObjectProperty(psObject, "Status").ToString() != "Unverified"
            };
        }

        /// <summary>
        /// Missing values fall back as follows. LastPasswordChangeTimestamp falls back to
        /// WhenCreated, and PasswordNeverExpires falls back to false. ValidityPeriod defaults to 90
        /// and NotificationDays to 14. Present values are parsed from their string form, e.g. a
        /// ValidityPeriod of 180 gives 180.
        /// </summary>
        private MsolUserPasswordExpiryInfo ConvertToMsolUserPasswordExpiryInfo(PSObject msolUserResult, PSObject msolPasswordPolicyResult)
        {
            var passwordNeverExpires = _runspaceHelper.GetPSObjectProperty(msolUserResult, "PasswordNeverExpires");
            var validityPeriod = _runspaceHelper.GetPSObjectProperty(msolPasswordPolicyResult, "ValidityPeriod");
            var notificationDays = _runspaceHelper.GetPSObjectProperty(msolPasswordPolicyResult, "NotificationDays");

            var lastPasswordChangeTimestamp = (DateTime?)_runspaceHelper.GetPSObjectProperty(msolUserResult,
                "LastPasswordChangeTimestamp");
            var whenCreated = (DateTime?)_runspaceHelper.GetPSObjectProperty(msolUserResult,
                "WhenCreated");

            var userPrincipalName = (string)_runspaceHelper.GetPSObjectProperty(msolUserResult,
                "UserPrincipalName");

            return new MsolUserPasswordExpiryInfo
            {
                UserPrincipalName = userPrincipalName,
                LastPasswordChangeTimestamp = lastPasswordChangeTimestamp ?? whenCreated,
                PasswordNeverExpires = (bool)(passwordNeverExpires ?? false),
                ValidityPeriod = (validityPeriod == null) ? 90 : Int32.Parse(validityPeriod.ToString()),
                NotificationDays = (notificationDays == null) ? 14 : Int32.Parse(notificationDays.ToString())
            };
        }

        /// <summary>
        /// Copies five identity properties from the Get-MsolUser result, reading ObjectId as a
        /// nullable Guid.
        /// </summary>
        private MsolUser ConvertToMsolUser(PSObject msolUserResult)
        {
            return new MsolUser
            {
                UserPrincipalName = (string)_runspaceHelper.GetPSObjectProperty(msolUserResult, "UserPrincipalName"),
                ObjectId = (Guid?)_runspaceHelper.GetPSObjectProperty(msolUserResult, "ObjectId"),
                FirstName = (string)_runspaceHelper.GetPSObjectProperty(msolUserResult, "FirstName"),
                LastName = (string)_runspaceHelper.GetPSObjectProperty(msolUserResult, "LastName"),
                DisplayName = (string)_runspaceHelper.GetPSObjectProperty(msolUserResult, "DisplayName")
            };
        }


        /// <summary>
        /// A null subscription gives null. Id.Value throws when the subscription's Id is null.
        /// </summary>
        protected MosSubscription Convert(CrestSubscription crestSubscription)
        {
            if (crestSubscription == null)
            {
                return null;
            }

            return new MosSubscription
            {
                Id = crestSubscription.Id.Value,
                OfferUri = crestSubscription.OfferUri,
                OrderId = crestSubscription.OrderId,
                Quantity = crestSubscription.Quantity,
                State = crestSubscription.State,
                SuspensionReason = crestSubscription.SuspensionReason,
                StartDate = crestSubscription.StartDate,
                EndDate = crestSubscription.EndDate,
            };
        }

        /// <summary>
        /// Adds each error's string form to the result as its own entry, with null as the second
        /// argument.
        /// </summary>
        private void AddErrors(ResultObject result, object[] errors)
        {
            if (errors.Any())
            {
                foreach (var error in errors)
                {
                    result.AddError(error.ToString(), null);
                }
            }
        }
    }
}
