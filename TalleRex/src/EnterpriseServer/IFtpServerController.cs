/*
 * Declares the FTP contract: server and site lookup by service id, per-package account listing and
 * paging, and account create, update and delete by item id. It also covers the import, backup and
 * restore hooks that bring FTP accounts into or out of a package.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalleRex.Core.Common.Providers.Base.Ftp;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
    public interface IFtpServerController
    {
        FTPServer GetFTPServer(int serviceId);
        FtpSite[] GetFtpSites(int serviceId);
        /// <summary>
        /// Paging is expressed as startRow plus maximumRows, with free-form filter and sort column
        /// names. Results come back as a raw DataSet rather than typed accounts.
        /// </summary>
        DataSet GetRawFtpAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
        List<FtpAccount> GetFtpAccounts(int packageId, bool recursive);
        /// <summary>
        /// The second overload narrows the existence check to one service id. This one takes only
        /// the name.
        /// </summary>
        bool FtpAccountExists(string name);
        bool FtpAccountExists(int serviceId, string name);
        FtpAccount GetFtpAccount(int itemId);
        int AddFtpAccount(FtpAccount item);
        int UpdateFtpAccount(FtpAccount item);
        int DeleteFtpAccount(int itemId);
        List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
        /// <summary>
        /// Backup writes through the supplied XmlWriter and may use tempFolder. RestoreItem reads
        /// back from an XmlNode, together with the target package and service ids.
        /// </summary>
        int BackupItem(string tempFolder, System.Xml.XmlWriter writer, Core.Common.ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, System.Xml.XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
    }
}
