/*
 * Declares FTP server access for a service and FTP account management for a package: listing,
 * paging, existence checks, add, update, disable and delete, plus import, backup and restore of
 * accounts. Three members return a Task and must be awaited: the enabled-state list, disabling an
 * account and the last logon lookup.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.FTP;
using System.Threading.Tasks;
using FtpAccount = TalleRex.Providers.Base.FTP.FtpAccount;

namespace TalleRex.EnterpriseServer.Code.FtpServers
{
    public interface IFtpServerController
    {
        FTPServerProxy GetFTPServer(int serviceId);

        FtpSite[] GetFtpSites(int serviceId);

        /// <summary>
        /// Returns one page as a raw DataSet, with the filter and sort columns given as strings.
        /// </summary>
        DataSet GetRawFtpAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        #region FTP Accounts
        List<FtpAccount> GetFtpAccounts(int packageId, bool recursive);

        int GetFtpAccountsCount(int packageId);

        /// <summary>
        /// Takes account names and a single service id, and returns a bool array.
        /// </summary>
        Task<bool[]> GetFtpAccountsIsEnabledList(string[] accountNames, int serviceId);

        /// <summary>
        /// One overload checks a name alone; the next checks it within one service.
        /// </summary>
        bool FtpAccountExists(string name);

        bool FtpAccountExists(int serviceId, string name);

        FtpAccount GetFtpAccount(int itemId);

        int AddFtpAccount(FtpAccount item);

        int UpdateFtpAccount(FtpAccount item);

        Task<int> DisableFtpAccount(FtpAccount item);

        int DeleteFtpAccount(int itemId);
        #endregion

        #region Import/export
        List<string> GetImportableItems(int packageId, int itemTypeId, global::System.Type itemType, ResourceGroupInfo group);

        void ImportItem(int packageId, int itemTypeId, global::System.Type itemType, ResourceGroupInfo group, string itemName);

        int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item, ResourceGroupInfo group);

        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, global::System.Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);

        Task<DateTimeOffset?> GetUserLastLogonDate(FtpAccount ftpAccount);
        #endregion
    }
}
