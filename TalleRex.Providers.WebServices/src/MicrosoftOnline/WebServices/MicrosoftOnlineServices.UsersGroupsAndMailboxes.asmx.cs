/*
 * Publishes Microsoft Online provider operations as web service endpoints for SOAP, WCF and
 * REST-style HTTP verbs. The operations cover Office 365 offers and licence quantities, user
 * roles, users, groups, assigned licences, and Exchange Online mailboxes and public folders. Every
 * method passes its arguments unchanged to the same-named method on MicrosoftOnlineProvider and
 * returns that result, and the methods keep no state of their own between calls. Most methods log
 * a start entry before the provider call and an end entry after it, both tagged with the provider
 * name; on failure they log the exception and rethrow it, so the caller still gets the original
 * error. A few methods call the provider with no logging at all, and no call order is required
 * among any of them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Web.Services;
using Microsoft.Web.Services3;
using TalleRex.Core;
using TalleRex.Core.Web.WCF;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Core.Web;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.HostedSolution;
using System.Reflection;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices,
        ISharePointOnlineService, IExchangeOnlineServer, IAzureService, ISkypeOnlineService, IAzureInformationProtectionService
    {


        #region IMicrosoftOnlineServices

        /// <summary>
        /// The attributes publish the method in several ways: OperationContract for WCF,
        /// WebMethodAttribute for ASMX, WebInvoke with PATCH for WCF web HTTP, and two SoapHeader
        /// attributes that both bind the incoming SOAP header to the member named Settings.
        /// </summary>
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
		[WebMethodAttribute]
        [WebInvoke(Method = "PATCH")]
        public Guid? UpdateOfferLicenseQuantity(
            OrganizationO365Settings orgSettings, 
            O365Offer offer,
            int quantity,
            SubscriptionStateAction subscriptionAction)
        {
            // A bare throw in the catch block rethrows the same exception object with its original
            // stack trace, so callers see the provider's failure and not a wrapper.
            try
            {
                Log.WriteStart("'{0}' UpdateOfferLicenseQuantity", ProviderSettings.ProviderName);
                // The nullable Guid comes straight from the provider; this layer does not inspect
                // or replace a null result.
                var result = MicrosoftOnlineProvider.
                    UpdateOfferLicenseQuantity(orgSettings, offer, quantity, subscriptionAction);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' UpdateOfferLicenseQuantity", ProviderSettings.ProviderName), ex);
                // The error is logged before rethrowing, so each failure leaves one log entry here
                // plus whatever the caller records.
                throw;
            }
        }

        /// <summary>
        /// No try/catch and no logging surround this call, so a provider exception reaches the
        /// caller without a Log.WriteError entry from this class.
        /// </summary>
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
		[WebMethodAttribute]
        [WebInvoke(Method = "PATCH")]
        public void UpdateSubscriptionQuantity(
            OrganizationO365Settings orgSettings,
            string subscriptionId,
            int quantity,
            SubscriptionStateAction subscriptionAction,
            int maxAllowedValue)
        {
            // quantity and maxAllowedValue are handed on as given; nothing here compares them or
            // rejects zero or negative values.
            MicrosoftOnlineProvider.UpdateSubscriptionQuantity(orgSettings, subscriptionId, quantity, subscriptionAction, maxAllowedValue);
        }


        /// <summary>
        /// Exposed as HTTP GET and keyed only by offerId, so it takes no organization settings; a
        /// null or unknown offerId is passed on unchecked and is not logged here.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public O365Offer GetO365OfferDetail(string offerId)
        {
            return MicrosoftOnlineProvider.GetO365OfferDetail(offerId);
        }


        /// <summary>
        /// Takes no arguments and returns the provider's array of offers as is. Any exception
        /// propagates without a log entry.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public O365Offer[] GetO365OffersDetail()
        {
            return MicrosoftOnlineProvider.GetO365OffersDetail();
        }

        /// <summary>
        /// Both identifiers, userPrincipalName and azureObjectId, go to the provider; neither is
        /// checked for null or emptiness at this level.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public O365UserRoles GetO365UserRoles(OrganizationO365Settings orgSettings, string userPrincipalName, string azureObjectId)
        {
            // The provider call sits between a start entry and an end entry, so the log shows a
            // matching pair for every call that succeeds.
            try
            {
                Log.WriteStart("'{0}' GetO365UserRoles", ProviderSettings.ProviderName);

                O365UserRoles result = MicrosoftOnlineProvider.GetO365UserRoles(orgSettings, userPrincipalName, azureObjectId);

                // This line runs only when the provider returned without throwing, so a start
                // entry with no matching end entry marks a failed call.
                Log.WriteEnd("'{0}' GetO365UserRoles", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                // String concatenation here produces the same text as the String.Format calls
                // elsewhere, for example 'P' GetO365UserRoles for provider name P.
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetO365UserRoles", ex);
                throw;
            }
        }

        /// <summary>
        /// This is the batch counterpart of GetO365UserRoles: it takes an array of accounts and
        /// returns OrganizationUser entries. It is called without any logging or exception
        /// handling.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public OrganizationUser[] GetO365UsersRoles(OrganizationO365Settings orgSettings, ExchangeAccount[] accounts)
        {
            return MicrosoftOnlineProvider.GetO365UsersRoles(orgSettings, accounts);
        }

		/// <summary>
		/// Mapped to PATCH and returning nothing, so the caller learns of success only from the
		/// absence of an exception.
		/// </summary>
		[WebMethodAttribute]
        [WebInvoke(Method = "PATCH")]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void SetO365UserRoles(OrganizationO365Settings orgSettings,
                                   string userPrincipalName, string azureObjectId, O365UserRoles newRoles)
        {
            try
            {
                Log.WriteStart("'{0}' SetO365UserRoles", ProviderSettings.ProviderName);

                // newRoles goes to the provider exactly as received; no comparison with the user's
                // current roles happens here.
                MicrosoftOnlineProvider.SetO365UserRoles(orgSettings, userPrincipalName, azureObjectId, newRoles);

                Log.WriteEnd("'{0}' SetO365UserRoles", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' SetO365UserRoles", ex);
                throw;
            }
        }



        /// <summary>
        /// Returns the provider's list of users as ExchangeAccount objects; an empty or null list
        /// is passed back unchanged.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public List<ExchangeAccount> GetAllO365Users(OrganizationO365Settings orgSettings)
        {
            try
            {
                Log.WriteStart("'{0}' GetAllO365Users", ProviderSettings.ProviderName);

                List<ExchangeAccount> result = MicrosoftOnlineProvider.GetAllO365Users(orgSettings);

                Log.WriteEnd("'{0}' GetAllO365Users", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' GetAllO365Users", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// Differs from GetAllO365Users only in the element type of the returned list, here
        /// OrganizationUser, which comes from a separate provider method.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public List<OrganizationUser> GetAllO365OrgUsers(OrganizationO365Settings orgSettings)
        {
            try
            {
                Log.WriteStart("'{0}' GetAllO365Users", ProviderSettings.ProviderName);

                List<OrganizationUser> result = MicrosoftOnlineProvider.GetAllO365OrgUsers(orgSettings);

                Log.WriteEnd("'{0}' GetAllO365Users", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' GetAllO365Users", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

		/// <summary>
		/// The members and oldMembers lists and both boolean flags are handed on as given; this
		/// layer neither compares the lists nor checks them for null.
		/// </summary>
		[WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public SyncGroupWithO365Result SyncGroupWithO365(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync,
            List <ExchangeAccount> members, List<ExchangeAccount> oldMembers, bool deleteUnmatchedUsers, bool onlyChecking)
        {
            try
            {
                Log.WriteStart("'{0}' SyncGroupWithO365", ProviderSettings.ProviderName);

                // The SyncGroupWithO365Result built by the provider is returned as is, and any
                // outcome details it carries come from there.
                SyncGroupWithO365Result result = MicrosoftOnlineProvider.SyncGroupWithO365(orgSettings, groupToSync, members, 
                                                                             oldMembers, deleteUnmatchedUsers, onlyChecking);

                Log.WriteEnd("'{0}' SyncGroupWithO365", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' SyncGroupWithO365", ex);
                throw;
            }
        }




        /// <summary>
        /// Takes only the organization settings and the group; it returns nothing, so a failure
        /// shows up only as a rethrown exception.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void UnSyncGroupWithO365(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync)
        {
            try
            {
                Log.WriteStart("'{0}' UnSyncGroupWithO365", ProviderSettings.ProviderName);

                // Any exception from this call skips the end log entry and goes to the catch
                // block, where it is logged and rethrown.
                MicrosoftOnlineProvider.UnSyncGroupWithO365(
                    orgSettings, groupToSync);
                Log.WriteEnd("'{0}' UnSyncGroupWithO365", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' UnSyncGroupWithO365", ProviderSettings.ProviderName), ex);
                throw;
            }
        }


        /// <summary>
        /// Returns a List of groups, while GetO365SecurityGroups below returns an array; each comes
        /// from its own provider method.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public List<OrganizationSecurityGroup> GetAllO365Groups(OrganizationO365Settings orgSettings)
        {
            try
            {
                Log.WriteStart("'{0}' GetAllO365Groups", ProviderSettings.ProviderName);

                List<OrganizationSecurityGroup> result = MicrosoftOnlineProvider.GetAllO365Groups(orgSettings);

                Log.WriteEnd("'{0}' GetAllO365Groups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' GetAllO365Groups", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// The array from the provider is returned without filtering or copying at this layer.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public OrganizationSecurityGroup[] GetO365SecurityGroups(OrganizationO365Settings orgSettings)
        {
            try
            {
                Log.WriteStart("'{0}' GetO365SecurityGroups", ProviderSettings.ProviderName);

                OrganizationSecurityGroup[] result = MicrosoftOnlineProvider.GetO365SecurityGroups(orgSettings);

                Log.WriteEnd("'{0}' GetO365SecurityGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetO365SecurityGroups", ex);
                throw;
            }
        }

        /// <summary>
        /// Members are looked up by the group's display name rather than by an object id; the name
        /// is passed to the provider unchecked.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ExchangeAccount[] GetO365GroupMembers(OrganizationO365Settings orgSettings, string groupDisplayName)
        {
            try
            {
                Log.WriteStart("'{0}' GetO365GroupMembers", ProviderSettings.ProviderName);

                ExchangeAccount[] result = MicrosoftOnlineProvider.GetO365GroupMembers(orgSettings, groupDisplayName);

                Log.WriteEnd("'{0}' GetO365GroupMembers", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetO365GroupMembers", ex);
                throw;
            }
        }

        /// <summary>
        /// Same shape as GetO365SecurityGroups, but the group list comes from a different provider
        /// method.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public OrganizationSecurityGroup[] GetO365DistributionListGroups(OrganizationO365Settings orgSettings)
        {
            try
            {
                Log.WriteStart("'{0}' GetO365DistributionListGroups", ProviderSettings.ProviderName);

                OrganizationSecurityGroup[] result = MicrosoftOnlineProvider.GetO365DistributionListGroups(orgSettings);

                Log.WriteEnd("'{0}' GetO365DistributionListGroups", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError("'" + ProviderSettings.ProviderName + "' GetO365DistributionListGroups", ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP DELETE; it takes the same three arguments as AddUserToO365Group, and all
        /// three go to the provider unchanged.
        /// </summary>
        [WebMethodAttribute]
        [WebInvoke(Method = "DELETE")]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void RemoveUserFromO365Group(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync,
                                             ExchangeAccount account)
        {
            try
            {
                Log.WriteStart("'{0}' RemoveUserFromO365Group", ProviderSettings.ProviderName);

                MicrosoftOnlineProvider.RemoveUserFromO365Group(orgSettings, groupToSync, account);
                Log.WriteEnd("'{0}' RemoveUserFromO365Group", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' RemoveUserFromO365Group", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        /// <summary>
        /// Mapped to HTTP POST and returning nothing; whether adding an existing member is an error
        /// is left to the provider, since nothing is checked here.
        /// </summary>
        [WebMethodAttribute]
        [WebInvoke(Method = "POST")]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void AddUserToO365Group(OrganizationO365Settings orgSettings, OrganizationSecurityGroup groupToSync,
                                             ExchangeAccount account)
        {
            try
            {
                Log.WriteStart("'{0}' AddUserToO365Group", ProviderSettings.ProviderName);

                MicrosoftOnlineProvider.AddUserToO365Group(orgSettings, groupToSync, account);

                Log.WriteEnd("'{0}' AddUserToO365Group", ProviderSettings.ProviderName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' AddUserToO365Group", ProviderSettings.ProviderName), ex);
                throw;
            }
        }
        /// <summary>
        /// Uses the same logging and rethrow pattern as the methods above; the settings argument
        /// goes to the provider unchanged.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public List<MsolAccountLicense> GetAllAssignedLicenses(OrganizationO365Settings settings)
        {
            try
            {
                Log.WriteStart("'{0}' GetAllAssignedLicenses", ProviderSettings.ProviderName);

                List<MsolAccountLicense> result =  MicrosoftOnlineProvider.GetAllAssignedLicenses(settings);

                Log.WriteEnd("'{0}' GetAllAssignedLicenses", ProviderSettings.ProviderName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' GetAllAssignedLicenses", ProviderSettings.ProviderName), ex);
                throw;
            }
        }

        #endregion

        #region IExchangeOnlineServices

        /// <summary>
        /// Returns the bool the provider reports for the given username and password; this layer
        /// adds only logging around the call.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public bool CheckAccountCredentials(string username, string password)
		{
			// The method name is read once, before the try, so the catch block can use the same
			// value; log labels then follow the method's real name, for example
			// CheckAccountCredentials.
			string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                // MicrosoftOnlineProvider casts the provider to IMicrosoftOnlineServices, to which
                // the Exchange Online calls belong. If the configured provider does not implement
                // it, the cast throws InvalidCastException, which is logged and rethrown.
                bool result = MicrosoftOnlineProvider.CheckAccountCredentials(username, password);

                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
                return result;
            }
            catch (Exception ex)
            {
                // With provider name P this logs 'P' CheckAccountCredentials together with the
                // exception, and then rethrows the same exception.
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// The Exchange Online methods take ExchangeOnlineCredentials instead of
        /// OrganizationO365Settings. Here the credentials and userPrincipalName go to the provider
        /// together.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public List<ExchangeOnlineMailboxTableItem> GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials, string userPrincipalName)
        {
			// Tab indentation aside, this follows the same method-name pattern as the other
			// Exchange Online methods, so the log label is GetExchangeOnlineMailBoxes.
			string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                List<ExchangeOnlineMailboxTableItem> result = MicrosoftOnlineProvider.GetExchangeOnlineMailBoxes(credentials, userPrincipalName);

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
        /// Takes only the credentials and returns the provider's list of public folders unchanged.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public List<ExchangeOnlinePublicFolder> GetExchangeOnlinePublicFolders(ExchangeOnlineCredentials credentials)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                List<ExchangeOnlinePublicFolder> result = MicrosoftOnlineProvider.GetExchangeOnlinePublicFolders(credentials);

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
        /// Reads general mailbox details for mailboxName; the name is not validated before the
        /// provider call.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            // Each method in this region repeats the GetCurrentMethod lookup, so a renamed method
            // automatically logs under its new name.
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                ExchangeOnlineMailboxGeneral result = MicrosoftOnlineProvider.GetMailboxGeneralInformation(credentials, mailboxName);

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
        /// Mapped to HTTP POST. The ResultObject from the provider is returned as produced, and an
        /// exception thrown instead of a result is logged and rethrown.
        /// </summary>
        [WebMethodAttribute]
        [WebInvoke(Method = "POST")]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ResultObject CreateMailbox(ExchangeOnlineCredentials credentials, string mailboxName, string password, ExchangeOnlineMailboxShortGeneral generalInformation)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                // The password is passed straight to the provider and is not included in any of
                // this method's log entries.
                ResultObject result = MicrosoftOnlineProvider.CreateMailbox(credentials, mailboxName, password, generalInformation);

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
        /// Mapped to PATCH and returning nothing; it takes ExchangeOnlineMailboxShortGeneral, the
        /// same type CreateMailbox accepts.
        /// </summary>
        [WebMethodAttribute]
        [WebInvoke(Method = "PATCH")]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void SetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxShortGeneral generalInformation)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                // generalInformation is forwarded whole, so any fields left null are handled by
                // the provider rather than checked here.
                MicrosoftOnlineProvider.SetMailboxGeneralInformation(credentials, mailboxName, generalInformation);

                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        /// <summary>
        /// Returns the contact information object that SetMailBoxContactInformation below accepts,
        /// so a caller can read it, change it and send it back.
        /// </summary>
        [WebMethodAttribute]
        [WebGet]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                ExchangeOnlineMailboxContactInformation result = MicrosoftOnlineProvider.GetMailBoxContactInformation(credentials, mailboxName);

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
        /// Mapped to PATCH; it forwards the mailbox name and contact information unchanged and
        /// returns nothing.
        /// </summary>
        [WebMethodAttribute]
        [WebInvoke(Method = "PATCH")]
        [OperationContract]
        [SoapHeader("Settings")]
        [System.Web.Services.Protocols.SoapHeader("Settings")]
        public void SetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxContactInformation contactInformation)
        {
            string methodName = MethodBase.GetCurrentMethod().Name;

            try
            {
                Log.WriteStart("'{0}' {1}", ProviderSettings.ProviderName, methodName);

                // A provider exception here skips the end log entry; the catch block logs it with
                // the method name and rethrows.
                MicrosoftOnlineProvider.SetMailBoxContactInformation(credentials, mailboxName, contactInformation);

                Log.WriteEnd("'{0}' {1}", ProviderSettings.ProviderName, methodName);
            }
            catch (Exception ex)
            {
                Log.WriteError(String.Format("'{0}' {1}", ProviderSettings.ProviderName, methodName), ex);
                throw;
            }
        }

        #endregion
    }
}
