/*
 * Exposes Exchange Online transport rules, dynamic distribution groups and their settings, mailbox
 * full-access permissions, mailbox usage and Azure AD devices as web operations, each published
 * both as an ASMX SOAP method and as a WCF contract operation. Every method follows the same path.
 * It builds a log label from the configured provider name and its own method name, writes a start
 * entry, and forwards its arguments unchanged to the same-named member of MicrosoftOnlineProvider.
 * It then writes an end entry and returns the provider's result. On any exception it writes an
 * error entry and rethrows the same exception. The methods keep no state of their own; they only
 * read ProviderSettings and MicrosoftOnlineProvider and write through Log.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Services;
using TalleRex.Core;
using TalleRex.Core.Web;
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.Reflection;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Core.Web.WCF;
using System.ServiceModel.Web;


namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    using SharePointOnline = TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
    using AzureAD = TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
    using Skype4BOnline = TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
    using AzureInformationProtection = TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices, Base.SharePointOnlineServices.ISharePointOnlineService, IExchangeOnlineServer,
        AzureAD.IAzureService, Skype4BOnline.ISkypeOnlineService, AzureInformationProtection.IAzureInformationProtectionService
    
    {
        #region ExchangeOnline
        #region Transport rules

        /// <summary>
        /// The two attribute lines publish the method twice: the first pair for the ASMX SOAP
        /// endpoint, the second for the WCF contract, where WebGet binds it to HTTP GET. The
        /// unqualified SoapHeader on the second line resolves through this file's using directives,
        /// not System.Web.Services.Protocols, and both bind the header to the member named
        /// "Settings".
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineTransportRule[] GetTransportRules(ExchangeOnlineCredentials credentials, string identity,
            bool getOnlyBasicInfo = false)
        {
            // GetCurrentMethod returns the method now running, so Name is "GetTransportRules"
            // here; reading it by reflection keeps the log label in step with the method's real
            // name.
            string methodName = MethodBase.GetCurrentMethod().Name;
            // The label is the provider name in single quotes, a space, then the method name; a
            // provider named Demo gives "'Demo' GetTransportRules". It is built before the try, so
            // an exception while reading ProviderSettings leaves with no log entry at all.
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            // The try covers only logging and the provider call, so every failure in the forwarded
            // work passes through the catch below.
            try
            {
                // The start entry comes first, so each later end or error entry carries a matching
                // start with the same label.
                Log.WriteStart(logProvider);
                // The provider is cast to IMicrosoftOnlineServices by MicrosoftOnlineProvider. If
                // the configured provider does not implement that interface, the cast throws
                // InvalidCastException, which is logged and rethrown like any provider error. The
                // return value is passed through unchanged and is not logged.
                var ret = MicrosoftOnlineProvider.GetTransportRules(credentials, identity, getOnlyBasicInfo);
                // WriteEnd is reached only when the provider call returns. A thrown exception
                // skips it, so in the log a start followed by an error and no end marks a failed
                // call.
                Log.WriteEnd(logProvider);
                // Whatever the provider returns, including null or an empty array, goes back to
                // the caller unchanged.
                return ret;
            }
            catch (Exception ex)
            {
                // The error entry reuses the start entry's label, so a failure can be paired with
                // the call that began it.
                Log.WriteError(logProvider, ex);
                // A bare throw rethrows the original exception object with its stack trace intact,
                // whereas "throw ex" would restart the trace at this line.
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP POST for WCF. The returned string is exactly what the provider's
        /// CreateTransportRule gives back; nothing here inspects or reshapes it.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "POST"), SoapHeader("Settings")]
        public string CreateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The rule object is forwarded as received; no null or field check is made here,
                // so any such check happens in the provider or not at all.
                var ret = MicrosoftOnlineProvider.CreateTransportRule(credentials, rule);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP PATCH for WCF clients; the SOAP binding is the same as for every other
        /// method.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // A false result is not treated as a failure: it produces an end entry, not an
                // error entry, and reaches the caller as a plain false.
                var ret = MicrosoftOnlineProvider.UpdateTransportRule(credentials, rule);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP DELETE for WCF. The rule is named only by its identity string, not by a
        /// rule object.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "DELETE"), SoapHeader("Settings")]
        public bool RemoveTransportRule(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The identity is not checked here, so a null or empty string reaches the provider
                // as is.
                var ret = MicrosoftOnlineProvider.RemoveTransportRule(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the update methods, this one is bound with WebGet, so a WCF client calls it with
        /// HTTP GET; the SOAP binding is unaffected.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public bool EnableTransportRule(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The provider decides what enabling means and what the bool reports; this wrapper
                // only logs around the call.
                var ret = MicrosoftOnlineProvider.EnableTransportRule(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Same bindings and logging as EnableTransportRule; changing the verb of one without the
        /// other would give clients two different calling styles for a matching pair.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public bool DisableTransportRule(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // As with the other bool methods, a false from the provider still ends with an end
                // entry rather than an error entry.
                var ret = MicrosoftOnlineProvider.DisableTransportRule(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP PATCH. It takes the rule identity and the new priority as separate values
        /// instead of a full rule object.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateTransportRulePriority(ExchangeOnlineCredentials credentials, string identity, int priority)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // No range check is made on priority here; zero, negative or very large values are
                // passed to the provider exactly as received.
                var ret = MicrosoftOnlineProvider.UpdateTransportRulePriority(credentials, identity, priority);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        #endregion


        #region ExchangeOnlineDynamicDistributionGroup

        /// <summary>
        /// Dynamic distribution group operations follow the same wrap-and-forward pattern as the
        /// transport rules; reads are bound with WebGet and take an identity string.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The identity string is forwarded unchanged; the returned array, null or empty
                // included, goes back as the provider gives it.
                var ret = MicrosoftOnlineProvider.GetExchangeOnlineDynamicDistributionGroups(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP POST. Like CreateTransportRule, it returns the provider's string without
        /// inspecting it.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "POST"), SoapHeader("Settings")]
        public string CreateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The group object is forwarded without any null check.
                var ret = MicrosoftOnlineProvider.CreateExchangeOnlineDynamicDistributionGroup(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP PATCH; it takes the whole group object rather than one settings section.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // A false result from the provider is returned as is and logged as a normal end.
                var ret = MicrosoftOnlineProvider.UpdateExchangeOnlineDynamicDistributionGroup(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP DELETE and keyed only by the identity string.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "DELETE"), SoapHeader("Settings")]
        public bool RemoveExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The identity is forwarded unchanged; an unknown identity is handled, or not, by
                // the provider.
                var ret = MicrosoftOnlineProvider.RemoveExchangeOnlineDynamicDistributionGroup(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the same type that UpdateDynamicDistributionGroupMailTip accepts, so a client
        /// can read the mail-tip settings, change them and send the object back.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // Any null the provider returns for this identity goes back to the caller
                // unchanged.
                var ret = MicrosoftOnlineProvider.GetDynamicDistributionGroupMailTip(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// The parameter named group holds the mail-tip settings object, not a group object; it is
        /// forwarded as received under PATCH.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.UpdateDynamicDistributionGroupMailTip(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Getter of a pair with UpdateDynamicDistributionGroupDeliveryManagement; both use the
        /// same delivery-management type, so read-modify-write needs no conversion here.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The result object is passed through without inspection or logging.
                var ret = MicrosoftOnlineProvider.GetDynamicDistributionGroupDeliveryManagement(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to HTTP PATCH; the settings object goes to the provider without any check.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.UpdateDynamicDistributionGroupDeliveryManagement(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Delegation getter, paired by type with UpdateDynamicDistributionGroupDelegation.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // Forwarded and returned unchanged, as in the other getters.
                var ret = MicrosoftOnlineProvider.GetDynamicDistributionGroupDelegation(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }

        }

        /// <summary>
        /// Takes the delegation settings object, not a whole group, despite the parameter name;
        /// bound to PATCH.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.UpdateDynamicDistributionGroupDelegation(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Message-approval getter, paired by type with
        /// UpdateDynamicDistributionGroupMessageApproval.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.GetDynamicDistributionGroupMessageApproval(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Bound to PATCH; the approval settings are forwarded without validation and the
        /// provider's bool is returned unchanged.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.UpdateDynamicDistributionGroupMessageApproval(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Email-options getter, paired by type with UpdateDynamicDistributionGroupEmailOptions
        /// below.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.GetDynamicDistributionGroupEmailOptions(credentials, identity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Final PATCH method of the dynamic group set; it logs and forwards exactly like its
        /// siblings.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "PATCH"), SoapHeader("Settings")]
        public bool UpdateDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupEmailOptions group)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                var ret = MicrosoftOnlineProvider.UpdateDynamicDistributionGroupEmailOptions(credentials, group);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        #endregion

        #endregion

        #region Azure AD

        /// <summary>
        /// Unlike the Exchange methods, this takes organization-level settings of type
        /// HostedSolution.OrganizationO365Settings instead of ExchangeOnlineCredentials; AzureAD
        /// resolves through the alias declared at the top of the namespace.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public AzureAD.AadDevice[] GetAllDevices(HostedSolution.OrganizationO365Settings o365Setting)
        {
            // The label and logging steps are the same as in the Exchange methods, so Azure AD
            // calls appear in the same log format.
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // The call goes straight to MicrosoftOnlineProvider, though GetAllDevices is not an
                // Exchange Online member.
                var ret = MicrosoftOnlineProvider.GetAllDevices(o365Setting);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        #endregion

        #region ExchangeOnline Manage Mailbox 

        /// <summary>
        /// Bound to HTTP POST. The automapping flag is forwarded as given; this wrapper attaches no
        /// meaning to it.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebInvoke(Method = "POST"), SoapHeader("Settings")]
        public bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity, bool automapping)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // Both identities are forwarded in the order received; swapping them at a call
                // site swaps them at the provider too.
                var ret = MicrosoftOnlineProvider.AddMailboxPermissionFullAccess(credentials, accessForIdentity, accessByIdentity, automapping);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        /// <summary>
        /// Read-only check bound with WebGet, taking the same two identities as
        /// AddMailboxPermissionFullAccess.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public bool IsMailboxPermissionFullAccessExist(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // Both true and false come back as normal results with an end entry; only an
                // exception produces an error entry.
                var ret = MicrosoftOnlineProvider.IsMailboxPermissionFullAccessExist(credentials, accessForIdentity, accessByIdentity);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logProvider, ex);
                throw;
            }
        }
        #endregion

        #region GetExchangeOnlineMailboxUsageAndLimitOnly
        /// <summary>
        /// Bound with WebGet; the mailbox is named by mailboxName rather than an identity
        /// parameter.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract, WebGet, SoapHeader("Settings")]
        public ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;
            string logProvider = "'" + ProviderSettings.ProviderName + "' " + methodName;

            try
            {
                Log.WriteStart(logProvider);
                // mailboxName is forwarded without a null or empty check, and the usage object is
                // returned unchanged.
                var ret = MicrosoftOnlineProvider.GetExchangeOnlineMailboxUsageAndLimitOnly(credentials, mailboxName);
                Log.WriteEnd(logProvider);
                return ret;
            }
            catch (Exception ex)
            {
                // The error entry carries this method's label, matching its start entry.
                Log.WriteError(logProvider, ex);
                throw;
            }
        }

        #endregion
    }
}
