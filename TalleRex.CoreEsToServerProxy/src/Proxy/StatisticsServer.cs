using TalleRex.CoreEsToServerProxy.Proxy.Base;
using TalleRex.Base.BaseProxy.Base.Models;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using TalleRex.Providers.Statistics;

namespace TalleRex.CoreEsToServerProxy.Proxy
{
    /// <summary>
    /// Statistics Server
    /// </summary>
    public class StatisticsServer : ServiceProxy
    {
        #region Servers

        /// <summary>
        /// Fetches all registered servers
        /// </summary>
        /// <returns>List of Servers</returns>
        public StatsServer[] GetServers()
        {
            // send request
            ApiResponse<StatsServer[]> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<StatsServer[]>(EnviromentHelper.GetServers));
            // As in SharePointServer, the call blocks until the request finishes, and any response
            // that is not a success becomes an Exception carrying response.Error.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        #endregion

        #region Sites

        /// <summary>
        /// Gets Site ID as registered on the Statistics Portal server
        /// </summary>
        /// <param name="siteName">Site name to get</param>
        /// <returns>Site GUID ID</returns>
        public string GetSiteId(string siteName)
        {
            // send request
            ApiResponse<string> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string>(EnviromentHelper.GetSiteId(siteName)));
            // The site ID is returned as a string, exactly as the server sent it, and is not
            // parsed into a Guid.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Gets Sites registered on the Statistics Portal Server
        /// </summary>
        /// <returns>List of IDs</returns>
        public string[] GetSites()
        {
            // send request
            ApiResponse<string[]> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<string[]>(EnviromentHelper.StatisticsGetSites));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Gets the detailed registered statistics site information on the Statistics Portal Server
        /// </summary>
        /// <param name="siteId">Site ID to recover</param>
        /// <returns>Site Information</returns>
        public StatsSite GetSite(string siteId)
        {
            // send request
            ApiResponse<StatsSite> response = AsyncHelpers.RunSync(() => SendGetRequestAsync<StatsSite>(EnviromentHelper.StatisticsGetSite(siteId)));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Adds a new statistics site to the Statistics Portal Server
        /// </summary>
        /// <param name="site">Site Information</param>
        /// <returns>Added Site ID</returns>
        public string AddSite(StatsSite site)
        {
            // send request
            ApiResponse<string> response = AsyncHelpers.RunSync(() => SendPostRequestAsync<string, StatsSite>(EnviromentHelper.StatisticsAddSite, site));
            // The body is typed as StatsSite, and the ID that the server assigns is returned for
            // use with GetSite, UpdateSite and DeleteSite.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
            return response.Data;
        }

        /// <summary>
        /// Updates a registered statistics site on the Statistics Portal Server
        /// </summary>
        /// <param name="site">Site Information</param>
        public void UpdateSite(StatsSite site)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendPostRequestAsync(EnviromentHelper.StatisticsUpdateSite, site));
            // Which site gets updated is decided by the ID carried inside the StatsSite object.
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }

        /// <summary>
        /// Removes a statistics site from the Statistics Portal Server
        /// </summary>
        /// <param name="siteId">Site ID to remove</param>
        public void DeleteSite(string siteId)
        {
            // send request
            ApiResponse response = AsyncHelpers.RunSync(() => SendDeleteRequestAsync(EnviromentHelper.StatisticsDeleteSite(siteId)));
            if (response.IsSuccess == false)
            {
                throw new Exception(response.Error);
            }
        }
        #endregion
    }
}
