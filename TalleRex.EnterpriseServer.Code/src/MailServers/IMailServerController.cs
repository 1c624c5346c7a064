/*
 * Declares synchronous management for mail accounts, forwardings, groups, lists and domains. Each
 * region follows the same shape: a raw paged DataSet, a typed list with a recursive flag, a count,
 * a get by item id, and add, update and delete returning ints. Domains add DKIM calls and domain
 * pointers. The last region moves items in and out through import, XML backup and restore.
 */
using TalleRex.Core.Server.Client;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Code.HostedSolution;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.Mail;
using System;
using System.Collections.Generic;
using System.Data;
using System.Xml;

namespace TalleRex.EnterpriseServer.Code.MailServers
{
	using TalleRex.Providers.Base.Common;
	using global::System.Collections.Generic;
	using global::System.Data;
	using global::System.Xml;

	public interface IMailServerController
	{
		/// <summary>
		/// Unlike the other members, which take package or item ids, this one takes a service id.
		/// </summary>
		MailServerProxy GetMailServer(int serviceId);

		#region Mail Accounts
		DataSet GetRawMailAccountsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

		List<MailAccount> GetMailAccounts(int packageId, bool recursive);
		int GetMailAccountsCount(int packageId);
		MailAccount GetMailAccount(int itemId);

		int AddMailAccount(MailAccount item);
		int UpdateMailAccount(MailAccount item);

		int DeleteMailAccount(int itemId);
		#endregion

		#region Mail Forwardings
		DataSet GetRawMailForwardingsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

		List<MailAlias> GetMailForwardings(int packageId, bool recursive);
		int GetMailForwardingsCount(int packageId);
		MailAlias GetMailForwarding(int itemId);

		int AddMailForwarding(MailAlias item);
		int UpdateMailForwarding(MailAlias item);

		int DeleteMailForwarding(int itemId);
		#endregion

		#region Mail Groups
		DataSet GetRawMailGroupsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

		List<MailGroup> GetMailGroups(int packageId, bool recursive);
		int GetMailGroupsCount(int packageId);
		MailGroup GetMailGroup(int itemId);

		int AddMailGroup(MailGroup item);
		int UpdateMailGroup(MailGroup item);

		int DeleteMailGroup(int itemId);
		#endregion

		#region Mail Lists
		DataSet GetRawMailListsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

		List<MailList> GetMailLists(int packageId, bool recursive);
		int GetMailListsCount(int packageId);
		MailList GetMailList(int itemId);

		int AddMailList(MailList item);
		int UpdateMailList(MailList item);

		int DeleteMailList(int itemId);
		#endregion

		#region Mail Domains
		DataSet GetRawMailDomainsPaged(int packageId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

		List<MailDomain> GetMailDomains(int packageId, bool recursive);
		int GetMailDomainsCount(int packageId);
		/// <summary>
		/// A domain can be fetched by package id and domain name, or by its item id.
		/// </summary>
		MailDomain GetMailDomain(int packageId, string mailDomainName);
		MailDomain GetMailDomain(int itemId);

		/// <summary>
		/// One overload builds a domain from a package, a service and a name, and the other takes a
		/// ready MailDomain.
		/// </summary>
		int AddMailDomain(int packageId, int serviceId, string domainName);
		int AddMailDomain(MailDomain item);
		int UpdateMailDomain(MailDomain item);
		int DeleteMailDomain(int itemId);

		/// <summary>
		/// The two certificate calls return strings, and the enable and disable signing calls
		/// return bools.
		/// </summary>
		string GetDKIMCert(MailDomain item);
		string GenerateDKIMCert(MailDomain item);
		bool EnableDKIMSigning(MailDomain item);
		bool DisableDKIMSigning(MailDomain item);

		List<DomainInfo> GetMailDomainPointers(int itemId);
		int AddMailDomainPointer(int itemId, int domainId);
		int DeleteMailDomainPointer(int itemId, int domainId);
		#endregion

		#region Import / Export
		/// <summary>
		/// The item type is passed twice, as a numeric type id and as a System.Type.
		/// </summary>
		List<string> GetImportableItems(int packageId, int itemTypeId, Type itemType,
			ResourceGroupInfo group);

		void ImportItem(int packageId, int itemTypeId, Type itemType, ResourceGroupInfo group,
			string itemName);

		/// <summary>
		/// Backup writes through an XmlWriter and restore reads from an XmlNode. Both take a
		/// temporary folder path and the resource group.
		/// </summary>
		int BackupItem(string tempFolder, XmlWriter writer, ServiceProviderItem item,
			ResourceGroupInfo group);

		int RestoreItem(string tempFolder, XmlNode itemNode, int itemId, Type itemType,
			string itemName, int packageId, int serviceId, ResourceGroupInfo group);
		#endregion
	}
}
