/*
 * Exposes Microsoft Online operations as web methods: Exchange Online devices and mailbox usage,
 * tenant service information and events, OneDrive and user checks, Azure and Partner Center
 * billing, security policy, Azure AD application setup, mailbox signatures and Skype for Business
 * Online settings. Every method passes its arguments unchanged to MicrosoftOnlineProvider and
 * returns what it gets back, adding nothing beyond call logging. Some methods wrap the call in
 * Log.WriteStart, Log.WriteEnd and Log.WriteError and then rethrow. Two OneDrive methods log a
 * failure and return an empty list instead, and the rest forward without logging. Each method is
 * published both to ASMX SOAP and to WCF, with WebGet or WebInvoke setting its HTTP verb.
 */
using System;
using Microsoft.Web.Services3;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Services;

using TalleRex.Core;
using TalleRex.Core.Web.WCF;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.ServiceModel.Activation;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices, Providers.Base.SharePointOnlineServices.ISharePointOnlineService, Providers.ExchangeOnlineServices.IExchangeOnlineServer, Providers.MicrosoftOnlineServices.AzureAD.IAzureService, Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService, Providers.MicrosoftOnlineServices.AzureInformationProtection.IAzureInformationProtectionService
    {
        #region ExchangeOnlineServices.IExchangeOnlineServer

        /// <summary>
        /// Fetches one mobile device by id for the given Exchange Online credentials. WebMethod
        /// serves the ASMX SOAP endpoint, while OperationContract and WebGet publish the same
        /// method to WCF as an HTTP GET, so both hosts run this one body.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice GetMobileDevice(Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id)
        {
            // MethodBase.GetCurrentMethod() reads the running method's name at run time, so the
            // log label follows the method name without a hard-coded string, at the cost of a
            // reflection lookup on each call.
            string logModeName = MethodBase.GetCurrentMethod().Name;
            // Worked example: with a provider name of Tenant1 the label becomes 'Tenant1'
            // GetMobileDevice, quotes included. The same text is used for the start, end and error
            // entries so they can be matched in the log.
            string logFormatName =
                    "'" + ProviderSettings.ProviderName + "' " + logModeName;

            try
            {
                // The start entry is written inside the try block, so a failure while writing it
                // is also reported through WriteError and rethrown.
                Log.WriteStart(logFormatName);
                Providers.Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice value = MicrosoftOnlineProvider.GetMobileDevice(credentials, id);
                // WriteEnd is reached only when the provider call returned without throwing, so a
                // start entry with no matching end entry marks a failed call.
                Log.WriteEnd(logFormatName);
                return value;
            }
            catch (Exception ex)
            {
                Log.WriteError(logFormatName, ex);
                // A bare throw rethrows the same exception with its original stack trace, so the
                // caller still sees the provider's failure after it has been logged; nothing is
                // returned on this path.
                throw;
            }
        }

        /// <summary>
        /// Passes the device id to the provider's wipe operation. The WCF binding exposes it
        /// through WebGet as an HTTP GET, the same verb as the read methods.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public void WipeDataFromDevice(Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id)
        {
            // Same logging pattern as GetMobileDevice: the label is built from the provider name
            // and this method's reflected name.
            string logModeName = MethodBase.GetCurrentMethod().Name;
            string logFormatName =
                    "'" + ProviderSettings.ProviderName + "' " + logModeName;

            try
            {
                Log.WriteStart(logFormatName);
                // Returns nothing, so success is signalled only by the absence of an exception; a
                // provider failure surfaces through the catch block below.
                MicrosoftOnlineProvider.WipeDataFromDevice(credentials, id);
                Log.WriteEnd(logFormatName);
            }
            catch (Exception ex)
            {
                Log.WriteError(logFormatName, ex);
                throw;
            }
        }

        /// <summary>
        /// Forwards a cancellation request for the device with the given id. The id is passed
        /// through unchecked, so an empty or unknown id is left for the provider to handle.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public void CancelRemoteWipeRequest(Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id)
        {
            string logModeName = MethodBase.GetCurrentMethod().Name;
            string logFormatName =
                    "'" + ProviderSettings.ProviderName + "' " + logModeName;

            try
            {
                Log.WriteStart(logFormatName);
                MicrosoftOnlineProvider.CancelRemoteWipeRequest(credentials, id);
                Log.WriteEnd(logFormatName);
            }
            catch (Exception ex)
            {
                Log.WriteError(logFormatName, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to the HTTP DELETE verb through WebInvoke for WCF, unlike the other device
        /// methods, while the ASMX side still takes a normal SOAP call.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "DELETE")]
        [SoapHeader("Settings")]
        public void RemoveDevice(Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string id)
        {
            string logModeName = MethodBase.GetCurrentMethod().Name;
            string logFormatName =
                    "'" + ProviderSettings.ProviderName + "' " + logModeName;

            try
            {
                Log.WriteStart(logFormatName);
                // Any exception from the provider skips WriteEnd, is logged with the label and is
                // rethrown unchanged.
                MicrosoftOnlineProvider.RemoveDevice(credentials, id);
                Log.WriteEnd(logFormatName);
            }
            catch (Exception ex)
            {
                Log.WriteError(logFormatName, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns detailed storage usage for one mailbox. archiveDatabase and
        /// litigationHoldEnabled are passed straight through, so how they affect the figures is
        /// decided by the provider.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled)
        {
            string logModeName = MethodBase.GetCurrentMethod().Name;
            string logFormatName =
                    "'" + ProviderSettings.ProviderName + "' " + logModeName;

            try
            {
                Log.WriteStart(logFormatName);
                Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailed usage = MicrosoftOnlineProvider.GetMailboxStorageUsageDetailed(credentials, mailboxName, archiveDatabase, litigationHoldEnabled);
                Log.WriteEnd(logFormatName);
                // The usage object is returned exactly as the provider built it, so a null from
                // the provider also reaches the caller.
                return usage;
            }
            catch (Exception ex)
            {
                Log.WriteError(logFormatName, ex);
                throw;
            }
        }
        #endregion


        #region UsersManagement
        /// <summary>
        /// Reads service information for a tenant in the given locale. This method and the next one
        /// log through format strings instead of a prebuilt label.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.CommunicationService.ServiceInformationList GetServiceInformationForTenant(Providers.HostedSolution.OrganizationO365Settings settings, string locale)
        {
            string logModeName = MethodBase.GetCurrentMethod().Name;
            try
            {
                // WriteStart and WriteEnd take the format and its arguments. For example, '{0}'
                // {1} with Tenant1 and GetServiceInformationForTenant gives 'Tenant1'
                // GetServiceInformationForTenant.
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, logModeName);
                var value = MicrosoftOnlineProvider.GetServiceInformationForTenant(settings, locale);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, logModeName);
                return value;
            }
            catch (Exception ex)
            {
                // WriteError receives the message and the exception as separate arguments, so the
                // text is formatted here with string.Format first.
                Log.WriteError(string.Format("'{0}' {1}", ProviderSettings.ProviderName, logModeName), ex);
                throw;
            }
        }

        /// <summary>
        /// Forwards the event types, pastDays and locale unchanged. Nothing is checked here, so a
        /// null array or a zero or negative day count reaches the provider as given.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.CommunicationService.TenantDomainEventList GetEventsForTenant(Providers.HostedSolution.OrganizationO365Settings settings, Providers.MicrosoftOnlineServices.CommunicationService.EventType[] eventTypes, int pastDays, string locale)
        {
            string logModeName = MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, logModeName);
                var value = MicrosoftOnlineProvider.GetEventsForTenant(settings, eventTypes, pastDays, locale);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, logModeName);
                return value;
            }
            catch (Exception ex)
            {
                Log.WriteError(string.Format("'{0}' {1}", ProviderSettings.ProviderName, logModeName), ex);
                throw;
            }
        }
        #endregion

        #region Operations Center
        /// <summary>
        /// Collects OneDrive information for the listed user principal names. Unlike the methods
        /// above, a failure does not propagate: it is logged and an empty list is returned.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public List<Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo> GetO365OneDrivesInfo(Providers.HostedSolution.OrganizationO365Settings o365Settings, string[] usersPrincipalNames)
        {
            try
            {
                // The log label is a literal rather than the reflected method name, so renaming
                // the method leaves the log text unchanged.
                Log.WriteStart("'{0}' GetO365OneDrivesInfo", ProviderSettings.ProviderName);
                var value = MicrosoftOnlineProvider.GetO365OneDrivesInfo(o365Settings, usersPrincipalNames);
                Log.WriteEnd("'{0}' GetO365OneDrivesInfo", ProviderSettings.ProviderName);
                return value;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetO365OneDrivesInfo", ex);
                // Callers cannot tell a failed lookup from an empty result by the return value
                // alone; only the error log records the difference.
                return new List<Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo>();
            }
        }

        /// <summary>
        /// Passes straight through with no logging or catch block, so any exception from the
        /// provider reaches the caller without being logged by this class.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetUserPasswordExpiryInfo(Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            return MicrosoftOnlineProvider.GetUserPasswordExpiryInfo(o365Settings, userPrincipalName);
        }


        /// <summary>
        /// Same shape as GetO365OneDrivesInfo, but calls the provider's item-count variant;
        /// failures are again logged and turned into an empty list.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public List<Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo> GetO365OneDrivesInfoWithItemsNumber(Providers.HostedSolution.OrganizationO365Settings o365Settings, string[] usersPrincipalNames)
        {
            try
            {
                // The literal label reads GetO365OneDrivesInfoWithItemsInfo, and that is the text
                // to search for in the log for this method.
                Log.WriteStart("'{0}' GetO365OneDrivesInfoWithItemsInfo", ProviderSettings.ProviderName);
                var value = MicrosoftOnlineProvider.GetO365OneDrivesInfoWithItemsNumber(o365Settings, usersPrincipalNames);
                Log.WriteEnd("'{0}' GetO365OneDrivesInfoWithItemsInfo", ProviderSettings.ProviderName);
                return value;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetO365OneDrivesInfoWithItemsInfo", ex);
                return new List<Providers.MicrosoftOnlineServices.Office365.O365OneDriveInfo>();
            }
        }

        /// <summary>
        /// Takes no tenant settings or user name; it only forwards the call and returns the
        /// provider's result.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.MsolUserPasswordExpiryInfo GetPartnerPasswordExpiryInfo()
        {
            return MicrosoftOnlineProvider.GetPartnerPasswordExpiryInfo();
        }

        /// <summary>
        /// Returns the provider's boolean directly. No logging wraps this method or the two user
        /// checks below, so their exceptions propagate unlogged here.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public bool OrgAdminImpersonationAssignmentIfNotYet(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.OrgAdminImpersonationAssignmentIfNotYet(o365Settings);
        }

        /// <summary>
        /// Forwards the tenant settings and user principal name and returns the provider's answer
        /// unchanged.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public bool O365UserHasMailbox(Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            return MicrosoftOnlineProvider.O365UserHasMailbox(o365Settings, userPrincipalName);
        }

        /// <summary>
        /// Same pass-through form as O365UserHasMailbox, with the same two arguments forwarded in
        /// the same order.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public bool CheckO365UserAvailability(Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName)
        {
            return MicrosoftOnlineProvider.CheckO365UserAvailability(o365Settings, userPrincipalName);
        }
        #endregion


        #region AzureService
        /// <summary>
        /// Returns the Azure rate card for the given currency and region; both strings are
        /// forwarded without validation.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.AzureBilling.RateCard GetAzureRateCard(string currency, string region)
        {
            return MicrosoftOnlineProvider.GetAzureRateCard(currency, region);
        }

        /// <summary>
        /// Forwards the customer and subscription ids, the two UTC times and the granularity as
        /// received. No check is made that the start time precedes the end time.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecord[] GetAzureUtilizationRecords(string customerId, string subscriptionId, DateTime startTimeUtc, DateTime endTimeUtc, Providers.MicrosoftOnlineServices.AzureBilling.UtilizationGranularity granularity)
        {
            try
            {
                Log.WriteStart("'{0}' GetAzureUtilizationRecords", ProviderSettings.ProviderName);
                var value = MicrosoftOnlineProvider.GetAzureUtilizationRecords(customerId, subscriptionId, startTimeUtc, endTimeUtc, granularity);
                // The end entry adds the number of records received, for example 'Tenant1'
                // GetAzureUtilizationRecords. 24 records received. Because it reads value.Length,
                // a null result from the provider lands in the catch block, where it is logged and
                // rethrown.
                Log.WriteEnd("'{0}' GetAzureUtilizationRecords. {1} records received", ProviderSettings.ProviderName, value.Length);
                return value;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetAzureUtilizationRecords", ex);
                throw;
            }
        }

        /// <summary>
        /// Forwards the customer and subscription ids and returns the provider's string array
        /// unchanged.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public string[] GetAzurePlanSubscriptions(string customerId, string subscriptionId)
        {
            return MicrosoftOnlineProvider.GetAzurePlanSubscriptions(customerId, subscriptionId);
        }

        /// <summary>
        /// Passes the customer id, currency and invoice period to the provider. There is no logging
        /// around this call.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.AzureBilling.UtilizationRecordAzurePlan[] GetAzurePlanUtilizationRecords(string customerId, string currency, Providers.Base.MicrosoftOnlineServices.AzureBilling.AzurePlanInvoicePeriod period)
        {
            return MicrosoftOnlineProvider.GetAzurePlanUtilizationRecords(customerId, currency, period);
        }

        /// <summary>
        /// Fetches one Partner Center subscription by customer id and subscription id, with no
        /// logging or error handling here.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.PartnerCenter.Subscription GetCustomerSubscription(string customerId, string subscriptionId)
        {
            return MicrosoftOnlineProvider.GetCustomerSubscription(customerId, subscriptionId);
        }

        /// <summary>
        /// Bound to HTTP PATCH for WCF. The new friendly name is forwarded as given, with no check
        /// for null or empty text.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [SoapHeader("Settings")]
        public void UpdateSubscriptionFriendlyName(string customerId, string subscriptionId, string newFriendlyName)
        {
            MicrosoftOnlineProvider.UpdateSubscriptionFriendlyName(customerId, subscriptionId, newFriendlyName);
        }

        /// <summary>
        /// Takes no arguments and returns the partner billing profile exactly as the provider
        /// supplies it.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.PartnerCenter.PartnerBillingProfile GetPartnerBillingProfile()
        {
            return MicrosoftOnlineProvider.GetPartnerBillingProfile();
        }

        #region SharePoint Online

        /// <summary>
        /// Bound to HTTP PATCH for WCF and returns nothing, so a failed update shows only as an
        /// exception from the provider.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [SoapHeader("Settings")]
        public void UpdateSubscriptionSecurityPolicy(Providers.HostedSolution.OrganizationO365Settings orgSettings, Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy securityPolicy)
        {
            MicrosoftOnlineProvider.UpdateSubscriptionSecurityPolicy(orgSettings, securityPolicy);
        }

        /// <summary>
        /// Returns the provider's boolean for the given role; the role string is passed on
        /// unchanged.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public bool IsAssignApiAppWithRoleToSubscription(Providers.HostedSolution.OrganizationO365Settings orgSettings, string role)
        {
            return MicrosoftOnlineProvider.IsAssignApiAppWithRoleToSubscription(orgSettings, role);
        }

        /// <summary>
        /// Returns the provider's BoolResult for the tenant settings without inspecting it.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.Common.BoolResult CheckAdminCredentials(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.CheckAdminCredentials(o365Settings);
        }

        /// <summary>
        /// Forwards the organization settings and subscription id and returns the provider's policy
        /// object.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.SecurityCenter.SecurityPolicy GetSecurityPolicy(Providers.HostedSolution.OrganizationO365Settings orgSettings, string subscriptionId)
        {
            return MicrosoftOnlineProvider.GetSecurityPolicy(orgSettings, subscriptionId);
        }

        #endregion SharePoint Online


        #region AzureAD

        /// <summary>
        /// Bound to HTTP POST. The nullable Guid is returned as the provider gives it, so a null
        /// reaches the caller unchanged.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        [SoapHeader("Settings")]
        public Guid? CreateCSPBillingUsageApplicationForTenant(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.CreateCSPBillingUsageApplicationForTenant(o365Settings);
        }

        /// <summary>
        /// Exposed through WebGet; the provider's BoolResult is passed back without inspection.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.Common.BoolResult AssignSubscriptionsContributorRoleToTenantAdmin(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.AssignSubscriptionsContributorRoleToTenantAdmin(o365Settings);
        }

        /// <summary>
        /// Bound to HTTP DELETE through WebInvoke and returns the provider's BoolResult as is.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        [SoapHeader("Settings")]
        public Providers.Common.BoolResult RemoveCSPBillingUsageApplicationFromTenant(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.RemoveCSPBillingUsageApplicationFromTenant(o365Settings);
        }

        #endregion AzureAD

        #endregion


        #region Exchange Online
        /// <summary>
        /// Sets a mailbox signature in both HTML and plain-text forms. The credentials come last
        /// here, unlike in the device methods above, so arguments must be passed in this order.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [SoapHeader("Settings")]
        public void SetMailboxSignature(string identity, string signatureHtml, string signatureText, Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string logModeName = MethodBase.GetCurrentMethod().Name;
            // Builds the label with string.Format instead of concatenation, which gives the same
            // form, for example 'Tenant1' SetMailboxSignature.
            string logFormatName = string.Format("'{0}' {1}", ProviderSettings.ProviderName, logModeName);

            try
            {
                Log.WriteStart(logFormatName);
                MicrosoftOnlineProvider.SetMailboxSignature(identity, signatureHtml, signatureText, credentials);
                Log.WriteEnd(logFormatName);
            }
            catch (Exception ex)
            {
                Log.WriteError(logFormatName, ex);
                // Rethrows after logging, so a failed update still reaches the caller.
                throw;
            }
        }
        #endregion Exchange Online

        #region Skype for Business online
        /// <summary>
        /// Returns the provider's array of Skype Online users for the tenant; this region adds no
        /// logging.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]

        public Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[] GetSkypeOnlineUsers(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.GetSkypeOnlineUsers(o365Settings);
        }

        /// <summary>
        /// Also returns an array even though it takes a single user principal name and object id.
        /// Both are forwarded, and the provider decides how they are matched.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser[] GetSkypeOnlineUser(Providers.HostedSolution.OrganizationO365Settings o365Settings, string userPrincipalName, string objectId)
        {
            return MicrosoftOnlineProvider.GetSkypeOnlineUser(o365Settings, userPrincipalName, objectId);
        }

        /// <summary>
        /// Bound to HTTP PATCH. organizationId, userPrincipalName, azureObjectId and plan are
        /// forwarded to the provider in that order.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [SoapHeader("Settings")]
        public Providers.Common.BoolResult SetSkypeOnlineUserPlan(Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId, Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUserPlan plan)
        {
            return MicrosoftOnlineProvider.SetSkypeOnlineUserPlan(o365Settings, organizationId, userPrincipalName, azureObjectId, plan);
        }

        /// <summary>
        /// Takes the policy type as HostedSolution.LyncPolicyType together with a name, and returns
        /// the provider's string array.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public string[] GetSkypeOnlinePolicyList(Providers.HostedSolution.OrganizationO365Settings o365Settings, HostedSolution.LyncPolicyType type, string name)
        {
            return MicrosoftOnlineProvider.GetSkypeOnlinePolicyList(o365Settings, type, name);
        }

        /// <summary>
        /// Returns a single SkypeOnlineUser rather than an array, built by the provider from the
        /// organization, principal name and object id.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.Skype4BOnline.SkypeOnlineUser GetSkypeOnlineUserGeneralSettings(Providers.HostedSolution.OrganizationO365Settings o365Settings, string organizationId, string userPrincipalName, string azureObjectId)
        {
            return MicrosoftOnlineProvider.GetSkypeOnlineUserGeneralSettings(o365Settings, organizationId, userPrincipalName, azureObjectId);
        }

        /// <summary>
        /// Forwards the tenant settings and returns the provider's federation settings object.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings GetFederationSettings(Providers.HostedSolution.OrganizationO365Settings o365Settings)
        {
            return MicrosoftOnlineProvider.GetFederationSettings(o365Settings);
        }

        /// <summary>
        /// Bound to HTTP PATCH, and returns whatever settings object the provider hands back for
        /// the update.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        [SoapHeader("Settings")]
        public Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings SetFederationSettings(Providers.HostedSolution.OrganizationO365Settings o365Settings, Providers.MicrosoftOnlineServices.Skype4BOnline.TenantFederationSettings federationSettings)
        {
            return MicrosoftOnlineProvider.SetFederationSettings(o365Settings, federationSettings);
        }
        #endregion Skype for Business OnlineTenants


    }
}
