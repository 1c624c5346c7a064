/*
 * Publishes SharePoint Online, customer agreement, file storage, PST export, Azure guest user and
 * Exchange Online mailbox rule operations as web service endpoints. Each one is reachable both as
 * an ASMX SOAP method ([WebMethod] with a SoapHeader bound to Settings) and as a WCF operation
 * ([OperationContract] with a WebGet or WebInvoke verb). Every method passes its arguments
 * unchanged, in the same order, to the method of the same name on MicrosoftOnlineProvider and
 * returns that result, so this class adds no validation of its own. The mailbox rule methods also
 * wrap the call in logging: a start entry, then the provider call, then an end entry, or on any
 * exception an error entry and a rethrow. This class keeps no state between calls beyond what
 * MicrosoftOnlineProvider and Settings hold.
 */
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Collections.Generic;

using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.Common;
using TalleRex.Providers.Base.Web;

using System;
using System.Configuration;
using TalleRex.Core;
using TalleRex.Core.Web;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;

namespace TalleRex.Providers.MicrosoftOnline.WebServices
{
    public partial class MicrosoftOnlineServices : HostingServiceProviderWebService, IMicrosoftOnlineServices, 
        ISharePointOnlineService,
        TalleRex.Providers.ExchangeOnlineServices.IExchangeOnlineServer,
        IAzureService,
        TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline.ISkypeOnlineService, IAzureInformationProtectionService 
    {
        #region ISharePointOnlineService
        /// <summary>
        /// Creates a site collection through MicrosoftOnlineProvider and is mapped to HTTP POST for
        /// WCF REST callers. Two SoapHeader attributes name the Settings member, one from
        /// Core.Web.WCF and one from System.Web.Services.Protocols, so the header is bound on
        /// either transport.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void CreateSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            // There is no null check and no result here, so a failure reaches the caller only as
            // an exception thrown by the provider, and this method does not log it.
            this.MicrosoftOnlineProvider.CreateSharePointOnlineSiteCollection(siteProps, settings);
        }

        /// <summary>
        /// Mapped to HTTP DELETE. It takes the same SharePointOnlineSiteCollection shape as the
        /// create call, so the caller describes the site through siteProps rather than by an id.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "DELETE")]
        [Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void DeleteSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            this.MicrosoftOnlineProvider.DeleteSharePointOnlineSiteCollection(siteProps, settings);
        }

        /// <summary>
        /// Mapped to HTTP PATCH. The quota values travel inside siteProps, and this method checks
        /// no range, so zero or negative quotas reach the provider as given.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.OperationContract]
        [System.ServiceModel.Web.WebInvoke(Method = "PATCH")]
        [Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void UpdateSharePointOnlineStorageQuotas(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            this.MicrosoftOnlineProvider.UpdateSharePointOnlineStorageQuotas(siteProps, settings);
        }

        /// <summary>
        /// Read-only query mapped to HTTP GET. The provider's array is returned unchanged, with no
        /// copy or filter applied here.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces(OrganizationO365Settings settings)
        {
            return this.MicrosoftOnlineProvider.GetSharePointOnlineSitesDiskSpaces(settings);
        }

        /// <summary>
        /// Looks up one site collection by integer siteId. GetSiteCollecion is also the exposed
        /// operation name, so renaming the method changes the SOAP and WCF contracts that clients
        /// call.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public SharePointOnlineSiteCollection GetSiteCollecion(int siteId, OrganizationO365Settings settings)
        {
            return this.MicrosoftOnlineProvider.GetSiteCollecion(siteId, settings);
        }

        /// <summary>
        /// Returns a double straight from the provider. The units and meaning of the number are
        /// decided there, and this layer does no rounding or conversion.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public double GetAvailableUsage(OrganizationO365Settings settings)
        {
            return this.MicrosoftOnlineProvider.GetAvailableUsage(settings);
        }

        /// <summary>
        /// Has the same pass-through shape as GetAvailableUsage. A caller that compares the two
        /// values gets them from two separate provider calls, not from a single read.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public double GetTenantStorageQuota(OrganizationO365Settings settings)
        {
            return this.MicrosoftOnlineProvider.GetTenantStorageQuota(settings);
        }

        /// <summary>
        /// Returns SpoUser entries from the Office365 namespace. The full type name is written out
        /// because the using directives at the top do not import that namespace.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public TalleRex.Providers.MicrosoftOnlineServices.Office365.SpoUser[] GetCompanyAdministrators(OrganizationO365Settings settings)
        {
            return this.MicrosoftOnlineProvider.GetCompanyAdministrators(settings);
        }
        #endregion

        #region IMicrosoftOnlineServices
        /// <summary>
        /// The agreement operations take a raw customerId string and no OrganizationO365Settings
        /// argument, unlike the SharePoint methods. Settings is still bound from the SOAP header.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public bool CheckCustomerAgreementsExistanse(string customerId)
        {
            return this.MicrosoftOnlineProvider.CheckCustomerAgreementsExistanse(customerId);
        }

        /// <summary>
        /// Mapped to HTTP POST. attestationId is a nullable Guid and dateAgreedUtc is a DateTime,
        /// and both reach the provider unchanged, so a null attestationId or a DateTime whose Kind
        /// is not Utc is not adjusted here.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc, Guid? attestationId)
        {
            this.MicrosoftOnlineProvider.CreateCustomerAgreement(customerId, firstName, lastName, email, phoneNumber, dateAgreedUtc, attestationId);
        }

        /// <summary>
        /// Returns the provider's MSCloudAgreement array for customerId without filtering.
        /// CheckCustomerAgreementsExistanse answers with a bool instead, through a separate
        /// provider call.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public MSCloudAgreement[] GetCustomerAgreements(string customerId)
        {
            return this.MicrosoftOnlineProvider.GetCustomerAgreements(customerId);
        }

        /// <summary>
        /// Returns a List&lt;string&gt; rather than an array, and hands back the same instance the
        /// provider returned.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public List<string> GetAllTenantUsers(string tenantId)
        {
            return this.MicrosoftOnlineProvider.GetAllTenantUsers(tenantId);
        }
        #endregion

        #region IStorageService
        /// <summary>
        /// Checks a single file named by a FileNameContainer. FilesExists below takes a folder name
        /// and a pattern instead.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public bool FileExists(FileNameContainer filePath)
        {
            return this.MicrosoftOnlineProvider.FileExists(filePath);
        }

        /// <summary>
        /// Takes folderName and pattern and returns one bool. The pattern is passed through
        /// untouched, so its syntax is whatever the provider accepts.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public bool FilesExists(string folderName, string pattern)
        {
            return this.MicrosoftOnlineProvider.FilesExists(folderName, pattern);
        }

        /// <summary>
        /// Creates the file named by filePath. It returns nothing, so success shows only as the
        /// absence of an exception.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void FileCreate(FileNameContainer filePath)
        {
            this.MicrosoftOnlineProvider.FileCreate(filePath);
        }

        /// <summary>
        /// Deletes the file named by filePath. As with FileCreate there is no return value, and any
        /// error from the provider propagates without an entry in the log.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void FileDelete(FileNameContainer filePath)
        {
            this.MicrosoftOnlineProvider.FileDelete(filePath);
        }

        /// <summary>
        /// Lists the file names in folderName that match pattern and returns the provider's string
        /// array as is.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public string[] GetFiles(string folderName, string pattern)
        {
            return this.MicrosoftOnlineProvider.GetFiles(folderName, pattern);
        }
        #endregion

        #region ImportStorageService
        /// <summary>
        /// Tries to open the PST named by pstFile. It returns void, so a failure to open can reach
        /// the caller only as an exception from the provider.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void PersonalStorageTryOpen(FileNameContainer pstFile)
        {
            this.MicrosoftOnlineProvider.PersonalStorageTryOpen(pstFile);
        }

        /// <summary>
        /// Returns a HashSet&lt;string&gt; for the process info file at processInfoFilePath,
        /// selected by the integer processState, whose values are interpreted by the provider.
        /// WriteExportMailboxProcessItem further down also takes a process info file, but as a
        /// FileNameContainer rather than a string.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public HashSet<string> GetExportMailboxProcessStateHash(string processInfoFilePath, int processState)
        {
            return this.MicrosoftOnlineProvider.GetExportMailboxProcessStateHash(processInfoFilePath, processState);
        }

        /// <summary>
        /// Creates a PST from a FileNameContainer, while every later PST method names the file by a
        /// plain string.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void PersonalStorageCreate(FileNameContainer pstFile)
        {
            this.MicrosoftOnlineProvider.PersonalStorageCreate(pstFile);
        }

        /// <summary>
        /// Adds folder as a subfolder of the PST root. Here pstFile is a string path, not a
        /// FileNameContainer.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void PersonalStorageRootFolderAddSubFolder(string pstFile, string folder)
        {
            this.MicrosoftOnlineProvider.PersonalStorageRootFolderAddSubFolder(pstFile, folder);
        }

        /// <summary>
        /// Mapped to POST and carries arrays of EwsFolder and EwsFolderChange together with
        /// primaryPstMailboxFolder. The whole set goes to the provider in one call, so how folders
        /// and changes are applied is settled there.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void CreateFoldersInPst(string pstFileName, EwsFolder[] folders, EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder)
        {
            this.MicrosoftOnlineProvider.CreateFoldersInPst(pstFileName, folders, foldersChanges, primaryPstMailboxFolder);
        }

        /// <summary>
        /// Returns the id string for fcFolder from the provider. It is given the same pstFileName,
        /// primaryPstMailboxFolder and foldersChanges arguments that CreateFoldersInPst takes.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public string GetFolderIdFromPst(string pstFileName, string primaryPstMailboxFolder, EwsFolderChange[] foldersChanges, EwsFolder fcFolder)
        {
            return this.MicrosoftOnlineProvider.GetFolderIdFromPst(pstFileName, primaryPstMailboxFolder, foldersChanges, fcFolder);
        }

        /// <summary>
        /// Adds a message, given as raw bytes in mapiMessage, to a PST folder. The bytes and
        /// folderClass pass through unparsed, and with POST the byte array travels in the request
        /// body.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void AddMessageToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage)
        {
            this.MicrosoftOnlineProvider.AddMessageToPstFolder(pstFileName, folderIdFromPst, folderClass, mapiMessage);
        }

        /// <summary>
        /// Same shape as AddMessageToPstFolder, with calendar bytes in place of the message. The
        /// four Add*ToPstFolder methods differ only in which provider method receives the call.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void AddCalendarToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar)
        {
            this.MicrosoftOnlineProvider.AddCalendarToPstFolder(pstFileName, folderIdFromPst, folderClass, calendar);
        }

        /// <summary>
        /// Contact bytes are forwarded the same way, and folderClass is supplied again on every
        /// call rather than kept between calls.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void AddContactToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact)
        {
            this.MicrosoftOnlineProvider.AddContactToPstFolder(pstFileName, folderIdFromPst, folderClass, contact);
        }

        /// <summary>
        /// Task bytes are forwarded the same way. Nothing here checks that the byte array is
        /// non-null or non-empty.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void AddTaskToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] task)
        {
            this.MicrosoftOnlineProvider.AddTaskToPstFolder(pstFileName, folderIdFromPst, folderClass, task);
        }

        /// <summary>
        /// Batch form: one pstFileName with an array of MessageForSavingToPst and a single provider
        /// call, so many items can be added in one request instead of one request per item.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void AddItemsToPst(string pstFileName, MessageForSavingToPst[] mapiMessages)
        {
            this.MicrosoftOnlineProvider.AddItemsToPst(pstFileName, mapiMessages);
        }

        /// <summary>
        /// Records uidOfItem against the process info file named by processInfoFile, through one
        /// provider call with no return value.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void WriteExportMailboxProcessItem(FileNameContainer processInfoFile, string uidOfItem)
        {
            this.MicrosoftOnlineProvider.WriteExportMailboxProcessItem(processInfoFile, uidOfItem);
        }

        /// <summary>
        /// Sets folderClass on the PST folder identified by folderIdFromPst in pstFileName. Like
        /// the Add*ToPstFolder methods, it names the file by a string.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void ChangePstFolderClass(string pstFileName, string folderIdFromPst, string folderClass)
        {
            this.MicrosoftOnlineProvider.ChangePstFolderClass(pstFileName, folderIdFromPst, folderClass);
        }
        #endregion

        #region IAzureService
        /// <summary>
        /// The Azure guest user methods take their settings as a parameter named o365Settings,
        /// which is separate from the Settings member bound from the SOAP header.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public GuestUser[] GetGuestUsers(OrganizationO365Settings o365Settings)
        {
            return this.MicrosoftOnlineProvider.GetGuestUsers(o365Settings);
        }

        /// <summary>
        /// Fetches one guest by objectId. Whatever the provider returns, including when no guest
        /// matches, is passed back unchanged.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public GuestUser GetGuestUser(OrganizationO365Settings o365Settings, string objectId)
        {
            return this.MicrosoftOnlineProvider.GetGuestUser(o365Settings, objectId);
        }

        /// <summary>
        /// Mapped to HTTP DELETE. It removes the guest identified by objectId and returns nothing.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "DELETE")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public void RemoveGuestUser(OrganizationO365Settings o365Settings, string objectId)
        {
            this.MicrosoftOnlineProvider.RemoveGuestUser(o365Settings, objectId);
        }

        /// <summary>
        /// Returns the provider's string for an invitation built from email, inviteMessage,
        /// redirectUrl and displayName. None of these values is validated or encoded here.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public string InviteGuestUser(OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl, string displayName)
        {
            return this.MicrosoftOnlineProvider.InviteGuestUser(o365Settings, email, inviteMessage, redirectUrl, displayName);
        }

        /// <summary>
        /// Unlike the other guest methods, this takes only userPrincipalName and no
        /// OrganizationO365Settings argument.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public bool IsMfaEnabled(string userPrincipalName)
        {
            return this.MicrosoftOnlineProvider.IsMfaEnabled(userPrincipalName);
        }
        #endregion

        #region IExchangeOnlineServer
        /// <summary>
        /// Every mailbox rule method uses the same wrapper. taskName is the running method's name
        /// from reflection, and procName puts the quoted provider name in front of it, so
        /// RemoveMailboxRule under a provider named P gives 'P' RemoveMailboxRule. A start entry is
        /// written before the provider call and an end entry only after it returns. On any
        /// exception, an error entry is written and the exception is rethrown.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "DELETE")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public ResultObject RemoveMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity)
        {
            // Taken from reflection rather than a string literal, so the logged name always
            // matches the method's current name.
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            // Built before the try block, so if reading ProviderSettings.ProviderName throws, the
            // exception escapes without any start or error entry being logged.
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                // A start entry followed by an error entry, instead of an end entry, marks a call
                // that failed.
                Log.WriteStart(procName);
                // MicrosoftOnlineProvider's cast throws InvalidCastException when the configured provider does
                // not implement IMicrosoftOnlineServices. That exception is logged below and passed
                // on like any other failure.
                var result = this.MicrosoftOnlineProvider.RemoveMailboxRule(credentials, organizationId, accountName, identity);
                // Reached only when the provider call returns; a call that throws skips this line
                // and goes to the catch block.
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                // Uses the same procName as the start entry, so the error entry can be matched to
                // the start of its call.
                Log.WriteError(procName, ex);
                // A bare throw rethrows the original exception with its stack trace intact; throw
                // ex would reset the trace to this line.
                throw;
            }
        }

        /// <summary>
        /// Same logging wrapper as RemoveMailboxRule, mapped to PATCH. rule and identity are both
        /// passed on unchanged.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "PATCH")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public ResultObject UpdateMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule, string identity)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.UpdateMailboxRule(credentials, organizationId, accountName, rule, identity);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }

        /// <summary>
        /// The moveUp flag is passed straight through, and this method does nothing of its own for
        /// a rule already at either end of the list.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public ResultObject MoveMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.MoveMailboxRule(credentials, organizationId, accountName, identity, moveUp);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike Remove, Update and Move, this returns a string instead of a ResultObject,
        /// carrying whatever the provider returns for the new rule.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebInvoke(Method = "POST")]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public string CreateMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationId, string accountName, TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRule rule)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.CreateMailboxRule(credentials, organizationId, accountName, rule);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }

        /// <summary>
        /// Takes only credentials, with no organization or account, and returns the provider's
        /// classification array through the same logging wrapper.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.GetMessageClassification(credentials);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }

        /// <summary>
        /// The parameter is named organizationid, all in lower case. Parameter names become element
        /// names in the SOAP message, so callers must match this spelling.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.GetMailboxRules(credentials, organizationid, accountName, identity);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }

        /// <summary>
        /// Enable and Disable take no organizationId, only credentials, accountName and identity,
        /// and report through a bool rather than a ResultObject. Exceptions still go through the
        /// log-and-rethrow path.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public bool EnableMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.EnableMailboxRule(credentials, accountName, identity);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }

        /// <summary>
        /// Mirrors EnableMailboxRule but calls DisableMailboxRule on the provider. A false result
        /// is returned as is with no error entry, because only exceptions reach the catch block.
        /// </summary>
        [WebMethod]
        [System.ServiceModel.Web.WebGet()]
        [System.ServiceModel.OperationContract()]
        [TalleRex.Core.Web.WCF.SoapHeader("Settings")]
        [SoapHeader("Settings")]
        public bool DisableMailboxRule(TalleRex.Providers.ExchangeOnlineServices.ExchangeOnlineCredentials credentials, string accountName, string identity)
        {
            string taskName = System.Reflection.MethodBase.GetCurrentMethod().Name;
            string procName = "'" + ProviderSettings.ProviderName + "' " + taskName;
            try
            {
                Log.WriteStart(procName);
                var result = this.MicrosoftOnlineProvider.DisableMailboxRule(credentials, accountName, identity);
                Log.WriteEnd(procName);
                return result;
            }
            catch (Exception ex)
            {
                Log.WriteError(procName, ex);
                throw;
            }
        }
        #endregion        
    }
}
