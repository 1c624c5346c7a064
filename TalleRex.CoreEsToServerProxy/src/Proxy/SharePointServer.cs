using System;
using TalleRex.Providers.SharePoint;
using TalleRex.Providers.OS;
using TalleRex.Core.Common.Extensions;
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// SharePoint Server Services
    /// </summary>
    public class SharePointServer : ServiceProxy
    {
        /// <summary>
        /// Creates the Virtual Server (Site) from an existing Web Application
        /// </summary>
        /// <param name="site">SharePoint Site to create</param>
        public void ExtendVirtualServer(SharePointSite site)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.ExtendVirtualServer, site));
            // Every call in this class blocks the calling thread on the async request through
            // AsyncHelpers.RunSync, and a failed response is reported as a plain Exception that
            // carries only the server's error text.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Removed the virtual server/Web Application from the SharePoint Farm
        /// </summary>
        /// <param name="url">url of the existing Site</param>
        /// <param name="deleteContent">true to remove the collections content</param>
        public void UnextendVirtualServer(string url, bool deleteContent)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.UnextendVirtualServer, new { url, deleteContent }));
            // Both arguments go in one anonymous object, so their property names url and
            // deleteContent become the field names of the request body.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Backs up the web application to a designated location
        /// </summary>
        /// <param name="url">url of the site to backup</param>
        /// <param name="fileName">the name of the backup filename to generate</param>
        /// <param name="zipBackup">true to ZIP the Backup</param>
        /// <returns></returns>
        public string BackupVirtualServer(string url, string fileName, bool zipBackup)
        {
            // send request
            ApiResponse<string> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.BackupVirtualServer, new { url, fileName, zipBackup }));
            // The returned string is whatever the server reports for the backup. The fileName
            // argument is only a request, so callers should keep the returned value.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            // On success this is returned without any check, so a null or empty Data value reaches
            // the caller unchanged.
            return response.Data;
        }

        /// <summary>
        /// Restores a previously generated backup of the given Web Application
        /// </summary>
        /// <param name="url">url of the web application</param>
        /// <param name="fileName">the name of the file to restore (fullpath)</param>
        public void RestoreVirtualServer(string url, string fileName)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.RestoreVirtualServer, new { url, fileName }));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Gets a Binary Chunk for a temporary generated file
        /// </summary>
        /// <param name="path">filename of temporary file</param>
        /// <param name="offset">Seek offset</param>
        /// <param name="length">bytes to read from location</param>
        /// <returns>byte[] of read chunk</returns>
        public byte[] GetTempFileBinaryChunk(string path, int offset, int length)
        {
            // send request
            var response = AsyncHelpers.RunSync(() => SendPostContentRequestAsync(EnviromentHelper.SharePointGetTempFileBinaryChunk, new { path, offset, length }));
            // This request uses SendPostContentRequestAsync rather than SendPostRequestAsync, so
            // Data holds bytes. The offset and length are passed through without any range check
            // here.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            // The array may be shorter than length when the read runs past the end of the
            // temporary file, so callers should use its actual Length to step their offset. For
            // example, 100 bytes from offset 4000 in a 4050-byte file leaves 50 bytes.
            return response.Data;
        }

        /// <summary>
        /// Uploads Temp file chunk to the server
        /// </summary>
        /// <param name="fileName">the name of the filename of the chunk</param>
        /// <param name="path">path of where to process the file</param>
        /// <param name="chunk">byte array of the file</param>
        /// <returns>temporary file</returns>
        public string AppendTempFileBinaryChunk(string fileName, string path, byte[] chunk)
        {
            // send request
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(EnviromentHelper.SharePointAppendTempFileBinaryChunk, new { fileName, path, chunk }));
            // The chunk byte array is put into the anonymous body with fileName and path, so every
            // call sends the whole chunk in one request.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            // The returned name is the temporary file the server is appending to. Passing it back
            // on later chunks keeps all appends on the same file.
            return response.Data;
        }


        /// <summary>
        /// Gets the list of installed WebParts within the SharePoint Farm
        /// </summary>
        /// <returns>array of webpart names</returns>
        public string[] GetInstalledWebParts(string url)
        {
            // send request
            var response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(EnviromentHelper.GetInstalledWebParts, url));
            // The body is the bare url string rather than an object with a url property, unlike
            // the other calls in this class.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Install WebParts Package
        /// </summary>
        /// <param name="url">url of the web application</param>
        /// <param name="packageName">filename</param>
        public void InstallWebPartsPackage(string url, string packageName)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.InstallWebPartsPackage, new { url, packageName }));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Delete WebParts Package
        /// </summary>
        /// <param name="url">url of the web application</param>
        /// <param name="packageName">filename</param>
        public void DeleteWebPartsPackage(string url, string packageName)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.DeleteWebPartsPackage, new { url, packageName }));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        #region Users

        /// <summary>
        /// Check if a user exists on SharePoint
        /// </summary>
        /// <param name="username">username with or without domain. if no domain provided, will use default domain configured on web.config for SharePoint</param>
        /// <returns>true if exists, false otherwise</returns>
        public bool UserExists(string username)
        {
            // send request
            ApiResponse<string> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.SharePointUserExists(username)));
            // UserExists reads the answer as a string and converts it with ToBool.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            // parse result
            return response.Data.ToBool();
        }

        /// <summary>
        /// Gets the list of users as SharePoint accounts
        /// </summary>
        /// <returns>string[] of usernames</returns>
        public string[] GetUsers()
        {
            // send request
            ApiResponse<string[]> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.SharePointGetUsers));
            // A user name with no domain is resolved on the server side, so these calls pass the
            // given name through unchanged.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Gets the user requested
        /// </summary>
        /// <param name="username">username with or without domain. if no domain provided, will use default domain configured on web.config for SharePoint</param>
        public SystemUser GetUser(string username)
        {
            // send request
            ApiResponse<SystemUser> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<SystemUser>(EnviromentHelper.SharePointGetUser(username)));
            // An unknown user may come back as a successful response with null Data rather than as
            // an exception.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Creates a SharePoint user
        /// </summary>
        /// <param name="user">OS User</param>
        public void CreateUser(SystemUser user)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SharePointCreateUser, user));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Update a SharePoint user
        /// </summary>
        /// <param name="user">OS User</param>
        public void UpdateUser(SystemUser user)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SharePointUpdateUser, user));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Changes a user password
        /// </summary>
        /// <param name="username">username with or without domain. if no domain provided, will use default domain configured on web.config for SharePoint</param>
        /// <param name="password">new password</param>
        public void ChangeUserPassword(string username, string password)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SharePointChangeUserPassword, new { username, password }));
            // The password is sent in the request body, not in the address.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Deletes a SharePoint User Account
        /// </summary>
        /// <param name="username">username with or without domain. if no domain provided, will use default domain configured on web.config for SharePoint</param>
        public void DeleteUser(string username)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.SharePointDeleteUser(username)));
            // Removal is keyed only by username, and a failure on the server side surfaces as an
            // Exception.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        #endregion

        #region Groups

        /// <summary>
        /// Check if a SharePoint Group exists
        /// </summary>
        /// <param name="groupName">Group name</param>
        /// <returns>true if exists, false otherwise</returns>
        public bool GroupExists(string groupName)
        {
            // send request
            ApiResponse<string> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.SharePointGroupExists(groupName)));
            // GroupExists follows the same string-to-bool parsing as UserExists.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            // parse result
            return response.Data.ToBool();
        }

        /// <summary>
        /// Gets the list of SharePoint Groups
        /// </summary>
        /// <returns>string[] of group names</returns>
        public string[] GetGroups()
        {
            // send request
            ApiResponse<string[]> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.SharePointGetGroups));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Gets the SharePoint Group with its members
        /// </summary>
        /// <param name="groupName">group name</param>
        /// <returns>SharePoint Group</returns>
        public SystemGroup GetGroup(string groupName)
        {
            // send request
            ApiResponse<SystemGroup> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<SystemGroup>(EnviromentHelper.SharePointGetGroup(groupName)));
            // An unknown group may come back as a successful response with null Data rather than
            // as an exception.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Creates a SharePoint Group
        /// </summary>
        /// <param name="group">Group</param>
        public void CreateGroup(SystemGroup group)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SharePointCreateGroup, group));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Update a SharePoint Group
        /// </summary>
        /// <param name="group">Group</param>
        public void UpdateGroup(SystemGroup group)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.SharePointUpdateGroup, group));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Deletes a SharePoint Group
        /// </summary>
        /// <param name="groupName">GroupName</param>
        public void DeleteGroup(string groupName)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.SharePointDeleteGroup(groupName)));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        #endregion
    }
}
