/*
 * Exposes Exchange Online mailbox, distribution group and mail contact operations, plus a
 * connection test, as web operations reachable both as classic ASMX SOAP methods and as WCF
 * operations, as the paired attribute sets on each method show. Every method has the same shape.
 * It takes its own name by reflection and builds a log header from the provider name and that
 * method name. It writes a start entry, forwards its arguments unchanged to
 * MicrosoftOnlineProvider, writes an end entry and returns the provider's result. On any exception
 * it logs the error under the same header and rethrows, so callers see the provider's own failure.
 * No state is kept between calls and no call order is required; each call reads only
 * ProviderSettings, MicrosoftOnlineProvider and its own arguments.
 */
using TalleRex.Core.Web.WCF;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using TalleRex.Core;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {
        /// <summary>
        /// The System.Web.Services attributes publish this as an ASMX web method whose incoming
        /// SOAP header is bound to the Settings member. OperationContract with WebGet publishes the
        /// same method as a WCF operation over HTTP GET. Every method below carries both sets, so
        /// an operation added here needs all five attributes to be reachable the same way.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailbox GetExchangeOnlineMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            // Taken by reflection so the log header follows the method if it is renamed. With a
            // provider named X, the header becomes 'X' GetExchangeOnlineMailbox.
            string methodName = MethodBase.GetCurrentMethod().Name;
            // Built before the try, so an exception while reading ProviderSettings here propagates
            // without any error entry being logged.
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                // WriteStart is inside the try, so a failure in logging itself is also passed to
                // WriteError and rethrown.
                Log.WriteStart(logHeader);
                // The cast runs inside the try. If the provider does not implement
                // IMicrosoftOnlineServices, the InvalidCastException is logged like any provider
                // failure and then rethrown.
                ExchangeOnlineMailbox mailbox = this.MicrosoftOnlineProvider.GetExchangeOnlineMailbox(credentials, identity);
                // Reached only when the provider call returns. On failure the log holds a start
                // entry and an error entry but no end entry.
                Log.WriteEnd(logHeader);

                return mailbox;
            }
            catch (Exception ex)
            {
                // The error entry reuses the start entry's header, so the two can be matched in
                // the log.
                Log.WriteError(logHeader, ex);
                // A bare throw rethrows the original exception with its stack trace, so the SOAP
                // or WCF layer receives the provider's exception itself rather than a wrapper.
                throw;
            }
        }

        /// <summary>
        /// The provider's list is returned as is, without a copy or a null check here, so a null or
        /// empty list reaches the caller unchanged.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                // The identity string is passed through unvalidated; an empty or unknown identity
                // is left for the provider to reject.
                List<ExchangeOnlineEmailAddress> addresses = this.MicrosoftOnlineProvider.GetDistributionGroupEmailAdresses(credentials, identity);
                Log.WriteEnd(logHeader);

                return addresses;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP PATCH for WCF. The address list is forwarded exactly as received, so
        /// whether it replaces or extends the group's addresses is decided by the provider, not
        /// here.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity, List<ExchangeOnlineEmailAddress> addresses)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                // With a provider named X, the log shows 'X' SetDistributionGroupEmailAdresses at
                // start and again at end or on error.
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.SetDistributionGroupEmailAdresses(credentials, identity, addresses);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Checks a single ExchangeOnlineEmailAddress per call; several addresses take one call
        /// each.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public bool CheckEmailAdressesAvailability(ExchangeOnlineCredentials credentials, ExchangeOnlineEmailAddress address)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                // There is no fallback value: if the provider throws, the caller gets the
                // exception, not false.
                bool result = this.MicrosoftOnlineProvider.CheckEmailAdressesAvailability(credentials, address);
                Log.WriteEnd(logHeader);

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Whatever the provider returns, including null, is passed through untouched to the
        /// caller.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineDistributionGroup dGroup = this.MicrosoftOnlineProvider.GetExchangeOnlineDistributionGroup(credentials, identity);
                Log.WriteEnd(logHeader);

                return dGroup;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Takes an update object rather than a full list of groups and hands it to the provider
        /// without inspecting it, so its contents are entirely the provider's to interpret.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void UpdateDistributionGroupMemberOf(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate updates)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.UpdateDistributionGroupMemberOf(credentials, identity, updates);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// The getter returns the same ExchangeOnlineDistributionGroupPermissions type that
        /// SetDistributionGroupPermissions accepts, so a caller can read, modify and send back one
        /// object.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineDistributionGroupPermissions permissions = this.MicrosoftOnlineProvider.GetDistributionGroupPermissions(credentials, identity);
                Log.WriteEnd(logHeader);

                return permissions;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP PATCH for WCF; the permissions object is forwarded whole with no merging
        /// done here.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupPermissions permissions)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.SetDistributionGroupPermissions(credentials, identity, permissions);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Takes no credentials, unlike the other operations here, so what is tested is set by the
        /// provider with no per-call input.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public bool TestConnection()
        {
            // No header variable is kept in this method; the header text is rebuilt by each log
            // call and reads, for a provider named X, 'X' TestConnection.
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                // Uses the format-and-arguments form of WriteStart and WriteEnd, while WriteError
                // below receives an already formatted string.
                Log.WriteStart("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);
                bool result = this.MicrosoftOnlineProvider.TestConnection();
                Log.WriteEnd("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

                return result;
            }
            catch (Exception ex)
            {
                // Formatted again here because no header was stored before the try, giving the
                // same text as the start entry.
                Log.WriteError(string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Returns nothing, so a caller learns of a failed enable only through the rethrown
        /// exception; a normal return is the only sign of success.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void EnableMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.EnableMailbox(credentials, identity);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Identical in attributes and logging to EnableMailbox, including WebGet; only the
        /// provider call differs.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public void DisableMailbox(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.DisableMailbox(credentials, identity);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// The ExchangeOnlineOutOfOffice result is the same type SetMailboxOofSettings accepts, so
        /// settings can be read, edited and written back.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineOutOfOffice GetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineOutOfOffice settings = this.MicrosoftOnlineProvider.GetMailboxOofSettings(credentials, identity);
                Log.WriteEnd(logHeader);

                return settings;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP PATCH for WCF; the settings object is passed whole, and any validation of
        /// its values happens in the provider.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineOutOfOffice settings)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.SetMailboxOofSettings(credentials, identity, settings);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// The group mail flow getter and setter share the ExchangeOnlineDistributionGroupMailFlow
        /// type, allowing a read-modify-write round trip.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineDistributionGroupMailFlow mailFlow = this.MicrosoftOnlineProvider.GetDistributionGroupMailFlow(credentials, identity);
                Log.WriteEnd(logHeader);

                return mailFlow;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// A failure in the provider leaves no end entry in the log, only start and error, which
        /// marks an update that did not complete.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.SetDistributionGroupMailFlow(credentials, identity, mailFlow);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the provider's ExchangeOnlineAccount for the identity unchanged, including null
        /// if the provider returns null.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineAccount GetAccount(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineAccount account = this.MicrosoftOnlineProvider.GetAccount(credentials, identity);
                Log.WriteEnd(logHeader);

                return account;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Looks a contact up by email address rather than by identity and returns the provider's
        /// answer directly.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public bool ContactExistWithEmail(ExchangeOnlineCredentials credentials, string email)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            // Built by concatenation rather than string.Format, but yields the same text, for
            // example 'X' ContactExistWithEmail.
            string logHeader = "'" + this.ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logHeader);
                bool result = this.MicrosoftOnlineProvider.ContactExistWithEmail(credentials, email);
                Log.WriteEnd(logHeader);

                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// The long filter is neither checked nor converted here; it reaches the provider exactly
        /// as sent.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public System.Collections.Generic.List<ExchangeOnlineContactsTableItem> GetMailContacts(ExchangeOnlineCredentials credentials, long filter)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                // The result list is returned without copying, so an empty result stays an empty
                // list and is not turned into an error.
                System.Collections.Generic.List<ExchangeOnlineContactsTableItem> results = this.MicrosoftOnlineProvider.GetMailContacts(credentials, filter);
                Log.WriteEnd(logHeader);

                return results;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP DELETE for WCF; success is signalled only by returning without an
        /// exception.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "DELETE")]
        public void RemoveContact(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.RemoveContact(credentials, identity);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP POST for WCF. Nothing is returned, so a caller needing the new contact
        /// has to query for it afterwards, for example with ContactExistWithEmail.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "POST")]
        public void CreateContact(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.CreateContact(credentials, newContact);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the same ExchangeOnlineContact type that SetContact accepts, so a contact can be
        /// read, edited and sent back.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineContact GetContact(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineContact contact = this.MicrosoftOnlineProvider.GetContact(credentials, identity);
                Log.WriteEnd(logHeader);

                return contact;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP PATCH for WCF; the contact object is passed whole together with the
        /// identity it applies to.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetContact(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContact contact)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.SetContact(credentials, identity, contact);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Contact mail flow uses its own ExchangeOnlineContactMailFlow type, separate from the
        /// group and mailbox mail flow types.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineContactMailFlow GetContactMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                ExchangeOnlineContactMailFlow contactFlow = this.MicrosoftOnlineProvider.GetContactMailFlow(credentials, identity);
                Log.WriteEnd(logHeader);

                return contactFlow;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP PATCH for WCF; like every setter here, any failure is logged under the
        /// method's header and rethrown.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebInvoke(Method = "PATCH")]
        public void SetContactMailFlow(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineContactMailFlow contactFlow)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                this.MicrosoftOnlineProvider.SetContactMailFlow(credentials, identity, contactFlow);
                Log.WriteEnd(logHeader);
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }

        /// <summary>
        /// Reads mailbox mail flow with the same pass-through pattern, returning
        /// ExchangeOnlineMailboxMailFlow as the provider produced it.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logHeader = string.Format("'{0}' {1}", this.ProviderSettings.ProviderName, methodName);

            try
            {
                Log.WriteStart(logHeader);
                // A null result from the provider is not treated as an error here; only an
                // exception reaches WriteError.
                ExchangeOnlineMailboxMailFlow mailFlow = this.MicrosoftOnlineProvider.GetMailboxMailFlow(credentials, identity);
                Log.WriteEnd(logHeader);

                return mailFlow;
            }
            catch (Exception ex)
            {
                Log.WriteError(logHeader, ex);
                throw;
            }
        }
    }
}
