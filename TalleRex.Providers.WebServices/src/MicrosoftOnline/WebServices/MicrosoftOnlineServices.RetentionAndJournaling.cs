/*
 * Exposes Exchange Online mail flow, retention tag and policy, journaling, transport config,
 * outbound connector, mailbox statistics and mobile device operations as ASMX web methods and as
 * WCF operations. Each method forwards to one MicrosoftOnlineProvider call. Every method follows
 * the same shape: it builds a log label from ProviderSettings.ProviderName and its own name,
 * writes a start entry, passes its arguments through unchanged, writes an end entry and returns
 * the provider's result as-is. Any exception is logged under that label and rethrown. Reads are
 * marked WebGet, and writes use WebInvoke with POST for creation, PATCH for updates and settings,
 * and DELETE for removal. All methods bind the Settings SOAP header for both stacks.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.ServiceModel;
using System.ServiceModel.Web;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Core.Web.WCF;
using TalleRex.Core.Web.WebServices;

using TalleRex.Providers.Common;
using TalleRex.Providers.Exchange;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Web;
using TalleRex.Providers.OS;
using TalleRex.Providers;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
	public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, TalleRex.Providers.MicrosoftOnlineServices.IMicrosoftOnlineServices,
        TalleRex.Providers.Base.SharePointOnlineServices.ISharePointOnlineService,
		ExchangeOnlineServices.IExchangeOnlineServer,
        TalleRex.Providers.MicrosoftOnlineServices.AzureAD.IAzureService,
        TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService,
        TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection.IAzureInformationProtectionService
	{
		#region ExchangeOnlineServices.IExchangeOnlineServer

		/// <summary>
		/// Applies a mail flow object to the mailbox named by identity. PATCH routes it over WCF
		/// web HTTP, while WebMethod and OperationContract expose the same method to ASMX and WCF
		/// SOAP clients. It returns nothing, so the only sign of failure is an exception.
		/// </summary>
		[WebInvoke(Method = "PATCH")]
		[WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
		public void SetMailboxMailFlow(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, Base.ExchangeOnlineServices.ExchangeOnlineMailboxMailFlow mailFlow)
		{
			// GetCurrentMethod reads the running method through reflection, so the value here is
			// "SetMailboxMailFlow" without a hand-typed literal. When this block is copied into
			// another method, the label picks up that method's name by itself.
			string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
			// With a provider name of Hosted, the label is "'Hosted' SetMailboxMailFlow". The same
			// string goes to the start, end and error entries, so the three can be matched in the
			// log.
			string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
			// WriteStart is inside the try, so an exception raised by the logger itself also
			// reaches WriteError and is rethrown.
			try
			{
				Log.WriteStart(logStart);
				MicrosoftOnlineProvider.SetMailboxMailFlow(credentials, identity, mailFlow);
				// The end entry is written only when the provider call returns normally, so a
				// failed run leaves a start entry followed by an error entry. Because this line
				// sits inside the try, an exception here is reported as an error even though the
				// provider call has already completed.
				Log.WriteEnd(logStart);
			}
			catch (Exception ex)
			{
				// The error entry reuses the start label, so it lines up with the start entry
				// written for this call.
				Log.WriteError(logStart, ex);
				// The bare throw rethrows the same exception object with its original stack trace,
				// so the SOAP or WCF layer reports the provider's own failure. Without it the
				// error would be swallowed and the caller would see a normal return.
				throw;
			}
		}

        /// <summary>
        /// Lists every retention policy tag visible with the given credentials. WebGet maps the
        /// operation to HTTP GET, and a null or empty list from the provider reaches the caller
        /// unchanged because nothing here inspects it.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public List<Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTags(ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // The result is held in ret so that WriteEnd can run after a successful call and
                // before the value leaves the method. Returning the call expression directly would
                // leave no point at which to log the end.
                List<Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag> ret = MicrosoftOnlineProvider.GetRetentionPolicyTags(credentials);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches one tag by identity. The identity string is forwarded as given, with no null or
        /// empty check here, so any such handling happens in the provider.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // Whatever the provider returns for an unknown identity, whether null or an
                // exception, is passed back to the caller without change.
                Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag ret = MicrosoftOnlineProvider.GetRetentionPolicyTag(credentials, identity);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a tag and, unlike CreateRetentionPolicy, returns the provider's ResultObject
        /// untouched. Whatever outcome that object reports reaches the caller alongside the
        /// exception path.
        /// </summary>
        [WebInvoke(Method = "POST")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public ResultObject CreateRetentionPolicyTag(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                ResultObject ret = MicrosoftOnlineProvider.CreateRetentionPolicyTag(credentials, tag);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Updates a tag without a separate identity argument, so the provider decides from the tag
        /// object alone which tag to change.
        /// </summary>
        [WebInvoke(Method = "PATCH")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public ResultObject UpdateRetentionPolicyTag(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag tag)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // The ResultObject from the update is returned as-is and is not examined before
                // WriteEnd is logged.
                ResultObject ret = MicrosoftOnlineProvider.UpdateRetentionPolicyTag(credentials, tag);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Removes a tag by identity over DELETE. As with the other void methods, completion is
        /// signalled only by the lack of an exception.
        /// </summary>
        [WebInvoke(Method = "DELETE")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void RemoveRetentionPolicyTag(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.RemoveRetentionPolicyTag(credentials, identity);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Lists retention policies for the credentials, the policy-level counterpart of
        /// GetRetentionPolicyTags.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public List<Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> GetRetentionPolicies(ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // The list is returned exactly as the provider built it; no filtering or copying
                // takes place here.
                List<Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy> ret = MicrosoftOnlineProvider.GetRetentionPolicies(credentials);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches one retention policy by identity, forwarding the identity unchanged.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy ret = MicrosoftOnlineProvider.GetRetentionPolicy(credentials, identity);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a policy over POST. It returns void rather than a ResultObject, so failures
        /// surface only as exceptions.
        /// </summary>
        [WebInvoke(Method = "POST")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void CreateRetentionPolicy(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.CreateRetentionPolicy(credentials, policy);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Updates a policy. As with UpdateRetentionPolicyTag, no identity is passed apart from the
        /// policy object.
        /// </summary>
        [WebInvoke(Method = "PATCH")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void UpdateRetentionPolicy(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy policy)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.UpdateRetentionPolicy(credentials, policy);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Removes a policy by identity over DELETE, forwarding the identity to the provider
        /// untouched.
        /// </summary>
        [WebInvoke(Method = "DELETE")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void RemoveRetentionPolicy(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.RemoveRetentionPolicy(credentials, identity);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the transport configuration for the credentials. It takes no identity, so each
        /// call returns one object per credential set.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig GetTransportConfig(ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // The configuration object comes straight from the provider and is handed back
                // without inspection.
                Base.ExchangeOnlineServices.Journaling.ExchangeOnlineTransportConfig ret = MicrosoftOnlineProvider.GetTransportConfig(credentials);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Sets the alternate journaling address from an account object rather than a plain address
        /// string. The PATCH verb treats the call as a change to existing configuration.
        /// </summary>
        [WebInvoke(Method = "PATCH")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void SetAlternateJournalingAddress(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.ExchangeOnlineAccount account)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.SetAlternateJournalingAddress(credentials, account);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Lists journaling rules for the credentials over GET.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public List<Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule> GetJournalingRules(ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // Held in ret so that the end entry can be written only after the list has been
                // obtained.
                List<Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule> ret = MicrosoftOnlineProvider.GetJournalingRules(credentials);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches one journaling rule by identity.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule GetJournalingRule(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule ret = MicrosoftOnlineProvider.GetJournalingRule(credentials, identity);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Creates a journaling rule over POST and returns nothing.
        /// </summary>
        [WebInvoke(Method = "POST")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void CreateJournalingRule(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.CreateJournalingRule(credentials, rule);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the retention updates, this takes the identity as a separate argument from the
        /// rule. The provider therefore receives both the target name and the new rule contents.
        /// </summary>
        [WebInvoke(Method = "PATCH")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void UpdateJournalingRule(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity, Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule rule)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // Identity and rule are forwarded in that order, matching the provider method's
                // parameters.
                MicrosoftOnlineProvider.UpdateJournalingRule(credentials, identity, rule);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Removes a journaling rule by identity over DELETE.
        /// </summary>
        [WebInvoke(Method = "DELETE")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void RemoveJournalingRule(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.RemoveJournalingRule(credentials, identity);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Reads statistics for one mailbox named by identity.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics GetMailboxStatistics(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                Base.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics ret = MicrosoftOnlineProvider.GetMailboxStatistics(credentials, identity);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Takes an array of identities and passes it whole to a single provider call. There is no
        /// per-item loop here, so how result elements relate to the input identities is decided by
        /// the provider.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string[] identities)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // A failure anywhere in the batch surfaces as one exception for the whole call,
                // because this method makes only one provider call.
                Base.ExchangeOnlineServices.ExchangeOnlineMailboxStatistics[] ret = MicrosoftOnlineProvider.GetMailboxesStatistics(credentials, identities);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Lists outbound connectors for the credentials.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public List<Base.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector> GetOutboundConnectorList(ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                List<Base.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector> ret = MicrosoftOnlineProvider.GetOutboundConnectorList(credentials);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Fetches one outbound connector by identity.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector GetOutboundConnector(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                Base.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector ret = MicrosoftOnlineProvider.GetOutboundConnector(credentials, identity);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Changes an outbound connector from a connector object over PATCH. No identity is passed
        /// separately.
        /// </summary>
        [WebInvoke(Method = "PATCH")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void SetOutboundConnector(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, Base.ExchangeOnlineServices.Journaling.ExchangeOnlineOutboundConnector connector)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // The connector object is forwarded unchanged, and the method returns nothing on
                // success.
                MicrosoftOnlineProvider.SetOutboundConnector(credentials, connector);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Removes an outbound connector by identity over DELETE.
        /// </summary>
        [WebInvoke(Method = "DELETE")]
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public void RemoveOutboundConnector(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                MicrosoftOnlineProvider.RemoveOutboundConnector(credentials, identity);
                Log.WriteEnd(logStart);
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the mobile devices for one account. The parameter is accountName rather than
        /// identity, and it is passed to the provider as given.
        /// </summary>
        [WebMethod, System.Web.Services.Protocols.SoapHeader("Settings"), OperationContract, WebGet, TalleRex.Core.Web.WCF.SoapHeaderAttribute("Settings")]
        public Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice[] GetMobileDevices(ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName)
        {
            string methodName = System.Reflection.MethodInfo.GetCurrentMethod().Name;
            string logStart = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(logStart);
                // The device array is returned as the provider produced it, so a null or empty
                // array reaches the caller unchanged.
                Base.ExchangeOnlineServices.ExchangeOnlineMobileDevice[] ret = MicrosoftOnlineProvider.GetMobileDevices(credentials, accountName);
                Log.WriteEnd(logStart);
                return ret;
            }
            catch (Exception ex)
            {
                Log.WriteError(logStart, ex);
                throw;
            }
        }
		#endregion
	}
}
