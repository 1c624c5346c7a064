/*
 * Declares the mail-server contract. It manages accounts, forwardings, groups, lists and domains,
 * and each kind has the same set of raw paged DataSet listing, typed listing with a recursive
 * flag, lookup by item id, and add, update and delete. Domains add DKIM certificate handling and
 * domain pointers. The file ends with the import, backup and restore hooks shared with the other
 * resource controllers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using TalleRex.Core.Common.Providers.Base.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEsToServerProxy.Proxy;

namespace TalleRex.EnterpriseServer
{
	public interface IMailServerController
	{
		MailServer GetMailServer(int serviceId);
		/// <summary>
		/// startRow and maximumRows select the page, with filterColumn and sortColumn given as
		/// names. The other Raw...Paged members here use the same shape.
		/// </summary>
		DataSet GetRawMailAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		/// <summary>
		/// The recursive flag appears on every typed listing member in this interface.
		/// </summary>
		List<MailAccount> GetMailAccounts(int packageId, bool recursive);
		MailAccount GetMailAccount(int itemId);
		int AddMailAccount(MailAccount item);
		int UpdateMailAccount(MailAccount item);
		int DeleteMailAccount(int itemId);
		DataSet GetRawMailForwardingsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		List<MailAlias> GetMailForwardings(int packageId, bool recursive);
		MailAlias GetMailForwarding(int itemId);
		int AddMailForwarding(MailAlias item);
		int UpdateMailForwarding(MailAlias item);
		int DeleteMailForwarding(int itemId);
		DataSet GetRawMailGroupsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		List<MailGroup> GetMailGroups(int packageId, bool recursive);
		MailGroup GetMailGroup(int itemId);
		int AddMailGroup(MailGroup item);
		int UpdateMailGroup(MailGroup item);
		int DeleteMailGroup(int itemId);
		DataSet GetRawMailListsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		List<MailList> GetMailLists(int packageId, bool recursive);
		MailList GetMailList(int itemId);
		int AddMailList(MailList item);
		int UpdateMailList(MailList item);
		int DeleteMailList(int itemId);
		DataSet GetRawMailDomainsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		List<MailDomain> GetMailDomains(int packageId, bool recursive);
		/// <summary>
		/// Domains can be fetched either by package id plus domain name, or by item id alone.
		/// </summary>
		MailDomain GetMailDomain(int packageId, string mailDomainName);
		MailDomain GetMailDomain(int itemId);
        /// <summary>
        /// This overload builds the domain from package id, service id and name. The next one takes
        /// a complete MailDomain object.
        /// </summary>
        int AddMailDomain(int packageId, int serviceId, string domainName);
		int AddMailDomain(MailDomain item);
		int UpdateMailDomain(MailDomain item);
        int DeleteMailDomain(int itemId);
		/// <summary>
		/// These three DKIM members take the whole MailDomain item rather than an id. They return
		/// the certificate text, a newly generated certificate text and a bool respectively.
		/// </summary>
		string GetDKIMCert(MailDomain item);
		string GenerateDKIMCert(MailDomain item);
		bool EnableDKIMSigning(MailDomain item);
		/// <summary>
		/// Pointers are keyed by the mail domain's item id plus a separate domain id.
		/// </summary>
		List<DomainInfo> GetMailDomainPointers(int itemId);
		int AddMailDomainPointer(int itemId, int domainId);
        int DeleteMailDomainPointer(int itemId, int domainId);
		List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group);
        void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group, string itemName);
		/// <summary>
		/// These hooks carry the ResourceGroupInfo argument that the other resource controllers
		/// also take.
		/// </summary>
		int BackupItem(string tempFolder, XmlWriter writer, Core.Common.ServiceProviderItem item, ResourceGroupInfo group);
        int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType, string itemName, int packageId, int serviceId, ResourceGroupInfo group);
	}
}
