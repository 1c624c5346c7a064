/*
 * Builds absolute request URIs for a set of server endpoints, each made of a controller segment
 * and an action segment resolved against one base address fixed at construction. The constructors
 * make sure the base ends in a slash. Every property or method then combines that stored base with
 * a relative path through the Uri(Uri, string) constructor, creating a new Uri on each access.
 * Properties produce paths with no arguments and no trailing slash. Methods pass each argument
 * through PrepareParam, append it as its own segment in parameter order, and close the path with a
 * slash.
 */
using System;

namespace TalleRex.CoreEsToServerProxy
{
    public partial class ApiEnviromentHelper
    {
        /// <summary>
        /// Every endpoint path is resolved against this base. It is assigned once in the
        /// constructor and always ends in a slash, because the constructor appends one when it is
        /// missing. Being readonly, it binds an instance to one server address, so pointing at
        /// another host means creating a new helper.
        /// </summary>
        private readonly Uri _baseUri;

        public ApiEnviromentHelper()
            : this("http://localhost/")
        {

        }

        /// <summary>
        /// Accepts an absolute URL, optionally with a path prefix. A null argument throws
        /// NullReferenceException at the EndsWith call. A string that cannot be parsed as an
        /// absolute URI makes the Uri constructor throw UriFormatException.
        /// </summary>
        public ApiEnviromentHelper(string baseUrl)
        {
            baseUrl = baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/";
            // Parsing happens once here, so a malformed base fails at construction rather than at
            // the first endpoint lookup.
            _baseUri = new Uri(baseUrl);
        }

        public Uri IsInstalled(string providerName)
        {
            // Like every relative path in this class, the literal does not start with a slash. A
            // leading slash would resolve from the host root and drop any path prefix held in the
            // base.
            return new Uri(_baseUri, "AutoDiscovery/IsInstalled/" + PrepareParam(providerName) + "/");
        }
        /// <summary>
        /// Argument-free endpoints are properties and carry no trailing slash, unlike the methods.
        /// Each get builds a new Uri, so callers comparing results should compare values rather
        /// than references.
        /// </summary>
        public Uri GetServerVersion { get { return new Uri(_baseUri, "AutoDiscovery/GetServerVersion"); } }
        public Uri GetServerInfo { get { return new Uri(_baseUri, "AutoDiscovery/GetServerInfo"); } }
        public Uri GetServerSID { get { return new Uri(_baseUri, "AutoDiscovery/GetServerSID"); } }
        public Uri GetServerGuid { get { return new Uri(_baseUri, "AutoDiscovery/GetServerGuid"); } }
        public Uri IsAzure { get { return new Uri(_baseUri, "AutoDiscovery/IsAzure"); } }
        /// <summary>
        /// The BlackBerry group, like the other controller groups below, differs from its
        /// neighbours only in the first path segment. The controller and action strings are plain
        /// literals, so a typo in one compiles and only shows up as a different URL.
        /// </summary>
        public Uri CreateBlackBerryUser { get { return new Uri(_baseUri, "BlackBerry/CreateBlackBerryUser"); } }
        public Uri DeleteBlackBerryUser { get { return new Uri(_baseUri, "BlackBerry/DeleteBlackBerryUser"); } }
        public Uri GetBlackBerryUserStats { get { return new Uri(_baseUri, "BlackBerry/GetBlackBerryUserStats"); } }
        public Uri SetActivationPasswordWithExpirationTime { get { return new Uri(_baseUri, "BlackBerry/SetActivationPasswordWithExpirationTime"); } }
        public Uri SetEmailActivationPassword { get { return new Uri(_baseUri, "BlackBerry/SetEmailActivationPassword"); } }
        public Uri DeleteDataFromBlackBerryDevice { get { return new Uri(_baseUri, "BlackBerry/DeleteDataFromBlackBerryDevice"); } }
        /// <summary>
        /// The CRM endpoints start here. Those that name an organization, user or business unit
        /// take those values as arguments and put them in the path; the rest are properties.
        /// </summary>
        public Uri CreateOrganization { get { return new Uri(_baseUri, "CRM/CreateOrganization"); } }
        public Uri GetSupportedCollationNames { get { return new Uri(_baseUri, "CRM/GetSupportedCollationNames"); } }
        public Uri GetCurrencyList { get { return new Uri(_baseUri, "CRM/GetCurrencyList"); } }
        public Uri GetInstalledLanguagePacks { get { return new Uri(_baseUri, "CRM/GetInstalledLanguagePacks"); } }
        /// <summary>
        /// The Guid goes through PrepareParam the same way strings do, giving
        /// CRM/DeleteOrganization/, the prepared id and a slash. The Exchange action of the same
        /// name is exposed as ExchangeServerDeleteOrganization, because this class cannot hold a
        /// property and a method both named DeleteOrganization.
        /// </summary>
        public Uri DeleteOrganization(Guid organizationId)
        {
            return new Uri(_baseUri, "CRM/DeleteOrganization/" + PrepareParam(organizationId) + "/");
        }
        public Uri CreateCRMUser { get { return new Uri(_baseUri, "CRM/CreateCRMUser"); } }
        /// <summary>
        /// Two segments in parameter order: organization id, then organization name. Because the
        /// types differ, the compiler catches swapped arguments here.
        /// </summary>
        public Uri GetOrganizationBusinessUnits(Guid organizationId, string orgName)
        {
            return new Uri(_baseUri, "CRM/GetOrganizationBusinessUnits/" + PrepareParam(organizationId) + "/" + PrepareParam(orgName) + "/");
        }
        public Uri GetAllCrmRoles(string orgName, Guid businessUnitId)
        {
            return new Uri(_baseUri, "CRM/GetAllCrmRoles/" + PrepareParam(orgName) + "/" + PrepareParam(businessUnitId) + "/");
        }
        /// <summary>
        /// Here the user id follows the organization name, whereas GetCrmUserById puts the id
        /// before the name. Segment order always mirrors parameter order, so callers must follow
        /// each signature rather than assume a common pattern.
        /// </summary>
        public Uri GetCrmUserRoles(string orgName, Guid userId)
        {
            return new Uri(_baseUri, "CRM/GetCrmUserRoles/" + PrepareParam(orgName) + "/" + PrepareParam(userId) + "/");
        }
        /// <summary>
        /// Takes no path arguments, unlike GetCrmUserRoles above, which needs both the organization
        /// name and the user id.
        /// </summary>
        public Uri SetUserRoles { get { return new Uri(_baseUri, "CRM/SetUserRoles"); } }
        /// <summary>
        /// Three segments in order: organization name, user id, then the int CALType, each passed
        /// through PrepareParam and joined with slashes.
        /// </summary>
        public Uri SetUserCALType(string orgName, Guid userId, int CALType)
        {
            return new Uri(_baseUri, "CRM/SetUserCALType/" + PrepareParam(orgName) + "/" + PrepareParam(userId) + "/" + PrepareParam(CALType) + "/");
        }
        /// <summary>
        /// Both arguments are strings, so passing the organization name and the domain name in the
        /// wrong order compiles and produces a different path.
        /// </summary>
        public Uri GetCrmUserByDomainName(string domainName, string orgName)
        {
            return new Uri(_baseUri, "CRM/GetCrmUserByDomainName/" + PrepareParam(domainName) + "/" + PrepareParam(orgName) + "/");
        }
        public Uri GetCrmUserById(Guid crmUserId, string orgName)
        {
            return new Uri(_baseUri, "CRM/GetCrmUserById/" + PrepareParam(crmUserId) + "/" + PrepareParam(orgName) + "/");
        }
        /// <summary>
        /// The bool comes first, ahead of the organization name and the user id. Its text in the
        /// path is whatever PrepareParam yields for a bool.
        /// </summary>
        public Uri ChangeUserState(bool disable, string orgName, Guid crmUserId)
        {
            return new Uri(_baseUri, "CRM/ChangeUserState/" + PrepareParam(disable) + "/" + PrepareParam(orgName) + "/" + PrepareParam(crmUserId) + "/");
        }
        public Uri GetDBSize(Guid organizationId)
        {
            return new Uri(_baseUri, "CRM/GetDBSize/" + PrepareParam(organizationId) + "/");
        }
        public Uri GetMaxDBSize(Guid organizationId)
        {
            return new Uri(_baseUri, "CRM/GetMaxDBSize/" + PrepareParam(organizationId) + "/");
        }
        /// <summary>
        /// The long maxSize is the last segment, after the organization id, giving
        /// CRM/SetMaxDBSize/, the prepared id, a slash, the prepared size and a slash.
        /// </summary>
        public Uri SetMaxDBSize(Guid organizationId, long maxSize)
        {
            return new Uri(_baseUri, "CRM/SetMaxDBSize/" + PrepareParam(organizationId) + "/" + PrepareParam(maxSize) + "/");
        }
        /// <summary>
        /// In the DatabaseServer group, the actions that carry a database or user name in the path
        /// are methods. All others, including GetUser and DeleteUser, are bare properties.
        /// </summary>
        public Uri CheckConnectivity { get { return new Uri(_baseUri, "DatabaseServer/CheckConnectivity"); } }
        public Uri ExecuteSqlNonQuery { get { return new Uri(_baseUri, "DatabaseServer/ExecuteSqlNonQuery"); } }
        public Uri ExecuteSqlQuery { get { return new Uri(_baseUri, "DatabaseServer/ExecuteSqlQuery"); } }
        public Uri ExecuteSqlNonQuerySafe { get { return new Uri(_baseUri, "DatabaseServer/ExecuteSqlNonQuerySafe"); } }
        public Uri DatabaseExists(string databaseName)
        {
            return new Uri(_baseUri, "DatabaseServer/DatabaseExists/" + PrepareParam(databaseName) + "/");
        }
        public Uri GetDatabases { get { return new Uri(_baseUri, "DatabaseServer/GetDatabases"); } }
        public Uri GetDatabase(string databaseName)
        {
            return new Uri(_baseUri, "DatabaseServer/GetDatabase/" + PrepareParam(databaseName) + "/");
        }
        public Uri CreateDatabase { get { return new Uri(_baseUri, "DatabaseServer/CreateDatabase"); } }
        public Uri UpdateDatabase { get { return new Uri(_baseUri, "DatabaseServer/UpdateDatabase"); } }
        public Uri DeleteDatabase(string databaseName)
        {
            return new Uri(_baseUri, "DatabaseServer/DeleteDatabase/" + PrepareParam(databaseName) + "/");
        }
        public Uri TruncateDatabase(string databaseName)
        {
            return new Uri(_baseUri, "DatabaseServer/TruncateDatabase/" + PrepareParam(databaseName) + "/");
        }
        /// <summary>
        /// The two temp-file chunk endpoints are properties, so no file name or offset appears in
        /// the path built here.
        /// </summary>
        public Uri GetTempFileBinaryChunk { get { return new Uri(_baseUri, "DatabaseServer/GetTempFileBinaryChunk"); } }
        public Uri AppendTempFileBinaryChunk { get { return new Uri(_baseUri, "DatabaseServer/AppendTempFileBinaryChunk"); } }
        /// <summary>
        /// Three segments: database name, backup name, then the zip flag. The two names are both
        /// strings, so swapping them compiles.
        /// </summary>
        public Uri BackupDatabase(string databaseName, string backupName, bool zipBackup)
        {
            return new Uri(_baseUri, "DatabaseServer/BackupDatabase/" + PrepareParam(databaseName) + "/" + PrepareParam(backupName) + "/" + PrepareParam(zipBackup) + "/");
        }
        public Uri RestoreDatabase { get { return new Uri(_baseUri, "DatabaseServer/RestoreDatabase"); } }
        public Uri UserExists(string userName)
        {
            return new Uri(_baseUri, "DatabaseServer/UserExists/" + PrepareParam(userName) + "/");
        }
        /// <summary>
        /// DatabaseServer/GetUsers owns the plain GetUsers name. The EmailSecurity action of the
        /// same name is therefore exposed as EmailSecurityGetUsers.
        /// </summary>
        public Uri GetUsers { get { return new Uri(_baseUri, "DatabaseServer/GetUsers"); } }
        public Uri GetUser { get { return new Uri(_baseUri, "DatabaseServer/GetUser"); } }
        public Uri CreateUser { get { return new Uri(_baseUri, "DatabaseServer/CreateUser"); } }
        public Uri UpdateUser { get { return new Uri(_baseUri, "DatabaseServer/UpdateUser"); } }
        public Uri DeleteUser { get { return new Uri(_baseUri, "DatabaseServer/DeleteUser"); } }
        public Uri ChangeUserPassword { get { return new Uri(_baseUri, "DatabaseServer/ChangeUserPassword"); } }
        /// <summary>
        /// In the DNSServer group, zone-specific lookups and deletes take the zone name as one path
        /// segment, while record additions and deletions are properties.
        /// </summary>
        public Uri ZoneExists(string zoneName)
        {
            return new Uri(_baseUri, "DNSServer/ZoneExists/" + PrepareParam(zoneName) + "/");
        }
        public Uri GetZones { get { return new Uri(_baseUri, "DNSServer/GetZones"); } }
        public Uri AddPrimaryZone { get { return new Uri(_baseUri, "DNSServer/AddPrimaryZone"); } }
        public Uri AddSecondaryZone { get { return new Uri(_baseUri, "DNSServer/AddSecondaryZone"); } }
        public Uri DeleteZone(string zoneName)
        {
            return new Uri(_baseUri, "DNSServer/DeleteZone/" + PrepareParam(zoneName) + "/");
        }
        public Uri UpdateSoaRecord { get { return new Uri(_baseUri, "DNSServer/UpdateSoaRecord"); } }
        public Uri GetDnsSOARecord(string zoneName)
        {
            return new Uri(_baseUri, "DNSServer/GetDnsSOARecord/" + PrepareParam(zoneName) + "/");
        }
        /// <summary>
        /// GetDnsSOARecord carries the zone name in the path, but this member and UpdateSoaRecord
        /// are bare properties.
        /// </summary>
        public Uri SetDnsSOARecord { get { return new Uri(_baseUri, "DNSServer/SetDnsSOARecord"); } }
        public Uri GetZoneRecords(string zoneName)
        {
            return new Uri(_baseUri, "DNSServer/GetZoneRecords/" + PrepareParam(zoneName) + "/");
        }
        public Uri AddZoneRecord { get { return new Uri(_baseUri, "DNSServer/AddZoneRecord"); } }
        public Uri DeleteZoneRecord { get { return new Uri(_baseUri, "DNSServer/DeleteZoneRecord"); } }
        public Uri AddZoneRecords { get { return new Uri(_baseUri, "DNSServer/AddZoneRecords"); } }
        public Uri DeleteZoneRecords { get { return new Uri(_baseUri, "DNSServer/DeleteZoneRecords"); } }
        /// <summary>
        /// The member name differs from the action in the path, which is TestSettings. When
        /// matching a request URL to this class, search by the path string rather than the member
        /// name. The same applies to DeleteDomainRegistrar, UpdateDomainRegistrar, ESSiteExists and
        /// the Exchange-suffixed members.
        /// </summary>
        public Uri TestSettingsDomainRegistrar { get { return new Uri(_baseUri, "DomainRegistrar/TestSettings"); } }
        /// <summary>
        /// Two segments: the domain, then the transfer flag. The bool is prepared like every other
        /// argument.
        /// </summary>
        public Uri CheckDomain(string domain, bool forTransfer)
        {
            return new Uri(_baseUri, "DomainRegistrar/CheckDomain/" + PrepareParam(domain) + "/" + PrepareParam(forTransfer) + "/");
        }
        public Uri ValidateContact { get { return new Uri(_baseUri, "DomainRegistrar/ValidateContact"); } }
        public Uri ValidatePurchase { get { return new Uri(_baseUri, "DomainRegistrar/ValidatePurchase"); } }
        public Uri UpdateAllContacts { get { return new Uri(_baseUri, "DomainRegistrar/UpdateAllContacts"); } }
        /// <summary>
        /// Maps to DomainRegistrar/DeleteDomain, because DeleteDomain is already the EmailSecurity
        /// property further down.
        /// </summary>
        public Uri DeleteDomainRegistrar { get { return new Uri(_baseUri, "DomainRegistrar/DeleteDomain"); } }
        public Uri UpdateDomainRegistrar { get { return new Uri(_baseUri, "DomainRegistrar/UpdateDomain"); } }
        public Uri GetRegistredDomain { get { return new Uri(_baseUri, "DomainRegistrar/GetRegistredDomain"); } }
        public Uri OrderDomainRenewal { get { return new Uri(_baseUri, "DomainRegistrar/OrderDomainRenewal"); } }
        public Uri OrderDomainTransfer { get { return new Uri(_baseUri, "DomainRegistrar/OrderDomainTransfer"); } }
        public Uri DeleteDomainPrivacy { get { return new Uri(_baseUri, "DomainRegistrar/DeleteDomainPrivacy"); } }
        public Uri OrderDomainPrivacy { get { return new Uri(_baseUri, "DomainRegistrar/OrderDomainPrivacy"); } }
        public Uri GetDnsRecords { get { return new Uri(_baseUri, "DomainRegistrar/GetDnsRecords"); } }
        public Uri UpdateDnsRecords { get { return new Uri(_baseUri, "DomainRegistrar/UpdateDnsRecords"); } }
        public Uri UpdateAllDnsRecords { get { return new Uri(_baseUri, "DomainRegistrar/UpdateAllDnsRecords"); } }
        public Uri UpdateDnsRecordsByType { get { return new Uri(_baseUri, "DomainRegistrar/UpdateDnsRecordsByType"); } }
        public Uri UpdateContacts { get { return new Uri(_baseUri, "DomainRegistrar/UpdateContacts"); } }
        /// <summary>
        /// The shopper id is the only path segment. GetRegistredDomain, with no argument, is a
        /// separate property.
        /// </summary>
        public Uri GetRegistredDomains(string shopperId)
        {
            return new Uri(_baseUri, "DomainRegistrar/GetRegistredDomains/" + PrepareParam(shopperId) + "/");
        }
        public Uri GetAvailablePeriods { get { return new Uri(_baseUri, "DomainRegistrar/GetAvailablePeriods"); } }
        public Uri GetAvailableTopLevelDomains { get { return new Uri(_baseUri, "DomainRegistrar/GetAvailableTopLevelDomains"); } }
        public Uri GetAgreements { get { return new Uri(_baseUri, "DomainRegistrar/GetAgreements"); } }
        public Uri CreateShopper { get { return new Uri(_baseUri, "DomainRegistrar/CreateShopper"); } }
        public Uri UpdateShopper { get { return new Uri(_baseUri, "DomainRegistrar/UpdateShopper"); } }
        public Uri RegisterDomain { get { return new Uri(_baseUri, "DomainRegistrar/RegisterDomain"); } }
        public Uri GetDefaultNameServers { get { return new Uri(_baseUri, "DomainRegistrar/GetDefaultNameServers"); } }
        public Uri Suggest { get { return new Uri(_baseUri, "DomainRegistrar/Suggest"); } }
        /// <summary>
        /// In the Ecommerce group, profile and transaction lookups by id are methods with the id as
        /// a segment, while creates and updates are properties.
        /// </summary>
        public Uri VerifySettings { get { return new Uri(_baseUri, "Ecommerce/VerifySettings"); } }
        public Uri CreateCustomerProfile { get { return new Uri(_baseUri, "Ecommerce/CreateCustomerProfile"); } }
        public Uri UpdateCustomerProfile { get { return new Uri(_baseUri, "Ecommerce/UpdateCustomerProfile"); } }
        public Uri DeleteCustomerProfile(string id)
        {
            return new Uri(_baseUri, "Ecommerce/DeleteCustomerProfile/" + PrepareParam(id) + "/");
        }
        public Uri GetCustomerProfiles { get { return new Uri(_baseUri, "Ecommerce/GetCustomerProfiles"); } }
        public Uri GetCustomerProfile(string id)
        {
            return new Uri(_baseUri, "Ecommerce/GetCustomerProfile/" + PrepareParam(id) + "/");
        }
        /// <summary>
        /// The customer profile id comes before the payment profile id. Both are strings, so the
        /// compiler cannot catch a swap.
        /// </summary>
        public Uri DeleteCustomerPaymentProfile(string customerProfileId, string customerPaymentProfileId)
        {
            return new Uri(_baseUri, "Ecommerce/DeleteCustomerPaymentProfile/" + PrepareParam(customerProfileId) + "/" + PrepareParam(customerPaymentProfileId) + "/");
        }
        public Uri UpdateCustomerPaymentProfile { get { return new Uri(_baseUri, "Ecommerce/UpdateCustomerPaymentProfile"); } }
        public Uri CreateCustomerPaymentProfile { get { return new Uri(_baseUri, "Ecommerce/CreateCustomerPaymentProfile"); } }
        public Uri CreateTransaction { get { return new Uri(_baseUri, "Ecommerce/CreateTransaction"); } }
        public Uri GetTransactionDetails(string id)
        {
            return new Uri(_baseUri, "Ecommerce/GetTransactionDetails/" + PrepareParam(id) + "/");
        }
        public Uri VerifyTaxJarSettings { get { return new Uri(_baseUri, "Ecommerce/VerifyTaxJarSettings"); } }
        public Uri VerifyTaxJarAddress { get { return new Uri(_baseUri, "Ecommerce/VerifyTaxJarAddress"); } }
        public Uri GetTaxForOrder { get { return new Uri(_baseUri, "Ecommerce/GetTaxForOrder"); } }
        public Uri GetTaxJarCategories { get { return new Uri(_baseUri, "Ecommerce/GetTaxJarCategories"); } }
        public Uri CreateTaxJarOrderTransaction { get { return new Uri(_baseUri, "Ecommerce/CreateTaxJarOrderTransaction"); } }
        /// <summary>
        /// The EmailSecurity group begins here. Several of its actions share names with other
        /// controllers and are renamed in their member names, as EmailSecurityGetUsers and
        /// EmailSecurityGetUser show.
        /// </summary>
        public Uri DisableRecipientProtectionReport { get { return new Uri(_baseUri, "EmailSecurity/DisableRecipientProtectionReport"); } }
        public Uri GetRecipientProtectionReport { get { return new Uri(_baseUri, "EmailSecurity/GetRecipientProtectionReport"); } }
        public Uri AddDomain { get { return new Uri(_baseUri, "EmailSecurity/AddDomain"); } }
        public Uri DeleteDomain { get { return new Uri(_baseUri, "EmailSecurity/DeleteDomain"); } }
        public Uri AddEmail { get { return new Uri(_baseUri, "EmailSecurity/AddEmail"); } }
        public Uri DeleteEmail { get { return new Uri(_baseUri, "EmailSecurity/DeleteEmail"); } }
        public Uri EnableDailyRecipientProtectionReportWithServiceSettings { get { return new Uri(_baseUri, "EmailSecurity/EnableDailyRecipientProtectionReportWithServiceSettings"); } }
        public Uri SetEmailUserPassword { get { return new Uri(_baseUri, "EmailSecurity/SetEmailUserPassword"); } }
        public Uri SetDomainUserPassword { get { return new Uri(_baseUri, "EmailSecurity/SetDomainUserPassword"); } }
        public Uri SetDomainDestinations { get { return new Uri(_baseUri, "EmailSecurity/SetDomainDestinations"); } }
        /// <summary>
        /// The action in the path is GetUsers. The member name is prefixed because GetUsers already
        /// belongs to the DatabaseServer property.
        /// </summary>
        public Uri EmailSecurityGetUsers { get { return new Uri(_baseUri, "EmailSecurity/GetUsers"); } }
        public Uri GetAuthticket(string name)
        {
            return new Uri(_baseUri, "EmailSecurity/GetAuthticket/" + PrepareParam(name) + "/");
        }
        public Uri GetDomainDestinations(string name)
        {
            return new Uri(_baseUri, "EmailSecurity/GetDomainDestinations/" + PrepareParam(name) + "/");
        }
        /// <summary>
        /// Prefixed because this class already has a GetUser property for DatabaseServer/GetUser,
        /// and a method cannot share that name. The segments are id, then username.
        /// </summary>
        public Uri EmailSecurityGetUser(string id, string username)
        {
            return new Uri(_baseUri, "EmailSecurity/GetUser/" + PrepareParam(id) + "/" + PrepareParam(username) + "/");
        }
        public Uri SetDomainUser { get { return new Uri(_baseUri, "EmailSecurity/SetDomainUser"); } }
        public Uri SetDomainAdminContact { get { return new Uri(_baseUri, "EmailSecurity/SetDomainAdminContact"); } }
        public Uri GetDomainAdminContact { get { return new Uri(_baseUri, "EmailSecurity/GetDomainAdminContact"); } }
        public Uri SetDomainContact { get { return new Uri(_baseUri, "EmailSecurity/SetDomainContact"); } }
        /// <summary>
        /// In the EnterpriseStorage group, only SiteExists carries a path argument, and its member
        /// is named ESSiteExists.
        /// </summary>
        public Uri SetFolderWebDavRules { get { return new Uri(_baseUri, "EnterpriseStorage/SetFolderWebDavRules"); } }
        public Uri GetFolderWebDavRules { get { return new Uri(_baseUri, "EnterpriseStorage/GetFolderWebDavRules"); } }
        public Uri CheckFileServicesInstallation { get { return new Uri(_baseUri, "EnterpriseStorage/CheckFileServicesInstallation"); } }
        public Uri MoveFolder { get { return new Uri(_baseUri, "EnterpriseStorage/MoveFolder"); } }
        /// <summary>
        /// The action in the path is SiteExists, and the site id is its single segment.
        /// </summary>
        public Uri ESSiteExists(string siteId)
        {
            return new Uri(_baseUri, "EnterpriseStorage/SiteExists/" + PrepareParam(siteId) + "/");
        }
        public Uri VirtualDirectoryExists { get { return new Uri(_baseUri, "EnterpriseStorage/VirtualDirectoryExists"); } }
        public Uri DeleteVirtualDirectoryEnterpriseStorage { get { return new Uri(_baseUri, "EnterpriseStorage/DeleteVirtualDirectory"); } }
        /// <summary>
        /// The ExchangeServer group runs to the end of the class. Most actions are properties; the
        /// methods are those that put a mailbox or account name, an address-book id or a
        /// distinguished name into the path.
        /// </summary>
        public Uri GetDynamicDistributionGroups { get { return new Uri(_baseUri, "ExchangeServer/GetDynamicDistributionGroups"); } }
        public Uri RemoveDynamicDistributionGroup { get { return new Uri(_baseUri, "ExchangeServer/RemoveDynamicDistributionGroup"); } }
        public Uri GetExchangeMailboxUsageAndLimitOnly(string mailboxName)
        {
            return new Uri(_baseUri, "ExchangeServer/GetExchangeMailboxUsageAndLimitOnly/" + PrepareParam(mailboxName) + "/");
        }
        /// <summary>
        /// Members with an Exchange suffix, such as this one, map to actions without it: here,
        /// ExchangeServer/GetTransportRules.
        /// </summary>
        public Uri GetTransportRulesExchange { get { return new Uri(_baseUri, "ExchangeServer/GetTransportRules"); } }
        public Uri GetDynamicDistributionGroupMessageApproval { get { return new Uri(_baseUri, "ExchangeServer/GetDynamicDistributionGroupMessageApproval"); } }
        public Uri GetDynamicDistributionGroupEmailOptions { get { return new Uri(_baseUri, "ExchangeServer/GetDynamicDistributionGroupEmailOptions"); } }
        public Uri CheckRecipientExist { get { return new Uri(_baseUri, "ExchangeServer/CheckRecipientExist"); } }
        public Uri GetDynamicDistributionGroupMailTip { get { return new Uri(_baseUri, "ExchangeServer/GetDynamicDistributionGroupMailTip"); } }
        public Uri GetDynamicDistributionGroupDeliveryManagement { get { return new Uri(_baseUri, "ExchangeServer/GetDynamicDistributionGroupDeliveryManagement"); } }
        public Uri GetDynamicDistributionGroupDelegation { get { return new Uri(_baseUri, "ExchangeServer/GetDynamicDistributionGroupDelegation"); } }
        public Uri DisableMailboxRule { get { return new Uri(_baseUri, "ExchangeServer/DisableMailboxRule"); } }
        public Uri EnableMailboxRule { get { return new Uri(_baseUri, "ExchangeServer/EnableMailboxRule"); } }
        public Uri RemoveTransportRuleExchange { get { return new Uri(_baseUri, "ExchangeServer/RemoveTransportRule"); } }
        public Uri EnableTransportRuleExchange { get { return new Uri(_baseUri, "ExchangeServer/EnableTransportRule"); } }
        public Uri DisableTransportRuleExchange { get { return new Uri(_baseUri, "ExchangeServer/DisableTransportRule"); } }
        public Uri UpdateTransportRulePriority { get { return new Uri(_baseUri, "ExchangeServer/UpdateTransportRulePriority"); } }
        public Uri GetDataClassification { get { return new Uri(_baseUri, "ExchangeServer/GetDataClassification"); } }
        public Uri GetOMEConfiguration { get { return new Uri(_baseUri, "ExchangeServer/GetOMEConfiguration"); } }
        public Uri GetRMSTemplate { get { return new Uri(_baseUri, "ExchangeServer/GetRMSTemplate"); } }
        public Uri GetOutboundConnectorExchange { get { return new Uri(_baseUri, "ExchangeServer/GetOutboundConnector"); } }
        public Uri CreateTransportRuleExchange { get { return new Uri(_baseUri, "ExchangeServer/CreateTransportRule"); } }
        public Uri UpdateTransportRuleExchange { get { return new Uri(_baseUri, "ExchangeServer/UpdateTransportRule"); } }
        public Uri UpdateDynamicDistributionGroupDelegation { get { return new Uri(_baseUri, "ExchangeServer/UpdateDynamicDistributionGroupDelegation"); } }
        public Uri UpdateDynamicDistributionGroup { get { return new Uri(_baseUri, "ExchangeServer/UpdateDynamicDistributionGroup"); } }
        public Uri UpdateDynamicDistributionGroupMailTip { get { return new Uri(_baseUri, "ExchangeServer/UpdateDynamicDistributionGroupMailTip"); } }
        public Uri UpdateDynamicDistributionGroupMessageApproval { get { return new Uri(_baseUri, "ExchangeServer/UpdateDynamicDistributionGroupMessageApproval"); } }
        public Uri UpdateDynamicDistributionGroupEmailOptions { get { return new Uri(_baseUri, "ExchangeServer/UpdateDynamicDistributionGroupEmailOptions"); } }
        public Uri UpdateDynamicDistributionGroupDeliveryManagement { get { return new Uri(_baseUri, "ExchangeServer/UpdateDynamicDistributionGroupDeliveryManagement"); } }
        public Uri CreateDynamicDistributionGroup { get { return new Uri(_baseUri, "ExchangeServer/CreateDynamicDistributionGroup"); } }
        public Uri CheckAccountCredentials { get { return new Uri(_baseUri, "ExchangeServer/CheckAccountCredentials"); } }
        public Uri ExtendToExchangeOrganization { get { return new Uri(_baseUri, "ExchangeServer/ExtendToExchangeOrganization"); } }
        public Uri CreateMailEnableUser { get { return new Uri(_baseUri, "ExchangeServer/CreateMailEnableUser"); } }
        public Uri CreateOrganizationOfflineAddressBook { get { return new Uri(_baseUri, "ExchangeServer/CreateOrganizationOfflineAddressBook"); } }
        /// <summary>
        /// The id is the only path segment, giving
        /// ExchangeServer/UpdateOrganizationOfflineAddressBook/, the prepared id and a slash.
        /// </summary>
        public Uri UpdateOrganizationOfflineAddressBook(string id)
        {
            return new Uri(_baseUri, "ExchangeServer/UpdateOrganizationOfflineAddressBook/" + PrepareParam(id) + "/");
        }
        public Uri GetOABVirtualDirectory { get { return new Uri(_baseUri, "ExchangeServer/GetOABVirtualDirectory"); } }
        public Uri CreateOrganizationAddressBookPolicy { get { return new Uri(_baseUri, "ExchangeServer/CreateOrganizationAddressBookPolicy"); } }
        /// <summary>
        /// Prefixed because DeleteOrganization is already the CRM method taking a Guid, and a
        /// property cannot share that name.
        /// </summary>
        public Uri ExchangeServerDeleteOrganization { get { return new Uri(_baseUri, "ExchangeServer/DeleteOrganization"); } }
        public Uri SetOrganizationStorageLimits { get { return new Uri(_baseUri, "ExchangeServer/SetOrganizationStorageLimits"); } }
        /// <summary>
        /// The whole distinguished name becomes a single path segment after PrepareParam.
        /// </summary>
        public Uri GetMailboxesStatistics(string organizationDistinguishedName)
        {
            return new Uri(_baseUri, "ExchangeServer/GetMailboxesStatistics/" + PrepareParam(organizationDistinguishedName) + "/");
        }
        public Uri AddAcceptedDomain { get { return new Uri(_baseUri, "ExchangeServer/AddAcceptedDomain"); } }
        public Uri ChangeAcceptedDomainType { get { return new Uri(_baseUri, "ExchangeServer/ChangeAcceptedDomainType"); } }
        public Uri GetAuthoritativeDomains { get { return new Uri(_baseUri, "ExchangeServer/GetAuthoritativeDomains"); } }
        public Uri DeleteAuthoritativeDomain { get { return new Uri(_baseUri, "ExchangeServer/DeleteAuthoritativeDomain"); } }
        /// <summary>
        /// DeleteMailbox and DisableMailbox share the shape ExchangeServer/, action, slash,
        /// prepared account name, slash. They differ only in the action segment, so mixing them up
        /// still compiles.
        /// </summary>
        public Uri DeleteMailbox(string accountName)
        {
            return new Uri(_baseUri, "ExchangeServer/DeleteMailbox/" + PrepareParam(accountName) + "/");
        }
        public Uri DisableMailbox(string accountName)
        {
            return new Uri(_baseUri, "ExchangeServer/DisableMailbox/" + PrepareParam(accountName) + "/");
        }
        public Uri GetMailboxGeneralSettings(string accountName)
        {
            return new Uri(_baseUri, "ExchangeServer/GetMailboxGeneralSettings/" + PrepareParam(accountName) + "/");
        }
        /// <summary>
        /// This plural form takes no path argument, while GetMailboxGeneralSettings above takes one
        /// account name.
        /// </summary>
        public Uri GetMailboxesGeneralSettings { get { return new Uri(_baseUri, "ExchangeServer/GetMailboxesGeneralSettings"); } }
        /// <summary>
        /// Three segments in order: account name, hide-from-address-book flag, then disabled flag.
        /// With two bools side by side, swapped flags compile and yield a different URL, as (name,
        /// true, false) does against (name, false, true).
        /// </summary>
        public Uri SetMailboxGeneralSettings(string accountName, bool hideFromAddressBook, bool disabled)
        {
            return new Uri(_baseUri, "ExchangeServer/SetMailboxGeneralSettings/" + PrepareParam(accountName) + "/" + PrepareParam(hideFromAddressBook) + "/" + PrepareParam(disabled) + "/");
        }
        public Uri GetMailboxMailFlowSettings(string accountName)
        {
            return new Uri(_baseUri, "ExchangeServer/GetMailboxMailFlowSettings/" + PrepareParam(accountName) + "/");
        }
        /// <summary>
        /// Mail-flow settings are read through a method that carries the account name but written
        /// through this argument-free property.
        /// </summary>
        public Uri SetMailboxMailFlowSettings { get { return new Uri(_baseUri, "ExchangeServer/SetMailboxMailFlowSettings"); } }
        /// <summary>
        /// Builds ExchangeServer/GetMailboxAdvancedSettings/, the prepared account name and a
        /// slash, the same way as the other single-argument mailbox lookups.
        /// </summary>
        public Uri GetMailboxAdvancedSettings(string accountName)
        {
            return new Uri(_baseUri, "ExchangeServer/GetMailboxAdvancedSettings/" + PrepareParam(accountName) + "/");
        }

    }
}
