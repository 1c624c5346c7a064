/*
 * Builds the absolute addresses a client calls on a remote server, one member per operation,
 * grouped by a leading path segment: ExchangeServer, FTPServer, HeliconZoo,
 * HostedSharePointServer, HostedSharePointServerEnt, LyncServer and MailServer. Every member
 * resolves a relative path against the shared _baseUri field with the Uri(Uri, string)
 * constructor, so all results follow that base together. Properties return fixed paths with no
 * trailing slash. Methods pass each argument through PrepareParam, place the results into
 * slash-separated segments in argument order, and end the path with a slash. Nothing is cached and
 * no member depends on another, so they can be read in any order.
 */
using System;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Base.FTP;

namespace TalleRex.CoreEsToServerProxy
{
    public partial class ApiEnviromentHelper
    {

        public Uri SetMailboxAdvancedSettings
        {
            get
            {
                // Uri(Uri, string) throws ArgumentNullException when _baseUri is null, so this
                // getter fails in that case instead of returning a relative address.
                return new Uri(_baseUri, "ExchangeServer/SetMailboxAdvancedSettings");
            }
        }

        public Uri GetMailboxEmailAddresses(string accountName)
        {
            // String.Format inserts the PrepareParam result after PrepareParam has run and before
            // the Uri constructor parses the combined string, so the resulting segment structure
            // depends on exactly what PrepareParam returns.
            return new Uri(_baseUri, String.Format("ExchangeServer/GetMailboxEmailAddresses/{0}/", PrepareParam(accountName)));
        }

        public Uri SetMailboxEmailAddresses
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetMailboxEmailAddresses");
            }
        }

        public Uri SetMailboxPrimaryEmailAddress
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetMailboxPrimaryEmailAddress");
            }
        }

        public Uri SetMailboxType
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetMailboxType");
            }
        }



        /// <summary>
        /// SetMailboxPermissions is fixed, while its read counterpart below takes two path values;
        /// neither address is built from the other.
        /// </summary>
        public Uri SetMailboxPermissions
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetMailboxPermissions");
            }
        }

        /// <summary>
        /// Argument order sets segment order: organizationId becomes the first segment and
        /// accountName the second. With org1 and acct1 left unchanged by PrepareParam, the relative
        /// path is ExchangeServer/GetMailboxPermissions/org1/acct1/. Both parameters are strings,
        /// so swapping them at a call site still compiles and produces an address with the values
        /// reversed.
        /// </summary>
        public Uri GetMailboxPermissions(string organizationId, string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetMailboxPermissions/{0}/{1}/", PrepareParam(organizationId), PrepareParam(accountName)));
        }



        /// <summary>
        /// Statistics for a single account are addressed by name in the path, whereas
        /// GetMailboxesStatisticsForAccounts below is a fixed address with no account in it.
        /// </summary>
        public Uri GetMailboxStatistics(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetMailboxStatistics/{0}/", PrepareParam(accountName)));
        }

        public Uri GetMailboxesStatisticsForAccounts
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetMailboxesStatisticsForAccounts");
            }
        }

        /// <summary>
        /// GetOOO carries the account in the path and SetOOO below does not, so the read and the
        /// write use differently shaped addresses.
        /// </summary>
        public Uri GetOOO(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetOOO/{0}/", PrepareParam(accountName)));
        }

        public Uri SetOOO
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetOOO");
            }
        }

        /// <summary>
        /// Three values go into the path in the order id, organizationId,
        /// organizationDistinguishedName, giving
        /// ExchangeServer/SetDefaultPublicFolderMailbox/{id}/{org}/{dn}/. Each value is passed
        /// through PrepareParam separately before it is placed in its own segment position.
        /// </summary>
        public Uri SetDefaultPublicFolderMailbox(string id, string organizationId, string organizationDistinguishedName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/SetDefaultPublicFolderMailbox/{0}/{1}/{2}/", PrepareParam(id), PrepareParam(organizationId), PrepareParam(organizationDistinguishedName)));
        }



        /// <summary>
        /// CreateJournalingContact is a fixed address: no value is placed in its path.
        /// </summary>
        public Uri CreateJournalingContact
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreateJournalingContact");
            }
        }



        /// <summary>
        /// GetSendConnectors has no filter in the path. GetSendConnector and RemoveSendConnector
        /// below each place one connector name in a single segment.
        /// </summary>
        public Uri GetSendConnectors
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetSendConnectors");
            }
        }

        public Uri GetSendConnector(string name)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetSendConnector/{0}/", PrepareParam(name)));
        }

        /// <summary>
        /// SetSendConnector has no name segment, unlike the get and remove addresses around it.
        /// </summary>
        public Uri SetSendConnector
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetSendConnector");
            }
        }

        public Uri RemoveSendConnector(string name)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/RemoveSendConnector/{0}/", PrepareParam(name)));
        }

        /// <summary>
        /// The journaling rule addresses are all fixed, including the get, so none of them
        /// identifies a rule in the path.
        /// </summary>
        public Uri GetJournalingRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetJournalingRule");
            }
        }

        public Uri AddJournalingRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/AddJournalingRule");
            }
        }

        public Uri RemoveJournalingRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/RemoveJournalingRule");
            }
        }



        /// <summary>
        /// Contact operations follow one pattern. Create and the two set addresses are fixed, while
        /// delete and the two get addresses take the account name as their only segment.
        /// </summary>
        public Uri CreateContact
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreateContact");
            }
        }

        public Uri DeleteContact(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/DeleteContact/{0}/", PrepareParam(accountName)));
        }

        public Uri GetContactGeneralSettings(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetContactGeneralSettings/{0}/", PrepareParam(accountName)));
        }

        public Uri SetContactGeneralSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetContactGeneralSettings");
            }
        }

        public Uri GetContactMailFlowSettings(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetContactMailFlowSettings/{0}/", PrepareParam(accountName)));
        }

        public Uri SetContactMailFlowSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetContactMailFlowSettings");
            }
        }



        /// <summary>
        /// Distribution list addresses follow the contact pattern and add email-address,
        /// primary-address and permission operations. Only GetDistributionListPermissions takes an
        /// organization value, which it places before the account name.
        /// </summary>
        public Uri CreateDistributionList
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreateDistributionList");
            }
        }

        public Uri DeleteDistributionList(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/DeleteDistributionList/{0}/", PrepareParam(accountName)));
        }

        public Uri GetDistributionListGeneralSettings(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetDistributionListGeneralSettings/{0}/", PrepareParam(accountName)));
        }

        public Uri SetDistributionListGeneralSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetDistributionListGeneralSettings");
            }
        }

        public Uri GetDistributionListMailFlowSettings(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetDistributionListMailFlowSettings/{0}/", PrepareParam(accountName)));
        }

        public Uri SetDistributionListMailFlowSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetDistributionListMailFlowSettings");
            }
        }

        public Uri GetDistributionListEmailAddresses(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetDistributionListEmailAddresses/{0}/", PrepareParam(accountName)));
        }

        public Uri SetDistributionListEmailAddresses
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetDistributionListEmailAddresses");
            }
        }

        public Uri SetDistributionListPrimaryEmailAddress
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetDistributionListPrimaryEmailAddress");
            }
        }

        public Uri SetDistributionListPermissions
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetDistributionListPermissions");
            }
        }

        /// <summary>
        /// Same two-segment layout as GetMailboxPermissions, with organization first and account
        /// second. For unchanged values org1 and acct1 the path is
        /// ExchangeServer/GetDistributionListPermissions/org1/acct1/.
        /// </summary>
        public Uri GetDistributionListPermissions(string organizationId, string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetDistributionListPermissions/{0}/{1}/", PrepareParam(organizationId), PrepareParam(accountName)));
        }



        /// <summary>
        /// SetDisclaimer is fixed, and so are the member-add and member-remove addresses that
        /// follow. Only removal and renaming place names in the path.
        /// </summary>
        public Uri SetDisclaimer
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetDisclaimer");
            }
        }

        /// <summary>
        /// Name comes before organizationId here, the reverse of the permission methods above. With
        /// d1 and org1 unchanged by PrepareParam the path is
        /// ExchangeServer/RemoveDisclaimer/d1/org1/.
        /// </summary>
        public Uri RemoveDisclaimer(string name, string organizationId)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/RemoveDisclaimer/{0}/{1}/", PrepareParam(name), PrepareParam(organizationId)));
        }

        /// <summary>
        /// Only the string literal reaches the server. Renaming the property changes nothing in the
        /// address, while editing the literal changes the route it targets.
        /// </summary>
        public Uri AddDisclamerMember
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/AddDisclamerMember");
            }
        }

        public Uri RemoveDisclamerMember
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/RemoveDisclamerMember");
            }
        }

        /// <summary>
        /// Three segments in the order old name, new name, organization. RenameDisclamer("d1",
        /// "d2", "org1") gives ExchangeServer/RenameDisclamer/d1/d2/org1/ when PrepareParam leaves
        /// the values unchanged. Swapping the first two arguments addresses the rename in the
        /// opposite direction.
        /// </summary>
        public Uri RenameDisclamer(string name, string newName, string organizationId)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/RenameDisclamer/{0}/{1}/{2}/", PrepareParam(name), PrepareParam(newName), PrepareParam(organizationId)));
        }



        /// <summary>
        /// Every public folder address is fixed, including the get, statistics and size reads, so
        /// none identifies a folder in the path.
        /// </summary>
        public Uri CreatePublicFolder
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreatePublicFolder");
            }
        }

        public Uri DeletePublicFolder
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/DeletePublicFolder");
            }
        }

        public Uri EnableMailPublicFolder
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/EnableMailPublicFolder");
            }
        }

        public Uri DisableMailPublicFolder
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/DisableMailPublicFolder");
            }
        }

        public Uri GetPublicFolderGeneralSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetPublicFolderGeneralSettings");
            }
        }

        public Uri SetPublicFolderGeneralSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetPublicFolderGeneralSettings");
            }
        }

        public Uri GetPublicFolderMailFlowSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetPublicFolderMailFlowSettings");
            }
        }

        public Uri SetPublicFolderMailFlowSettings
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetPublicFolderMailFlowSettings");
            }
        }

        public Uri GetPublicFolderEmailAddresses
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetPublicFolderEmailAddresses");
            }
        }

        public Uri SetPublicFolderEmailAddresses
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetPublicFolderEmailAddresses");
            }
        }

        public Uri SetPublicFolderPrimaryEmailAddress
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetPublicFolderPrimaryEmailAddress");
            }
        }

        public Uri GetPublicFoldersStatistics
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetPublicFoldersStatistics");
            }
        }

        public Uri GetPublicFolderSize
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetPublicFolderSize");
            }
        }

        public Uri CreateOrganizationRootPublicFolder
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreateOrganizationRootPublicFolder");
            }
        }



        /// <summary>
        /// The ActiveSync policy group mixes shapes: create and set are fixed, while the read
        /// places organizationId as its only segment.
        /// </summary>
        public Uri CreateOrganizationActiveSyncPolicy
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreateOrganizationActiveSyncPolicy");
            }
        }


        public Uri GetActiveSyncPolicy(string organizationId)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetActiveSyncPolicy/{0}/", PrepareParam(organizationId)));
        }

        public Uri SetActiveSyncPolicy
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetActiveSyncPolicy");
            }
        }

        /// <summary>
        /// Mobile device addresses place one value each. The listing takes the account name, while
        /// the single-device read, wipe, wipe cancellation and removal addresses take a device id.
        /// </summary>
        public Uri GetMobileDevices(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetMobileDevices/{0}/", PrepareParam(accountName)));
        }

        public Uri GetMobileDevice(string id)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetMobileDevice/{0}/", PrepareParam(id)));
        }

        public Uri WipeDataFromDevice(string id)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/WipeDataFromDevice/{0}/", PrepareParam(id)));
        }

        public Uri CancelRemoteWipeRequest(string id)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/CancelRemoteWipeRequest/{0}/", PrepareParam(id)));
        }

        public Uri RemoveDevice(string id)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/RemoveDevice/{0}/", PrepareParam(id)));
        }

        /// <summary>
        /// Export and archiving operations are fixed addresses, except IsExportRequestCompleted,
        /// which carries two values.
        /// </summary>
        public Uri ExportMailBox
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/ExportMailBox");
            }
        }

        public Uri GetMailBoxExportRequestStatistics
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetMailBoxExportRequestStatistics");
            }
        }

        /// <summary>
        /// batchName comes first and accountName second. With b1 and acct1 unchanged the path is
        /// ExchangeServer/IsExportRequestCompleted/b1/acct1/.
        /// </summary>
        public Uri IsExportRequestCompleted(string batchName, string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/IsExportRequestCompleted/{0}/{1}/", PrepareParam(batchName), PrepareParam(accountName)));
        }

        public Uri SetMailBoxArchiving
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetMailBoxArchiving");
            }
        }

        /// <summary>
        /// The set and remove addresses for retention tags and policies are fixed, so the tag or
        /// policy being changed is not part of the path.
        /// </summary>
        public Uri SetRetentionPolicyTag
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetRetentionPolicyTag");
            }
        }

        public Uri RemoveRetentionPolicyTag
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/RemoveRetentionPolicyTag");
            }
        }

        public Uri SetRetentionPolicy
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetRetentionPolicy");
            }
        }

        public Uri RemoveRetentionPolicy
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/RemoveRetentionPolicy");
            }
        }

        /// <summary>
        /// SetPicture is fixed, while GetPicture below takes the account name; this is the same
        /// split between write and read used for out-of-office settings.
        /// </summary>
        public Uri SetPicture
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetPicture");
            }
        }

        public Uri GetPicture(string accountName)
        {
            return new Uri(_baseUri, String.Format("ExchangeServer/GetPicture/{0}/", PrepareParam(accountName)));
        }



        /// <summary>
        /// All mailbox rule addresses are fixed, including the reads of rules and message
        /// classifications, so no mailbox or rule identifier appears in any of them.
        /// </summary>
        public Uri RemoveMailboxRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/RemoveMailboxRule");
            }
        }

        public Uri UpdateMailboxRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/UpdateMailboxRule");
            }
        }

        public Uri MoveMailboxRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/MoveMailboxRule");
            }
        }

        public Uri CreateMailboxRule
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CreateMailboxRule");
            }
        }

        public Uri GetMessageClassification
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetMessageClassification");
            }
        }

        public Uri GetMailboxRules
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetMailboxRules");
            }
        }



        public Uri SetMailboxSignature
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/SetMailboxSignature");
            }
        }



        /// <summary>
        /// Transport agent addresses are all fixed, including RestartExchangeTransport and
        /// GetSbrAddresses. Each getter returns a fresh Uri under the ExchangeServer prefix.
        /// </summary>
        public Uri GetSbrTransportAgent
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetSbrTransportAgent");
            }
        }

        public Uri GetTransportAgents
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetTransportAgents");
            }
        }

        public Uri CopySbrDll
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/CopySbrDll");
            }
        }

        public Uri EditSbrConfig
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/EditSbrConfig");
            }
        }

        public Uri InstallTransportAgent
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/InstallTransportAgent");
            }
        }

        public Uri UninstallTransportAgent
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/UninstallTransportAgent");
            }
        }

        public Uri EnableTransportAgent
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/EnableTransportAgent");
            }
        }

        public Uri DisableTransportAgent
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/DisableTransportAgent");
            }
        }

        public Uri RestartExchangeTransport
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/RestartExchangeTransport");
            }
        }

        public Uri GetSbrAddresses
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetSbrAddresses");
            }
        }


        /// <summary>
        /// This is the last ExchangeServer address; the members after it use other leading
        /// segments.
        /// </summary>
        public Uri GetExchangeDiskSpaceWithMailboxesInfo
        {
            get
            {
                return new Uri(_baseUri, "ExchangeServer/GetExchangeDiskSpaceWithMailboxesInfo");
            }
        }


        /// <summary>
        /// First address under FTPServer. siteId fills the first segment and state, a ServerState
        /// value, fills the second. Both pass through PrepareParam, so the text in the second
        /// segment is whatever PrepareParam produces for that enum value.
        /// </summary>
        public Uri ChangeSiteState(string siteId, ServerState state)
        {
            return new Uri(_baseUri, String.Format("FTPServer/ChangeSiteState/{0}/{1}/", PrepareParam(siteId), PrepareParam(state)));
        }

        public Uri GetSiteState(string siteId)
        {
            return new Uri(_baseUri, String.Format("FTPServer/GetSiteState/{0}/", PrepareParam(siteId)));
        }

        public Uri SiteExists(string siteId)
        {
            return new Uri(_baseUri, String.Format("FTPServer/SiteExists/{0}/", PrepareParam(siteId)));
        }

        /// <summary>
        /// Site listing, creation and update are fixed addresses. Reading, deleting and the state
        /// and existence checks place siteId in the path.
        /// </summary>
        public Uri GetSites
        {
            get
            {
                return new Uri(_baseUri, "FTPServer/GetSites");
            }
        }

        public Uri GetSite(string siteId)
        {
            return new Uri(_baseUri, String.Format("FTPServer/GetSite/{0}/", PrepareParam(siteId)));
        }

        public Uri CreateSite
        {
            get
            {
                return new Uri(_baseUri, "FTPServer/CreateSite");
            }
        }

        public Uri UpdateSite
        {
            get
            {
                return new Uri(_baseUri, "FTPServer/UpdateSite");
            }
        }

        public Uri DeleteSite(string siteId)
        {
            return new Uri(_baseUri, String.Format("FTPServer/DeleteSite/{0}/", PrepareParam(siteId)));
        }

        /// <summary>
        /// FTP account addresses repeat the site pattern. Listing, create and update are fixed,
        /// while existence, read and delete take the account name as their only segment.
        /// </summary>
        public Uri AccountExists(string accountName)
        {
            return new Uri(_baseUri, String.Format("FTPServer/AccountExists/{0}/", PrepareParam(accountName)));
        }

        public Uri GetAccounts
        {
            get
            {
                return new Uri(_baseUri, "FTPServer/GetAccounts");
            }
        }

        public Uri GetAccount(string accountName)
        {
            return new Uri(_baseUri, String.Format("FTPServer/GetAccount/{0}/", PrepareParam(accountName)));
        }

        public Uri CreateAccount
        {
            get
            {
                return new Uri(_baseUri, "FTPServer/CreateAccount");
            }
        }

        public Uri UpdateAccount
        {
            get
            {
                return new Uri(_baseUri, "FTPServer/UpdateAccount");
            }
        }

        public Uri DeleteAccount(string accountName)
        {
            return new Uri(_baseUri, String.Format("FTPServer/DeleteAccount/{0}/", PrepareParam(accountName)));
        }


        /// <summary>
        /// First of the HeliconZoo addresses. The engine list read and write and the enabled check
        /// are fixed; the toggle methods below place a bool in the path instead.
        /// </summary>
        public Uri GetEngines
        {
            get
            {
                return new Uri(_baseUri, "HeliconZoo/GetEngines");
            }
        }

        public Uri SetEngines
        {
            get
            {
                return new Uri(_baseUri, "HeliconZoo/SetEngines");
            }
        }

        public Uri IsEnginesEnabled
        {
            get
            {
                return new Uri(_baseUri, "HeliconZoo/IsEnginesEnabled");
            }
        }

        /// <summary>
        /// enabled is a bool passed through PrepareParam. The address for true differs from the
        /// address for false only in the segment PrepareParam produces for the flag.
        /// </summary>
        public Uri SwithEnginesEnabled(bool enabled)
        {
            return new Uri(_baseUri, String.Format("HeliconZoo/SwithEnginesEnabled/{0}/", PrepareParam(enabled)));
        }

        /// <summary>
        /// The per-site engine read carries siteId, while the matching set below is fixed.
        /// </summary>
        public Uri GetEnabledEnginesForSite(string siteId)
        {
            return new Uri(_baseUri, String.Format("HeliconZoo/GetEnabledEnginesForSite/{0}/", PrepareParam(siteId)));
        }

        public Uri SetEnabledEnginesForSite
        {
            get
            {
                return new Uri(_baseUri, "HeliconZoo/SetEnabledEnginesForSite");
            }
        }

        public Uri IsWebCosoleEnabled
        {
            get
            {
                return new Uri(_baseUri, "HeliconZoo/IsWebCosoleEnabled");
            }
        }

        /// <summary>
        /// Same single-bool layout as SwithEnginesEnabled, under the SetWebCosoleEnabled literal.
        /// </summary>
        public Uri SetWebCosoleEnabled(bool enable)
        {
            return new Uri(_baseUri, String.Format("HeliconZoo/SetWebCosoleEnabled/{0}/", PrepareParam(enable)));
        }


        /// <summary>
        /// First HostedSharePointServer address. Every address under this prefix is fixed, so site
        /// collections, quotas and sizes are not identified in the path.
        /// </summary>
        public Uri GetSupportedLanguages
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/GetSupportedLanguages");
            }
        }

        public Uri GetSiteCollections
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/GetSiteCollections");
            }
        }

        /// <summary>
        /// GetSiteCollection has no segment identifying a collection, so its address is identical
        /// on every call with the same base.
        /// </summary>
        public Uri GetSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/GetSiteCollection");
            }
        }

        public Uri CreateSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/CreateSiteCollection");
            }
        }

        public Uri UpdateQuotas
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/UpdateQuotas");
            }
        }

        public Uri CalculateSiteCollectionsDiskSpace
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/CalculateSiteCollectionsDiskSpace");
            }
        }

        public Uri DeleteSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/DeleteSiteCollection");
            }
        }

        public Uri BackupSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/BackupSiteCollection");
            }
        }

        public Uri RestoreSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/RestoreSiteCollection");
            }
        }

        /// <summary>
        /// Member name and path differ here. The property name carries a HostedSharePointServer
        /// prefix that the final segment does not repeat, so the path ends in
        /// GetTempFileBinaryChunk. The Enterprise_ counterparts below keep their prefix inside the
        /// path.
        /// </summary>
        public Uri HostedSharePointServerGetTempFileBinaryChunk
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/GetTempFileBinaryChunk");
            }
        }

        /// <summary>
        /// Same naming split as the previous property: the route is
        /// HostedSharePointServer/AppendTempFileBinaryChunk.
        /// </summary>
        public Uri HostedSharePointServerAppendTempFileBinaryChunk
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/AppendTempFileBinaryChunk");
            }
        }

        public Uri GetSiteCollectionSize
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/GetSiteCollectionSize");
            }
        }

        public Uri SetPeoplePickerOu
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServer/SetPeoplePickerOu");
            }
        }


        /// <summary>
        /// First HostedSharePointServerEnt address. Here the Enterprise_ prefix is part of the
        /// final segment as well as the member name, so the path is
        /// HostedSharePointServerEnt/Enterprise_GetSupportedLanguages. Every address in this group
        /// is fixed.
        /// </summary>
        public Uri Enterprise_GetSupportedLanguages
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_GetSupportedLanguages");
            }
        }

        public Uri Enterprise_GetSiteCollections
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_GetSiteCollections");
            }
        }

        public Uri Enterprise_GetSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_GetSiteCollection");
            }
        }

        public Uri Enterprise_CreateSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_CreateSiteCollection");
            }
        }

        public Uri Enterprise_UpdateQuotas
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_UpdateQuotas");
            }
        }

        public Uri Enterprise_CalculateSiteCollectionsDiskSpace
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_CalculateSiteCollectionsDiskSpace");
            }
        }

        public Uri Enterprise_DeleteSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_DeleteSiteCollection");
            }
        }

        public Uri Enterprise_BackupSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_BackupSiteCollection");
            }
        }

        public Uri Enterprise_RestoreSiteCollection
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_RestoreSiteCollection");
            }
        }

        /// <summary>
        /// Pairs with HostedSharePointServerGetTempFileBinaryChunk above, but sits under the
        /// HostedSharePointServerEnt prefix and keeps Enterprise_ in the final segment.
        /// </summary>
        public Uri Enterprise_GetTempFileBinaryChunk
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_GetTempFileBinaryChunk");
            }
        }

        public Uri Enterprise_AppendTempFileBinaryChunk
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_AppendTempFileBinaryChunk");
            }
        }


        public Uri Enterprise_GetSiteCollectionSize
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_GetSiteCollectionSize");
            }
        }

        public Uri Enterprise_SetPeoplePickerOu
        {
            get
            {
                return new Uri(_baseUri, "HostedSharePointServerEnt/Enterprise_SetPeoplePickerOu");
            }
        }
        

        /// <summary>
        /// First LyncServer address. The Lync prefix is on the member name only, and the literal
        /// path is LyncServer/CreateOrganization.
        /// </summary>
        public Uri LyncCreateOrganization
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/CreateOrganization");
            }
        }

        /// <summary>
        /// organizationId is the only segment. With org1 unchanged the path is
        /// LyncServer/GetOrganizationTenantId/org1/.
        /// </summary>
        public Uri LyncGetOrganizationTenantId(string organizationId)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetOrganizationTenantId/{0}/", PrepareParam(organizationId)));
        }

        public Uri LyncDeleteOrganization
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/DeleteOrganization");
            }
        }

        /// <summary>
        /// User creation, settings, plan and deletion are fixed addresses; the user is not named in
        /// any of these paths.
        /// </summary>
        public Uri LyncCreateUser
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/CreateUser");
            }
        }

        public Uri GetLyncUserGeneralSettings
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/GetLyncUserGeneralSettings");
            }
        }

        public Uri SetLyncUserGeneralSettings
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/SetLyncUserGeneralSettings");
            }
        }

        public Uri SetLyncUserPlan
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/SetLyncUserPlan");
            }
        }

        public Uri LyncDeleteUser
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/DeleteUser");
            }
        }

        /// <summary>
        /// Federation domains are read by organization and added through a fixed address. Removal
        /// below places both the organization and the domain in the path.
        /// </summary>
        public Uri LyncGetFederationDomains(string organizationId)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetFederationDomains/{0}/", PrepareParam(organizationId)));
        }

        public Uri LyncAddFederationDomain
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/AddFederationDomain");
            }
        }

        /// <summary>
        /// Organization comes first and domain second. LyncRemoveFederationDomain("org1", "dom1")
        /// gives LyncServer/RemoveFederationDomain/org1/dom1/ when PrepareParam leaves both values
        /// unchanged.
        /// </summary>
        public Uri LyncRemoveFederationDomain(string organizationId, string domainName)
        {
            return new Uri(_baseUri, String.Format("LyncServer/RemoveFederationDomain/{0}/{1}/", PrepareParam(organizationId), PrepareParam(domainName)));
        }

        public Uri LyncReloadConfiguration
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/ReloadConfiguration");
            }
        }

        /// <summary>
        /// type is a LyncPolicyType value and name is a string, and both pass through PrepareParam.
        /// The policy type fills the first segment and the name the second, so the same name under
        /// two types yields two distinct addresses.
        /// </summary>
        public Uri LyncGetPolicyList(LyncPolicyType type, string name)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetPolicyList/{0}/{1}/", PrepareParam(type), PrepareParam(name)));
        }

        public Uri LyncGetUsersForImport
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/GetUsersForImport");
            }
        }

        public Uri LyncSetUserGroupingID
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/SetUserGroupingID");
            }
        }

        /// <summary>
        /// The Rgs listings take an organization and a name prefix. The single-item reads and
        /// removals take an organization and a full name in the same two positions.
        /// </summary>
        public Uri GetRgsAgentGroups(string organizationId, string namePrefix)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsAgentGroups/{0}/{1}/", PrepareParam(organizationId), PrepareParam(namePrefix)));
        }

        public Uri GetRgsAgentGroup(string organizationId, string name)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsAgentGroup/{0}/{1}/", PrepareParam(organizationId), PrepareParam(name)));
        }

        /// <summary>
        /// Set addresses for agent groups, queues and workflows are fixed. Only the get, list and
        /// remove addresses carry an organization and a name.
        /// </summary>
        public Uri SetRgsAgentGroup
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/SetRgsAgentGroup");
            }
        }

        public Uri RemoveRgsAgentGroup(string organizationId, string name)
        {
            return new Uri(_baseUri, String.Format("LyncServer/RemoveRgsAgentGroup/{0}/{1}/", PrepareParam(organizationId), PrepareParam(name)));
        }

        /// <summary>
        /// Same two-segment shape as the agent group methods, under the GetRgsQueues literal. For
        /// org1 and prefix q the path is LyncServer/GetRgsQueues/org1/q/.
        /// </summary>
        public Uri GetRgsQueues(string organizationId, string namePrefix)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsQueues/{0}/{1}/", PrepareParam(organizationId), PrepareParam(namePrefix)));
        }

        public Uri GetRgsQueue(string organizationId, string name)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsQueue/{0}/{1}/", PrepareParam(organizationId), PrepareParam(name)));
        }

        public Uri SetRgsQueue
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/SetRgsQueue");
            }
        }

        public Uri RemoveRgsQueue(string organizationId, string name)
        {
            return new Uri(_baseUri, String.Format("LyncServer/RemoveRgsQueue/{0}/{1}/", PrepareParam(organizationId), PrepareParam(name)));
        }

        /// <summary>
        /// No name or prefix segment follows the organization, unlike the other Rgs reads.
        /// </summary>
        public Uri GetRgsHolidaySets(string organizationId)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsHolidaySets/{0}/", PrepareParam(organizationId)));
        }

        public Uri GetRgsWorkflows(string organizationId, string namePrefix)
        {
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsWorkflows/{0}/{1}/", PrepareParam(organizationId), PrepareParam(namePrefix)));
        }

        /// <summary>
        /// This address uses the GetRgsWorkflow segment, not the listing method's segment above.
        /// It places the name where the listing method places the name prefix.
        /// </summary>
        public Uri GetRgsWorkflow(string organizationId, string name)
        {
            // For org1 and wf1 unchanged by PrepareParam, the relative path is
            // LyncServer/GetRgsWorkflow/org1/wf1/.
            return new Uri(_baseUri, String.Format("LyncServer/GetRgsWorkflow/{0}/{1}/", PrepareParam(organizationId), PrepareParam(name)));
        }

        public Uri SetRgsWorkflow
        {
            get
            {
                return new Uri(_baseUri, "LyncServer/SetRgsWorkflow");
            }
        }

        /// <summary>
        /// Last LyncServer address. Removal takes the same organization and name pair as the
        /// single-workflow read.
        /// </summary>
        public Uri RemoveRgsWorkflow(string organizationId, string name)
        {
            return new Uri(_baseUri, String.Format("LyncServer/RemoveRgsWorkflow/{0}/{1}/", PrepareParam(organizationId), PrepareParam(name)));
        }


        /// <summary>
        /// First MailServer address. Domain existence, read, deletion and the DKIM addresses each
        /// take the domain name as their only segment, while listing, creation and update are
        /// fixed.
        /// </summary>
        public Uri DomainExists(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/DomainExists/{0}/", PrepareParam(domainName)));
        }

        public Uri GetDomain(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/GetDomain/{0}/", PrepareParam(domainName)));
        }

        public Uri GetDomains
        {
            get
            {
                return new Uri(_baseUri, "MailServer/GetDomains");
            }
        }

        public Uri CreateDomain
        {
            get
            {
                return new Uri(_baseUri, "MailServer/CreateDomain");
            }
        }

        public Uri UpdateDomain
        {
            get
            {
                return new Uri(_baseUri, "MailServer/UpdateDomain");
            }
        }

        /// <summary>
        /// The Mail prefix is on the member name only; the route is MailServer/DeleteDomain.
        /// </summary>
        public Uri MailDeleteDomain(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/DeleteDomain/{0}/", PrepareParam(domainName)));
        }

        public Uri GetDKIMCert(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/GetDKIMCert/{0}/", PrepareParam(domainName)));
        }

        public Uri GenerateDKIMCert(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/GenerateDKIMCert/{0}/", PrepareParam(domainName)));
        }

        /// <summary>
        /// Only the domain name is placed in the path; no on/off value is part of this address.
        /// </summary>
        public Uri SetEnableDKIMSigning(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/SetEnableDKIMSigning/{0}/", PrepareParam(domainName)));
        }

        /// <summary>
        /// Domain comes first and alias second. For dom1 and alias1 unchanged the path is
        /// MailServer/DomainAliasExists/dom1/alias1/.
        /// </summary>
        public Uri DomainAliasExists(string domainName, string aliasName)
        {
            return new Uri(_baseUri, String.Format("MailServer/DomainAliasExists/{0}/{1}/", PrepareParam(domainName), PrepareParam(aliasName)));
        }

        /// <summary>
        /// Lists the aliases of one domain, which is addressed by its name as the only segment.
        /// </summary>
        public Uri GetDomainAliases(string domainName)
        {
            return new Uri(_baseUri, String.Format("MailServer/GetDomainAliases/{0}/", PrepareParam(domainName)));
        }
        }

}
