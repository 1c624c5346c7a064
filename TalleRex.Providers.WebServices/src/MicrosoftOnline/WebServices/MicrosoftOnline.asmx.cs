/*
 * Exposes Exchange Online mailbox and distribution group operations of a hosting provider web
 * service. Each method can be reached both as an ASMX web method and as a WCF operation with a
 * REST verb: WebGet for reads, PATCH for updates, POST for creation and DELETE for deletion. Every
 * method except AddMailBoxAddress follows one pattern. It reads its own name by reflection, writes
 * a start entry tagged with the provider name, passes its arguments unchanged to
 * MicrosoftOnlineProvider, writes an end entry and returns the provider's result. On failure it
 * logs the exception under the same tag and rethrows it, so callers receive the provider's
 * exception. No state is kept between calls beyond what ProviderSettings and
 * MicrosoftOnlineProvider supply.
 */
using System;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.ServiceModel;
using System.ServiceModel.Web;
using Microsoft.Web.Services3;
using TalleRex.Core;
using TalleRex.Core.Web.WCF;
using TalleRex.Providers;
using TalleRex.Providers.Base;
using TalleRex.Providers.OS; 
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using System.Collections.Generic;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices, ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    { 
        // EXCHANGE SERVICE

        #region EXCHANGE SERVICE
        #region MAILBOX CUSTOM ATTRIBUTES

        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailBoxCustomAttributes(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes)
        {
            // GetCurrentMethod().Name yields the name of the running method, here
            // "SetMailBoxCustomAttributes", so each log entry below reads "'<ProviderName>'
            // SetMailBoxCustomAttributes" without a hard-coded string; renaming the method renames
            // its log tag as well.
            string quotaMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The try covers the start entry, the provider call and the end entry, so a failure in
            // any of the three reaches the catch and is logged.
            try
            {
                // WriteStart receives a format string plus its arguments; the provider name is
                // wrapped in single quotes to set it apart from the method name.
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName);
                // No argument is checked here, so a null or empty mailboxName or a null attributes
                // object reaches the provider exactly as the caller sent it.
                MicrosoftOnlineProvider.SetMailBoxCustomAttributes(credentials, mailboxName, attributes);
                // Reached only when the provider call returned normally, so a start entry with no
                // matching end entry in the log marks a call that failed.
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName);
            }
            catch (Exception ex)
            {
                // The error entry gets the tag already formatted, the same text the start entry
                // produced, together with the caught exception.
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName), ex);
                // A bare throw rethrows the caught exception with its original stack trace, so the
                // caller sees the provider's failure rather than a new exception raised here.
                throw;
            }
        }

        #endregion

        #region MAILBOX MAIL TIP
        /// <summary>
        /// Reads the mail tip of one mailbox and returns the same type that SetMailBoxMailTip
        /// accepts, so a caller can read, change and write it back. The ASMX SoapHeader attribute
        /// binds the incoming header to the member named Settings; the WCF SoapHeader attribute
        /// names the same member, and WebGet maps the REST form to HTTP GET.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailboxMailTips GetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            // quotaMethodName holds "GetMailBoxMailTip" here; despite its name it is only used to
            // build log text.
            string quotaMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName);
                // MicrosoftOnlineProvider's cast throws InvalidCastException if the configured provider does not
                // implement IMicrosoftOnlineServices. The catch below logs and rethrows that as well.
                var result = MicrosoftOnlineProvider.GetMailBoxMailTip(credentials, mailboxName);
                // The result is kept in a local so that the end entry is written before returning;
                // returning the call directly would leave no place to call WriteEnd.
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName), ex);
                throw;
            }
        }


        /// <summary>
        /// Writes a mailbox's mail tip through PATCH; the mailtip object is forwarded whole, and
        /// nothing here compares it with the current value.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMailTips mailtip)
        {
            string quotaMethodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName);
                // mailtip may be the object GetMailBoxMailTip returned, since both use
                // ExchangeOnlineMailboxMailTips.
                MicrosoftOnlineProvider.SetMailBoxMailTip(credentials, mailboxName, mailtip);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, quotaMethodName), ex);
                throw;
            }
        }
        #endregion

        #region MAILBOX TYPE

        /// <summary>
        /// Changes the account type of the mailbox named by identity; here credentials come last
        /// rather than first, and the provider call keeps that same order, so callers must match
        /// it.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxType(string identity, string accountType, ExchangeOnlineCredentials credentials)
        {
            // For this method the name is "SetMailboxType".
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // The tag is built once, e.g. "'<ProviderName>' SetMailboxType", and reused in all
            // three log calls so they always match; since it is built before the try, a failure
            // while reading ProviderSettings here does not reach the catch.
            string actionLogSource = String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            try
            {
                Log.WriteStart(actionLogSource);
                MicrosoftOnlineProvider.SetMailboxType(identity, accountType, credentials);
                Log.WriteEnd(actionLogSource);
            }
            catch (Exception ex)
            {
                // The error entry carries the same prebuilt tag as the start entry, so the two can
                // be matched in the log.
                Log.WriteError(actionLogSource, ex);
                throw;
            }
        }

        #endregion // Mailbox Type

        #region Mailbox Forward
        /// <summary>
        /// All six arguments pass to the provider in the order received, with credentials last; how
        /// enableForwarding, the two forwarding targets and forwardToBoth combine is left entirely
        /// to the provider.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth, ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Concatenation gives the same text the String.Format calls elsewhere produce, e.g.
            // "'<ProviderName>' SetForwardingAddress".
            string actionLogSource = "'" + ProviderSettings.ProviderName + "' " + methodName;
            try
            {
                Log.WriteStart(actionLogSource);
                MicrosoftOnlineProvider.SetForwardingAddress(accountName, enableForwarding, forwardingAccountName, forwardingSmtpAddress, forwardToBoth, credentials);
                Log.WriteEnd(actionLogSource);
            }
            catch (Exception ex)
            {
                Log.WriteError(actionLogSource, ex);
                throw;
            }
        }
        #endregion

        #region MAILBOX EMAIL ADDRESS

        /// <summary>
        /// Returns the e-mail addresses of the mailbox given by identity. The attributes are listed
        /// in a different order than on the other methods, which has no effect because C# attribute
        /// order carries no meaning.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod]
        [OperationContract]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [WebGet]
        public List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                // The provider's list is returned as is; an empty list and a null are both passed
                // through unchanged.
                var result = MicrosoftOnlineProvider.GetMailboxEmailAddress(credentials, identity);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Takes a list of the same element type that GetMailboxEmailAddress returns and passes it
        /// whole to the provider through PATCH; an empty or null list is forwarded without any
        /// check here.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailBoxAddresses(ExchangeOnlineCredentials credentials, string identity, List<ExchangeOnlineEmailAddress> addresses)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                MicrosoftOnlineProvider.SetMailBoxAddresses(credentials, identity, addresses);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Adds one address through POST. Unlike every other method here it has no try block and
        /// writes no log entries, so an exception from the provider reaches the caller without a
        /// start, end or error entry from this class.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public void AddMailBoxAddress(ExchangeOnlineCredentials credentials, string identity, string address, ExchangeOnlineRecipientType recipientType)
        {
            MicrosoftOnlineProvider.AddMailBoxAddress(credentials, identity, address, recipientType);
        }
        #endregion
        #region MAILBOX ORGANIZATION

        /// <summary>
        /// Reads the organization data of a mailbox. SetMailboxOrganization takes the separate
        /// ExchangeOnlineMailboxOrganizationUpdate type rather than this return type.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailboxOrganization GetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                // The result is held so that WriteEnd runs before it is returned.
                var result = MicrosoftOnlineProvider.GetMailboxOrganization(credentials, mailboxName);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }


        /// <summary>
        /// Forwards an ExchangeOnlineMailboxOrganizationUpdate through PATCH; the update object
        /// goes to the provider unchanged.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                MicrosoftOnlineProvider.SetMailboxOrganization(credentials, mailboxName, organization);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }
        #endregion
        #region Usage
        /// <summary>
        /// Returns usage data for one mailbox; GetMailboxesUsage below covers several mailboxes in
        /// a single provider call.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailboxUsage GetMailboxUsage(ExchangeOnlineCredentials credentials, String mailboxName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                var usage = MicrosoftOnlineProvider.GetMailboxUsage(credentials, mailboxName);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return usage;
            }
            catch (Exception ex)
            {
                // The error tag is built by concatenation here, but it yields the same text as the
                // formatted start entry.
                Log.WriteError("'" + ProviderSettings.ProviderName + "' " + methodName, ex);
                throw;
            }
        }

        /// <summary>
        /// The whole name array goes to the provider in one call and the array it returns is passed
        /// back as is; nothing here pairs results with names or handles an empty or null array.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailboxUsage[] GetMailboxesUsage(ExchangeOnlineCredentials credentials, String[] mailboxesNames)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                var usage = MicrosoftOnlineProvider.GetMailboxesUsage(credentials, mailboxesNames);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return usage;
            }
            catch (Exception ex)
            {
                // A failure anywhere in the batch is logged once under this method's tag, not once
                // per mailbox.
                Log.WriteError("'" + ProviderSettings.ProviderName + "' " + methodName, ex);
                throw;
            }
        }
        #endregion
        #region MAILBOX DELEGATION  

        /// <summary>
        /// Reads the delegation settings of a mailbox; the write path uses the separate
        /// ExchangeOnlineMailboxDelegationUpdate type.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailboxDelegation GetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                // The provider's result is returned unchanged after the end entry is written.
                var result = MicrosoftOnlineProvider.GetMailboxDelegation(credentials, mailboxName);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Sends a delegation update for mailboxName through PATCH; the update object is forwarded
        /// without inspection.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                MicrosoftOnlineProvider.SetMailboxDelegation(credentials, mailboxName, delegation);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }
        #endregion


        #region Mailbox Distribution Groups

        /// <summary>
        /// Lists distribution groups using the credentials alone, with no mailbox or identity
        /// argument. The attribute order differs from most methods and has no effect.
        /// </summary>
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [WebGet]
        public List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroups(ExchangeOnlineCredentials credentials)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                // The provider's list is returned unchanged once WriteEnd has run.
                var groups = MicrosoftOnlineProvider.GetExchangeOnlineDistributionGroups(credentials);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return groups;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the groups a mailbox belongs to; SetMailboxMemberOf takes the separate
        /// ExchangeOnlineMailboxMemberOfUpdate type rather than this result.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                var result = MicrosoftOnlineProvider.GetMailboxMemberOf(credentials, mailboxName);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Forwards a membership update for mailboxName through PATCH; the update object reaches
        /// the provider as received, including when it is null.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                MicrosoftOnlineProvider.SetMailboxMemberOf(credentials, mailboxName, memberOfList);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }


        #endregion

        #region Mailbox Features

        /// <summary>
        /// Reads the feature settings of a mailbox; SetMailboxFeatures accepts the same
        /// ExchangeOnlineMailoboxFeatures type, so the result can be changed and sent back.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineMailoboxFeatures GetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                // Only the provider produces this value; the method adds logging and nothing else.
                var result = MicrosoftOnlineProvider.GetMailboxFeatures(credentials, mailboxName);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Writes feature settings through PATCH, passing the features object whole to the
        /// provider.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                MicrosoftOnlineProvider.SetMailboxFeatures(credentials, mailboxName, features);
                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }
        #endregion

        #region DISTRIBUTION LIST

        /// <summary>
        /// Creates a distribution group through POST from newDistributionGroup, which carries all
        /// the data for the new group; no identity argument is taken.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "POST")]
        public void CreateDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateDistributionGroup newDistributionGroup)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Built once as "'<ProviderName>' CreateDistributionGroup" and shared by the start,
            // end and error entries.
            String actionLogSource = String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            try
            {
                Log.WriteStart(actionLogSource);
                MicrosoftOnlineProvider.CreateDistributionGroup(credentials, newDistributionGroup);
                Log.WriteEnd(actionLogSource);
            }
            catch (Exception ex)
            {
                Log.WriteError(actionLogSource, ex);
                throw;
            }
        }

        /// <summary>
        /// Deletes the distribution group named by identity through DELETE; identity is passed to
        /// the provider without any check here.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "DELETE")]
        public void DeleteDistributionGroup(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            String actionLogSource = String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            try
            {
                Log.WriteStart(actionLogSource);
                MicrosoftOnlineProvider.DeleteDistributionGroup(credentials, identity);
                Log.WriteEnd(actionLogSource);
            }
            catch (Exception ex)
            {
                Log.WriteError(actionLogSource, ex);
                throw;
            }
        }

        /// <summary>
        /// Reads the general settings of the group named by identity; the returned type is the same
        /// one SetDistributionGroupGeneralSettings accepts.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebGet]
        public ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, string identity)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            String actionLogSource = String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            try
            {
                Log.WriteStart(actionLogSource);
                // The result is held so that the end entry is logged before it is returned.
                var result = MicrosoftOnlineProvider.GetDistributionGroupGeneralSettings(credentials, identity);
                Log.WriteEnd(actionLogSource);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(actionLogSource, ex);
                throw;
            }
        }

        /// <summary>
        /// Writes general settings through PATCH. Unlike the getter it has no identity parameter,
        /// and newSettings is passed whole to the provider.
        /// </summary>
        [WebMethod]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        [OperationContract]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [WebInvoke(Method = "PATCH")]
        public void SetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, ExchangeOnlineDistributionGroupGeneralSettings newSettings)
        {
            string methodName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            String actionLogSource = String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            try
            {
                Log.WriteStart(actionLogSource);
                MicrosoftOnlineProvider.SetDistributionGroupGeneralSettings(credentials, newSettings);
                Log.WriteEnd(actionLogSource);
            }
            catch (Exception ex)
            {
                Log.WriteError(actionLogSource, ex);
                // Rethrowing after logging leaves the provider's exception type and stack trace
                // intact for the caller.
                throw;
            }
        }


        #endregion

        #endregion // Exchange Service 
    }
}
