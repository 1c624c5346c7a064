using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalleRex.Providers.Base.Common;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Exceptions;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Providers.Base.MicrosoftOnlineServices;
using TalleRex.Providers.Base.MicrosoftOnlineServices.AzureAD;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public partial class MicrosoftOnlineServices : ServiceProxy
    {
        public double GetTenantStorageQuota(OrganizationO365Settings settings)
        {
            // Each method below follows this pattern: AsyncHelpers.RunSync wraps the async send so
            // the caller gets a synchronous result, and IsSuccess is checked before Data is read.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<string, OrganizationO365Settings>(EnviromentHelper.GetTenantStorageQuota, settings));

            if (!result.IsSuccess)
            {
                // This throws a plain Exception with result.Error as its message, so callers
                // cannot tell failures apart by exception type. The same holds for every method
                // below.
                throw new Exception(result.Error);
            }


            return result.Data.ToDouble();

        }

        /// <summary>
        /// The first type argument types the reply as SpoUser[]. The array is returned without a
        /// null or empty check, so whatever Data holds reaches the caller.
        /// </summary>
        public SpoUser[] GetCompanyAdministrators(OrganizationO365Settings settings)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<SpoUser[], OrganizationO365Settings>(EnviromentHelper.GetCompanyAdministrators, settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// This uses GET, so customerId goes into the address built by
        /// EnviromentHelper.CheckCustomerAgreementsExistanse instead of into a body. The string
        /// reply is reduced to a bool with ToBool.
        /// </summary>
        public bool CheckCustomerAgreementsExistanse(string customerId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<string>(EnviromentHelper.CheckCustomerAgreementsExistanse(customerId)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data.ToBool();
        }

        /// <summary>
        /// The fields travel as an anonymous object whose member names are taken from the parameter
        /// names. Renaming a parameter therefore renames that member in the payload the server
        /// receives.
        /// </summary>
        public void CreateCustomerAgreement(string customerId, string firstName, string lastName, string email, string phoneNumber, DateTime dateAgreedUtc)
        {
            // The non-generic overload is used because only the success state of the response is
            // inspected and no data is read back.
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.CreateCustomerAgreement, new { customerId, firstName, lastName, email, phoneNumber, dateAgreedUtc }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// This is a GET like the existence check. It returns the agreements array unchanged, which
        /// may be empty or null if Data is.
        /// </summary>
        public MSCloudAgreement[] GetCustomerAgreements(string customerId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<MSCloudAgreement[]>(EnviromentHelper.GetCustomerAgreements(customerId)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// tenantId is part of the request address, and the list of user strings is returned as
        /// received.
        /// </summary>
        public List<string> GetAllTenantUsers(string tenantId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<List<string>>(EnviromentHelper.GetAllTenantUsers(tenantId)));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// The whole settings object is the POST body. The strong-authentication model is returned
        /// without further processing.
        /// </summary>
        public UsersStrongAuthenticationModel GetAADUsersStrongAuthenticationData(OrganizationO365Settings orgSettings)
        {
            var result = AsyncHelpers.RunSync(() =>
                 SendPostRequestAsync<UsersStrongAuthenticationModel, OrganizationO365Settings>(EnviromentHelper.GetAADUsersStrongAuthenticationData, orgSettings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// The container is sent as the entire body with the request type declared as object. The
        /// string reply is turned into the existence flag by ToBool.
        /// </summary>
        public bool FileExists(FileNameContainer fileNameWithPath)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<string, object>(EnviromentHelper.FileExists, fileNameWithPath));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return  result.Data.ToBool();

        }

        /// <summary>
        /// folderName and pattern are wrapped in one anonymous body. The reply is a string, so the
        /// result is only as reliable as ToBool's reading of it.
        /// </summary>
        public bool FilesExists(string folderName, string pattern)
        {       
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<string, object>(EnviromentHelper.FilesExists, new { folderName, pattern }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data.ToBool();

        }

        /// <summary>
        /// There is no return value, so a failed creation is reported only through the thrown
        /// exception.
        /// </summary>
        public void FileCreate(FileNameContainer fileNameWithPath)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.FileCreate, fileNameWithPath));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Deletion follows the same contract as FileCreate: success is silent and failure throws.
        /// </summary>
        public void FileDelete(FileNameContainer fileNameWithPath)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.FileDelete, fileNameWithPath));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// This sends the same anonymous folderName and pattern body as FilesExists but reads the
        /// reply as a string array instead of a flag.
        /// </summary>
        public string[] GetFiles(string folderName, string pattern)
        {
            var result = AsyncHelpers.RunSync(() =>
                 SendPostRequestAsync<string[], object>(EnviromentHelper.GetFiles, new { folderName, pattern }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// This returns nothing on success. A caller learns that the PST could not be opened only
        /// by catching the exception.
        /// </summary>
        public void PersonalStorageTryOpen(FileNameContainer pstFileName)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.PersonalStorageTryOpen, pstFileName));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// processState is sent as a plain int next to the path string. The set of strings from the
        /// server is handed back unchanged.
        /// </summary>
        public HashSet<string> GetExportMailboxProcessStateHash(string processInfoFilePath, int processState)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<HashSet<string>, object>(EnviromentHelper.GetExportMailboxProcessStateHash, new { processInfoFilePath, processState }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// The PST name goes in a FileNameContainer here, while the folder and item methods below
        /// take it as a bare string.
        /// </summary>
        public void PersonalStorageCreate(FileNameContainer pstFileName)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.PersonalStorageCreate, pstFileName));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// pstFile and folder become members of an anonymous body, so their names form part of the
        /// payload the server receives.
        /// </summary>
        public void PersonalStorageRootFolderAddSubFolder(string pstFile, string folder)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.PersonalStorageRootFolderAddSubFolder, new { pstFile, folder }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// All folders and folder changes go in one request together with the primary mailbox
        /// folder name. A single failure result covers the whole set.
        /// </summary>
        public void CreateFoldersInPst(
           string pstFileName,
           EwsFolder[] folders,
           EwsFolderChange[] foldersChanges,
           string primaryPstMailboxFolder)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.CreateFoldersInPst, 
                    new { 
                        pstFileName, 
                        folders, 
                        foldersChanges, 
                        primaryPstMailboxFolder }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The returned string is the folderIdFromPst value used by the Add*ToPstFolder methods and
        /// ChangePstFolderClass. It is returned without a null check.
        /// </summary>
        public string GetFolderIdFromPst(
            string pstFileName,
            string primaryPstMailboxFolder,
            EwsFolderChange[] foldersChanges,
            EwsFolder fcFolder)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<string, object>(EnviromentHelper.GetFolderIdFromPst, new { pstFileName, primaryPstMailboxFolder, foldersChanges, fcFolder }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// The item bytes travel inside the anonymous body, so how they are encoded is left to the
        /// base sender. The calendar, contact and task methods below differ only in the endpoint
        /// and in the name of that byte member.
        /// </summary>
        public void AddMessageToPstFolder(
            string pstFileName,
            string folderIdFromPst,
            string folderClass,
            byte[] mapiMessage)
        {
            var result = AsyncHelpers.RunSync(() =>
                 SendPostRequestAsync(
                    EnviromentHelper.AddMessageToPstFolder,
                    new
                    {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        mapiMessage
                    }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The byte member is named calendar, and that name becomes the key the endpoint reads.
        /// </summary>
        public void AddCalendarToPstFolder(
            string pstFileName,
            string folderIdFromPst,
            string folderClass,
            byte[] calendar)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.AddCalendarToPstFolder,
                    new
                    {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        calendar
                    }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The byte member is named contact, and that name becomes the key the endpoint reads.
        /// </summary>
        public void AddContactToPstFolder(
            string pstFileName,
            string folderIdFromPst,
            string folderClass,
            byte[] contact)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.AddContactToPstFolder,
                    new
                    {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        contact
                    }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The byte member is named task, and that name becomes the key the endpoint reads.
        /// </summary>
        public void AddTaskToPstFolder(
            string pstFileName,
            string folderIdFromPst,
            string folderClass,
            byte[] task)
        {
            var result = AsyncHelpers.RunSync(() =>
               SendPostRequestAsync(
                    EnviromentHelper.AddTaskToPstFolder,
                    new
                    {
                        pstFileName,
                        folderIdFromPst,
                        folderClass,
                        task
                    }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// All messages are sent in one request instead of one call per item. A failure throws once
        /// for the whole array and does not say which entry caused it.
        /// </summary>
        public void AddItemsToPst(
            string pstFileName,
            MessageForSavingToPst[] mapiMessages)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.AddItemsToPst,
                    new
                    {
                        pstFileName,
                        mapiMessages
                    }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Unlike GetExportMailboxProcessStateHash, which takes the process file path as a string,
        /// this takes it as a FileNameContainer.
        /// </summary>
        public void WriteExportMailboxProcessItem(FileNameContainer processInfoFile, string uidOfItem)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.WriteExportMailboxProcessItem, new { processInfoFile, uidOfItem }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// Only the class of an existing folder is sent, identified by folderIdFromPst. Nothing is
        /// read back.
        /// </summary>
        public void ChangePstFolderClass(
            string pstFileName,
            string folderIdFromPst,
            string folderClass)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(
                    EnviromentHelper.ChangePstFolderClass,
                    new
                    {
                        pstFileName,
                        folderIdFromPst,
                        folderClass
                    }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The settings object alone is the body, and the guest array is returned as received.
        /// </summary>
        public GuestUser[] GetGuestUsers(OrganizationO365Settings o365Settings)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuestUser[], OrganizationO365Settings>(EnviromentHelper.GetGuestUsers, o365Settings));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// The settings and objectId are combined in one anonymous body, which is why the request
        /// type is object rather than OrganizationO365Settings.
        /// </summary>
        public GuestUser GetGuestUser(OrganizationO365Settings o365Settings, string objectId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<GuestUser, object>(EnviromentHelper.GetGuestUser, new { o365Settings, objectId }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }


            return result.Data;
        }

        /// <summary>
        /// This sends the same body as GetGuestUser to a different endpoint, and only success is
        /// checked.
        /// </summary>
        public void RemoveGuestUser(OrganizationO365Settings o365Settings, string objectId)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.RemoveGuestUser, new { o365Settings, objectId }));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }
        }

        /// <summary>
        /// The invitation fields are sent together. The string the server returns is passed back to
        /// the caller unchanged.
        /// </summary>
        public string InviteGuestUser(OrganizationO365Settings o365Settings, string email, string inviteMessage, string redirectUrl)
        {
            var result = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<string, object>(EnviromentHelper.InviteGuestUser, new {o365Settings, email, inviteMessage, redirectUrl}));

            if(!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

        /// <summary>
        /// The user principal name goes into the GET address, and ToBool turns the string reply
        /// into the result.
        /// </summary>
        public bool IsMfaEnabled(string userPrincipalName)
        {
            var result = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.IsMfaEnabled(userPrincipalName)));

            if(!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data.ToBool();
        }


        /// <summary>
        /// This uses ExchangeOnlineCredentials instead of organization settings and posts them to
        /// EnviromentHelper.GetOMEConfigurationMos.
        /// </summary>
        public List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(ExchangeOnlineCredentials credentials)
        {
            var result  = AsyncHelpers.RunSync(()=> 
                SendPostRequestAsync<List<ExchangeOnlineOMEConfiguration>, ExchangeOnlineCredentials>(EnviromentHelper.GetOMEConfigurationMos, credentials));

            if (!result.IsSuccess)
            {
                throw new Exception(result.Error);
            }

            return result.Data;
        }

    }
}
