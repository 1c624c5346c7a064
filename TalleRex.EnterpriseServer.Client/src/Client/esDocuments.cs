/*
 * Exposes the enterprise server's documentation endpoints as client methods, each in a blocking
 * form and a Task-returning form that post to the same esDocuments route built by
 * EnviromentHelper.GetUri. Every method sends one POST through the inherited SendPostRequestAsync
 * and checks the response's IsSuccess flag. On failure it throws the exception from GetException;
 * otherwise it returns Data, or nothing for the void operations. Arguments travel as a bare value
 * when there is one, as an anonymous object when there are several, and as an empty object when
 * there are none. No fields are declared here, so the methods share only what the ServiceProxy
 * base holds, and the shown code needs no particular order of calls between them.
 */
using TalleRex.EnterpriseServer.Base.Documentation.Documents;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.MicrosoftOnlineServices.TeamsChannelsDocuments;
using TalleRex.Base.BaseProxy.Helpers;
using System.Threading.Tasks;
namespace TalleRex.EnterpriseServer.Client {
    using System;
    using TalleRex.Base.BaseProxy.Base;
    using TalleRex.Base.BaseProxy.Base.Models;
    
    
    /// <summary>
    /// Inherits SendPostRequestAsync and EnviromentHelper from ServiceProxy. Each method below is a
    /// thin wrapper around one POST, so building the URI and sending the request happen in the
    /// base, and this class only picks the route, shapes the body and turns a failed response into
    /// an exception.
    /// </summary>
    public class esDocuments : ServiceProxy {
        
        /// <summary>
        /// DocumentationEnabled
        /// </summary>
        public DocumentationEnabled DocumentationEnabled(int userId) {
            // The blocking form passes the same async call to AsyncHelpers.RunSync and takes its
            // result as the response, so callers that do not await still get the typed value. For
            // example, DocumentationEnabled(42) posts the bare integer 42 to the
            // esDocuments/DocumentationEnabled route.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<DocumentationEnabled, object>(base.EnviromentHelper.GetUri("esDocuments/DocumentationEnabled"), userId));
            // The typed response is read through a cast to ApiResponse for its IsSuccess flag and
            // GetException. When the flag is false the method throws and never reaches the return,
            // so a failed call shows up only as that exception and never as a returned value.
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            // Data is handed back exactly as the response carries it; no check, conversion or copy
            // happens in this method.
            return response.Data;
        }
        /// <summary>
        /// Async twin of the method above, with the same route string and the same bare userId
        /// body, awaited instead of run through RunSync. A change to the route has to be made in
        /// both forms, or the two will reach different endpoints.
        /// </summary>
        public async Task<DocumentationEnabled> DocumentationEnabledAsync(int userId) {
            var response = await base.SendPostRequestAsync<DocumentationEnabled, object>(base.EnviromentHelper.GetUri("esDocuments/DocumentationEnabled"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetAuthorizePolicy
        /// </summary>
        public UserSettings GetAuthorizePolicy(int userId) {
            // Posts the bare userId and returns the UserSettings carried in Data. GetTeamSettings
            // below has the same return type and body, so only the route string tells the two
            // requests apart.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<UserSettings, object>(base.EnviromentHelper.GetUri("esDocuments/GetAuthorizePolicy"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetAuthorizePolicy, posting the same integer body to the same
        /// esDocuments/GetAuthorizePolicy route and throwing the same way on failure.
        /// </summary>
        public async Task<UserSettings> GetAuthorizePolicyAsync(int userId) {
            var response = await base.SendPostRequestAsync<UserSettings, object>(base.EnviromentHelper.GetUri("esDocuments/GetAuthorizePolicy"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetTeamSettings
        /// </summary>
        public UserSettings GetTeamSettings(int userId) {
            // Same shape as GetAuthorizePolicy, including the UserSettings result type. When
            // copying one of these methods to make the other, the route string has to be updated
            // in both the sync and async forms.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<UserSettings, object>(base.EnviromentHelper.GetUri("esDocuments/GetTeamSettings"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetTeamSettings. An unsuccessful response raises the exception from
        /// GetException, just as the blocking form does.
        /// </summary>
        public async Task<UserSettings> GetTeamSettingsAsync(int userId) {
            var response = await base.SendPostRequestAsync<UserSettings, object>(base.EnviromentHelper.GetUri("esDocuments/GetTeamSettings"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// IsCreateTeamAndChannelTaskScheduled
        /// </summary>
        public bool IsCreateTeamAndChannelTaskScheduled(int userId) {
            // Returns a plain bool taken from Data. For example, a userId of 5 is posted as the
            // body 5, and a successful reply yields whichever of true or false the endpoint sent.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/IsCreateTeamAndChannelTaskScheduled"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of the query above, posting the same bare userId to the same route.
        /// </summary>
        public async Task<bool> IsCreateTeamAndChannelTaskScheduledAsync(int userId) {
            var response = await base.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/IsCreateTeamAndChannelTaskScheduled"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// IsSyncTeamsOwnersTaskScheduled
        /// </summary>
        public bool IsSyncTeamsOwnersTaskScheduled(int userId) {
            // Has the same bool-returning shape as IsCreateTeamAndChannelTaskScheduled and differs
            // from it only in its route. It posts the bare userId and returns the flag from Data.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/IsSyncTeamsOwnersTaskScheduled"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of IsSyncTeamsOwnersTaskScheduled, posting to the same route and reading
        /// the same bool.
        /// </summary>
        public async Task<bool> IsSyncTeamsOwnersTaskScheduledAsync(int userId) {
            var response = await base.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/IsSyncTeamsOwnersTaskScheduled"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// IsServeradminPartnerOrganizationSpecified
        /// </summary>
        public bool IsServeradminPartnerOrganizationSpecified() {
            // With no arguments the body is an empty anonymous object, new { }, rather than null.
            // SendPostRequestAsync therefore always gets a non-null body to send, even when there
            // is nothing to pass.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/IsServeradminPartnerOrganizationSpecified"), new { }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form, sending the same empty object to the same route.
        /// </summary>
        public async Task<bool> IsServeradminPartnerOrganizationSpecifiedAsync() {
            var response = await base.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/IsServeradminPartnerOrganizationSpecified"), new { });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// HasCurrentUserLinkedServerAdminPartnerOrgAccount
        /// </summary>
        public bool HasCurrentUserLinkedServerAdminPartnerOrgAccount() {
            // Also posts an empty object and passes no user id from here. Whatever the endpoint
            // answers cannot depend on any argument of this call.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/HasCurrentUserLinkedServerAdminPartnerOrgAccount"), new { }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of the parameterless query above, posting the same empty body.
        /// </summary>
        public async Task<bool> HasCurrentUserLinkedServerAdminPartnerOrgAccountAsync() {
            var response = await base.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/HasCurrentUserLinkedServerAdminPartnerOrgAccount"), new { });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// AttachTeam
        /// </summary>
        public TeamChannelSettings AttachTeam(int userId, string teamId) {
            // Two arguments are wrapped in an anonymous object whose property names match the
            // parameter names. AttachTeam(7, "t1") posts { userId = 7, teamId = "t1" }, and
            // renaming a property changes the payload the endpoint receives. The result is the
            // TeamChannelSettings from Data.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelSettings, object>(base.EnviromentHelper.GetUri("esDocuments/AttachTeam"), new {
                        userId = userId, 
                        teamId = teamId
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of AttachTeam, building the same two-property body. The property names
        /// here have to stay in step with the blocking form.
        /// </summary>
        public async Task<TeamChannelSettings> AttachTeamAsync(int userId, string teamId) {
            var response = await base.SendPostRequestAsync<TeamChannelSettings, object>(base.EnviromentHelper.GetUri("esDocuments/AttachTeam"), new {
                        userId = userId, 
                        teamId = teamId
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// DetachTeam
        /// </summary>
        public void DetachTeam(int userId) {
            // Void operations use the non-generic SendPostRequestAsync, whose response exposes
            // IsSuccess and GetException without a cast. On success the method simply returns, so
            // the caller learns the outcome only from whether an exception was thrown.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(base.EnviromentHelper.GetUri("esDocuments/DetachTeam"), userId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaitable form of DetachTeam; the returned Task completes normally on success and faults
        /// with the GetException result otherwise.
        /// </summary>
        public async Task DetachTeamAsync(int userId) {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esDocuments/DetachTeam"), userId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// SyncTeamOwners
        /// </summary>
        public void SyncTeamOwners(int userId) {
            // Another void operation posting the bare userId. Apart from its route it is built
            // exactly like DetachTeam.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(base.EnviromentHelper.GetUri("esDocuments/SyncTeamOwners"), userId));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaitable form of SyncTeamOwners, posting the same integer to the same route.
        /// </summary>
        public async Task SyncTeamOwnersAsync(int userId) {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esDocuments/SyncTeamOwners"), userId);
            if (!response.IsSuccess) {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// SyncTeamsOwnersTask
        /// </summary>
        public int SyncTeamsOwnersTask(int userId) {
            // Returns the integer from Data unchanged, and no interpretation of it happens on this
            // side. A userId of 3 is posted as the body 3.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esDocuments/SyncTeamsOwnersTask"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of SyncTeamsOwnersTask, returning the same integer from the same route.
        /// </summary>
        public async Task<int> SyncTeamsOwnersTaskAsync(int userId) {
            var response = await base.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esDocuments/SyncTeamsOwnersTask"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// CreateTeamAndChannelTask
        /// </summary>
        public int CreateTeamAndChannelTask(int userId) {
            // Shares the shape of SyncTeamsOwnersTask: a bare userId goes in and the integer the
            // endpoint returns comes back unchanged.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esDocuments/CreateTeamAndChannelTask"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of CreateTeamAndChannelTask.
        /// </summary>
        public async Task<int> CreateTeamAndChannelTaskAsync(int userId) {
            var response = await base.SendPostRequestAsync<int, object>(base.EnviromentHelper.GetUri("esDocuments/CreateTeamAndChannelTask"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetTeamsChannelDocuments
        /// </summary>
        public TeamChannelDocumentExt[] GetTeamsChannelDocuments(int userId, string folderId) {
            // folderId is sent as given, so a null or empty string reaches the endpoint without
            // any check here. GetAllTeamsChannelDocuments below takes only userId and no folder.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetTeamsChannelDocuments"), new {
                        userId = userId, 
                        folderId = folderId
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form, building the same { userId, folderId } body.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetTeamsChannelDocumentsAsync(int userId, string folderId) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetTeamsChannelDocuments"), new {
                        userId = userId, 
                        folderId = folderId
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetAllTeamsChannelDocuments
        /// </summary>
        public TeamChannelDocumentExt[] GetAllTeamsChannelDocuments(int userId) {
            // Posts only the bare userId, with no folder, and returns the TeamChannelDocumentExt
            // array from Data as received.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetAllTeamsChannelDocuments"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetAllTeamsChannelDocuments.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetAllTeamsChannelDocumentsAsync(int userId) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetAllTeamsChannelDocuments"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetTeamsChannelDocumentsTablePaged
        /// </summary>
        public TeamChannelDocumentsPaged GetTeamsChannelDocumentsTablePaged(int userId, DocumentsTablePagedFilter filter) {
            // The filter object goes into the payload whole, under the property name filter, so
            // the endpoint interprets the paging and any other criteria it holds. The result is
            // one TeamChannelDocumentsPaged object rather than an array.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentsPaged, object>(base.EnviromentHelper.GetUri("esDocuments/GetTeamsChannelDocumentsTablePaged"), new {
                        userId = userId, 
                        filter = filter
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of the paged query, with the same userId and filter body.
        /// </summary>
        public async Task<TeamChannelDocumentsPaged> GetTeamsChannelDocumentsTablePagedAsync(int userId, DocumentsTablePagedFilter filter) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentsPaged, object>(base.EnviromentHelper.GetUri("esDocuments/GetTeamsChannelDocumentsTablePaged"), new {
                        userId = userId, 
                        filter = filter
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// UploadTeamsChannelDocument
        /// </summary>
        public TeamChannelDocumentExt UploadTeamsChannelDocument(int userId, string parentFolderId, string fileName, byte[] buffer, DriveItemConflictBehavior conflictBehavior) {
            // The whole file travels in one request as the buffer byte array, alongside userId,
            // parentFolderId, fileName and conflictBehavior. The file is therefore held in memory
            // in full and the request grows with it. The reply's item comes back as a
            // TeamChannelDocumentExt.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/UploadTeamsChannelDocument"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        fileName = fileName, 
                        buffer = buffer, 
                        conflictBehavior = conflictBehavior
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of the upload, sending the same five properties. The buffer is part of
        /// the payload here too, so nothing is streamed in pieces.
        /// </summary>
        public async Task<TeamChannelDocumentExt> UploadTeamsChannelDocumentAsync(int userId, string parentFolderId, string fileName, byte[] buffer, DriveItemConflictBehavior conflictBehavior) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/UploadTeamsChannelDocument"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        fileName = fileName, 
                        buffer = buffer, 
                        conflictBehavior = conflictBehavior
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// DownloadTeamsChannelDocument
        /// </summary>
        public byte[] DownloadTeamsChannelDocument(int userId, string fileId) {
            // The file content comes back as a single byte array in Data, so the whole download is
            // in memory before this method returns.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<byte[], object>(base.EnviromentHelper.GetUri("esDocuments/DownloadTeamsChannelDocument"), new {
                        userId = userId, 
                        fileId = fileId
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of the download, posting { userId, fileId } and returning the same byte
        /// array.
        /// </summary>
        public async Task<byte[]> DownloadTeamsChannelDocumentAsync(int userId, string fileId) {
            var response = await base.SendPostRequestAsync<byte[], object>(base.EnviromentHelper.GetUri("esDocuments/DownloadTeamsChannelDocument"), new {
                        userId = userId, 
                        fileId = fileId
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// DeleteTeamsChannelDocument
        /// </summary>
        public void DeleteTeamsChannelDocument(int userId, string driveItemId) {
            // Deletion reports only success or failure. Nothing is returned, so the caller learns
            // the outcome solely from whether an exception is thrown.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync(base.EnviromentHelper.GetUri("esDocuments/DeleteTeamsChannelDocument"), new {
                        userId = userId, 
                        driveItemId = driveItemId
                    }));
            if (!response.IsSuccess) {
                throw response.GetException();
            }
        }
        /// <summary>
        /// Awaitable form of the deletion, with the same { userId, driveItemId } body.
        /// </summary>
        public async Task DeleteTeamsChannelDocumentAsync(int userId, string driveItemId) {
            var response = await base.SendPostRequestAsync(base.EnviromentHelper.GetUri("esDocuments/DeleteTeamsChannelDocument"), new {
                        userId = userId, 
                        driveItemId = driveItemId
                    });
            if (!response.IsSuccess) {
                throw response.GetException();
            }
        }
        
        /// <summary>
        /// RenameTeamsChannelDocument
        /// </summary>
        public TeamChannelDocumentExt RenameTeamsChannelDocument(int userId, string parentFolderId, string fileId, string newFileName) {
            // Sends parentFolderId, fileId and newFileName together with userId, and returns the
            // item the endpoint reports back in Data.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/RenameTeamsChannelDocument"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        fileId = fileId, 
                        newFileName = newFileName
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of the rename, building the same four-property body.
        /// </summary>
        public async Task<TeamChannelDocumentExt> RenameTeamsChannelDocumentAsync(int userId, string parentFolderId, string fileId, string newFileName) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/RenameTeamsChannelDocument"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        fileId = fileId, 
                        newFileName = newFileName
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// CreateFolder
        /// </summary>
        public TeamChannelDocumentExt CreateFolder(int userId, string parentFolderId, string folderName) {
            // CreateFolder and GetFolder below take the same three arguments and build identical
            // payloads, so only the route string tells the two requests apart.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/CreateFolder"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        folderName = folderName
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of CreateFolder.
        /// </summary>
        public async Task<TeamChannelDocumentExt> CreateFolderAsync(int userId, string parentFolderId, string folderName) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/CreateFolder"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        folderName = folderName
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetFolder
        /// </summary>
        public TeamChannelDocumentExt GetFolder(int userId, string parentFolderId, string folderName) {
            // The body matches CreateFolder's exactly, { userId, parentFolderId, folderName }, and
            // only the esDocuments/GetFolder route differs.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/GetFolder"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        folderName = folderName
                    }));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetFolder.
        /// </summary>
        public async Task<TeamChannelDocumentExt> GetFolderAsync(int userId, string parentFolderId, string folderName) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt, object>(base.EnviromentHelper.GetUri("esDocuments/GetFolder"), new {
                        userId = userId, 
                        parentFolderId = parentFolderId, 
                        folderName = folderName
                    });
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetAssetDocuments
        /// </summary>
        public TeamChannelDocumentExt[] GetAssetDocuments(int assetId) {
            // Unlike most methods here, the bare integer is an assetId rather than a userId, and
            // it is posted as the whole body. GetActiveUserDocuments, GetDeviceDocuments and
            // GetLocationDocuments follow the same pattern, each with its own kind of id.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetAssetDocuments"), assetId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetAssetDocuments.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetAssetDocumentsAsync(int assetId) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetAssetDocuments"), assetId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetActiveUserDocuments
        /// </summary>
        public TeamChannelDocumentExt[] GetActiveUserDocuments(int accountId) {
            // Posts the bare accountId and returns the document array from Data, built exactly
            // like GetAssetDocuments.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetActiveUserDocuments"), accountId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetActiveUserDocuments.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetActiveUserDocumentsAsync(int accountId) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetActiveUserDocuments"), accountId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetDeviceDocuments
        /// </summary>
        public TeamChannelDocumentExt[] GetDeviceDocuments(int deviceId) {
            // Posts the bare deviceId; for example, 12 becomes the body 12, and the array in Data
            // is returned as received.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetDeviceDocuments"), deviceId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetDeviceDocuments.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetDeviceDocumentsAsync(int deviceId) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetDeviceDocuments"), deviceId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// GetLocationDocuments
        /// </summary>
        public TeamChannelDocumentExt[] GetLocationDocuments(int locationId) {
            // Posts the bare locationId and returns the TeamChannelDocumentExt array from Data.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetLocationDocuments"), locationId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form of GetLocationDocuments.
        /// </summary>
        public async Task<TeamChannelDocumentExt[]> GetLocationDocumentsAsync(int locationId) {
            var response = await base.SendPostRequestAsync<TeamChannelDocumentExt[], object>(base.EnviromentHelper.GetUri("esDocuments/GetLocationDocuments"), locationId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        
        /// <summary>
        /// AmIDocumentationAuthorizer
        /// </summary>
        public bool AmIDocumentationAuthorizer(int userId) {
            // Takes userId as an explicit argument and posts exactly the value passed in; for
            // example, 9 becomes the body 9, and the bool in Data is returned.
            var response = AsyncHelpers.RunSync(() => this.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/AmIDocumentationAuthorizer"), userId));
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
        /// <summary>
        /// Awaitable form. Like every async method in this class it awaits
        /// base.SendPostRequestAsync directly, whereas the blocking forms call
        /// this.SendPostRequestAsync inside the RunSync lambda.
        /// </summary>
        public async Task<bool> AmIDocumentationAuthorizerAsync(int userId) {
            var response = await base.SendPostRequestAsync<bool, object>(base.EnviromentHelper.GetUri("esDocuments/AmIDocumentationAuthorizer"), userId);
            if (!((ApiResponse)response).IsSuccess) {
                throw ((ApiResponse)response).GetException();
            }
            return response.Data;
        }
    }
}
