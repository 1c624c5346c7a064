using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using TalleRex.EnterpriseServer.Base.Documentation.Access;
using TalleRex.EnterpriseServer.Base.Documentation.Certificates;
using TalleRex.EnterpriseServer.Base.Documentation.Passwords;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.Documentation.Tags;
using TalleRex.EnterpriseServer.Base.EmailSecurity;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Base.RDS.Chocolatey;
using TalleRex.EnterpriseServer.Base.Scheduling;
using TalleRex.EnterpriseServer.Base.Scheduling.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.StorageSpaces;
using TalleRex.EnterpriseServer.Base.Tasks;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.DNS;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using TalleRex.Providers.Base.OS;
using TalleRex.Providers.Base.StorageSpaces;
using TalleRex.Providers.DomainLookup;
using TalleRex.Providers.MicrosoftOnlineServices;
using TalleRex.Providers.MicrosoftOnlineServices.Skype4BOnline;
using TalleRex.Providers.Base.RemoteDesktopServices;
using TalleRex.Providers.Web;
using TalleRex.EnterpriseServer.Base.Virtualization;
using AuthMechanisms = TalleRex.Providers.HostedSolution.AuthMechanisms;
using AssociateExchangeDynamicDistributionGroup = TalleRex.Providers.HostedSolution.AssociateExchangeDynamicDistributionGroup;
using LyncUserPlan = TalleRex.Providers.HostedSolution.LyncUserPlan;
using ExchangeMailboxRuleInstance = TalleRex.Providers.HostedSolution.ExchangeMailboxRuleInstance;
using AzureOffer = TalleRex.Providers.MicrosoftOnlineServices.Office365.AzureOffer;
using HostingPlanQuotaInfo = TalleRex.EnterpriseServer.Base.Packages.HostingPlanQuotaInfo;
using FolderType = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.FolderType;
namespace TalleRex.EnterpriseServer.Code.Data
{
    /// <summary>
    /// Contract for the back office's data store. Methods that return IDataReader hand the open
    /// reader to the caller, who must dispose it; a reader left undisposed keeps its underlying
    /// resources open. Methods that return DataSet, List or a model object return data already held
    /// in memory, with nothing left open. Under .NET Standard 2.0, interface members cannot carry
    /// default bodies, so every member added here must also be added to every implementing class.
    /// Optional parameter defaults declared here are the ones applied when a call goes through
    /// IDataProvider, whatever defaults an implementation declares.
    /// </summary>
    public partial interface IDataProvider
    {
        #region Utils
        /// <summary>The connection string of the enterprise server's database (from the configuration).</summary>
        string ConnectionString { get; }

        void UpdateBotUserAdminRole(int itemId, int accountId, bool isAdmin);

		IDataReader GetSystemSettings(string settingsName);
		void SetSystemSettings(string settingsName, string xml);
        string GetSystemSettingValueByPropertyName(string propertyName);
		/// <summary>
		/// The version is returned as a long, not an int or a string.
		/// </summary>
		long GetDatabaseVersion();
		bool AreTablesCreated();
		string GetLastBuildDate();
		bool CheckUserExists(string Username);
        DataSet GetUsersPaged(int actorId, int userId, string filterColumn,
        string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows, bool recursive);

        //GetSearchObject

        DataSet GetSearchObject(int actorId, int userId, string filterColumn,
        string filterValue, int statusId, int roleId, string sortColumn, int startRow, int maximumRows,
        string colType, string fullType, bool recursive, bool onlyFind);

        /// <summary>
        /// Returns a List, so results are already in memory and there is no reader to dispose.
        /// </summary>
        List<Certificate> GetCertificatesToRenew(int days);

        DataSet GetSearchTableByColumns(
            string PagedStored, string FilterValue,
            int MaximumRows, bool Recursive, int PoolID, int ServerID, int ActorID, int StatusID, int PlanID, int OrgID, string ItemTypeName, string GroupName, int PackageID, string VPSType, int RoleID, int UserID,
            string FilterColumns);


        DataSet GetUsersSummary(int actorId, int userId);
        DataSet GetUserDomainsPaged(int actorId, int userId, string filterColumn,
       string filterValue, string sortColumn, int startRow, int maximumRows);
        /// <summary>
        /// recursive and includePeers are adjacent bools, so a positional swap compiles without
        /// error.
        /// </summary>
        DataSet GetUsers(int actorId, int ownerId, bool recursive, bool includePeers);
        DataSet GetUserParents(int actorId, int userId);
        DataSet GetUserPeers(int actorId, int userId);
		IDataReader GetUserByExchangeOrganizationIdInternally(int ItemID);
        IDataReader GetUserByIdInternally(int userId);
        /// <summary>
        /// Reads the one user row of a Get*Internally reader into a UserInfo (null when the reader is
        /// empty) and closes the reader.
        /// </summary>
        TalleRex.EnterpriseServer.Base.Users.UserInfo GetUser(IDataReader reader);
        /// <summary>
        /// The ID of the seeded peer role whose PeerRoles.SystemRole is systemRole (1 Admin,
        /// 2 Reseller, 3 Customer); null when there is none.
        /// </summary>
        int? GetSystemPeerRoleId(int systemRole);
        /// <summary>
        /// The organization item (ExchangeAccounts.ItemID) of an account; null for an unknown account.
        /// </summary>
        int? TryGetItemIdByAccountId(int accountId);
		IDataReader GetUserByUsernameInternally(string Username);
        IDataReader GetUserById(int actorId, int userId);
        IDataReader GetUserByUsername(int actorId, string Username);
        IDataReader GetUserByEmail(int actorId, string email);
        IDataReader GetExchangeAccountByEmail(int itemId, string email);
		bool CheckFirstInstall();
		DataSet GetResellers();
        /// <summary>
        /// isSelfCreatedUser is optional and sits last, as C# requires of optional parameters, so
        /// positional calls that stop at requireExternalLogin compile unchanged and pass false.
        /// photoFileId and thumbnailFileId are int? and accept null.
        /// </summary>
        int AddUser(int actorId, int ownerId, int roleId, int statusId, string subscriberNumber, int loginStatusId,
			bool isPeer, int peerRoleId, string comments, string Username, string password, string salt, string firstName, string lastName,
			string email, string secondaryEmail, string address, string city, string country,
            string state, string zip, string primaryPhone, string secondaryPhone,
			string fax, bool htmlMail, string companyName, bool ecommerceEnabled, string screenConnectUserName, string screenConnectPassword,
            int? photoFileId, int? thumbnailFileId, bool requireExternalLogin, bool isSelfCreatedUser = false);
        void RemoveNeedApprovingForUser(int userId);
        /// <summary>
        /// Unlike AddUser, this takes additionalParams, twoFactorProvider and a nullable ownerID,
        /// and it does not take the username or password, which have their own change methods.
        /// </summary>
        void UpdateUser(int actorId, int userId, int roleId, int statusId, string subscriberNumber,
			int loginStatusId, bool isPeer, int peerRoleId, string comments, string firstName, string lastName, string email,
			string secondaryEmail, string address, string city, string country, string state, string zip, string primaryPhone,
            string secondaryPhone, string fax, bool htmlMail, string companyName, bool ecommerceEnabled,
            string additionalParams, string twoFactorProvider, string screenConnectUserName, string screenConnectPassword, int? photoFileId, int? thumbnailFileId, int? ownerID, bool requireExternalLogin,
            string pamIdentity, string connectWiseCompanyId, bool requireAuthorizationForSendingPasswords, bool useDocNotesInAI);
		UserPeerLocationsInfo SelectUserPeerLocations(int userId);
		void UpdateUserPeerLocations(UserPeerLocationsInfo info);
        void UpdateUserFailedLoginAttempt(int userId, int lockOut, bool reset);
        void RecalcUserLockout(int userId, int lockOutMinutes, int lockOutThreshold, int attemptResetMinutes);
		void SetUserLastLogin(int userId);
        void DeleteUser(int actorId, int userId);
        void ChangeUserPassword(int actorId, int userId, string password, string salt);
        void ChangeUserCreatedAndChangedDates(int actorId, int userId, DateTime? createdDate, DateTime? changedDate);
        void ChangeUserUsername(int actorId, int userId, string username);
		void SetUserOneTimePassword(int userId, string code);
        void ChangeUserTwoFactorToken(int userId, string token);

        IDataReader GetUserSettings(int actorId, int userId, string settingsName);
        void UpdateUserSettings(int actorId, int userId, string settingsName, string xml);

        IDataReader GetPeerRole(int id);
		DataSet GetPeerRoleModules(int peerRoleId);
        int GetPeerRoleUsers(int userId, int peerRoleId);
        int AddPeerRole(int actorId, int ownerUserId, string name);
		DataSet UpdatePeerRole(int actorId, int userId, int id, string name, bool inheritable);
        DataSet DeletePeerRole(int actorId, int userId, int id);
		DataSet AddPeerRoleModule(int actorId, int userId, int peerRoleId, string page, string control, int accessType);
        DataSet ClearPeerRoleModules(int actorId, int userId, int peerRoleId);
        int GetPeerRoleAccess(int peerRoleId, string page, string control);
        #endregion
        #region Servers

        DataSet GetAllServers(int actorId);
        DataSet GetServers(int actorId);
		IDataReader GetServer(int actorId, int serverId);
        IDataReader GetServerShortDetails(int serverId);
        IDataReader GetServerByName(int actorId, string serverName);
        IDataReader GetServerInternal(int serverId);
        /// <summary>
        /// The AD settings follow one another as strings and a bool, so positional calls must keep
        /// this exact order. ADSslEnabled is the only bool among them.
        /// </summary>
        int AddServer(string serverName, string serverUrl, string password, string comments, bool virtualServer,
			string instantDomainAlias, int primaryGroupId, bool ADEnabled, string ADRootDomain,
			string ADDomainControllers, string ADPrimaryDomainController,
            bool ADSslEnabled, string ADUsername, string ADPassword, string ADAuthenticationType);
        /// <summary>
        /// Keeps the same order of AD parameters as AddServer. virtualServer is not a parameter
        /// here, so it cannot be changed by an update.
        /// </summary>
        void UpdateServer(int serverId, string serverName, string serverUrl, string password,
            string comments, string instantDomainAlias, int primaryGroupId, bool ADEnabled, string ADRootDomain,
            string ADDomainControllers, string ADPrimaryDomainController,
            bool ADSslEnabled, string ADUsername, string ADPassword, string ADAuthenticationType);
        int DeleteServer(int serverId);
        DataSet GetVirtualServers(int actorId);
		DataSet GetAvailableVirtualServices(int actorId, int serverId);
        DataSet GetVirtualServices(int actorId, int serverId);
		void AddVirtualServices(int serverId, string xml);
		void DeleteVirtualServices(int serverId, string xml);
		void UpdateVirtualGroups(int serverId, string xml);
        #endregion
        #region Services

        DataSet GetProviders();
        DataSet GetGroupProviders(int groupId);
		IDataReader GetProvider(int providerId);
		IDataReader GetProviderByServiceID(int serviceId);
        List<int> GetPackageServices(int packageId);
        List<int> GetCloudFolderServiceIds(string domain);

		IDataReader GetIPAddress(int ipAddressId);
		IDataReader GetIPAddresses(int actorId, int poolId, int serverId);
		IDataReader GetIPAddressesPaged(int actorId, int poolId, int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		int AddIPAddress(int poolId, int serverId, string externalIP, string internalIP,
			string subnetMask, string defaultGateway, string comments);
		void UpdateIPAddress(int addressId, int poolId, int serverId, string externalIP, string internalIP,
			string subnetMask, string defaultGateway, string comments);
		void UpdateIPAddresses(string xmlIds, int poolId, int serverId, string subnetMask, 
			string defaultGateway, string comments);
		int DeleteIPAddress(int ipAddressId);

		IDataReader GetClusters(int actorId);
		int AddCluster(string clusterName);
		void DeleteCluster(int clusterId);

        DataSet GetDnsRecordsByService(int actorId, int serviceId);
        DataSet GetDnsRecordsByServer(int actorId, int serverId);
        DataSet GetDnsRecordsByPackage(int actorId, int packageId);
        DataSet GetDnsRecordsByGroup(int groupId);
        DataSet GetDnsRecordsTotal(int actorId, int packageId);
        IDataReader GetDnsRecord(int actorId, int recordId);
		/// <summary>
		/// The MX and SRV numeric fields are passed for every record type. In DNS, MX preference
		/// and SRV priority, weight and port are 16-bit unsigned values from 0 to 65535. The int
		/// parameters accept values outside that range, so range checks cannot rely on the type
		/// alone.
		/// </summary>
		void AddDnsRecord(int actorId, int serviceId, int serverId, int packageId,
			string recordType, string recordName, string recordData, int mxPriority, int SrvPriority, int SrvWeight, int SrvPort, int ipAddressId);
		/// <summary>
		/// Takes the same MX and SRV numeric fields as AddDnsRecord, with the same 0 to 65535 range
		/// in DNS that int alone does not enforce. The service, server and package of the record
		/// are not passed here.
		/// </summary>
		void UpdateDnsRecord(int actorId, int recordId, string recordType, string recordName,
			string recordData, int mxPriority, int SrvPriority, int SrvWeight, int SrvPort, int ipAddressId);
        void DeleteDnsRecord(int actorId, int recordId);

        DataSet GetDomains(int actorId, int packageId, bool recursive);
		DataSet GetDomainPointers(int actorId, int domainId);
        DataSet GetResellerDomains(int actorId, int packageId);
        DataSet GetDomainsPaged(int actorId, int packageId, int serverId,
            bool recursive, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		IDataReader GetDomain(int actorId, int domainId);
		/// <summary>
		/// The two bools sit next to each other, so a swapped positional argument still compiles.
		/// Named arguments keep them apart.
		/// </summary>
		IDataReader GetDomainByName(int actorId, string domainName, bool searchOnDomainPointer, bool isDomainPointer);
		DataSet GetDomainsByZoneId(int actorId, int zoneId);
		DataSet GetDomainsByDomainItemId(int actorId, int domainId);
        int CheckDomain(int packageId, string domainName, bool isDomainPointer);
        int CheckDomainUsedByHostedOrganization(string domainName);



		/// <summary>
		/// isSubDomain, isInstantAlias and isDomainPointer come one after another, so a positional
		/// misorder compiles silently.
		/// </summary>
		int AddDomain(int actorId, int packageId, int zoneItemId, string domainName,
			bool hostingAllowed, int webSiteId, int mailDomainId, bool isSubDomain, bool isInstantAlias, bool isDomainPointer, bool isAutoRenew);
		/// <summary>
		/// Takes domainItemId and isExpirationDisabled, which AddDomain does not. Nor can this call
		/// change the domain name.
		/// </summary>
		void UpdateDomain(int actorId, int domainId, int zoneItemId, bool hostingAllowed,
			int webSiteId, int mailDomainId, int domainItemId, bool isAutoRenew, bool isExpirationDisabled);
		void DeleteDomain(int actorId, int domainId);


		IDataReader GetServicesByServerId(int actorId, int serverId);
		IDataReader GetServicesByServerIdGroupName(int actorId, int serverId, string groupName);
        DataSet GetRawServicesByServerId(int actorId, int serverId);
        DataSet GetServicesByGroupId(int actorId, int groupId);
        DataSet GetServicesByGroupName(int actorId, string groupName);
		IDataReader GetService(int actorId, int serviceId);
		int AddService(int serverId, int providerId, string serviceName, int serviceQuotaValue, int clusterId, string comments);
		void UpdateService(int serviceId, string serviceName, int serviceQuotaValue, int clusterId, string comments);
		int DeleteService(int serviceId);
		IDataReader GetServiceProperties(int actorId, int serviceId);
        void UpdateServiceProperties(int serviceId, string xml);
		IDataReader GetResourceGroup(int groupId);
		DataSet GetResourceGroups();
        IDataReader GetResourceGroupByName(string groupName);

        DataSet GetServiceItems(int actorId, int packageId, string groupName, string itemTypeName, bool recursive);
        DataSet GetServiceItemsPaged(int actorId, int packageId, string groupName, string itemTypeName,
            int serverId, bool recursive, string filterColumn, string filterValue, string sortColumn, 
            int startRow, int maximumRows);
        DataSet GetSearchableServiceItemTypes();

        DataSet GetServiceItemsByService(int actorId, int serviceId);
        int GetServiceItemsCount(string typeName, string groupName, int serviceId);
        /// <summary>
        /// The four trailing bools are adjacent, and a positional call can misorder them without a
        /// compile error.
        /// </summary>
        DataSet GetServiceItemsForStatistics(int actorId, int serviceId, int packageId, bool calculateDiskspace,
            bool calculateBandwidth, bool suspendable, bool disposable);
        DataSet GetServiceItemsByPackage(int actorId, int packageId);
        void SetCertificatePasswordName(int certificateId, string passwordName);
        DataSet GetServiceItem(int actorId, int ItemID);
        DataSet GetServicesItems(int actorId);
        bool CheckServiceItemExists(int serviceId, string itemName, string itemTypeName);
        /// <summary>
        /// This overload differs from the one above only in the type of its first argument. A
        /// string first picks this overload and an int picks the service-id overload, so passing a
        /// numeric string by mistake still compiles and silently selects this one.
        /// </summary>
        bool CheckServiceItemExists(string itemName, string groupName, string itemTypeName);

        DataSet GetServiceItemByName(int actorId, int packageId, string groupName, string itemName, string itemTypeName);
        DataSet GetServiceItemsByName(int actorId, int packageId, string itemName);
        int GetServiceItemsCountByNameAndServiceId(int actorId, int serviceId, string groupName, string itemName, string itemTypeName);
        int AddServiceItem(int actorId, int serviceId, int packageId, string itemName, string itemTypeName, string xmlProperties);
        void UpdateServiceItem(int actorId, int ItemID, string itemName, string xmlProperties);
        void UpdateServiceItemServiceId(int itemId, int packageId, int serviceId);
        void DeleteServiceItem(int actorId, int ItemID);
		void MoveServiceItem(int actorId, int ItemID, int destinationServiceId);
        int GetPackageServiceId(int actorId, int packageId, string groupName);
        int GetPackageServiceIDByParentPackageIdAndGroupName(int actorId, int parentPackageId, string groupName);
        DataSet GetPackageResourceGroupByServiceItemId(int itemId);

        void UpdatePackageDiskSpace(int packageId, string xml);
        /// <summary>
        /// Disk space is a long because byte counts pass int.MaxValue (2,147,483,647) quickly. For
        /// example, 5 GB is 5,368,709,120 bytes, which only fits in a long.
        /// </summary>
        void InsertPackageDiskSpace(int packageId, int groupId, long diskSpace);
        void UpdatePackageBandwidth(int packageId, string xml);
        /// <summary>
        /// Returns a non-nullable DateTime, so the contract gives callers no null result to test
        /// for.
        /// </summary>
        DateTime GetPackageBandwidthUpdate(int packageId);
        void UpdatePackageBandwidthUpdate(int packageId, DateTime updateDate);

        IDataReader GetServiceItemType(int itemTypeId);
        IDataReader GetServiceItemTypes();
        #endregion
        #region Hosting Plans

        DataSet GetHostingPlans(int actorId, int userId, bool? inheritableByReseller, bool importAll);
        DataSet GetHostingAddons(int actorId, int userId, bool? inheritableByReseller, bool importAll);
        DataSet GetUserAvailableHostingPlans(int actorId, int userId, int ownerId);

        DataSet GetUserAvailableHostingAddons(int actorId, int userId);
        IDataReader GetHostingPlan(int actorId, int planId);
        DataSet GetHostingPlanQuotas(int actorId, int packageId, int planId, int serverId);
        List<HostingPlanQuotaInfo> GetHostingPlanQuotasInfo(int planId);
        /// <summary>
        /// Prices are decimal, so amounts keep exact base-10 values. For example, 9.99 stays
        /// exactly 9.99, while a double would store only an approximation.
        /// </summary>
        int AddHostingPlan(int actorId, int userId, int packageId, string planName, string planDescription, bool available,
			int serverId, decimal setupPrice, decimal recurringPrice, int recurrenceUnit, int recurrenceLength, 
			bool isAddon, bool inheritableByReseller, int parentPlanID, string quotasXml);
        /// <summary>
        /// Prices are decimal, as in AddHostingPlan. isAddon and parentPlanID are not parameters
        /// here, so an update cannot change them.
        /// </summary>
        DataSet UpdateHostingPlan(int actorId, int planId, int packageId, int serverId, string planName,
            string planDescription, bool available, decimal setupPrice, decimal recurringPrice, int recurrenceUnit,
			int recurrenceLength, bool inheritableByReseller, string quotasXml);
		int CopyHostingPlan(int planId, int userId, int packageId);
        int DeleteHostingPlan(int actorId, int planId);
        #endregion
        #region Packages

        DataSet GetMyPackages(int actorId, int userId);
        DataSet GetPackages(int actorId, int userId);

        /// <summary>
        /// Gets direct sub-packages of specified package
        /// </summary>
        /// <param name="actorId">Session performer ID</param>
        /// <param name="packageId">Package ID</param>
        DataSet GetNestedPackagesSummary(int actorId, int packageId);
        DataSet SearchServiceItemsPaged(int actorId, int userId, int itemTypeId, string filterValue,
            string sortColumn, int startRow, int maximumRows);

        DataSet GetPackagesPaged(int actorId, int userId, string filterColumn, string filterValue, 
            string sortColumn, int startRow, int maximumRows);
        DataSet GetNestedPackagesPaged(int actorId, int packageId, string filterColumn, string filterValue,
            int statusId, int planId, int serverId, string sortColumn, int startRow, int maximumRows);
        DataSet GetPackagePackages(int actorId, int packageId, bool recursive);

        IDataReader GetPackage(int actorId, int packageId);
        DataSet GetPackageQuotas(int actorId, int packageId);
        DataSet GetQuotas();
        DataSet GetPackageQuotasForEdit(int actorId, int packageId);
        int GetPackageQuotaUsage(int packageId, int quotaId);

		/// <summary>
		/// The new package id comes back through the out parameter, not the return value, which is
		/// a DataSet. Read packageId only after a normal return, because an exception leaves it
		/// without an assigned value.
		/// </summary>
		DataSet AddPackage(int actorId, out int packageId, int userId, int planId, string packageName,
            string packageComments, int statusId, DateTime purchaseDate);
        DataSet UpdatePackage(int actorId, int packageId, int planId, string packageName,
            string packageComments, int statusId, DateTime purchaseDate, 
			bool overrideQuotas, string quotasXml, bool defaultTopPackage);
        void UpdatePackageName(int actorId, int packageId, string packageName, string packageComments);
        void UpdatePackageResellerData(int actorId, int packageId, int parentPackageId, int planId);
		void DeletePackage(int actorId, int packageId);
		#endregion
		#region Addons

		DataSet GetPackageAddons(int actorId, int packageId);
		IDataReader GetPackageAddon(int actorId, int packageAddonId);
		/// <summary>
		/// The new addon id comes back through addonId and the return value is a DataSet. As with
		/// AddPackage, the out value is only meaningful after a normal return.
		/// </summary>
		DataSet AddPackageAddon(int actorId, out int addonId, int packageId, int planId, int quantity,
			int statusId, DateTime purchaseDate, string comments);
		DataSet UpdatePackageAddon(int actorId, int packageAddonId, int planId,
			int quantity, int statusId, DateTime purchaseDate, string comments);
		void DeletePackageAddon(int actorId, int packageAddonId);
		#endregion
		#region Packages services
        void SetCertificateAttrs(int id, DateTime? expires, string subject, string subjectAlternativeNames);
        void UpdateServerPackageServices(int serverId);
		void DistributePackageServices(int actorId, int packageId);
        #endregion
        #region Access Permissions
        bool GetUserPackageAccess(int userId, int packageId);
        #endregion
        #region Package Settings

        IDataReader GetPackageSettings(int actorId, int packageId, string settingsName);
        void UpdatePackageSettings(int actorId, int packageId, string settingsName, string xml);

        #endregion
        #region Service Quotas
        IDataReader GetProviderServiceQuota(int providerId);
        IDataReader GetPackageQuota(int actorId, int packageId, string quotaName);
        IDataReader GetLicenseQuota(string quotaName);
        #endregion

        #region Audit Log




        DataSet GetAuditLogSources();
        DataSet GetAuditLogTasks(string sourceName);
        DataSet GetAuditLogItems(string sourceName, string taskName);
        DataSet GetAuditLogCustomers(int userID);
        DataSet GetAuditLogCustomerOrganizations(int userID);

        /// <summary>
        /// timeout is optional and defaults to 0 when omitted. Because the default belongs to this
        /// interface, calls through IDataProvider get 0 regardless of any default on an
        /// implementation.
        /// </summary>
        int DeleteAuditLogRecords(int actorId, int userId, int ItemID, string itemName,
            DateTime startDate, DateTime endDate, int severityId, string sourceName, string taskName, int timeout = 0);

        void DeleteAuditLogRecordsComplete();

        #endregion
        #region Bandwidth
        DataSet GetPackagesBandwidthPaged(int actorId, int userId, int packageId, DateTime startDate,
			DateTime endDate, string sortColumn, int startRow, int maximumRows);
        DataSet GetPackagesDiskspacePaged(int actorId, int userId, int packageId,
			string sortColumn, int startRow, int maximumRows);

        DataSet GetPackageBandwidth(int actorId, int packageId, DateTime startDate, DateTime endDate);
        DataSet GetPackageDiskspace(int actorId, int packageId);
        #endregion
        #region Background Tasks

        IDataReader GetBackgroundTask(string taskId);
        IDataReader GetScheduleBackgroundTasks(int scheduleId);

        IDataReader GetBackgroundTasks(int actorId);
        /// <summary>
        /// This is an overload of GetBackgroundTasks(int). An int argument is read as an actor id
        /// and a Guid as the task group key, so changing the type of the argument passed changes
        /// which query runs.
        /// </summary>
        IDataReader GetBackgroundTasks(Guid guid);
        IDataReader GetProcessBackgroundTasks(BackgroundTaskStatus status);
        IDataReader GetBackgroundTopTask(Guid guid);

        /// <summary>
        /// Takes many adjacent ints and bools, ending with status and minimumRecordSeverityForSave,
        /// so named arguments guard against misordering.
        /// </summary>
        int AddBackgroundTask(Guid guid, string taskId, int scheduleId, int packageId,
            int userId, int effectiveUserId, string taskName, int ItemID, string itemName, DateTime startDate,
			int indicatorCurrent, int indicatorMaximum, int maximumExecutionTime, string source,
            int severity, bool completed, bool notifyOnComplete, BackgroundTaskStatus status, int minimumRecordSeverityForSave);

        void AddBackgroundTaskLog(int taskId, DateTime date, string exceptionStackTrace, bool innerTaskStart, int severity,
			string text, int textIdent, string xmlParameters);
        IDataReader GetBackgroundTaskLogs(int taskId, DateTime startLogTime);
        IDataReader GetBackgroundTaskLogsNext(int taskId, int LogId);
        IDataReader GetBackgroundTaskLogsOldPage(int taskId, int LogId);

        /// <summary>
        /// Mirrors AddBackgroundTask but takes finishDate in place of startDate and does not take
        /// userId or effectiveUserId.
        /// </summary>
        void UpdateBackgroundTask(Guid guid, int taskId, int scheduleId, int packageId, string taskName,
            int ItemID, string itemName, DateTime finishDate, int indicatorCurrent, int indicatorMaximum,
			int maximumExecutionTime, string source, int severity, bool completed, bool notifyOnComplete, BackgroundTaskStatus status,
            int minimumRecordSeverityForSave);
        IDataReader GetBackgroundTaskParams(int taskId);
        void AddBackgroundTaskParam(int taskId, string name, string value, string typeName);
        void DeleteBackgroundTaskParams(int taskId);
        void AddBackgroundTaskStack(int taskId);

        void DeleteBackgroundTasks(Guid guid);
        void DeleteBackgroundTask(int taskId);
        #endregion
        #region Scheduling
        IDataReader GetScheduleTasks(int actorId);
        IDataReader GetScheduleTask(int actorId, string taskId);

        DataSet GetSchedules(int actorId, int packageId);
        /// <summary>
        /// Takes the typed ScheduleType, unlike AddSchedule and UpdateSchedule, which take the type
        /// id as a string.
        /// </summary>
        bool AnySchedule(int packageId, string taskId, ScheduleType typeId);

        DataSet GetSchedulesPaged(int actorId, int packageId, bool recursive,
			string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);

        DataSet GetSchedule(int actorId, int scheduleId);
        IDataReader GetScheduleInternal(int scheduleId);
        DataSet GetNextSchedule(int instanceId);
        IDataReader GetScheduleParameters(int actorId, string taskId, int scheduleId);
        IDataReader GetScheduleTaskViewConfigurations(string taskId);

        /// <summary>
        /// The schedule type arrives as a string here, while AnySchedule takes a ScheduleType. A
        /// caller holding the enum must convert it to the string form this call expects.
        /// </summary>
        int AddSchedule(int actorId, string taskId, int packageId, string scheduleName, string scheduleTypeId,
            int interval, DateTime fromTime, DateTime toTime, DateTime startTime,
            DateTime nextRun, bool enabled, string priorityId, int historiesNumber, int maxExecutionTime,
            int weekMonthDay, string xmlParameters, int minimumRecordSeverityForSave, int weekDays);
        /// <summary>
        /// Takes the schedule type as a string, like AddSchedule. lastRun is only a parameter here
        /// and not on AddSchedule.
        /// </summary>
        void UpdateSchedule(int actorId, int scheduleId, string taskId, string scheduleName,
            string scheduleTypeId, int interval, DateTime fromTime, DateTime toTime,
            DateTime startTime, DateTime lastRun, DateTime nextRun, bool enabled, string priorityId,
            int historiesNumber, int maxExecutionTime, int weekMonthDay, string xmlParameters, int minimumRecordSeverityForSave, int weekDays);

        void DeleteSchedule(int actorId, int scheduleId);
        void DeleteSchedules(int actorId, string taskId);
        DataSet GetScheduleHistories(int actorId, int scheduleId);
        IDataReader GetScheduleHistory(int actorId, int scheduleHistoryId);
		int AddScheduleHistory(int actorId, int scheduleId, DateTime startTime, DateTime finishTime,
			string statusId, string executionLog);
		void UpdateScheduleHistory(int actorId, int scheduleHistoryId, DateTime startTime, DateTime finishTime,
			string statusId, string executionLog);
		void DeleteScheduleHistories(int actorId, int scheduleId);
		#endregion
		#region Comments
		DataSet GetComments(int actorId, int userId, string itemTypeId, int ItemID);
		void AddComment(int actorId, string itemTypeId, int ItemID, string commentText, int severityId);
		void DeleteComment(int actorId, int commentId);
        #endregion
        #region Misc
        int GetSqlTimeout();
        #endregion
        #region Exchange Server

        /// <summary>
        /// accountType is a plain int here but an ExchangeAccountType in UpdateExchangeAccount, so
        /// a caller that holds the enum must cast it for this call. screenConnectAllowed and
        /// deviceProfileOverride are nullable and accept null.
        /// </summary>
        int AddExchangeAccount(int ItemID, int accountType, string accountName,
			string displayName,
			string primaryEmailAddress, 
			string alternateEmailAddress,
			bool mailEnabledPublicFolder,
			string mailboxManagerActions,
			string samAccountName,
			int mailboxPlanId,
			string subscriberNumber,
			string twoFactorProvider, bool? screenConnectAllowed, int? deviceProfileOverride);
		void AddExchangeAccountEmailAddress(int AccountID, string emailAddress);
		void AddExchangeOrganization(int ItemID, string organizationId);
		void AddExchangeOrganizationDomain(int ItemID, int domainId, bool isHost);
		void ChangeExchangeAcceptedDomainType(int ItemID, int domainId, int domainTypeId);
		IDataReader GetExchangeOrganizationStatistics(int ItemID);

		void DeleteUserEmailAddresses(int AccountID, string primaryAddress);
        void DeleteExchangeAccount(int ItemID, int AccountID);
		void DeleteExchangeAccountEmailAddress(int AccountID, string emailAddress);
		void MoveExchangeAccountAnotherOrganization(int ItemID, int AccountID);
		void UpdateExchangeAccountMailAddress(int AccountID, string emailAddress);
		void DeleteExchangeOrganization(int ItemID);
		void DeleteExchangeOrganizationDomain(int ItemID, int domainId);

        bool ExchangeAccountEmailAddressExists(string emailAddress);
		bool ExchangeOrganizationDomainExists(int domainId);
        bool ExchangeOrganizationExists(string organizationId);
		bool ExchangeAccountExists(string accountName);
		/// <summary>
		/// accountType and status are typed enums here, while AddExchangeAccount takes the account
		/// type as an int. The long run of bool and bool? parameters near the end makes positional
		/// calls easy to misorder, so named arguments are the safer way to call this.
		/// </summary>
		void UpdateExchangeAccount(int AccountID, string accountName, ExchangeAccountType accountType,
            string displayName,
			string primaryEmailAddress,
			string alternateEmailAddress,
			bool mailEnabledPublicFolder,
			string mailboxManagerActions,
			string samAccountName,
			int mailboxPlanId,
			int archivePlanId,
			string subscriberNumber,
			bool EnableArchiving,
			ExchangeAccountStatus status,
			bool excludedFromIUReport,
            string twoFactorProvider, bool? excludeFromMailchimpSync, bool? screenConnectAllowed, int? deviceProfileOverride, bool? autoRenewPassword, bool? savePasswordToVault, bool excludeFromUsersWithoutManagerReport);
		void UpdateExchangeAccountDeleted(int AccountID, string accountName, string primaryEmailAddress, string samAccountName, string userPrincipalName);
		void UpdateExchangeAccountO365Status(int AccountID, bool o365WrongAccount);
		/// <summary>
		/// The two-argument form below is a separate overload, not this one with isVIP left out.
		/// Every implementation therefore supplies both bodies, and dropping the last argument at a
		/// call site switches to the other method.
		/// </summary>
		void UpdateExchangeAccountServiceLevelSettings(int AccountID, int levelId, bool isVIP);
		void UpdateExchangeAccountServiceLevelSettings(int AccountID, int levelId);
		void UpdateExchangeAccountUserPrincipalName(int AccountID, string userPrincipalName);
		void UpdateExchangeAccountPrimaryEmailAddress(int AccountID, string userPrincipalName);

		void AddOrUpdateAccountPasswordResetState(PasswordResetState passwordResetState);
		PasswordResetState GetAccountPasswordResetState(int accountId);
		List<PasswordResetStateExtended> GetAccountsPasswordResetStates();
		void RemoveAccountPasswordResetState(int accountId, bool isPasswordReseted);
		bool IsExistsAccountPasswordResetState(int accountId);
		/// <summary>
		/// The return type is DateTime?, so callers must handle null as well as a date.
		/// </summary>
		DateTime? StartPasswordResetNotifyAfter(int accountId);
		void UpdateExchangeAccountAzureObjectId(int AccountID, string azureObjectIdDecrypted);
		void SetDeletedExchangeMailbox(int AccountID, bool state);

		/// <summary>
		/// size is a long?, so null is accepted. A byte count over 2,147,483,647 still fits because
		/// the type is long.
		/// </summary>
		int AddExchangeAccountArchive(int AccountID, string name, string archivePath, DateTime date, ExchangeAccountArchiveTypes type, long? size);
		IDataReader GetExchangeAccountArchives(int AccountID);
		void RemoveExchangeAccountArchive(int AccountID, int archiveId);

        IDataReader GetExchangeAccount(int ItemID, int AccountID);
		IDataReader GetExchangeAccountById(int AccountID);
		IDataReader GetExchangeAccountByAccountName(int ItemID, string accountName);
		IDataReader GetExchangeAccountDeleted(int itemID, string accountName);
		/// <summary>
		/// itemId defaults to 0 when omitted, so a call that passes only the user principal name
		/// sends 0 for itemId.
		/// </summary>
		IDataReader GetExchangeAccountByUserPrincipalName(string userPrincipalName, int itemId = 0);
        IDataReader GetExchangeAccountByAzureObjectId(string azureObjectId);
		IDataReader GetExchangeAccountByMailboxPlanId(int ItemID, int MailboxPlanId);
		IDataReader GetExchangeAccountEmailAddresses(int AccountID);
        IDataReader GetExchangeOrganizationDomains(int ItemID);

		IDataReader GetExchangeOrganizationDomainByDomain(string domainName);
		DataSet GetAccountsNotLoggedMoreThen90Days();

		IDataReader GetExchangeAccounts(int actorId, int itemId, int accountType);
		IDataReader GetExchangeAccountByAccountNameWithoutItemId(string userPrincipalName);

		DataSet GetFullExchangeAccountsByAccountName(string userPrincipalName);
		DataSet GetFullExchangeAccountsById(int id);
		IDataReader GetExchangeAccountByAccountNameWoId(string accountName);
        IDataReader GetExchangeMailboxes(int ItemID);
        IDataReader SearchExchangeAccountsByTypes(int actorId, int ItemID, string accountTypes,
			string filterColumn, string filterValue, string sortColumn);
        DataSet GetExchangeAccountsPaged(int actorId, int ItemID, string accountTypes,
            string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, bool archiving, int organizationLocationId, int userStatus = 0);
        IDataReader SearchExchangeAccounts(int actorId, int ItemID, int userId, bool includeMailboxes,
            bool includeSharedMailboxes, bool includeContacts, bool includeDistributionLists,
			bool includeRooms, bool includeEquipment, bool includeSecurityGroups, 
			string filterColumn, string filterValue, string sortColumn);
		IDataReader SearchExchangeAccount(int actorId, int accountType, string primaryEmailAddress);
        /// <summary>
        /// Sizes use the units named in each parameter: MB for mailbox and archive size, KB for
        /// message size limits, and long values for the recoverable-items limits. Converting
        /// between these units at the caller is easy to get wrong; for example, 25 MB is 25,600 KB.
        /// The list holds many adjacent bool and int parameters, including archiving next to
        /// EnableArchiving, so swapped positional arguments still compile. Named arguments avoid
        /// this.
        /// </summary>
        int AddExchangeMailboxPlan(int ItemID, string mailboxPlan, 
			bool enableActiveSync, bool enableIMAP, bool enableMAPI, bool enableOWA, bool enablePOP,
			bool isDefault, int issueWarningPct, int keepDeletedItemsDays, int mailboxSizeMB,
			int maxReceiveMessageSizeKB, int maxRecipients, int maxSendMessageSizeKB,
			int prohibitSendPct, int prohibitSendReceivePct, bool hideFromAddressBook, int mailboxPlanType,
			bool enabledLitigationHold, long recoverabelItemsSpace, long recoverabelItemsWarning,
			string litigationHoldUrl, string litigationHoldMsg, bool archiving, bool EnableArchiving, int ArchiveSizeMB,
			int ArchiveWarningPct, int litigationHoldDuration);
		/// <summary>
		/// Mirrors AddExchangeMailboxPlan, but mailboxPlanID leads in place of ItemID. Keep the two
		/// parameter lists aligned when either one changes, using the same units and the same
		/// order.
		/// </summary>
		void UpdateExchangeMailboxPlan(int mailboxPlanID, string mailboxPlan, 
			bool enableActiveSync, bool enableIMAP, bool enableMAPI, bool enableOWA, bool enablePOP,
			bool isDefault, int issueWarningPct, int keepDeletedItemsDays, int mailboxSizeMB,
			int maxReceiveMessageSizeKB, int maxRecipients, int maxSendMessageSizeKB,
			int prohibitSendPct, int prohibitSendReceivePct, bool hideFromAddressBook, int mailboxPlanType,
			bool enabledLitigationHold, long recoverabelItemsSpace, long recoverabelItemsWarning,
			string litigationHoldUrl, string litigationHoldMsg, bool Archiving, bool EnableArchiving, int ArchiveSizeMB,
			int ArchiveWarningPct, int litigationHoldDuration);
		void DeleteExchangeMailboxPlan(int mailboxPlanId);
		IDataReader GetExchangeMailboxPlan(int mailboxPlanId);
		IDataReader GetExchangeMailboxPlans(int ItemID, bool archiving);
		IDataReader GetExchangeOrganization(int ItemID);
		IDataReader GetAllExchangeOrganizations();
		void SetOrganizationDefaultExchangeMailboxPlan(int ItemID, int mailboxPlanId);
		void SetExchangeAccountMailboxPlan(int AccountID, int mailboxPlanId, int archivePlanId, bool EnableArchiving);
        void SetExchangeAccountType(int AccountID, int accountTypeId);




		// Retention polcly tags
		int AddExchangeRetentionPolicyTag(int ItemID, string TagName, int TagType, int AgeLimitForRetention,
			int RetentionAction);
		void UpdateExchangeRetentionPolicyTag(int TagID, int ItemID, string TagName, int TagType, int AgeLimitForRetention,
			int RetentionAction);
		void DeleteExchangeRetentionPolicyTag(int TagID);
		IDataReader GetExchangeRetentionPolicyTag(int TagID);
		IDataReader GetExchangeRetentionPolicyTags(int ItemID);

		// MailboxPlan RetentionPolcly tags
		int AddExchangeMailboxPlanRetentionPolicyTag(int TagID, int MailboxPlanId);
		void DeleteExchangeMailboxPlanRetentionPolicyTag(int PlanTagID);
		IDataReader GetExchangeMailboxPlanRetentionPolicyTags(int MailboxPlanId);

		int AddExchangeDisclaimer(int ItemID, ExchangeDisclaimer disclaimer);
		void UpdateExchangeDisclaimer(int ItemID, ExchangeDisclaimer disclaimer);
		void DeleteExchangeDisclaimer(int exchangeDisclaimerId);
		IDataReader GetExchangeDisclaimer(int exchangeDisclaimerId);
		IDataReader GetExchangeDisclaimers(int ItemID);

		void SetExchangeAccountDisclaimerId(int AccountID, int ExchangeDisclaimerId);
		int GetExchangeAccountDisclaimerId(int AccountID);

		void SetExchangeAccountJournalingRuleId(int AccountID, int journalingRuleId);
		int GetExchangeAccountJournalingRuleId(int AccountID);
		IDataReader GetExchangeAccountsWithJournalingRule(int ItemID, int journalAccountId);

		#endregion
        #region Access tokens
        int AddAccessToken(AccessToken token);
		/// <summary>
		/// The overload above takes a prepared AccessToken object and this one takes the fields one
		/// by one. Both return int, so a call site can move between them without changing how it
		/// handles the result.
		/// </summary>
		int AddAccessToken(Guid accessToken, int AccountID, int ItemID, DateTime expirationDate,
			AccessTokenTypes type, string sendTo);
		void SetAccessTokenResponseMessage(Guid accessToken, string response);
		void DeleteExpiredAccessTokens();
		IDataReader GetAccessTokenByAccessToken(Guid accessToken, AccessTokenTypes type);
		void DeleteAccessToken(Guid accessToken, AccessTokenTypes type);
        #endregion
        #region Organizations
        void UpdateOrganizationSettings(int ItemID, string settingsName, string xml);
        IDataReader GetOrganizationSettings(int ItemID, string settingsName);
        IDataReader GetAllOrganizationSettings(string settingsName);
        
		/// <summary>TalleRex.EnterpriseServer.DataBase's AddOrganizationDeletedUser: the deleted user's record with what its deletion took away (the restore reads it).</summary>
		int AddOrganizationDeletedUser(TalleRex.Providers.Base.HostedSolution.OrganizationDeletedUser deletedUser, int deletedBy);
		void UpdateOrganizationDeletedUser(int AccountID, int originAT, string storagePath, string folderName, string fileName, DateTime expirationDate, bool archivingRequired);
		void DeleteRDSCollectonUsersByAccount(int id);
		void DeleteOrganizationDeletedUser(int id);
		IDataReader GetOrganizationDeletedUser(int AccountID);

        IDataReader GetAdditionalGroups(int userId);
        int AddAdditionalGroup(int userId, string groupName);
        void DeleteAdditionalGroup(int groupId);
        void UpdateAdditionalGroup(int groupId, string groupName);

		void DeleteOrganizationUser(int ItemID);
		int GetItemIdByOrganizationId(string id);
		IDataReader GetOrganizationStatistics(int ItemID);

		IDataReader GetOrganizationGroupsByDisplayName(int ItemID, string displayName);

		IDataReader SearchOrganizationAccounts(int actorId, int ItemID,
			string filterColumn, string filterValue, string sortColumn, bool includeMailboxes);

		DataSet GetOrganizationObjectsByDomain(int ItemID, string domainName);

		DataSet GetAllOrganizations();
		DataSet GetAllOrganizationsByUserId(int userId);

		List<ArchiveWizardOrg> GetArchiveWizardOrgs(int storageSpaceId, string filter, string sort);
		void RewriteArchiveFolderPaths(int itemId, string spacePath);
		#endregion
		#region Organization locations
		int AddOrganizationLocation(int ItemID, OrganizationLocation location);
		void UpdateOrganizationLocation(int ItemID, OrganizationLocation location);
		void DeleteOrganizationLocation(int id);
		OrganizationLocation GetDefaultLocation(int itemId);
		OrganizationLocation GetDefaultLocationByUserId(int userId);
		IDataReader GetOrganizationLocation(int id);
		IDataReader GetOrganizationLocations(int actorId, int ItemID);
		List<OrganizationLocation> GetPeerAvailableOrganizationLocations(int peerUserId);
		void SetExchangeAccountLocationId(int AccountID, int organizationLocationId);
		int GetExchangeAccountLocationId(int AccountID);
		#endregion
		#region Email Signatures
		IDataReader GetOrganizationEmailSignatures(int ItemID);
		IDataReader GetEmailSignatureById(int id);
		void AddEmailSignature(EmailSignature signature);
		void UpdateEmailSignature(EmailSignature signature);
		void DeleteEmailSignature(int signatureId);
		int GetExchangeAccountEmailSignatureId(int accountId);
		void SetExchangeAccountEmailSignatureId(int accountId, int emailSignatureId);
		#endregion
		#region CRM
		int GetCRMUsersCount(int ItemID, string name, string email, int CALType);
        IDataReader GetCrmUsers(int ItemID, string sortColumn, string sortDirection,
			string name, string email, int startRow, int count);
        IDataReader GetCRMOrganizationUsers(int ItemID);
		void CreateCRMUser(int ItemID, Guid crmId, Guid businessUnitId, int CALType);
		void UpdateCRMUser(int ItemID, int CALType);
		IDataReader GetCrmUser(int ItemID);
		int GetCrmUserCount(int ItemID);
		void DeleteCrmOrganization(int organizationId);
		#endregion
		#region Hosted Solution
        IDataReader GetVirtualMachinesPaged(int actorId, int packageId, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive);
        IDataReader GetVirtualMachinesPaged2012(int actorId, int packageId, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive);
        IDataReader GetVirtualMachinesPaged2016(int actorId, int packageId, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive);

		/// <summary>
		/// orgId is optional and defaults to 0. Callers that omit it send 0.
		/// </summary>
		IDataReader GetUnallottedIPAddresses(int packageId, int serviceId, int poolId, int orgId = 0);
		/// <summary>
		/// locationId is int? and has no default, so every call must pass either a value or an
		/// explicit null.
		/// </summary>
		void AllocatePackageIPAddresses(int packageId, int orgId, string xml, int? locationId);
		
		IDataReader GetPackageIPAddresses(int packageId, int orgId, int poolId, int locationId, string filterColumn,
			string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive);
		int GetPackageIPAddressesCount(int packageId, int orgId, int poolId, int locationId);

        /// <summary>
        /// remove defaults to false, so a call that passes only id sends false.
        /// </summary>
        void DeallocateLocationPackageIPAddresses(int id, bool remove = false);

		IDataReader GetPackagePrivateIPAddressesPaged(int packageId,
			string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows);
		IDataReader GetPackagePrivateIPAddresses(int packageId);

		IDataReader GetPackageUnassignedIPAddresses(int actorId, int packageId, int orgId, int poolId);
		IDataReader GetPackageIPAddress(int actorId, int packageAddressId);
		IDataReader GetItemIPAddresses(int actorId, int ItemID, int poolId);
		int AddItemIPAddress(int actorId, int ItemID, int packageAddressId);
		int SetItemPrimaryIPAddress(int actorId, int ItemID, int packageAddressId);
		int DeleteItemIPAddress(int actorId, int ItemID, int packageAddressId);
		int DeleteItemIPAddresses(int actorId, int ItemID);
		IDataReader GetItemPrivateIPAddresses(int actorId, int ItemID);
		int AddItemPrivateIPAddress(int actorId, int ItemID, string ipAddress);
		int SetItemPrivatePrimaryIPAddress(int actorId, int ItemID, int privateAddressId);
		int DeleteItemPrivateIPAddress(int actorId, int ItemID, int privateAddressId);
		int DeleteItemPrivateIPAddresses(int actorId, int ItemID);

		/// <summary>
		/// locationId is optional and comes after recursive, so it can be omitted. When omitted, 0
		/// is sent.
		/// </summary>
		IDataReader GetLocationsIPAddresses(int packageId, int orgId, int poolId, 
			string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows, bool recursive, int locationId = 0);

		PackageIPAddress GetLocationIPAddressByExternalIP(int packageId, int orgId, string externalIP);

		void DeallocatePackageIPAddress(int id);
		#endregion

        #region Lync
        #region BlackBerry
        void AddBlackBerryUser(int AccountID);
        bool CheckBlackBerryUserExists(int AccountID);
        IDataReader GetBlackBerryUsers(int ItemID, string sortColumn, string sortDirection,
			string name, string email, int startRow, int count);
        int GetBlackBerryUsersCount(int ItemID, string name, string email);
        void DeleteBlackBerryUser(int AccountID);
        #endregion

		#region OCS
		void AddOCSUser(int AccountID, string instanceId);
        bool CheckOCSUserExists(int AccountID);
		IDataReader GetOCSUsers(int ItemID, string sortColumn, string sortDirection,
			string name, string email, int startRow, int count);
		int GetOCSUsersCount(int ItemID, string name, string email);
		void DeleteOCSUser(string instanceId);
		string GetOCSUserInstanceID(int AccountID);
		#endregion

		#region SSL
		int AddSSLRequest(int actorId, int packageId, int siteID, int userID, string friendlyname, string hostname,
			string csr, int csrLength, string distinguishedName, bool isRenewal, int previousID);
		/// <summary>
		/// The certificate hash travels as a byte array alongside the text fields. validFrom and
		/// expiryDate are non-nullable here, so both must be supplied.
		/// </summary>
		void CompleteSSLRequest(int actorId, int packageId, int id, string certificate, string distinguishedName,
			string serialNumber, byte[] hash, DateTime validFrom, DateTime expiryDate);
		/// <summary>
		/// hash is a byte array and SAN is a single string. The validity dates are required
		/// DateTime values.
		/// </summary>
		void AddPFX(int actorId, int packageId, int siteID, int userID, string hostname, string friendlyName,
			string distinguishedName, int csrLength, string serialNumber, DateTime validFrom, DateTime expiryDate,
			bool isLetsEncryptCertificate, string SAN, byte[] hash);
		void UpdateSslHash(int id, byte[] hash);
		DataSet GetSSL(int actorId, int packageId, int id);
		DataSet GetCertificatesForSite(int actorId, int packageId, int siteId);
		DataSet GetPendingCertificates(int actorId, int packageId, int id, bool recursive);
		IDataReader GetSSLCertificateByID(int actorId, int id);
		int CheckSSL(int siteID, bool renewal);
		IDataReader GetSiteCert(int actorId, int siteID);
		void DeleteCertificate(int actorId, int packageId, int id);
		bool CheckSSLExistsForWebsite(int siteId);
		#endregion

		#region Lync

		#region Lync User
		void AddLyncUser(int AccountID, int lyncUserPlanId, string sipAddress);
		void UpdateLyncUser(int AccountID, string sipAddress);
        bool CheckLyncUserExists(int AccountID);
		bool LyncUserExists(int AccountID, string sipAddress);
		IDataReader GetLyncUsers(int actorid, int itemId,string sortColumn, string sortDirection,int startRow,int count);
		IDataReader GetLyncUsersByPlanId(int ItemID, int planId);
		int GetLyncUsersCount(int actorid, int itemId);
        void DeleteLyncUser(int AccountID);
		#endregion

		#region Lync User Plan
		int AddLyncUserPlan(int ItemID, LyncUserPlan lyncUserPlan);
		void UpdateLyncUserPlan(int ItemID, LyncUserPlan lyncUserPlan);
		void DeleteLyncUserPlan(int lyncUserPlanId);
		IDataReader GetLyncUserPlan(int lyncUserPlanId);
		IDataReader GetLyncUserPlans(int ItemID);
		void SetOrganizationDefaultLyncUserPlan(int ItemID, int lyncUserPlanId);
		IDataReader GetLyncUserPlanByAccountId(int AccountID);
		void SetLyncUserLyncUserplan(int AccountID, int lyncUserPlanId);
		#endregion

		#endregion //End Lync

		#region Skype Online
		IDataReader GetSkypeOnlineUserPlan(int planId);
		IDataReader GetSkypeOnlineUserPlans(int ItemID);
		int AddSkypeOnlineUserPlan(int ItemID, SkypeOnlineUserPlan plan);
		IDataReader GetSkypeOnlineUsersByPlanId(int ItemID, int planId);
		void UpdateSkypeOnlineUserPlan(int ItemID, SkypeOnlineUserPlan plan);
		void DeleteSkypeOnlineUserPlan(int planId);
		void SetSkypeOnlineUserSkypeOnlineUserPlan(int AccountID, int planId);
		IDataReader GetSkypeOnlineUserPlanByAccountId(int accountID);
		void SetOrganizationDefaultSkypeOnlineUserPlan(int ItemID, int planId);
		#endregion

		#endregion
        #region SSL Certificates
        int GetPackageIdByName(string Name);
        IDataReader GetAllSslCertificatesToRenew(int daysBeforeExpiry, bool onlyLetsEncrypt);

		#endregion //End SSL Certificates
        #region Helicon Zoo

        /// <summary>
        /// Both results come back through out parameters, so every implementation must assign
        /// providerId and groupId before it returns.
        /// </summary>
        void GetHeliconZooProviderAndGroup(string providerName, out int providerId, out int groupId);
		IDataReader GetHeliconZooQuotas(int providerId);
		void RemoveHeliconZooQuota(int groupId, string engineName);
		void AddHeliconZooQuota(int groupId, int quotaId, string engineName, string engineDescription, int quotaOrder);
		IDataReader GetEnabledHeliconZooQuotasForPackage(int packageId);
        int GetServiceIdForProviderIdAndPackageId(int providerId, int packageId);
        int GetServerIdForPackage(int packageId);

		int AddWebDavAccessToken(WebDavAccessToken accessToken);
		void DeleteExpiredWebDavAccessTokens();
		IDataReader GetWebDavAccessTokenById(int id);
		IDataReader GetWebDavAccessTokenByAccessToken(Guid accessToken);

		#endregion
		#region StorageSpaces

		/// <summary>
		/// accountId is int? and accepts null. folderType is required.
		/// </summary>
		void SetAccountToStorageSpaceFolder(int folderId, int? accountId, FolderType folderType);
		IDataReader GetStorageSpaceFoldersByAccountId(int accountId);
		/// <summary>
		/// folderType is nullable, so null is accepted alongside each FolderType value.
		/// </summary>
		DataSet GetEnterpriseFoldersPaged(int ItemID, FolderType? folderType,
			string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		/// <summary>
		/// folderType is nullable here too, so null can be passed.
		/// </summary>
		DataSet GetEnterpriseFoldersFast(int ItemID, FolderType? folderType);
		StorageSpaceFolder GetEnterpriseFolder(int ItemID, string folderName);
		IDataReader GetWebDavPortalUserSettingsByAccountId(int AccountID);
		int AddWebDavPortalUsersSettings(int AccountID, string settings);
		void UpdateWebDavPortalUsersSettings(int AccountID, string settings);

		void DeleteAllEnterpriseFolderOwaUsers(int folderId);
		int AddEnterpriseFolderOwaUser(int folderId, int AccountID);
		IDataReader GetEnterpriseFolderOwaUsers(int folderId);

		IDataReader GetUserEnterpriseFolderWithOwaEditPermission(int AccountID);

        IDataReader GetSupportServiceLevels();
		/// <summary>
		/// color is optional with the default "FFFFFF", which is used whenever a call through this
		/// interface omits it.
		/// </summary>
		int AddSupportServiceLevel(string levelName, string levelDescription, string color = "FFFFFF");
		/// <summary>
		/// Omitting color on update sends "FFFFFF", not the level's stored color. To keep a
		/// different stored value, a call must pass it explicitly. The ConnectWise values and the licence
		/// enforcement flag are the procedure's other parameters.
		/// </summary>
		void UpdateSupportServiceLevel(int levelID, string levelName, string levelDescription, string color = "FFFFFF", string connectWiseContactTypeName = null, bool connectWiseContactsSyncDisabled = false, bool enforceLicenseAssignment = false);
		void DeleteSupportServiceLevel(int levelID);
		IDataReader GetSupportServiceLevel(int levelID);
		bool CheckServiceLevelUsage(int levelID);

		#endregion
		#region Enterprisestorage
		#region StorageSpaces

		bool AnyStorageSpaceFolderBySpaceId(int id);
		List<StorageSpaceFolder> GetStorageSpaceFolderBySpaceId(int id);
		void DeleteStorageSpaceFolderBySpaceId(int storageSpaceId, int id);
		DataSet GetStorageSpaceLevelsPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		IDataReader GetStorageSpaceLevelById(int id);
		int UpdateStorageSpaceLevel(StorageSpaceLevel level);
		int InsertStorageSpaceLevel(StorageSpaceLevel level);
		void RemoveStorageSpaceLevel(int id);
		IDataReader GetStorageSpaceLevelResourceGroups(int levelId);
		void RemoveStorageSpaceLevelResourceGroups(int levelId);
		void AddStorageSpaceLevelResourceGroup(int levelId, int groupId);
		DataSet GetStorageSpacesPaged(string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		IDataReader GetStorageSpaceById(int id);
		IDataReader GetStorageSpaceByServiceAndPath(int serverId, string path);
		int UpdateStorageSpace(StorageSpace space);
		int InsertStorageSpace(StorageSpace space);
		void RemoveStorageSpace(int id);
		DataSet GetStorageSpacesByLevelId(int levelId);
		IDataReader GetStorageSpacesByResourceGroupName(string groupName);

		/// <summary>
		/// fsrmQuotaSizeBytes is a long for the same reason as other byte counts: a 10 GB quota is
		/// 10,737,418,240 bytes, far above int.MaxValue. accountId is int?, so null is accepted
		/// here.
		/// </summary>
		int CreateStorageSpaceFolder(string name, int storageSpaceId, string path, string uncPath,
			QuotaType quotaType, long fsrmQuotaSizeBytes, string domain, int itemId, int? accountId, FolderType folderType
			);
		/// <summary>
		/// Unlike CreateStorageSpaceFolder, the update also carries administratorEmail and
		/// limitPercent, so those two values can only be set through this call. The quota size is
		/// again a byte count in a long.
		/// </summary>
		int UpdateStorageSpaceFolder(int id, string folderName, int storageSpaceId, string path, string uncPath,
			QuotaType type, long fsrmQuotaSizeBytes, string administratorEmail,
			int? limitPercent, string domain, int itemId, int? accountId, FolderType folderType
			);

		IDataReader GetStorageSpaceFoldersByStorageSpaceId(int id);
		IDataReader GetStorageSpaceFolderById(int id);
		void RemoveStorageSpaceFolder(int id);

		MigrationFolderStage GetStorageMigrationFolder(int folderId);
		List<MigrationFolderStage> GetStorageMigrationFolders();
		void AddStorageMigrationFolder(int folderId, int storageSpaceId, string domain);
		void DeleteStorageMigrationFolder(int folderId);
		#endregion//Storagespaces
		#endregion

		#region Terminalserver
		List<PackageServiceInfo> GetUserWebServices(int userId);
		IDataReader GetRdsServerSettings(int serverId, string settingsName);
        void UpdateRdsServerSettings(int serverId, string settingsName, string xml);
        /// <summary>
        /// validFrom and expiryDate are nullable, so a certificate can be stored with either date
        /// passed as null.
        /// </summary>
        int AddRdsCertificate(int serviceId, string content, byte[] hash, string fileName, DateTime? validFrom, DateTime? expiryDate);
        IDataReader GetRdsCertificateByServiceId(int serviceId);
		IDataReader GetProfileDiskByCollectionId(int collectionId);
		void DeleteProfileDiskByCollectionId(int collectionId);
		int AddRdsProfileDisk(RdsCollectionProfileDisk profileDisk);
		void UpdateRdsProfileDisk(RdsCollectionProfileDisk profileDisk);
		IDataReader GetRdsCollectionSettingsByCollectionId(int collectionId);
		int AddRdsCollectionSettings(RdsCollectionSettings settings);
		void UpdateRDSCollectionSettings(RdsCollectionSettings settings);
		/// <summary>
		/// A flattened form of the overload above that takes each setting as its own argument. A
		/// field added to RdsCollectionSettings does not reach this form unless a parameter is
		/// added here too.
		/// </summary>
		void UpdateRDSCollectionSettings(int id, int rdsCollectionId, int disconnectedSessionLimitMin,
			int activeSessionLimitMin, int idleSessionLimitMin, string brokenConnectionAction,
			bool automaticReconnectionEnabled, bool temporaryFoldersDeletedOnExit, bool temporaryFoldersPerSession,
			string clientDeviceRedirectionOptions, bool ClientPrinterRedirected, bool clientPrinterAsDefault,
			bool rdEasyPrintDriverEnabled, int maxRedirectedMonitors, string securityLayer, string encryptionLevel, bool authenticateUsingNLA, bool duoSecurity);
		void DeleteRDSCollectionSettings(int id);
		IDataReader GetRDSCollectionsByItemId(int ItemID);
		IDataReader GetRDSCollectionByName(string name);
		IDataReader GetRDSCollectionById(int id);
		DataSet GetAllRdsCollections();
		DataSet GetRDSCollectionsPaged(int ItemID, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		int AddRDSCollection(int ItemID, string name, string description, string displayName);
		int GetOrganizationRdsUsersCount(int ItemID);
		int GetOrganizationRdsCollectionsCount(int ItemID);
		int GetOrganizationRdsServersCount(int ItemID);
        /// <summary>
        /// This overload takes the whole RdsCollection. The next one takes the four columns
        /// separately, so a field added to RdsCollection only travels through this form.
        /// </summary>
        void UpdateRDSCollection(RdsCollection collection);
		void UpdateRDSCollection(int id, int ItemID, string name, string description, string displayName);
		void DeleteRDSServerSettings(int serverId);
		void DeleteRDSCollection(int id);

		int AddRDSServer(string name, string fqdName, string description, string netBiosName, int? serverId, int? azureServiceId);
		IDataReader GetRDSServersByItemId(int ItemID);
		IDataReader GetRDSServersByServerId(int ItemID, int serverId);
		/// <summary>
		/// ItemID and collectionId are int? and accept null. The two trailing flags default to
		/// false when left out.
		/// </summary>
		DataSet GetRDSServersPaged(int? ItemID, int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
			bool ignoreItemId = false, bool ignoreRdsCollectionId = false);
		DataSet GetRDSCollectionUsersPaged(int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		DataSet GetRDSLocalAdminsPaged(int? collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		IDataReader GetRDSServerById(int id);
		IDataReader GetRDSServersByCollectionId(int collectionId);
		void DeleteRDSServer(int id);

		void RDSCollectionUsersMarkForDeletion(int accountId, int rdsCollectionId);
		void RDSLocalAdminsMarkForDeletion(int accountId, int rdsCollectionId);
		void RemoveMarkedRDSCollectionUsers(int rdsCollectionId);
		void RemoveMarkedRDSLocalAdmins(int rdsCollectionId);
		void RDSCollectionUsersResetParams(int collectionId);
		void RDSCollectionUsersResetLocalAdmins(int collectionId, bool onSave);

		/// <summary>
		/// This overload takes an RdsServer object. The next one takes the columns directly, with
		/// ItemID, rdsCollectionId, serverId and azureServiceId as int? so that each can be passed
		/// as null.
		/// </summary>
		void UpdateRDSServer(RdsServer server);
		void UpdateRDSServer(int id, int? ItemID, string name, string fqdName, string description, int? rdsCollectionId, bool connectionEnabled, int? serverId, int? azureServiceId);

		/// <summary>
		/// operationType is nullable, so null is accepted as well as each ChocoOperationType value.
		/// </summary>
		DataSet GetRDSServerChocoApplicationsPaged(int serverId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
			ChocoOperationType? operationType);

		DataSet GetRDSCollectionChocoApplicationsPaged(int collectionId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows,
			ChocoOperationType? operationType);

		void AddChocoPackageToRDSServer(int serverId, ChocoPackage package);
		void RemoveChocoPackageFromRDSServer(int serverId, int packageId);
		void UpdateChocoPackageForRdsServer(int serverId, ChocoPackage package);
		bool CheckChocoPackageOnServer(int packageId, int serverId);

		void AddRDSServerToCollection(int serverId, int rdsCollectionId);
		void AddRDSServerToOrganization(int ItemID, int serverId);
		void RemoveRDSServerFromOrganization(int serverId);
		void RemoveRDSServerFromCollection(int serverId);

		IDataReader GetRDSCollectionUsersByRDSCollectionId(int id);
		void AddRDSUserToRDSCollection(int rdsCollectionId, int AccountID);
		void AddLocalAdminToRDSCollection(int rdsCollectionId, int AccountID);
		void UpdateRdsLocalAdmins(int rdsCollectionId, string accountIds);
		void RemoveRDSUserFromRDSCollection(int rdsCollectionId, int AccountID);
		bool CheckRDSUserExists(int AccountID);
		IDataReader GetRDPSettings();
		IDataReader GetRdsCollectionCustomSettingsByCollectionId(int collectionId);
		void RemoveRDSCollectionCustomSettings(int rdsCollectionId);
		void AddRDSCollectionCustomSetting(int rdsCollectionId, int rdpSettingId, string value);
		void UpdateRDPSetting(int id, string value, bool hideSetting);
		IDataReader GetRDSCollectionIdsByAccountId(int AccountID);

		#endregion

		#region Chocolatey
		IDataReader GetChocoSources();
        /// <summary>
        /// status is nullable, so callers may pass null in place of a ChocoPackageStatus.
        /// </summary>
        DataSet GetChocoSourcesPaged(int itemId, string filterColumn, string filterValue, string sortColumn,
            int startRow, int maximumRows, ChocoPackageStatus? status);
        IDataReader GetChocoSource(int id);
        int AddChocoSource(ChocoSource source);
		void UpdateChocoSource(ChocoSource source);
		void RemoveChocoSource(int id);

		IDataReader GetChocoPackage(int id);
		IDataReader GetChocoPackages(int sourceId);
		int AddChocoPackage(ChocoPackage package);
		void UpdateChocoPackage(ChocoPackage package);
		IDataReader GetAllPackages();
		#endregion

        #region WHS
        IDataReader GetDomainDnsRecords(int actorId, int domainId, DnsRecordType recordType);
        IDataReader GetDomainAllDnsRecords(int actorId, int domainId);
		void AddDomainDnsRecord(DnsRecordInfo domainDnsRecord);
		IDataReader GetScheduleTaskEmailTemplate(string taskId);
		void DeleteDomainDnsRecord(int id);
		void UpdateDomainCreationDate(int domainId, DateTime date);
		void UpdateDomainExpirationDate(int domainId, DateTime date);
		void UpdateDomainLastUpdateDate(int domainId, DateTime date);
		/// <summary>
		/// Each of the three dates is a DateTime?, so any of them can be passed as null
		/// independently of the others.
		/// </summary>
		void UpdateDomainDates(int domainId, DateTime? domainCreationDate, DateTime? domainExpirationDate, DateTime? domainLastUpdateDate);
		/// <summary>
		/// Like UpdateDomainDates, each date may be null independently, and registrarName is passed
		/// in the same call.
		/// </summary>
		void UpdateWhoisDomainInfo(int domainId, string domainName, DateTime? domainCreationDate, DateTime? domainExpirationDate, DateTime? domainLastUpdateDate, string registrarName, DateTime? whoisLastRefreshedDate);
		void UpdateDomainIsAutoRenew(int domainId, bool isAutoRenew);
		void UpdateDomainIsExpirationDisabled(int domainId, bool isExpirationDisabled);
		#endregion 
		#region Remote Desktop Service
		DataSet GetRDSMessagesByCollectionId(int rdsCollectionId);
		DataSet GetRDSMessages();
		int AddRDSMessage(int rdsCollectionId, string messageText, string Username);
		#endregion

		#region MicrosoftOnlineServices

		/// <summary>
		/// Although named as an update, this returns an IDataReader, so the caller must dispose it
		/// even when it reads nothing from it.
		/// </summary>
		IDataReader UpdateDomainMosSettings(int ItemID, int domainId,
			MosDomainTypes type,
			bool isVerified);

		void UpdateMosExchangeAccountSettings(int ItemID, int AccountID, bool isO365Account);
		void UpdateMosExchangeAccountPasswordSyncedStatus(int ItemID, int AccountID, bool isPasswordSynced);

		#region Office365
		void AddO365OfferReference(Office365OfferReference reference);
		void DeleteO365OfferReferences(string parentOfferId);
		DataSet GetO365OfferReferences(string parentOfferId);
        IDataReader GetAzureOffers();
        IDataReader GetAzureOffer(string offerId);
        void UpdateAzureOffer(AzureOffer offer, string offerIdBefore);
        IDataReader GetO365Offers();
		IDataReader GetO365Offer(string offerId);
		O365Offer GetO365OfferById(string offerId);
		O365Offer[] GetO365OfferAddons(string offerId);
		void AddToO365OfferPrerequisiteOffers(O365Offer offer);
		void AddO365Offer(O365Offer offer);
		void UpdateO365Offer(O365Offer offer);
		void DeleteO365Offer(string offerId);
		void AddO365OfferPrice(O365OfferPrice price);
		IDataReader GetO365OfferPrices(string offerId);
		void DeleteO365OfferPrices(string offerId);
		DataSet GetAllO365ResourceGroups();
		DataSet GetO365OfferResourceGroups(string offerId);
		void RemoveAllO365OfferResourceGroups(string offerId);
		void AddO365OfferResourceGroup(string offerId, int resourceGroupId);
		#endregion

		#region Office365 Licensing

		IDataReader GetO365UserLicenses(int AccountID);
		IDataReader GetO365UserLicenseById(int licenseId);
		IDataReader GetO365OrganizationLicenses(int itemId);
		void AddO365UserLicense(O365UserLicense license);
		void RemoveAllO365UserLicenses(int AccountID);
        void RemovO365UserLicensesForOrphanedUsers(int itemId);
        void RemoveOwnO365UserLicenses(int AccountID);
        void DeleteO365UserLicense(int licenseId);
		void UpdateO365UserLicense(int accountId, Guid skuId, bool isExternal);
		IDataReader GetO365UserRoles(int AccountID);
		void SetO365UserRoles(int AccountID, int ItemID, O365UserRoles roles);
		void DeleteO365UserRoles(int AccountID);
		void AddExchangeAccountsPasswordChangeRequest(int ItemID, int AccountID, string password);
		DataSet GetExchangeAccountsPasswordChangeRequests();
		void DeleteExchangeAccountsPasswordChangeRequest(int ItemID, int AccountID);
		#endregion

		#endregion
		#region Countries/States

		IDataReader GetAllCountries();
		IDataReader GetStatesByCountryId(int countryId);
		IDataReader GetStatesByCountryCode(string countryCode);

		#endregion
		#region Exchange mailbox rules
		int GetItemIdByAccountId(int AccountID);
		/// <summary>
		/// ItemID is int? and accepts null.
		/// </summary>
		List<ExchangeMailboxRule> GetExchangeMailboxRules(int? ItemID);
		int GetExchangeMailboxGlobalRulesCount();
		int GetExchangeMailboxOrgRulesCount(int? ItemID);
		ExchangeMailboxRule GetExchangeMailboxRule(int MailboxRuleID);
		/// <summary>
		/// act is optional and defaults to null, so every implementation has to accept a call that
		/// supplies no delegate.
		/// </summary>
		void AddExchangeMailboxRule(ExchangeMailboxRule mailboxRule, Action act = null);
		void UpdateExchangeMailboxRule(ExchangeMailboxRule mailboxRule, Action act = null);
		void DeleteExchangeMailboxRule(int MailboxRuleID, Action act = null);
		/// <summary>
		/// rules is an IEnumerable, so it may be lazy; an implementation that walks it more than
		/// once evaluates it again each time.
		/// </summary>
		void UpdateMailboxRuleKeysByIdentity(int AccountID, IEnumerable<ExchangeMailboxRuleInstance> rules);
		/// <summary>
		/// The return type is int?, so callers must handle a null result and must not cast it
		/// straight to int.
		/// </summary>
		int? GetExchangeMailboxRuleIdByIdentity(int AccountID, string identity);
		string GetExchangeMailboxIdentityByRuleId(int AccountID, int ruleId);
		/// <summary>
		/// Returns a dictionary keyed by int. A key cannot repeat in a Dictionary, so each key maps
		/// to exactly one string.
		/// </summary>
		Dictionary<int, string> GetExchangeMailboxAccountIdByRuleId(int ruleId);
		/// <summary>
		/// Unlike the Action parameters on the neighbouring methods, act here is a
		/// Func&lt;string&gt;, so it yields a string to the implementation. It defaults to null, so
		/// implementations must cope with its absence.
		/// </summary>
		void AssociateExchangeMailboxRule(int AccountID, int ruleId, Func<string> act = null);
		void DissociateExchangeMailboxRule(int AccountID, int ruleId, Action act = null);
		bool GetIsMailboxRuleAutomatic(int ItemID, int MailboxRuleID);
		void SetIsMailboxRuleAutomatic(int ItemID, int MailboxRuleID, bool value);
		#endregion

		string GetAccountNameByAccountId(
			int accountId);
		List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? ItemID);
		/// <summary>
		/// ItemID is int? and accepts null.
		/// </summary>
		int GetExchangeOnlineMailboxOrgRulesCount(int? ItemID);
		ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int MailboxRuleID);
		void AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule, Action act = null);
		void UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule, Action act = null);
		void DeleteExchangeOnlineMailboxRule(int MailboxRuleID, Action act = null);
		/// <summary>
		/// rules is an IEnumerable, as in UpdateMailboxRuleKeysByIdentity, and may be evaluated on
		/// each enumeration.
		/// </summary>
		void UpdateExchangeOnlineMailboxRuleKeysByIdentity(int AccountID, IEnumerable<ExchangeOnlineMailboxRuleInstance> rules);
		/// <summary>
		/// Returns int?, so callers must handle null before using the value as an id.
		/// </summary>
		int? GetExchangeOnlineMailboxRuleIdByIdentity(int AccountID, string identity);
		string GetExchangeOnlineMailboxIdentityByRuleId(int AccountID, int ruleId);
		Dictionary<int, string> GetExchangeOnlineMailboxAccountIdByRuleId(int ruleId);
		/// <summary>
		/// The Exchange Online counterpart takes identity as a plain string, where
		/// AssociateExchangeMailboxRule takes an optional Func&lt;string&gt;.
		/// </summary>
		void AssociateExchangeOnlineMailboxRule(int AccountID, int ruleId, string identity);
		void DissociateExchangeOnlineMailboxRule(int AccountID, int ruleId);
		bool GetIsExchangeOnlineMailboxRuleAutomatic(int ItemID, int MailboxRuleID);
		void SetIsExchangeOnlineMailboxRuleAutomatic(int ItemID, int MailboxRuleID, bool value);
		#region Password history
		/// <summary>
		/// passwordCount is passed on every add, so callers supply the count they want applied at
		/// the time of the call.
		/// </summary>
		void AddUserPasswordToHistory(
			int actorId,
			int userId,
			int passwordCount,
			string password,
			string salt);

		/// <summary>
		/// Takes the same passwordCount parameter as AddUserPasswordToHistory, so callers can pass
		/// the same value to both.
		/// </summary>
		List<PasswordHistoryInfo> GetUserPasswordsHistory(
			int actorId,
			int userId,
			int passwordCount);
		#endregion
		#region Antivirus
		int AddAntivirusScanToHistory(int SiteID, ClamScanResult result);
		/// <summary>
		/// InfectedFiles is an array, so a call may pass an empty array or null; how either is
		/// handled is left to the implementation.
		/// </summary>
		void AddInfectedFilesToHistory(int SiteId, int ScanId, ClamScanInfectedFile[] InfectedFiles);
		List<ClamScanInfectedFile> GetInfectedFilesFromHistory(int siteID, int ScanId);
		bool IsSiteInfected(int siteId);
		List<ClamScanResult> GetAntiVirusScanHistory(int siteId);
		void DeleteOldRec(int iScanHistoryLimit);
		#endregion

        #region Email Security Systems
        int AddEmailSecurityRoute(EmailSecurityRoute route);
        int DeleteEmailSecurityRoute(int id);
        int UpdateEmailSecurityRoute(EmailSecurityRoute route);
        IDataReader GetEmailSecurityRoute(int id);
        IDataReader GetEmailSecurityRoutes(int UserID, bool includeSystemLevel);
        IDataReader GetSenderBasedRoutingForDomain(int domainId);
        /// <summary>
        /// Returns an IDataReader despite being a setter; the caller must dispose it even if the
        /// result is ignored.
        /// </summary>
        IDataReader SetSenderBasedRoutingForDomain(int domainId, int routeId);
        #endregion

        #region Peerdesk
        int AddPeerInvitation(int userId, string inviteCode, DateTime createdCode, DateTime expiredCode);
        /// <summary>
        /// Takes the whole PeerInvitation model and returns int, while AddPeerInvitation takes its
        /// fields one by one.
        /// </summary>
        int UpdatePeerInvitation(PeerInvitation updatedPeerInvitation);
        /// <summary>
        /// Takes a userId, not an invitation id.
        /// </summary>
        int DeletePeerInvitation(int userId);
        IDataReader GetPeersInvitationsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		IDataReader GetPeerInvitationByUserId(int userId);

		#endregion

		#region DocumentationNote
		/// <summary>
		/// Creating a note returns an IDataReader rather than an id, so the caller reads any result
		/// from it and then disposes it.
		/// </summary>
		IDataReader AddNote(string note, bool isPrivate, int userId, string linkedTypesXmlIds, int linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy);
		void DeleteNote(int id);
		/// <summary>
		/// Takes createdDate alongside updatedDate, so callers must pass the stored creation date
		/// to avoid replacing it.
		/// </summary>
		void UpdateNote(int noteId, string note, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy);
		#endregion
		#region DocumentationPassword
		IDataReader GetPasswordsPaged(int actorId, int userId, string filterColumn, string filterValue, string sortColumn,
			int startRow, int maximumRows, TaggedItem[] tags, bool showDeleted);
		/// <summary>
		/// Like AddNote, this returns an open IDataReader that the caller must dispose.
		/// </summary>
		IDataReader AddPassword(string description, bool isPrivate, int userId, string linkedTypesXmlIds, int linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy, bool notifyOnAccess);
		void SetPasswordObjectNameAndVersion(int id, string objectName, string version);
		void SetPasswordVersion(int id, string version);
		void UndeletePassword(int id);
		/// <summary>
		/// physical is a required bool, so every call must choose between the two delete paths.
		/// UndeletePassword exists alongside it.
		/// </summary>
		void DeletePassword(int id, bool physical);
		IDataReader GetPasswordById(int actorId, int id);
		/// <summary>
		/// Takes a list of ids and one flag, so a single call sets the same value on every listed
		/// password.
		/// </summary>
		void SetPasswordsRequiresAuthorization(List<int> ids, bool required);
		string GetPasswordVersion(int id);
		PasswordHistory[] GetPasswordsHistory(int id);
		/// <summary>
		/// Takes createdDate like UpdateNote, and adds version.
		/// </summary>
		void UpdatePassword(int passwordId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, string version, bool notifyOnAccess, bool containsMfaSecretKey);
		#endregion
		#region DocumentationAccessItem
		/// <summary>
		/// The untyped counterpart of AddAccessItemIfNotExists. Access status and linked item type
		/// are ints, users are an XML string, and viewAvaialbleHours is int?.
		/// </summary>
		int AddAccessItem(int accessStatusInt, string accessUserIdsXml, int linkedItemTypeInt, int linkedItemId,
			DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, string ipAddress = null, DateTime? expirationDate = null);

		/// <summary>
		/// addToLog defaults to true, so a caller must pass false explicitly to get the other path.
		/// This form takes typed enums and model arrays, while AddAccessItem takes ints and an XML
		/// string of user ids.
		/// </summary>
		void AddAccessItemIfNotExists(AccessStatus accessStatus, AccessItemModel[] accessUsers,
			LinkedItemType linkedItemType, int linkedItemId, DateTime createdDate, string comment, int updatedBy, DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours, bool addToLog =true);
		AccessItemModel[] DeleteAccessItemByUserId(AccessItemModel[] accessUsers,
			LinkedItemType linkedItemType, int linkedItemId);

		void DeleteAccessItem(int id);
		IDataReader GetAccessItemById(int id);
		IDataReader GetAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt);

		void DeleteAccessItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemTypeInt);

		void UpdateAccessItem(int id, int linkedItemType, int linkedItemId,
			DateTime createdDate, int accessStatus, int accessUserId, string comment, int updatedBy,
			DateTime updatedDate, DateTime? settedAccessAvailable, int? viewAvaialbleHours);
		#endregion
		#region DocumentationTaggedItems
		bool AddTaggedItemIfNotExists(int userId, TagType tagType, int tagTypeId,
			LinkedItemType linkedItemType, int linkedItemId,
			DateTime createdDate, string tagTypeName);
		string DeleteTaggedItems(TagType tagType, int tagTypeId,
			LinkedItemType linkedItemType, int linkedItemId);

		void DeleteTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType);
		void AddTaggedItem(int userId, int tagType, int tagTypeId, int linkedItemType, int linkedItemId, DateTime createdDate, string tagTypeName);
		IDataReader GetTaggedItemsByLinkedItemIdAndLinkedItemType(int linkedItemId, int linkedItemType);
		/// <summary>
		/// galleryId is a long, unlike the int ids used elsewhere in this interface, so callers
		/// must not narrow it to int.
		/// </summary>
		IDataReader GetGalleryTaggedItems(int userId, long galleryId);
		#endregion
		#region DocumentationNotesLog
		void AddNoteLog(int userId, int noteId, DateTime createdDate, string comment);
		IDataReader GetNotesLogPaged(int noteId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		#endregion
		#region DocumentationPasswordsLog
		void AddPasswordLog(int userId, int passwordId, DateTime createdDate, string comment);
		IDataReader GetPasswordsLogPaged(int passwordId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		#endregion
		#region User logins
		string GetUserExternalLoginIdentity(ExternalLoginType type, int userId);
		bool AnyExternalLoginIdentity(int userId);
		void AssociateUserExternalLogin(ExternalLoginType type, int userId, string identity);
		void DissociateUserExternalLogin(ExternalLoginType type, int userId);
		/// <summary>
		/// Returns int?, so a caller that cannot handle null must check HasValue first.
		/// </summary>
		int? GetUserIdByByExternalIdentity(ExternalLoginType type, string identity);

		string GetExchangeAccountExternalLoginIdentity(ExternalLoginType type, int accountId);
		void AssociateExchangeAccountExternalLogin(ExternalLoginType type, int accountId, string identity);
		void DissociateExchangeAccountExternalLogin(ExternalLoginType type, int accountId);
		/// <summary>
		/// Returns int?, so callers must check for null before using the result.
		/// </summary>
		int? GetExchangeAccountIdByByExternalIdentity(ExternalLoginType type, string identity);
		#endregion
		#region
		void UpdateExchangeMailboxStatistics(int exchangeAccountId, ExchangeOnlineMailboxStorageUsageDetailed statistics);
		/// <summary>
		/// isO365Accounts is a bool? with a null default, so calls may pass true, false or nothing.
		/// Omitting it sends null, not false.
		/// </summary>
		List<ExchangeOnlineMailboxStorageUsageDetailedExtended> GetExchangeMailboxesStatistics(int itemId, bool? isO365Accounts = null);
		#endregion

		/// <summary>
		/// Returns int?, so callers must handle a null result.
		/// </summary>
		int? GetFirstServiceId(string name);

		#region ExchangeDynamicDistributionGroup

		List<AssociateExchangeDynamicDistributionGroup> GetExchangeDynamicDistributionGroup(
			int itemId);

		/// <summary>
		/// itemId is an int? that defaults to null, so calling with no argument sends null rather
		/// than 0.
		/// </summary>
		int GetExchangeDynamicDistributionGroupCount(
			int? itemId = null);

		int AddExchangeDynamicDistributionGroup(int itemId, Guid identityGuid);

		void RemoveExchangeDynamicDistributionGroup(Guid identityGuid);
		#endregion

		List<MailboxesSpaceReportItemModel> GetExchangeMailboxesSpaceReport(int organizationId);

		#region ExchangeTransportRules
		/// <summary>
		/// isO365 is a required bool, so every call must choose which set of rules to return.
		/// </summary>
		List<ExchangeTransportRuleDbModel> GetExchangeTransportRule(int itemId, bool isO365);
		int AddExchangeTransportRule(ExchangeTransportRuleDbModel rule);
		int UpdateExchangeTransportRule(ExchangeTransportRuleDbModel rule);
		/// <summary>
		/// Takes the rule's Guid rather than a database id and changes only the enabled flag. The
		/// full UpdateExchangeTransportRule takes the whole model.
		/// </summary>
		int UpdateExchangeTransportRuleEnabledFieldOnly(Guid identityGuid, bool enabled);
		void RemoveExchangeTransportRule(Guid identityGuid);

		#endregion

		#region DocumentationCertificates

		/// <summary>
		/// Like AddNote and AddPassword, this returns an open IDataReader that the caller must
		/// dispose.
		/// </summary>
		IDataReader AddCertificate(string description, bool isPrivate, int userId, string linkedTypesXmlIds, int linkedItemType, DateTime createdDate, DateTime updatedDate, int createdBy, int updatedBy);
		/// <summary>
		/// Unlike SetPasswordObjectNameAndVersion, this also takes a passwordName.
		/// </summary>
		void SetCertificateObjectNameAndVersion(int id, string objectName, string passwordName, string version);
		void SetCertificateVersion(int id, string version);
		void UndeleteCertificate(int id);
		/// <summary>
		/// physical is required, as in DeletePassword, and UndeleteCertificate exists alongside it.
		/// </summary>
		void DeleteDocCertificate(int id, bool physical);
		string GetCertificateVersion(int id);
		CertificateHistory[] GetCertificatesHistory(int id);
		/// <summary>
		/// Takes createdDate and version, like UpdatePassword.
		/// </summary>
		void UpdateCertificate(int certificateId, string description, bool isPrivate, int userId, DateTime createdDate, DateTime updatedDate, int updatedBy, string version);
		#endregion
		#region DocumentationCertificatesLog
		void AddCertificateLog(int userId, int certificateId, DateTime createdDate, string comment);
		IDataReader GetCertificatesLogPaged(int certificateId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
		#endregion

        #region Journaling
        List<DailyJournalEmailEnabledDBModel> GetExchangeAccountDailyJournalEmailEnabled(int itemId);
		int UpdateExchangeAccountDailyJournalEmailEnabled(int itemId, string primaryEmailAddress, bool enabled);

		#endregion

		List<int> GetClusterServicesBySiblingServiceId(int serviceId);

		/// <summary>
		/// Takes a list of ids and one flag, so a single call sets the same value on every listed
		/// certificate.
		/// </summary>
		void SetCertificatesRequiresAuthorization(List<int> ids, bool required);

		/// <summary>
		/// Takes a list of ids and one flag, so a single call sets the same value on every listed
		/// note.
		/// </summary>
		void SetNotesRequiresAuthorization(List<int> ids, bool required);

        #region Domain Access Tokens
        DomainAccessToken GetDomainAccessTokenByGuid(Guid accessTokenGuid);
		void AddDomainAccessToken(DomainAccessToken data);
		void DeleteDomainAccessToken(int id);
		void DeleteDomainAccessTokenExpiredByDomain(int domainId);
		#endregion


		#region Unallocated IP Comments

		List<UnallocatedIPAddressComment> GetUnallocatedIPAddressesComments(int itemId);
		UnallocatedIPAddressComment GetUnallocatedIPAddressesCommentById(int itemId, int id, string externalIP);
		void AddUnallocatedIPAddressComment(UnallocatedIPAddressComment data);
		void UpdateUnallocatedIPAddressComment(int id, string comments, DateTime? lastSeen);
		void UpdateUnallocatedIPAddressCommentLastSeen(int id, DateTime? lastSeen);
		#endregion

		// ConnectWise tickets opened for Defender security recommendations.
		int AddConnectWiseSecurityRecommendation(global::TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSecurityRecommendation recommendation);
		List<global::TalleRex.EnterpriseServer.Base.ConnectWise.ConnectWiseSecurityRecommendation> GetConnectWiseSecurityRecommendations(int itemId, List<string> windowsDefenderRecommendationIds);
	}
}
