// The portal's files name the enterprise server's account types (UserInfo, UserSettings, ...) through
// "using TalleRex.EnterpriseServer;"; TalleRex.EnterpriseServer.Base holds them in TalleRex.EnterpriseServer.Base.Users.
global using TalleRex.EnterpriseServer.Base.Users;
// The modules name the enterprise server's and the providers' models through the namespaces of the old SOAP proxies
// ("TalleRex.EnterpriseServer", "TalleRex.Providers.X"), where no type of that name stands; TalleRex.EnterpriseServer.Base and TalleRex.Providers.Base hold them
// under ".Base.". One alias a type, so that no name the files already import becomes ambiguous.
global using LicenseFile = TalleRex.EnterpriseServer.Base.Licensing.LicenseFile;
global using PackageContext = TalleRex.EnterpriseServer.Base.Packages.PackageContext;
global using PackageInfo = TalleRex.EnterpriseServer.Base.Packages.PackageInfo;
global using PackageSettings = TalleRex.EnterpriseServer.Base.Packages.PackageSettings;
global using HostingPlanQuotaInfo = TalleRex.EnterpriseServer.Base.Packages.HostingPlanQuotaInfo;
global using HostingPlanInfo = TalleRex.EnterpriseServer.Base.Packages.HostingPlanInfo;
global using QuotaValueInfo = TalleRex.EnterpriseServer.Base.Packages.QuotaValueInfo;
global using ChocoSource = TalleRex.EnterpriseServer.Base.RDS.Chocolatey.ChocoSource;
global using ScheduleTaskParameterInfo = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleTaskParameterInfo;
global using ScheduleInfo = TalleRex.EnterpriseServer.Base.Scheduling.ScheduleInfo;
global using IPAddressInfo = TalleRex.EnterpriseServer.Base.Servers.IPAddressInfo;
global using ServiceInfo = TalleRex.EnterpriseServer.Base.Servers.ServiceInfo;
global using IPAddressesPaged = TalleRex.EnterpriseServer.Base.Servers.IPAddressesPaged;
global using BackgroundTask = TalleRex.EnterpriseServer.Base.Tasks.BackgroundTask;
global using PeerRole = TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRole;
global using PeerRoleModule = TalleRex.EnterpriseServer.Base.Users.PeerRoles.PeerRoleModule;
global using PackageIPAddress = TalleRex.EnterpriseServer.Base.Virtualization.PackageIPAddress;
global using PrivateIPAddress = TalleRex.EnterpriseServer.Base.Virtualization.PrivateIPAddress;
global using VmTemplate = TalleRex.EnterpriseServer.Base.Virtualization.VmTemplate;
global using DeviceInfo = TalleRex.EnterpriseServer.Base.WindowsAgent.DeviceInfo;
global using DnsRecordType = TalleRex.Providers.Base.DNS.DnsRecordType;
global using ExchangeOnlineAccount = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccount;
global using ExchangeOnlineAccountSelectorGroupType = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAccountSelectorGroupType;
global using ExchangeOnlineRecipientType = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineRecipientType;
global using ExchangeOnlineDistributionGroupTableItem = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDistributionGroupTableItem;
global using ExchangeOnlineMailboxTableItem = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxTableItem;
global using ExchangeOnlineEmailAddress = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineEmailAddress;
global using ExchangeOnlineTransportRulePropertyParameter = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportRulePropertyParameter;
global using ExchangeOnlinePublicFolder = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlinePublicFolder;
global using ExchangeOnlineTransportSensitiveInfoParameter = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineTransportSensitiveInfoParameter;
global using ExchangeOnlineUmMailboxPolicy = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineUmMailboxPolicy;
global using ExchangeOnlineMailboxGeneral = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxGeneral;
global using ExchangeOnlineMailboxContactInformation = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxContactInformation;
global using ExchangeOnlineMailboxMailTips = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxMailTips;
global using ExchangeOnlineMailboxOrganization = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxOrganization;
global using ExchangeOnlineMailboxUsage = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxUsage;
global using ExchangeOnlineDistributionGroupsPaged = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineDistributionGroupsPaged;
global using ExchangeOnlineMailboxMemberOf = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOf;
global using ExchangeOnlineMailboxDelegation = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxDelegation;
global using ExchangeOnlineMailBoxCustomAttributes = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailBoxCustomAttributes;
global using ExchangeOnlineMailboxOrganizationUpdate = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxOrganizationUpdate;
global using ExchangeOnlineMailboxDelegationUpdate = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxDelegationUpdate;
global using ExchangeOnlineMailboxMemberOfUpdate = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxMemberOfUpdate;
global using ExchangeOnlineMailoboxFeatures = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailoboxFeatures;
global using ExchangeOnlineMailboxesPaged = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxesPaged;
global using ExchangeOnlineMailboxStorageUsageDetailedExtended = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxStorageUsageDetailedExtended;
global using ExchangeOnlineMailbox = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailbox;
global using ExchangeOnlineContactsPaged = TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsPaged;
global using ExchangeOnlineDistributionGroupGeneralSettings = TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings;
global using ExchangeOnlineCreateDistributionGroup = TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups.ExchangeOnlineCreateDistributionGroup;
global using ExchangeOnlineJournalingRule = TalleRex.Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRule;
global using ExchangeOnlineJournalingRulesPaged = TalleRex.Providers.Base.ExchangeOnlineServices.Journaling.ExchangeOnlineJournalingRulesPaged;
global using ExchangeOnlineRetentionPolicy = TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicy;
global using ExchangeOnlineRetentionPolicyTag = TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPolicyTag;
global using ExchangeOnlineRetentionPoliciesPaged = TalleRex.Providers.Base.ExchangeOnlineServices.Retentions.ExchangeOnlineRetentionPoliciesPaged;
global using Organization = TalleRex.Providers.Base.HostedSolution.Organization;
global using ExchangeDisclaimer = TalleRex.Providers.Base.HostedSolution.ExchangeDisclaimer;
global using StorageSpaceLevel = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpaceLevel;
global using StorageSpace = TalleRex.Providers.Base.HostedSolution.CynedexStorageSpaces.StorageSpace;
global using DirectoryEntryForImport = TalleRex.Providers.Base.HostedSolution.Import.DirectoryEntryForImport;
global using RgsAgentGroup = TalleRex.Providers.Base.HostedSolution.Skype.RgsAgentGroup;
global using RgsQueue = TalleRex.Providers.Base.HostedSolution.Skype.RgsQueue;
global using RgsWorkflow = TalleRex.Providers.Base.HostedSolution.Skype.RgsWorkflow;
global using RgsTimeRange = TalleRex.Providers.Base.HostedSolution.Skype.RgsTimeRange;
global using SystemFile = TalleRex.Providers.Base.OS.SystemFile;
global using RdsServer = TalleRex.Providers.Base.RemoteDesktopServices.RdsServer;
global using RdsCollection = TalleRex.Providers.Base.RemoteDesktopServices.RdsCollection;
global using RdsUserSession = TalleRex.Providers.Base.RemoteDesktopServices.RdsUserSession;
global using MappedDrive = TalleRex.Providers.HostedSolution.MappedDrive;
global using OrganizationDomainName = TalleRex.Providers.Base.HostedSolution.OrganizationDomainName;
global using OrganizationGeneralSettings = TalleRex.Providers.Base.HostedSolution.OrganizationGeneralSettings;
global using EmailSignature = TalleRex.Providers.Base.HostedSolution.EmailSignature;
global using EmailSignatureSettings = TalleRex.Providers.Base.HostedSolution.EmailSignatureSettings;
// TalleRex.Providers.Base also holds server-side subclasses of these under the TalleRex.Providers.* names (Common/LayerJoins.cs, ADModels.cs);
// the proxies hand back the Base classes.
global using ExchangeOnlineCredentials = TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineCredentials;
global using OrganizationO365Settings = TalleRex.Providers.Base.HostedSolution.OrganizationO365Settings;
global using ExchangeAccount = TalleRex.Providers.Base.HostedSolution.ExchangeAccount;
global using ExchangeAccountType = TalleRex.Providers.Base.HostedSolution.ExchangeAccountType;
global using OrganizationUser = TalleRex.Providers.Base.HostedSolution.OrganizationUser;
global using OrganizationSecurityGroup = TalleRex.Providers.Base.HostedSolution.OrganizationSecurityGroup;
global using ExchangeOnlineContact = TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContact;
global using ExchangeOnlineContactMailFlow = TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactMailFlow;
global using ExchangeOnlineContactsTableItem = TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineContactsTableItem;
global using ExchangeOnlineCreateContact = TalleRex.Providers.Base.ExchangeOnlineServices.Contacts.ExchangeOnlineCreateContact;
global using WebSite = TalleRex.Providers.Base.Web.WebSite;
global using SSLCertificate = TalleRex.Providers.Base.Web.SSLCertificate;
global using DevicesPaged = TalleRex.EnterpriseServer.Base.WindowsAgent.DevicesPaged;
// The sign-in screens' captcha settings: the RechaptchaSettings their AttemptsCounter counts with.
global using RecaptchaSettings = TalleRex.EnterpriseServer.RechaptchaSettings;
global using State = TalleRex.EnterpriseServer.Base.RegionalData.State;
global using Country = TalleRex.EnterpriseServer.Base.RegionalData.Country;
// Names two imported namespaces both hold: the account's own types (UserInfo.Role is Base.Users' UserRole) and the
// tabs controls' Tab (Code.Helpers.Tab, the quota-filtered tab list, is read only inside Code.Helpers).
global using UserRole = TalleRex.EnterpriseServer.Base.Users.UserRole;
global using ExternalLoginType = TalleRex.EnterpriseServer.Base.Users.ExternalLoginType;
global using Tab = TalleRex.Portal.Code.UserControls.Tab;
// The string and collection extensions (IsNullOrEmpty(), ...) the modules call through "using TalleRex.Extensions;".
global using TalleRex.Base.Extensions;
// The proxy classes some helpers name as parameter types (the old proxies' namespace was TalleRex.EnterpriseServer).
global using esWindowsAgent = TalleRex.EnterpriseServer.Client.esWindowsAgent;
global using esOrganizations = TalleRex.EnterpriseServer.Client.esOrganizations;
