/*
 * Wraps enterprise storage operations as blocking calls on the ServiceProxy request helpers:
 * WebDAV folder rules, a file services check, folder moves, and site and virtual directory checks.
 * Each method waits on its request with AsyncHelpers.RunSync and throws an Exception with the
 * response's Error text on failure. Otherwise it returns the response data. Several endpoints
 * answer with a string, which the ToBool extension turns into the returned bool.
 */
using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using TalleRex.Core.Common.Extensions;
using TalleRex.Providers.Web;
using System;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    public class EnterpriseStorage : ServiceProxy
    {
        public bool SetFolderWebDavRules(string organizationId, string folder, string storageDomain, WebDavFolderRule[] rules)
        {
            ApiResponse<string> webDavRulesResult = AsyncHelpers.RunSync(() => 
                SendPostRequestAsync<string, object>(EnviromentHelper.SetFolderWebDavRules, new { OrganizationId = organizationId, Folder = folder, StorageDomain = storageDomain, Rules = rules }, true));

            if (!webDavRulesResult.IsSuccess)
            {
                throw new Exception(webDavRulesResult.Error);
            }

            // The reply arrives as a string, and the bool comes from ToBool applied to it, so the
            // result depends on that string's content rather than on IsSuccess alone.
            return webDavRulesResult.Data.ToBool();
        }

        /// <summary>
        /// Posts the same organization, folder and storage domain as SetFolderWebDavRules, minus
        /// the rules, and returns the rule array from the response.
        /// </summary>
        public WebDavFolderRule[] GetFolderWebDavRules(string organizationId, string folder, string storageDomain)
        {
            ApiResponse<WebDavFolderRule[]> webDavRulesResult = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync<WebDavFolderRule[], object>(EnviromentHelper.GetFolderWebDavRules, new { OrganizationId = organizationId, Folder = folder, StorageDomain = storageDomain }, true));

            if (!webDavRulesResult.IsSuccess)
            {
                throw new Exception(webDavRulesResult.Error);
            }

            return webDavRulesResult.Data;
        }

        /// <summary>
        /// A GET with no arguments; the string reply is converted with ToBool, as in
        /// SetFolderWebDavRules.
        /// </summary>
        public bool CheckFileServicesInstallation()
        {
            ApiResponse<string> fileServicesInstallationResult = AsyncHelpers.RunSync(() =>
                SendGetRequestAsync<string>(EnviromentHelper.CheckFileServicesInstallation, true));

            if (!fileServicesInstallationResult.IsSuccess)
            {
                throw new Exception(fileServicesInstallationResult.Error);
            }

            return fileServicesInstallationResult.Data.ToBool();
        }

        public void MoveFolder(string oldPath, string newPath)
        {
            // Uses the non-generic SendPostRequestAsync and ApiResponse, so no data comes back and
            // success shows only as the absence of an exception.
            ApiResponse moveFolderResult = AsyncHelpers.RunSync(() =>
                SendPostRequestAsync(EnviromentHelper.MoveFolder, new { OldPath = oldPath, NewPath = newPath }, true));

            if (!moveFolderResult.IsSuccess)
            {
                throw new Exception(moveFolderResult.Error);
            }
        }

        public bool SiteExists(string siteId)
        {
            // A GET, so siteId is built into the endpoint by EnviromentHelper.ESSiteExists rather
            // than sent in a body.
            ApiResponse<string> siteExistsResult = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.ESSiteExists(siteId), true));

            if (!siteExistsResult.IsSuccess)
            {
                throw new Exception(siteExistsResult.Error);
            }

            return siteExistsResult.Data.ToBool();
        }

        public bool VirtualDirectoryExists(string siteId, string directory)
        {
            // Site id and directory go in a POST body, and the string reply is read with ToBool.
            ApiResponse<string> virtualDirectoryExistsResult = AsyncHelpers.RunSync(() => 
                SendPostRequestAsync<string, object>(EnviromentHelper.VirtualDirectoryExists, new { SiteId = siteId, Directory = directory}, true));

            if (!virtualDirectoryExistsResult.IsSuccess)
            {
                throw new Exception(virtualDirectoryExistsResult.Error);
            }

            return virtualDirectoryExistsResult.Data.ToBool();
        }

        public bool DeleteVirtualDirectory(string siteId, string directory)
        {
            // Posts site and directory to the delete endpoint and, like VirtualDirectoryExists,
            // converts the string reply with ToBool.
            ApiResponse<string> virtualDirectoryExistsResult = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, object>(
                EnviromentHelper.DeleteVirtualDirectoryEnterpriseStorage, new { SiteId = siteId, Directory = directory }, true));

            if (!virtualDirectoryExistsResult.IsSuccess)
            {
                throw new Exception(virtualDirectoryExistsResult.Error);
            }

            return virtualDirectoryExistsResult.Data.ToBool();
        }
    }
}
