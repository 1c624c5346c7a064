namespace TalleRex.EnterpriseServer.Client
{
    using System;
    using System.Data;
    using System.Net.Http;
    using System.Text.Json.Serialization;
    using System.Threading.Tasks;
    
    
    /// <summary>
    /// Servers proxy
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("nswag", "14.7.0.0 (NJsonSchema v11.4.2.0 (Newtonsoft.Json v13.0.0.0))")]
    public partial class esServers : TalleRex.Base.BaseProxy.Base.ServiceProxy
    {
        /// <summary>
        /// Reboots system
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <returns>Returns task id</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public int RebootSystem(int serverId)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/RebootSystem"),
                serverId,
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Reboots system
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <returns>Returns task id</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<int> RebootSystemAsync(int serverId)
        {
            var result_ = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/RebootSystem"),
                serverId,
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Upgrades server
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <returns>Returns task id</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public int UpgradeServer(int serverId)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/UpgradeServer"),
                serverId,
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Upgrades server
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <returns>Returns task id</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<int> UpgradeServerAsync(int serverId)
        {
            var result_ = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/UpgradeServer"),
                serverId,
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns paged list of PAM requests
        /// </summary>
        /// <returns>PAM information</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.System.PAMRequestsPaged GetPAMRequestsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int userId, int accessStatusId, int currentAccessStatusId, System.Nullable<System.DateTime> dateFrom, System.Nullable<System.DateTime> dateTo, int customerId=0)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.PAMRequestsPaged, object>(
                EnviromentHelper.GetUri("esServers/GetPAMRequestsPaged"),
                new
                {
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows,
                    userId = userId,
                    accessStatusId = accessStatusId,
                    currentAccessStatusId = currentAccessStatusId,
                    dateFrom = dateFrom,
                    dateTo = dateTo,
                    customerId = customerId,
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns paged list of PAM requests
        /// </summary>
        /// <returns>PAM information</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.System.PAMRequestsPaged> GetPAMRequestsPagedAsync(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int userId, int accessStatusId, int currentAccessStatusId, System.Nullable<System.DateTime> dateFrom, System.Nullable<System.DateTime> dateTo, int customerId=0)
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.PAMRequestsPaged, object>(
                EnviromentHelper.GetUri("esServers/GetPAMRequestsPaged"),
                new
                {
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows,
                    userId = userId,
                    accessStatusId = accessStatusId,
                    currentAccessStatusId = currentAccessStatusId,
                    dateFrom = dateFrom,
                    dateTo = dateTo,
                    customerId = customerId,
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns paged list of PAM/Sudo access requests
        /// </summary>
        /// <param name="requestType">1 = PAM Access, 2 = Sudo Access</param>
        /// <returns>PAM information</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.System.AccessRequestsPaged GetAccessRequestsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int userId, int accessStatusId, int currentAccessStatusId, System.Nullable<System.DateTime> dateFrom, System.Nullable<System.DateTime> dateTo, int customerId, int requestType)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.AccessRequestsPaged, object>(
                EnviromentHelper.GetUri("esServers/GetAccessRequestsPaged"),
                new
                {
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows,
                    userId = userId,
                    accessStatusId = accessStatusId,
                    currentAccessStatusId = currentAccessStatusId,
                    dateFrom = dateFrom,
                    dateTo = dateTo,
                    customerId = customerId,
                    requestType = requestType,
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns paged list of PAM/Sudo access requests
        /// </summary>
        /// <param name="requestType">1 = PAM Access, 2 = Sudo Access</param>
        /// <returns>PAM information</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.System.AccessRequestsPaged> GetAccessRequestsPagedAsync(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int userId, int accessStatusId, int currentAccessStatusId, System.Nullable<System.DateTime> dateFrom, System.Nullable<System.DateTime> dateTo, int customerId, int requestType)
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.AccessRequestsPaged, object>(
                EnviromentHelper.GetUri("esServers/GetAccessRequestsPaged"),
                new
                {
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows,
                    userId = userId,
                    accessStatusId = accessStatusId,
                    currentAccessStatusId = currentAccessStatusId,
                    dateFrom = dateFrom,
                    dateTo = dateTo,
                    customerId = customerId,
                    requestType = requestType,
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns paged list of PAM user actions
        /// </summary>
        /// <returns>PAM information</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.System.PAMUserActionsHistoryPaged GetPAMAccessUserActionsHistoryPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int userId, int actionId)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.PAMUserActionsHistoryPaged, object>(
                EnviromentHelper.GetUri("esServers/GetPAMAccessUserActionsHistoryPaged"),
                new
                {
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows,
                    userId = userId,
                    actionId = actionId,
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns paged list of PAM user actions
        /// </summary>
        /// <returns>PAM information</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.System.PAMUserActionsHistoryPaged> GetPAMAccessUserActionsHistoryPagedAsync(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, int userId, int actionId)
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.System.PAMUserActionsHistoryPaged, object>(
                EnviromentHelper.GetUri("esServers/GetPAMAccessUserActionsHistoryPaged"),
                new
                {
                    filterColumn = filterColumn,
                    filterValue = filterValue,
                    sortColumn = sortColumn,
                    startRow = startRow,
                    maximumRows = maximumRows,
                    userId = userId,
                    actionId = actionId,
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns all available BRILALIN servers
        /// </summary>
        /// <returns>Servers array</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.Servers.ServerInfo[] GetAllServers()
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo[], object>(
                EnviromentHelper.GetUri("esServers/GetAllServers"),
                new
                {
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns all available BRILALIN servers
        /// </summary>
        /// <returns>Servers array</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Servers.ServerInfo[]> GetAllServersAsync()
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo[], object>(
                EnviromentHelper.GetUri("esServers/GetAllServers"),
                new
                {
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns all available BRILALIN servers in XML DataSet format
        /// </summary>
        /// <returns>Servers DataSet</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public System.Data.DataSet GetRawAllServers()
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Data.DataSet, object>(
                EnviromentHelper.GetUri("esServers/GetRawAllServers"),
                new
                {
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns all available BRILALIN servers in XML DataSet format
        /// </summary>
        /// <returns>Servers DataSet</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<System.Data.DataSet> GetRawAllServersAsync()
        {
            var result_ = await SendPostRequestAsync<System.Data.DataSet, object>(
                EnviromentHelper.GetUri("esServers/GetRawAllServers"),
                new
                {
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns servers available to the current user
        /// </summary>
        /// <returns>Servers array</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.Servers.ServerInfo[] GetServers()
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo[], object>(
                EnviromentHelper.GetUri("esServers/GetServers"),
                new
                {
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns servers available to the current user
        /// </summary>
        /// <returns>Servers array</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Servers.ServerInfo[]> GetServersAsync()
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo[], object>(
                EnviromentHelper.GetUri("esServers/GetServers"),
                new
                {
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns servers supported providers
        /// </summary>
        /// <returns>Provider names array</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public string[] GetSupportedProviders()
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<string[], object>(
                EnviromentHelper.GetUri("esServers/GetSupportedProviders"),
                new
                {
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Returns servers supported providers
        /// </summary>
        /// <returns>Provider names array</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<string[]> GetSupportedProvidersAsync()
        {
            var result_ = await SendPostRequestAsync<string[], object>(
                EnviromentHelper.GetUri("esServers/GetSupportedProviders"),
                new
                {
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <returns>Servers DataSet</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public System.Data.DataSet GetRawServers()
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Data.DataSet, object>(
                EnviromentHelper.GetUri("esServers/GetRawServers"),
                new
                {
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <returns>Servers DataSet</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<System.Data.DataSet> GetRawServersAsync()
        {
            var result_ = await SendPostRequestAsync<System.Data.DataSet, object>(
                EnviromentHelper.GetUri("esServers/GetRawServers"),
                new
                {
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <returns>Servers DataSet</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public System.Data.DataSet GetRawServersWithInfo()
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<System.Data.DataSet, object>(
                EnviromentHelper.GetUri("esServers/GetRawServersWithInfo"),
                new
                {
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <returns>Servers DataSet</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<System.Data.DataSet> GetRawServersWithInfoAsync()
        {
            var result_ = await SendPostRequestAsync<System.Data.DataSet, object>(
                EnviromentHelper.GetUri("esServers/GetRawServersWithInfo"),
                new
                {
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// This method returns the short server info for the specified server
        /// </summary>
        /// <param name="serverId">Server id</param>
        /// <returns>Server short info - name, primary IP, etc</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.Servers.ServerInfo GetServerShortDetails(int serverId)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo, object>(
                EnviromentHelper.GetUri("esServers/GetServerShortDetails"),
                serverId,
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// This method returns the short server info for the specified server
        /// </summary>
        /// <param name="serverId">Server id</param>
        /// <returns>Server short info - name, primary IP, etc</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Servers.ServerInfo> GetServerShortDetailsAsync(int serverId)
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo, object>(
                EnviromentHelper.GetUri("esServers/GetServerShortDetails"),
                serverId,
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// This method returns the server object for the specified server id
        /// </summary>
        /// <param name="serverId">Server id</param>
        /// <returns>Server object</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.Servers.ServerInfo GetServerById(int serverId)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo, object>(
                EnviromentHelper.GetUri("esServers/GetServerById"),
                serverId,
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// This method returns the server object for the specified server id
        /// </summary>
        /// <param name="serverId">Server id</param>
        /// <returns>Server object</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<TalleRex.EnterpriseServer.Base.Servers.ServerInfo> GetServerByIdAsync(int serverId)
        {
            var result_ = await SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo, object>(
                EnviromentHelper.GetUri("esServers/GetServerById"),
                serverId,
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// This method checks the server connection and throws exception if it is unavailable
        /// </summary>
        /// <param name="serverId">Server id</param>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public void CheckHealth(int serverId)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync(
                EnviromentHelper.GetUri("esServers/CheckHealth"),
                serverId,
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }
        }
        
        /// <summary>
        /// This method checks the server connection and throws exception if it is unavailable
        /// </summary>
        /// <param name="serverId">Server id</param>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task CheckHealthAsync(int serverId)
        {
            var result_ = await SendPostRequestAsync(
                EnviromentHelper.GetUri("esServers/CheckHealth"),
                serverId,
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }
        }
        
        /// <summary>
        /// Updates server hosts file entry
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="oldEntry">old hosts entry</param>
        /// <param name="newEntry">new hosts entry</param>
        /// <returns>update interval</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public int UpdateHostsEntry(int serverId, string oldEntry, string newEntry)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/UpdateHostsEntry"),
                new
                {
                    serverId = serverId,
                    oldEntry = oldEntry,
                    newEntry = newEntry,
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Updates server hosts file entry
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="oldEntry">old hosts entry</param>
        /// <param name="newEntry">new hosts entry</param>
        /// <returns>update interval</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<int> UpdateHostsEntryAsync(int serverId, string oldEntry, string newEntry)
        {
            var result_ = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/UpdateHostsEntry"),
                new
                {
                    serverId = serverId,
                    oldEntry = oldEntry,
                    newEntry = newEntry,
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Adds server hosts file entry
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="entry">new hosts entry</param>
        /// <returns>update interval</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public int AddHostsEntry(int serverId, string entry)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/AddHostsEntry"),
                new
                {
                    serverId = serverId,
                    entry = entry,
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Adds server hosts file entry
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="entry">new hosts entry</param>
        /// <returns>update interval</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<int> AddHostsEntryAsync(int serverId, string entry)
        {
            var result_ = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/AddHostsEntry"),
                new
                {
                    serverId = serverId,
                    entry = entry,
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Removes server hosts file entry
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="entry">hosts entry to remove</param>
        /// <returns>update interval</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public int RemoveHostsEntry(int serverId, string entry)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/RemoveHostsEntry"),
                new
                {
                    serverId = serverId,
                    entry = entry,
                },
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// Removes server hosts file entry
        /// </summary>
        /// <param name="serverId">server id</param>
        /// <param name="entry">hosts entry to remove</param>
        /// <returns>update interval</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public async System.Threading.Tasks.Task<int> RemoveHostsEntryAsync(int serverId, string entry)
        {
            var result_ = await SendPostRequestAsync<int, object>(
                EnviromentHelper.GetUri("esServers/RemoveHostsEntry"),
                new
                {
                    serverId = serverId,
                    entry = entry,
                },
                true);

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
        
        /// <summary>
        /// This method returns the server object for the specified server name
        /// </summary>
        /// <param name="serverName">Server name</param>
        /// <returns>Server object. NULL if server with given name not found</returns>
        /// <exception cref="TalleRex.Base.BaseProxy.Base.Models.ApiException">A server side error occurred.</exception>
        public TalleRex.EnterpriseServer.Base.Servers.ServerInfo GetServerByName(string serverName)
        {
            var result_ = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(() => SendPostRequestAsync<TalleRex.EnterpriseServer.Base.Servers.ServerInfo, object>(
                EnviromentHelper.GetUri("esServers/GetServerByName"),
                serverName,
                true));

            if (!result_.IsSuccess)
            {
                throw result_.GetException();
            }

            return result_.Data;
        }
    }
}
