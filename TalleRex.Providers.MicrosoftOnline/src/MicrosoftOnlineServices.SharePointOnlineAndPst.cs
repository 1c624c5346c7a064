/*
 * Implements the SharePoint Online, guest-invitation and PST export parts of the provider class.
 * SharePoint calls derive a site or admin URL from the domain part of settings.Username. Each
 * opens a fresh SharePointOnlineApiClient with the stored credentials for that one call and
 * disposes it. Read calls log failures and return a fallback value, while create, delete,
 * quota-update and administrator calls log and rethrow. Guest invitations run a generated
 * PowerShell script in an Azure AD runspace. PST export is a chain of calls that each reopen the
 * file by path: create the store, add the top folder, mirror EWS folders under it, resolve folder
 * entry ids, then add items and append each item id to a companion ".process" file.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Threading.Tasks;
using Aspose.Email.Mapi;
using Aspose.Email.Storage.Pst;
using Microsoft.Azure.ActiveDirectory.GraphClient;
using Microsoft.Win32;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.MicrosoftOnline.ExchangeOnlines;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.AzureInformationProtection;
using TalleRex.Providers.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.MicrosoftOnlineServices.SharePointOnline;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.o365.Api;
using TalleRex.Providers.o365.Api.Interfaces;
using Newtonsoft.Json;
using AzureAD = TalleRex.Providers.MicrosoftOnlineServices.AzureAD;


#endregion

namespace TalleRex.Providers.MicrosoftOnline
{
    public partial class MicrosoftOnlineServices : ExchangeOnline,
        IMicrosoftOnlineServices,
        ISharePointOnlineService,
        IExchangeOnlineServer,
        AzureAD.IAzureService,
        ISkypeOnlineService,
        IAzureInformationProtectionService
    {
        /// <summary>
        /// Returns the Azure AD object id that the script prints for the invited user. It returns
        /// an empty string when settings.TenantId is null, because the script is then never run,
        /// and null when the script prints nothing.
        /// </summary>
        public string InviteGuestUser(OrganizationO365Settings settings, string email, string inviteMessage, string redirectUrl, string displayName)
        {
            var objectId = "";

            // The lambda runs inside the Azure AD runspace that RunActionInAzureADRunspace
            // supplies, and it hands its result out by writing the captured objectId.
            RunActionInAzureADRunspace(settings, runspace =>
                {
                    if (settings.TenantId != null)
                    {
                        object[] errorObj;

                        // Every caller-supplied value goes through QuotePowerShellLiteral, so it
                        // reaches PowerShell as a single-quoted literal rather than as script
                        // text. The display-name switch is appended only when a name is given.
                        var scriptCom = new List<string>();
                        scriptCom.Add("$messageInfo = New-Object Microsoft.Open.MSGraph.Model.InvitedUserMessageInfo");
                        scriptCom.Add($"$messageInfo.customizedMessageBody = {QuotePowerShellLiteral(inviteMessage)}");
                        scriptCom.Add($"$result = New-AzureADMSInvitation -InvitedUserEmailAddress {QuotePowerShellLiteral(email)} -InviteRedirectURL {QuotePowerShellLiteral(redirectUrl)} -SendInvitationMessage $true -InvitedUserMessageInfo $messageInfo" +
                            (string.IsNullOrEmpty(displayName) ? "" : $" -InvitedUserDisplayName {QuotePowerShellLiteral(displayName)}"));
                        // The assignments above produce no pipeline output, so this line supplies
                        // the last object, which LastOrDefault picks up as the id.
                        scriptCom.Add("$result.InvitedUser.Id");


                        var results = _runspaceHelper.ExecuteLocalScript(runspace, scriptCom, out errorObj).LastOrDefault();

                        // Any error record aborts the invitation with the first error's text, even
                        // if an id was also produced.
                        if (errorObj.Any())
                            throw new ApplicationException(errorObj.First().ToString());

                        objectId = results?.ToString();
                    }
                },
                "InviteGuestUser"
            );

            return objectId;
        }

        /// <summary>
        /// Builds a PowerShell single-quoted literal. Inside such a literal PowerShell treats the
        /// straight apostrophe and the curly single quotation marks as quote characters, and a
        /// doubled quote stands for one literal quote, so each of them is doubled. Example: O'Brien
        /// becomes 'O''Brien'. A null value becomes ''.
        /// </summary>
        private static string QuotePowerShellLiteral(string value)
        {
            var escaped = (value ?? string.Empty)
                .Replace("'", "''")
                .Replace("\u2018", "\u2018\u2018")
                .Replace("\u2019", "\u2019\u2019")
                .Replace("\u201A", "\u201A\u201A")
                .Replace("\u201B", "\u201B\u201B");
            return "'" + escaped + "'";
        }

        /// <summary>
        /// Uses the tenant site URL, not the admin URL. The URL is built outside the try, so a null
        /// or unusable Username throws to the caller instead of returning false.
        /// </summary>
        public bool VerifySharePointOnlineSiteAvailability(OrganizationO365Settings settings)
        {
            var url = GetSharePointOnlineUrlFormOrganizationSettings(settings);
            try
            {
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.VerifySharePointOnlineSiteAvailability();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return false;
            }
        }

        /// <summary>
        /// Queries through the admin site. On any client failure it returns an empty array, so
        /// callers cannot tell a failure apart from a tenant with no site collections.
        /// </summary>
        public SharePointOnlineSiteCollection[] GetAllSharePointOnlineSiteCollections(OrganizationO365Settings settings, bool withDetails)
        {
            var adminSiteUrl = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);

            try
            {
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(adminSiteUrl, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.GetAllSiteCollections(withDetails).ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return new SharePointOnlineSiteCollection[0];
            }
        }

        /// <summary>
        /// Returns the language codes exactly as the client reports them, or an empty array after
        /// logging a failure.
        /// </summary>
        public int[] GetSharePointOnlineSupportedLanguages(OrganizationO365Settings settings)
        {
            var url = GetSharePointOnlineUrlFormOrganizationSettings(settings);
            try
            {
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.GetSupportedUILanguages().ToArray();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return new int[0];
            }
        }

        /// <summary>
        /// Write operations log and then rethrow so the caller sees the failure. The bare throw
        /// keeps the original stack trace.
        /// </summary>
        public void CreateSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
            try
            {
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    sharepointOnlineApiClient.CreateSiteCollection(siteProps);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Same pattern as creation: the admin-site client performs the delete, and failures are
        /// logged and rethrown.
        /// </summary>
        public void DeleteSharePointOnlineSiteCollection(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
            try
            {
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    sharepointOnlineApiClient.DeleteSiteCollection(siteProps);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Quota values travel in siteProps. Failures are logged and rethrown, like the other write
        /// calls.
        /// </summary>
        public void UpdateSharePointOnlineStorageQuotas(SharePointOnlineSiteCollection siteProps, OrganizationO365Settings settings)
        {
            var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
            try
            {
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    sharepointOnlineApiClient.UpdateStorageQuotas(siteProps);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Unlike the calls above, URL derivation sits inside the try here. Any failure, including
        /// a malformed Username, is therefore logged and turned into a null result.
        /// </summary>
        public SharePointOnlineSiteCollection GetSiteCollecion(int siteId, OrganizationO365Settings settings)
        {
            try
            {
                var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.GetSiteCollecion(siteId);
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
            }

            return null;
        }

        /// <summary>
        /// Returns -1 on failure, which keeps a failed lookup distinct from a genuine zero quota.
        /// </summary>
        public double GetTenantStorageQuota(OrganizationO365Settings settings)
        {
            try
            {
                var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.GetTenantStorageQuota();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return -1d;
            }
        }

        /// <summary>
        /// Returns the client's allowed-storage calculation, or -1 after logging a failure.
        /// </summary>
        public double GetAvailableUsage(OrganizationO365Settings settings)
        {
            try
            {
                var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.CalcualteAllowedStorage();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return -1d;
            }
        }

        /// <summary>
        /// Combines the single administrator reported by SharePoint with the list returned by the
        /// Graph client. Duplicates between the two sources are not removed, and any failure is
        /// logged and rethrown.
        /// </summary>
        public SpoUser[] GetCompanyAdministrators(OrganizationO365Settings settings)
        {
            try
            {
                var allAdmins = new List<SpoUser>();

                var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
                using (var spoClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    allAdmins.Add(spoClient.GetCompanyAdministrator());
                }

                // Ensures an API client registration exists before the Graph client is used. A
                // missing ClientId is passed on as Guid.Empty.
                O365RegisterApiClientIfNotExist(settings.TenantId, settings.ClientId ?? Guid.Empty, settings.ClientSecret);


                var microsoftOnlineUrl = new Uri(MicrosoftLoginUrl);
                var baseUrl = new Uri(microsoftOnlineUrl, (settings.TenantId ?? Guid.NewGuid()).ToString("D"));

                var graphApiClient = GetGraphApiClient(settings);

                allAdmins.AddRange(graphApiClient.GetCompanyAdministrators());


                return allAdmins.ToArray();
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                throw;
            }
        }

        /// <summary>
        /// Returns per-site disk usage from the admin site, or an empty array after logging a
        /// failure.
        /// </summary>
        public SharePointOnlineSiteDiskSpace[] GetSharePointOnlineSitesDiskSpaces(OrganizationO365Settings settings)
        {
            try
            {
                var url = GetSharePointOnlineAdminUrlFormOrganizationSettings(settings);
                using (var sharepointOnlineApiClient = new SharePointOnlineApiClient(url, settings.Username, settings.Password))
                {
                    return sharepointOnlineApiClient.GetSiteCollectionsDiskSpaces();
                }
            }
            catch (Exception ex)
            {
                Log.WriteError(ex);
                return new SharePointOnlineSiteDiskSpace[0];
            }
        }

        /// <summary>
        /// Takes the text after the last '@' in Username, removes the microsoftDomainTemplate text,
        /// and fills the remainder into sharepointOnlineUrlTemplate. For a username "a@x", "x"
        /// minus that template text becomes the placeholder value. A username without '@' is used
        /// whole.
        /// </summary>
        private static string GetSharePointOnlineUrlFormOrganizationSettings(OrganizationO365Settings settings)
        {
            var tenantName = settings.Username.Split('@').Last().Replace(microsoftDomainTemplate, "");
            return string.Format(sharepointOnlineUrlTemplate, tenantName);
        }

        /// <summary>
        /// Same derivation as above, but the result fills spOnlineAdminSiteTemplate to form the
        /// admin site URL.
        /// </summary>
        private static string GetSharePointOnlineAdminUrlFormOrganizationSettings(OrganizationO365Settings settings)
        {
            var tenantName = settings.Username.Split('@').Last().Replace(microsoftDomainTemplate, "");
            return string.Format(spOnlineAdminSiteTemplate, tenantName);
        }

        public bool FileExists(Common.FileNameContainer fileNameWithPath)
        {
            return File.Exists(fileNameWithPath.FileName);
        }

        public bool FilesExists(string folderName, string pattern)
        {
            // Directory.GetFiles throws when the folder does not exist, so this method does not
            // return false in that case.
            return Directory.GetFiles(folderName, pattern).Any();
        }

        public void FileCreate(Common.FileNameContainer fileNameWithPath)
        {
            // File.Create truncates an existing file. Close releases the handle so that later
            // calls can reopen the file.
            File.Create(fileNameWithPath.FileName).Close();
        }

        public void FileDelete(Common.FileNameContainer fileNameWithPath)
        {
            File.Delete(fileNameWithPath.FileName);
        }

        public string[] GetFiles(string folderName, string pattern)
        {
            return Directory.GetFiles(folderName, pattern);
        }

        /// <summary>
        /// Opening the store is the check: any exception from PersonalStorage.FromFile reaches the
        /// caller, and nothing stays open afterwards.
        /// </summary>
        public void PersonalStorageTryOpen(FileNameContainer pstFileName)
        {
            var personalStorage = PersonalStorage.FromFile(pstFileName.FileName);
            personalStorage.Dispose();
        }
        /// <summary>
        /// Reads the ids that WriteExportMailboxProcessItem appended, one per line. Only
        /// processState 1 reads the file; any other state returns an empty set. Repeated ids
        /// collapse into one entry, and a missing file throws from FileMode.Open.
        /// </summary>
        public HashSet<string> GetExportMailboxProcessStateHash(string processInfoFileName, int processState)
        {
            var hash = new HashSet<string>();
            if (processState == 1)
            {
                using (var fs = System.IO.File.Open(processInfoFileName, FileMode.Open))
                using (var sr = new StreamReader(fs))
                {
                    while (!sr.EndOfStream)
                    {
                        hash.Add(sr.ReadLine());
                    }
                }
            }
            return hash;
        }
        /// <summary>
        /// Creates a Unicode-format PST and disposes it immediately, so the later steps can reopen
        /// the file by path.
        /// </summary>
        public void PersonalStorageCreate(FileNameContainer pstFileName)
        {
            var personalStorage = PersonalStorage.Create(pstFileName.FileName, FileFormatVersion.Unicode);
            personalStorage.Dispose();
        }
        /// <summary>
        /// The subfolder added under the root is named "Primary Mailbox". CreateFoldersInPst and
        /// GetFolderIdFromPst later look up their starting folder by the name they receive as
        /// primaryPstMailboxFolder.
        /// </summary>
        public void PersonalStorageRootFolderAddSubFolder(string pstFileName, string folderName)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            {
                personalStorage.RootFolder.AddSubFolder("Primary Mailbox");
            }
        }
        /// <summary>
        /// Mirrors each EWS folder under the primary mailbox folder. If the folder's parent appears
        /// in foldersChanges, the parent's whole ancestor chain is created first and the folder
        /// goes under it; otherwise it goes directly under the primary folder. Because every step
        /// reuses existing folders by name, the order of folders does not matter.
        /// </summary>
        public void CreateFoldersInPst(string pstFileName, EwsFolder[] folders, EwsFolderChange[] foldersChanges, string primaryPstMailboxFolder)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            {
                var psRootFolder = personalStorage.RootFolder.GetSubFolder(primaryPstMailboxFolder);
                foreach (var folder in folders)
                {
                    var folderChangerParent = foldersChanges.FirstOrDefault(f => f.FolderId.Equals(folder.ParentFolderId));
                    FolderInfo psParentFolder = null;
                    if (folderChangerParent != null)
                    {
                        psParentFolder = AddPstFolderWithPathIfNotExists(psRootFolder, folderChangerParent.Folder, foldersChanges);
                    }
                    AddPstSubfolderFolderIfNotExists(psParentFolder ?? psRootFolder, folder);
                }
            }
        }
        /// <summary>
        /// Walks the root-first chain from GetFoldersPathList and descends one level per entry,
        /// creating any level that is missing. It returns the deepest folder, which corresponds to
        /// ewsFolder.
        /// </summary>
        private FolderInfo AddPstFolderWithPathIfNotExists(FolderInfo psRootFolder, EwsFolder ewsFolder, EwsFolderChange[] folderChangeCollection)
        {
            var parentFolders = GetFoldersPathList(ewsFolder, folderChangeCollection);
            var folder = psRootFolder;
            foreach (var parentFolder in parentFolders)
            {
                folder = AddPstSubfolderFolderIfNotExists(folder, parentFolder);
            }
            return folder;
        }
        private static FolderInfo AddPstSubfolderFolderIfNotExists(FolderInfo psFolder, EwsFolder ewsFolder)
        {
            return GetPstExistingOrAddedSubFolder(psFolder, ewsFolder.DisplayName, ewsFolder.FolderClass);
        }
        /// <summary>
        /// Matches on exact, case-sensitive DisplayName and returns the first hit. Otherwise it
        /// adds a folder, with the given class or with the library's default class when folderClass
        /// is null.
        /// </summary>
        private static FolderInfo GetPstExistingOrAddedSubFolder(FolderInfo psFolder, string ewsFolderDisplayName, string folderClass)
        {
            foreach (var psSubFolder in psFolder.GetSubFolders())
            {
                if (psSubFolder.DisplayName == ewsFolderDisplayName)
                {
                    return psSubFolder;
                }
            }
            if (folderClass != null)
                return psFolder.AddSubFolder(ewsFolderDisplayName, folderClass);
            else
                return psFolder.AddSubFolder(ewsFolderDisplayName);
        }
        /// <summary>
        /// Builds the ancestor chain root-first by following ParentFolderId through
        /// folderChangeCollection until no entry matches. Example: if C's parent is B, B's parent
        /// is A, and A's parent is not in the collection, the result is [A, B, C].
        /// </summary>
        private static List<EwsFolder> GetFoldersPathList(EwsFolder ewsFolder, EwsFolderChange[] folderChangeCollection)
        {
            var folders = new List<EwsFolder> { ewsFolder };
            var parentFolder = folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(ewsFolder.ParentFolderId));
            while (parentFolder != null)
            {
                folders.Insert(0, parentFolder.Folder);
                parentFolder = folderChangeCollection.FirstOrDefault(f => f.FolderId.Equals(parentFolder.Folder.ParentFolderId));
            }
            return folders;
        }

        /// <summary>
        /// Read-only counterpart of CreateFoldersInPst for a single folder. It resolves the same
        /// path without adding anything and returns the PST entry id string, or null when any
        /// folder along the path is missing.
        /// </summary>
        public string GetFolderIdFromPst(string pstFileName, string primaryPstMailboxFolder, EwsFolderChange[] foldersChanges, EwsFolder fcFolder)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName, false))
            {
                var psRootFolder = personalStorage.RootFolder.GetSubFolder(primaryPstMailboxFolder);
                var folderChangeParent = foldersChanges.FirstOrDefault(f => f.FolderId.Equals(fcFolder.ParentFolderId));
                FolderInfo psParentFolder = null;
                if (folderChangeParent != null)
                {
                    psParentFolder = GetPstFolderWithPath(psRootFolder, folderChangeParent.Folder, foldersChanges);
                    if (psParentFolder == null)
                        return null;
                }
                var psFolder = GetPstExistingSubFolder(psParentFolder ?? psRootFolder, fcFolder.DisplayName);
                return psFolder?.EntryIdString;
            }
        }
        /// <summary>
        /// Resolves the same root-first chain as AddPstFolderWithPathIfNotExists, but only looks
        /// folders up and never creates them.
        /// </summary>
        private FolderInfo GetPstFolderWithPath(FolderInfo psRootFolder, EwsFolder ewsFolder, EwsFolderChange[] foldersChanges)
        {
            var parentFolders = GetFoldersPathList(ewsFolder, foldersChanges);
            var folder = psRootFolder;
            foreach (var parentFolder in parentFolders)
            {
                // If any ancestor is missing, the walk stops and null is returned.
                folder = GetPstExistingSubFolder(folder, parentFolder.DisplayName);
                if (folder == null)
                    return null;
            }
            return folder;
        }
        /// <summary>
        /// Uses exact, case-sensitive DisplayName matching, the same rule as
        /// GetPstExistingOrAddedSubFolder, so lookups find the folders that creation made.
        /// </summary>
        private static FolderInfo GetPstExistingSubFolder(FolderInfo psFolder, string ewsFolderDisplayName)
        {
            foreach (var psSubFolder in psFolder.GetSubFolders())
            {
                if (psSubFolder.DisplayName == ewsFolderDisplayName)
                {
                    return psSubFolder;
                }
            }
            return null;
        }

        /// <summary>
        /// Each call reopens the PST and sets the folder's container class before adding. The bytes
        /// are parsed as a MAPI message stream and stored with AddMessage.
        /// </summary>
        public void AddMessageToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] mapiMessage)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            using (var message = new MemoryStream(mapiMessage))
            {
                var folder = personalStorage.GetFolderById(folderIdFromPst);
                folder.ChangeContainerClass(folderClass);

                var mapiMessageNote = MapiMessage.FromStream(message);
                folder.AddMessage(mapiMessageNote);
            }
        }

        /// <summary>
        /// The calendar bytes are parsed as a MAPI message and stored with AddMapiMessageItem,
        /// unlike mail, which uses AddMessage.
        /// </summary>
        public void AddCalendarToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] calendar)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            using (var message = new MemoryStream(calendar))
            {
                var folder = personalStorage.GetFolderById(folderIdFromPst);
                folder.ChangeContainerClass(folderClass);

                var mapiCalendarNote = MapiMessage.FromStream(message);
                folder.AddMapiMessageItem(mapiCalendarNote);
            }
        }

        /// <summary>
        /// Contact bytes are read as a vCard, not as a MAPI message stream.
        /// </summary>
        public void AddContactToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] contact)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            using (var message = new MemoryStream(contact))
            {
                var folder = personalStorage.GetFolderById(folderIdFromPst);
                folder.ChangeContainerClass(folderClass);

                var mapiContact = MapiContact.FromVCard(message);
                folder.AddMapiMessageItem(mapiContact);
            }
        }

        /// <summary>
        /// Task bytes are parsed as a MAPI message and stored through AddMapiMessageItem.
        /// </summary>
        public void AddTaskToPstFolder(string pstFileName, string folderIdFromPst, string folderClass, byte[] task)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            using (var message = new MemoryStream(task))
            {
                var folder = personalStorage.GetFolderById(folderIdFromPst);
                folder.ChangeContainerClass(folderClass);

                var mapiTask = MapiMessage.FromStream(message);
                folder.AddMapiMessageItem(mapiTask);
            }
        }

        /// <summary>
        /// Batch form of the single-item methods. The PST is opened once for the whole batch, and
        /// each item is written into the folder named by its FolderId.
        /// </summary>
        public void AddItemsToPst(string pstFileName, MessageForSavingToPst[] mapiMessages)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            {
                var psFolders = new Dictionary<string, FolderInfo>();
                foreach (var item in mapiMessages)
                {
                    using (var message = new MemoryStream(item.Message))
                    {
                        FolderInfo psFolder;
                        // Caches the folders resolved by entry id, so items that share a folder
                        // look it up only once per batch.
                        if (psFolders.ContainsKey(item.FolderId))
                        {
                            psFolder = psFolders[item.FolderId];
                        }
                        else
                        {
                            psFolder = psFolders[item.FolderId] = personalStorage.GetFolderById(item.FolderId);
                        }

                        // The container class is set for every item, so the class of the last item
                        // decides the folder's final class.
                        psFolder.ChangeContainerClass(item.FolderClass);
                        // Matching is exact, so derived classes such as "IPM.Note.X" fall through.
                        // Items whose class matches no case are not added, but their ids are still
                        // recorded below.
                        switch (item.MessageClass) // http://msdn.microsoft.com/en-us/library/office/cc842298(v=exchg.80).aspx
                        {
                            case "IPM.Note"://email
                                var mapiMessageNote = MapiMessage.FromStream(message);
                                psFolder.AddMessage(mapiMessageNote);
                                break;
                            case "IPM.Appointment":
                                var mapiCalendarNote = MapiMessage.FromStream(message);
                                psFolder.AddMapiMessageItem(mapiCalendarNote);
                                break;
                            case "IPM.Contact":
                                var mapiContact = MapiContact.FromVCard(message);
                                psFolder.AddMapiMessageItem(mapiContact);
                                break;
                            case "IPM.Task": 
                                var mapiTask = MapiMessage.FromStream(message);
                                psFolder.AddMapiMessageItem(mapiTask);
                                break;
                        }
                        // Appends the item's id to "<pst>.process" after handling it. This is the
                        // same line format that GetExportMailboxProcessStateHash reads back.
                        var exportMailboxProcessStateFile = new FileNameContainer { FileName = pstFileName + ".process" };
                        WriteExportMailboxProcessItem(exportMailboxProcessStateFile, item.MessageId);
                    }
                }

            }
        }
        /// <summary>
        /// FileMode.Append creates the file when it is missing. Each id goes on its own line.
        /// </summary>
        public void WriteExportMailboxProcessItem(FileNameContainer processInfoFileName, string itemId)
        {
            using (var fs = new FileStream(processInfoFileName.FileName, FileMode.Append))
            using (var sw = new StreamWriter(fs))
            {
                sw.WriteLine(itemId);
            }
        }
        /// <summary>
        /// Changes only the container class of the folder found by its PST entry id; the items
        /// inside are left as they are.
        /// </summary>
        public void ChangePstFolderClass(string pstFileName, string folderIdFromPst, string folderClass)
        {
            using (var personalStorage = PersonalStorage.FromFile(pstFileName))
            {
                personalStorage.GetFolderById(folderIdFromPst).ChangeContainerClass(folderClass);
            }
        }
    }
}
