/*
 * Exposes Office 365 user, licence and subscription operations as web service endpoints. Each one
 * forwards its arguments unchanged, in the same order, to the same-named method on
 * MicrosoftOnlineProvider and returns that method's result. Every operation carries both ASMX
 * attributes (WebMethod plus SoapHeader bound to Settings) and WCF attributes (OperationContract
 * plus WebGet or WebInvoke), so one method body serves both hosting styles. Most operations wrap
 * the call in a log bracket: WriteStart, the call, WriteEnd, and on failure WriteError followed by
 * a bare rethrow. Operations without the bracket pass exceptions to the caller with no log entry,
 * and the provider name prefixes every log message.
 */
using System;
using System.Web.Services;
using Microsoft.Web.Services3;
using System.Collections.Generic;
using TalleRex.Providers.Common;
using TalleRex.Core.Web.WCF;
using TalleRex.Providers.HostedSolution;
using System.ServiceModel.Web;
using System.ServiceModel;
using System.ServiceModel.Activation;
using TalleRex.Providers.DNS;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.ResultObjects;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, TalleRex.Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices,
        TalleRex.Providers.Base.SharePointOnlineServices.ISharePointOnlineService,
        TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer,
        TalleRex.Providers.MicrosoftOnlineServices.AzureAD.IAzureService,
        TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService,
        TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.IAzureInformationProtectionService
    {
        #region Office365 User Management
        /// <summary>
        /// This attribute stack repeats on each operation. WebMethod and the fully qualified ASMX
        /// SoapHeader publish the method over SOAP and fill the member named Settings from the
        /// request header before the body runs, while the unqualified SoapHeader resolves through
        /// this file's using directives. OperationContract with WebInvoke publishes the same method
        /// through WCF, with PATCH as the HTTP verb.
        /// </summary>
        [WebMethod]        
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public ResultObject SetO365UserPasswordNeverExpire(string userPrincipalName, OrganizationO365Settings o365Settings, bool value)
        {
            // The try covers both the logging calls and the provider call, so an exception thrown
            // by either, including by the logger itself, reaches the catch.
            try
            {
                // For a provider named Alpha the start entry reads 'Alpha'
                // SetO365UserPasswordNeverExpire. The end and error entries use the same text, so
                // the three can be matched up in the log.
                TalleRex.Core.Log.WriteStart("'{0}' SetO365UserPasswordNeverExpire", ProviderSettings.ProviderName);
                // value is passed through as given, and only the provider interprets true or
                // false. The ResultObject it returns is handed back untouched, and its success
                // state is not checked here.
                var result = MicrosoftOnlineProvider.SetO365UserPasswordNeverExpire(userPrincipalName, o365Settings, value);
                // WriteEnd runs only after the provider call returns, so a log that has a start
                // entry and no end entry means the call threw.
                TalleRex.Core.Log.WriteEnd("'{0}' SetO365UserPasswordNeverExpire", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                // Formatting before WriteError keeps the provider name and operation together in
                // one string, the same text the start entry used.
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SetO365UserPasswordNeverExpire", ProviderSettings.ProviderName), ex);
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the provider's failure rather than one raised here, and logging does
                // not swallow it.
                throw;
            }
        }

        /// <summary>
        /// Same bracket as the previous operation, but it also forwards azureObjectId, so the
        /// provider receives both identifiers of the user. Which identifier it looks up by is
        /// decided there, not here.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public ResultObject SetO365UserPasswordNeverExpireUsingObjectId(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, bool value)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetO365UserPasswordNeverExpireUsingObjectId", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.SetO365UserPasswordNeverExpireUsingObjectId(userPrincipalName, azureObjectId, o365Settings, value);
                TalleRex.Core.Log.WriteEnd("'{0}' SetO365UserPasswordNeverExpireUsingObjectId", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                // Plain concatenation yields the same text that String.Format produces elsewhere,
                // for example 'Alpha' SetO365UserPasswordNeverExpireUsingObjectId.
                TalleRex.Core.Log.WriteError("'" + ProviderSettings.ProviderName + "' SetO365UserPasswordNeverExpireUsingObjectId", ex);
                throw;
            }
        }

        /// <summary>
        /// Takes the whole OrganizationUser plus the new principal name. Both go to the provider
        /// unchanged, and this layer does not validate the new name.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public ResultObject SetO365UserPrincipalName(OrganizationUser user, string newUserPrincipalName,
                                                     OrganizationO365Settings o365Settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SetO365UserPrincipalName", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.SetO365UserPrincipalName(user, newUserPrincipalName, o365Settings);
                TalleRex.Core.Log.WriteEnd("'{0}' SetO365UserPrincipalName", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError("'" + ProviderSettings.ProviderName + "' SetO365UserPrincipalName", ex);
                throw;
            }
        }

        /// <summary>
        /// Forwards the local user array and the deleteUnmatchedUsers flag in one call, so the
        /// whole comparison and any follow-up happen inside the provider. A null or empty array
        /// reaches it as given.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public SynchronizeO365UsersResult
            SynchronizeO365Users(OrganizationO365Settings orgSettings, OrganizationUser[] o365DbUsers, bool deleteUnmatchedUsers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' SynchronizeO365Users", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.SynchronizeO365Users(orgSettings, o365DbUsers, deleteUnmatchedUsers);
                TalleRex.Core.Log.WriteEnd("'{0}' SynchronizeO365Users", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' SynchronizeO365Users", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// Takes no arguments, so whatever it checks comes from the instance's own configuration.
        /// The IntResult is returned without inspection.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public IntResult VerifyServiceSettings()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' VerifyServiceSettings", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.VerifyServiceSettings();
                TalleRex.Core.Log.WriteEnd("'{0}' VerifyServiceSettings", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' VerifyServiceSettings", ProviderSettings.ProviderName), ex);
                throw;
            }
        }


        /// <summary>
        /// Unlike the bracketed operations, this one has no try and no log entries. A failure
        /// propagates straight to the caller and leaves no start, end or error record.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public bool VerifyRefreshToken()
        {
            // The bool comes straight from the provider, and a false result is not logged either.
            return MicrosoftOnlineProvider.VerifyRefreshToken();
        }

        /// <summary>
        /// Returns the provider's domain list as is, so a null list passes through unchanged to the
        /// caller.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<O365DomainInfo> GetO365AllTenantDomains(OrganizationO365Settings orgSettings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetO365AllTenantDomains", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetO365AllTenantDomains(orgSettings);
                TalleRex.Core.Log.WriteEnd("'{0}' GetO365AllTenantDomains", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetO365AllTenantDomains", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
        #endregion
        #region Office365 Subscriptions Management
        /// <summary>
        /// Like VerifyServiceSettings, this takes no arguments, so it relies on the instance's own
        /// configuration rather than on per-organization settings.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public O365ContractsResult GetResellerContracts()
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetResellerContracts", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetResellerContracts();
                TalleRex.Core.Log.WriteEnd("'{0}' GetResellerContracts", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetResellerContracts", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// parentOffers is an array here, while CreatMosOrder takes a List of the same element
        /// type. Callers therefore build different collection types for the two calls.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<TalleRex.Providers.MicrosoftOnlineServices.MosSubscription> GetMosSubscriptions(
            OrganizationO365Settings orgSettings,
            O365Offer offer,
            O365Offer[] parentOffers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetMosSubscriptions", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetMosSubscriptions(orgSettings, offer, parentOffers);
                TalleRex.Core.Log.WriteEnd("'{0}' GetMosSubscriptions", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetMosSubscriptions", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// Returns void, so success is signalled only by the absence of an exception. quantity is
        /// forwarded without any range check in this layer.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void CreatMosOrder(OrganizationO365Settings orgSettings, O365Offer offer, int quantity, List<O365Offer> parentOffers)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' CreatMosOrder", ProviderSettings.ProviderName);
                // With no result to hold, the call stands alone and WriteEnd records completion
                // directly after it.
                MicrosoftOnlineProvider.CreatMosOrder(orgSettings, offer, quantity, parentOffers);
                TalleRex.Core.Log.WriteEnd("'{0}' CreatMosOrder", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' CreatMosOrder", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// The Guid returned by the provider is passed back unchanged, and this layer does not
        /// compare it with Guid.Empty.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public Guid AssignLicenseToUser(OrganizationUser user,
                                          OrganizationO365Settings orgSettings,
                                          O365Offer offer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AssignLicenseToUser", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.AssignLicenseToUser(user, orgSettings, offer);
                TalleRex.Core.Log.WriteEnd("'{0}' AssignLicenseToUser", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AssignLicenseToUser", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// The bulk variant takes a List and returns the provider's BulkAssignResult, so per-user
        /// outcomes come from the provider. The single log bracket covers the whole batch, not each
        /// user.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public TalleRex.Providers.Base.MicrosoftOnlineServices.BulkAssignResult AssignLicenseToUsers(List<OrganizationUser> users,
                                         OrganizationO365Settings settings,
                                         O365Offer offer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' AssignLicenseToUsers", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.AssignLicenseToUsers(users, settings, offer);
                TalleRex.Core.Log.WriteEnd("'{0}' AssignLicenseToUsers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' AssignLicenseToUsers", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// No try or logging here: both arguments go to the provider and its array comes back
        /// directly.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public OrganizationUser[] GetADUsersFromAADUsers(OrganizationO365Settings o365Settings, OrganizationUser[] users)
        {
            return MicrosoftOnlineProvider.GetADUsersFromAADUsers(o365Settings, users);
        }

        /// <summary>
        /// Forwards six arguments. The user and the manager are each given by principal name and
        /// Azure object id, and syncImmutableId is passed through unchanged. No logging wraps this
        /// call, so errors surface to the caller unrecorded.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void SyncUserAttributes(string userPrincipalName, string azureObjectId, string managerPrincipalName, string managerAzureObjectId, OrganizationO365Settings o365Settings, bool syncImmutableId)
        {
            MicrosoftOnlineProvider.SyncUserAttributes(userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, o365Settings, syncImmutableId);
        }

        /// <summary>
        /// Same as SyncUserAttributes, but with two OrganizationUser objects ahead of the
        /// identifiers. Argument order must match the provider's signature exactly, because several
        /// adjacent parameters are strings and a swap would still compile.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void SyncUserAttributesFromOrgUser(OrganizationUser orgUser, OrganizationUser adUser, string userPrincipalName,
            string azureObjectId, string managerPrincipalName, string managerAzureObjectId, OrganizationO365Settings o365Settings, bool syncImmutableId)
        {
            MicrosoftOnlineProvider.SyncUserAttributesFromOrgUser(orgUser, adUser, userPrincipalName, azureObjectId, managerPrincipalName, managerAzureObjectId, o365Settings, syncImmutableId);
        }

        /// <summary>
        /// Takes the organization user and the identifiers, with no manager or immutable-id
        /// arguments. Everything is forwarded as given, with no logging.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void SyncUserEmptyAttributesFromOrgUser(OrganizationUser orgUser, string userPrincipalName,
            string azureObjectId, OrganizationO365Settings o365Settings)
        {
            MicrosoftOnlineProvider.SyncUserEmptyAttributesFromOrgUser(orgUser, userPrincipalName, azureObjectId, o365Settings);
        }

        /// <summary>
        /// o365Settings comes first in this signature and the next, unlike the other sync
        /// operations, where it follows the identifiers.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void SyncUserMobilePhone(OrganizationO365Settings o365Settings, string userPrincipalName,
    string azureObjectId, string mobilePhone)
        {
            MicrosoftOnlineProvider.SyncUserMobilePhone(o365Settings, userPrincipalName, azureObjectId, mobilePhone);
        }

        /// <summary>
        /// Same shape as SyncUserMobilePhone, with office in place of mobilePhone. A null office
        /// value is passed to the provider as is.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void SyncUserOffice(OrganizationO365Settings o365Settings, string userPrincipalName,
    string azureObjectId, string office)
        {
            MicrosoftOnlineProvider.SyncUserOffice(o365Settings, userPrincipalName, azureObjectId, office);
        }

        /// <summary>
        /// checkOnly is forwarded unchanged, and the provider's string is returned directly. This
        /// layer attaches no meaning to that string.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public string SyncUserAttributesRemoteEmptyOnly(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, bool checkOnly)
        {
            return MicrosoftOnlineProvider.SyncUserAttributesRemoteEmptyOnly(userPrincipalName, azureObjectId, o365Settings, checkOnly);
        }

        /// <summary>
        /// Uses PATCH like the other update operations but, unlike them, has no log bracket, so
        /// failures propagate unrecorded.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public string SetAadUserLocationAttributes(string userPrincipalName, string azureObjectId, OrganizationO365Settings o365Settings, OrganizationUser adUser)
        {
            return MicrosoftOnlineProvider.SetAadUserLocationAttributes(userPrincipalName, azureObjectId, o365Settings, adUser);
        }

        /// <summary>
        /// offerToAdd and offerToRemove go to the provider together in one call, so any
        /// add-then-remove sequencing happens inside the provider. Its Guid is returned unchanged.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public Guid ChangeUserLicense(string userPrincipalName, string azureObjectId,
                                           OrganizationO365Settings settings,
                                           O365Offer offerToAdd,
                                           O365Offer offerToRemove)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' ChangeUserLicense", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.ChangeUserLicense(userPrincipalName, azureObjectId, settings, offerToAdd, offerToRemove);
                TalleRex.Core.Log.WriteEnd("'{0}' ChangeUserLicense", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' ChangeUserLicense", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// Carries the DELETE verb for the WCF endpoint. The method is void, so an exception is the
        /// only failure signal; it is logged and then rethrown.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveLicenseFromUser(string userPrincipalName, string azureObjectId, OrganizationO365Settings orgSettings, O365Offer offer)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' RemoveLicenseFromUser", ProviderSettings.ProviderName);
                MicrosoftOnlineProvider.RemoveLicenseFromUser(userPrincipalName, azureObjectId, orgSettings, offer);
                TalleRex.Core.Log.WriteEnd("'{0}' RemoveLicenseFromUser", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError("'" + ProviderSettings.ProviderName + "' RemoveLicenseFromUser", ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the provider's licence list for one user, identified by principal name and
        /// object id. An empty or null list is returned as is.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<O365UserLicense> GetUserO365Licenses(string userPrincipalName, string azureObjectId, OrganizationO365Settings orgSettings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUserO365Licenses", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetUserO365Licenses(userPrincipalName, azureObjectId, orgSettings);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUserO365Licenses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError("'" + ProviderSettings.ProviderName + "' GetUserO365Licenses", ex);
                throw;
            }
        }

        /// <summary>
        /// Batch form of GetUserO365Licenses. The whole users array goes into one provider call
        /// under one log bracket, and the result is a single flat list rather than one list per
        /// user.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<O365UserLicense> GetUsersO365Licenses(OrganizationUser[] users, OrganizationO365Settings orgSettings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUsersO365Licenses", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetUsersO365Licenses(users, orgSettings);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUsersO365Licenses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError("'" + ProviderSettings.ProviderName + "' GetUsersO365Licenses", ex);
                throw;
            }
        }

        /// <summary>
        /// An organization-level query in which only settings is passed. The entitlements list
        /// comes back unchanged.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<O365Entitlement> GetO365Entitlements(OrganizationO365Settings settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetO365Entitlements", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetO365Entitlements(settings);
                TalleRex.Core.Log.WriteEnd("'{0}' GetO365Entitlements", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetO365Entitlements", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// domain is forwarded as given, without trimming or case change, so the provider sees
        /// exactly what the caller sent.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<DnsRecord> GetO365DomainDnsRecords(string domain, OrganizationO365Settings settings)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetO365DomainDnsRecords", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetO365DomainDnsRecords(domain, settings);
                TalleRex.Core.Log.WriteEnd("'{0}' GetO365DomainDnsRecords", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetO365DomainDnsRecords", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// skuId is forwarded with the user identifiers and is not checked here, so Guid.Empty
        /// reaches the provider like any other value.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<O365LicenseServicePlan> GetUserO365ServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings orgSettings, Guid skuId)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' GetUserO365ServicePlans", ProviderSettings.ProviderName);
                var result = MicrosoftOnlineProvider.GetUserO365ServicePlans(userPrincipalName, azureObjectId, orgSettings, skuId);
                TalleRex.Core.Log.WriteEnd("'{0}' GetUserO365ServicePlans", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' GetUserO365ServicePlans", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// The licenses list is handed over whole for the provider to apply. The method is void, so
        /// a failure shows only as the exception rethrown after WriteError.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateUserLicensesServicePlans(string userPrincipalName, string azureObjectId, OrganizationO365Settings orgSettings, List<O365UserLicense> licenses)
        {
            try
            {
                TalleRex.Core.Log.WriteStart("'{0}' UpdateUserLicensesServicePlans", ProviderSettings.ProviderName);
                MicrosoftOnlineProvider.UpdateUserLicensesServicePlans(userPrincipalName, azureObjectId, orgSettings, licenses);
                TalleRex.Core.Log.WriteEnd("'{0}' UpdateUserLicensesServicePlans", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                TalleRex.Core.Log.WriteError(String.Format("'{0}' UpdateUserLicensesServicePlans", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        #endregion
    }
}
