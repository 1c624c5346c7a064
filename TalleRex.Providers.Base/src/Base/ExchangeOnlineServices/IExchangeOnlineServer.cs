/*
 * Declares the contract for managing an Exchange Online tenant. It covers mailboxes and their
 * delegation, distribution and dynamic groups, contacts, retention, journaling and connectors,
 * transport and mailbox rules, threat policies, quarantine, disclaimers and organization settings.
 * Nearly every member receives an ExchangeOnlineCredentials object for the call. A few
 * Graph-backed members take a tenantId string instead, and the credential check takes a raw
 * username and password. Writes return void, bool, string or ResultObject depending on the member,
 * so callers must follow each member's result style. A cache, cleared as a whole or per
 * credentials object, sits beside these operations.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TalleRex.Providers.Base.Common.Enums;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;
using TalleRex.Providers.Base.MicrosoftOnlineServices.Office365;
using System;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    /// <summary>
    /// Every member below must be implemented by each implementing class. Adding or changing a
    /// signature here breaks all implementations until they are updated to match.
    /// </summary>
    public interface IExchangeOnlineServer
    {
        /// <summary>
        /// Takes plain username and password strings rather than an ExchangeOnlineCredentials
        /// object, so it can run before any credentials object has been built; the bool carries the
        /// check's outcome.
        /// </summary>
        bool CheckAccountCredentials(string username, string password);

        /// <summary>
        /// These cache members take no arguments, so they act on the cache as a whole rather than
        /// on one tenant.
        /// </summary>
        void ClearCache();
        void ClearExpiredItemsOfCache();
        int CountOfCachedItems();

        /// <summary>
        /// Takes the same credentials object that the other members receive, so the entry for
        /// exactly those credentials can be evicted without touching the rest of the cache.
        /// </summary>
        void ClearItemFromCache(ExchangeOnlineCredentials credentials);

        #region MailBoxes
        /// <summary>
        /// userPrincipalName is optional. C# takes default values from the static type at the call
        /// site, so calls through this interface pass null even if an implementation declares
        /// another default. The list's item type is the one GetMailboxStorageUsageDetailedV2
        /// accepts, so items from here can be passed there directly.
        /// </summary>
        List<ExchangeOnlineMailboxTableItem> GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials, string userPrincipalName = null);
        /// <summary>
        /// Keyed by a tenantId string instead of credentials, yet it returns the same item type as
        /// GetExchangeOnlineMailBoxes, so code consuming either result can be shared.
        /// </summary>
        List<ExchangeOnlineMailboxTableItem> GetExchangeOnlineMailBoxesFromGraph(string tenantId);
        List<ExchangeOnlinePublicFolder> GetExchangeOnlinePublicFolders(ExchangeOnlineCredentials credentials);

        ExchangeOnlineMailbox GetExchangeOnlineMailbox(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Enabling and disabling return nothing, so a caller that needs the resulting state reads
        /// it back, for example with GetExchangeOnlineMailbox.
        /// </summary>
        void EnableMailbox(ExchangeOnlineCredentials credentials, string identity);

        void DisableMailbox(ExchangeOnlineCredentials credentials, string identity);


        /// <summary>
        /// Reads return ExchangeOnlineMailboxGeneral, while CreateMailbox and
        /// SetMailboxGeneralInformation take ExchangeOnlineMailboxShortGeneral. A read result is
        /// therefore a different type from what the setter expects.
        /// </summary>
        ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName);

        /// <summary>
        /// Creation takes the initial password plus the same short general-information type used by
        /// SetMailboxGeneralInformation, so initial values and later edits share one model.
        /// </summary>
        void CreateMailbox(ExchangeOnlineCredentials credentials, string mailboxName, string password,
                           ExchangeOnlineMailboxShortGeneral generalInformation);

        void SetMailboxGeneralInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxShortGeneral generalInformation);

        /// <summary>
        /// The hide flag picks the direction: true hides the mailbox from address lists, false
        /// shows it again. One member serves both ways.
        /// </summary>
        void HideFromAddressLists(ExchangeOnlineCredentials credentials, string mailboxName, bool hide);

        /// <summary>
        /// The getter returns the same ExchangeOnlineOutOfOffice type that SetMailboxOofSettings
        /// takes, so settings can be read, edited and written back in one round trip.
        /// </summary>
        ExchangeOnlineOutOfOffice GetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity);

        void SetMailboxOofSettings(ExchangeOnlineCredentials credentials,
                                string identity,
                                ExchangeOnlineOutOfOffice settings);


        /// <summary>
        /// Get and set use the same ExchangeOnlineMailboxContactInformation type, allowing a
        /// read-modify-write cycle keyed by mailboxName.
        /// </summary>
        ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName);

        void SetMailBoxContactInformation(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxContactInformation contactInformation);

        void SetMailBoxCustomAttributes(ExchangeOnlineCredentials credentials, string mailboxName,
            ExchangeOnlineMailBoxCustomAttributes attributes);

        /// <summary>
        /// The mail tip getter and SetMailBoxMailTip share one type, so an existing tip can be
        /// read, changed and passed back.
        /// </summary>
        ExchangeOnlineMailboxMailTips GetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName);

        void SetMailBoxMailTip(ExchangeOnlineCredentials credentials,
                         string mailboxName,
                         ExchangeOnlineMailboxMailTips mailtip);

        /// <summary>
        /// Single-mailbox form; the element type is the same one SetMailBoxAddresses takes, so a
        /// read list can be edited and passed back.
        /// </summary>
        List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(
            ExchangeOnlineCredentials credentials,
            string identity);

        /// <summary>
        /// Batch form over several identities that still returns one flat list. Any grouping by
        /// mailbox has to come from data inside the address objects, since the signature gives
        /// none.
        /// </summary>
        List<ExchangeOnlineEmailAddress> GetMailboxesEmailAddress(
            ExchangeOnlineCredentials credentials,
            string[] identities);

        /// <summary>
        /// Takes a whole list of addresses. AddMailBoxAddress below takes one address string
        /// together with an ExchangeOnlineRecipientType instead.
        /// </summary>
        void SetMailBoxAddresses(
            ExchangeOnlineCredentials credentials,
            string identity,
            List<ExchangeOnlineEmailAddress> addresses);

        void AddMailBoxAddress(
            ExchangeOnlineCredentials credentials,
            string identity,
            string address,
            ExchangeOnlineRecipientType recipientType);

        /// <summary>
        /// GetMailboxMailFlow and SetMailboxMailFlow share ExchangeOnlineMailboxMailFlow, enabling
        /// read-modify-write by identity.
        /// </summary>
        ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(
            ExchangeOnlineCredentials credentials,
            string identity);

        void SetMailboxMailFlow(
            ExchangeOnlineCredentials credentials,
            string identity,
            ExchangeOnlineMailboxMailFlow mailFlow);

        /// <summary>
        /// The getter returns ExchangeOnlineMailboxOrganization, but the setter takes a separate
        /// ExchangeOnlineMailboxOrganizationUpdate type. Changes must be expressed in the update
        /// model rather than by passing the read result back.
        /// </summary>
        ExchangeOnlineMailboxOrganization GetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName);

        void SetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization);

        ExchangeOnlineMailboxUsage GetMailboxUsage(ExchangeOnlineCredentials credentials, string mailboxName);

        /// <summary>
        /// Takes only the mailbox name, with no list of trustees, unlike SetMailboxDelegation.
        /// </summary>
        void RemoveMailboxFromSendAsPermissions(ExchangeOnlineCredentials credentials, string mailboxName);


        /// <summary>
        /// Per-mailbox delegation read. The matching write, SetMailboxDelegation, takes
        /// ExchangeOnlineMailboxDelegationUpdate rather than this type.
        /// </summary>
        ExchangeOnlineMailboxDelegation GetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName);

        /// <summary>
        /// The per-mailbox permission getters return plain arrays, while their tenant-wide
        /// counterparts further down return Collection instances of the same item types.
        /// </summary>
        ExchangeOnlineMailboxFolderAccessItem[] GetMailboxContactsAccessUsers(ExchangeOnlineCredentials credentials, string mailboxName);

        ExchangeOnlineMailboxFolderAccessItem[] GetMailboxCalendarAccessUsers(ExchangeOnlineCredentials credentials, string mailboxName);

        ExchangeOnlineMailboxSendOnBehalfItem[] GetMailboxSendOnBehalfUsers(ExchangeOnlineCredentials credentials, string mailboxName);

        ExchangeOnlineMailboxFullAccessItem[] GetMailboxFullAccessUsers(ExchangeOnlineCredentials credentials, string mailboxName);

        ExchangeOnlineMailboxSendAsItem[] GetMailboxSendAsUsers(ExchangeOnlineCredentials credentials, string mailboxName);

        /// <summary>
        /// Takes no mailbox name yet returns the same ExchangeOnlineMailboxDelegation type as the
        /// per-mailbox GetMailboxDelegation, so both results can be processed by the same code.
        /// </summary>
        ExchangeOnlineMailboxDelegation GetMailboxesDelegation(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// Tenant-wide form returning Collection; the optional userPrincipalName defaults to null
        /// through this interface, as with GetExchangeOnlineMailBoxes.
        /// </summary>
        Collection<ExchangeOnlineMailboxFolderAccessItem> GetMailboxesContactsAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null);

        /// <summary>
        /// Writes delegation from an ExchangeOnlineMailboxDelegationUpdate, a different type from
        /// the one GetMailboxDelegation returns.
        /// </summary>
        void SetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation);

        Collection<ExchangeOnlineMailboxFolderAccessItem> GetMailboxesCalendarAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null);

        /// <summary>
        /// Returns the same item type as GetMailboxSendOnBehalfUsers, but wrapped in a Collection
        /// across mailboxes instead of one mailbox's array.
        /// </summary>
        Collection<ExchangeOnlineMailboxSendOnBehalfItem> GetMailboxesSendOfBehalfUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null);

        Collection<ExchangeOnlineMailboxFullAccessItem> GetMailboxesFullAccessUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null);

        /// <summary>
        /// Returns the same item type as GetMailboxSendAsUsers, but in a Collection;
        /// userPrincipalName is optional and defaults to null.
        /// </summary>
        Collection<ExchangeOnlineMailboxSendAsItem> GetMailboxesSensAsUsers(ExchangeOnlineCredentials credentials, string userPrincipalName = null);
        #endregion


        #region Distribution groups

        ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// The DistributionGroupType argument selects which groups are listed; the result items are
        /// table rows rather than full ExchangeOnlineDistributionGroup objects.
        /// </summary>
        List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroups(
            ExchangeOnlineCredentials credentials,
            DistributionGroupType distributionGroupType);

        /// <summary>
        /// Looks groups up by a member's primary email address and returns a Collection, unlike the
        /// List from GetExchangeOnlineDistributionGroups.
        /// </summary>
        Collection<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroupsByMember(
                ExchangeOnlineCredentials credentials,
                string memberPrimaryEmailAddress);

        /// <summary>
        /// Checks existence by email address rather than identity, returning only a bool.
        /// </summary>
        bool DistributionGroupWithEmailAddressExists(ExchangeOnlineCredentials credentials, string emailAddress);

        /// <summary>
        /// Creation takes a dedicated ExchangeOnlineCreateDistributionGroup model; deletion below
        /// needs only the identity.
        /// </summary>
        void CreateDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateDistributionGroup model);

        void DeleteDistributionGroup(ExchangeOnlineCredentials credentials, string identity);

        ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(
                    ExchangeOnlineCredentials credentials,
                    string identity);

        /// <summary>
        /// Has no separate identity argument, so which group is changed rests entirely on data
        /// inside newSettings.
        /// </summary>
        void SetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials,
                                                       ExchangeOnlineDistributionGroupGeneralSettings newSettings);

        /// <summary>
        /// Managers are given as ExchangeOnlineAccount objects, the same type GetAccount returns,
        /// so looked-up accounts can be passed straight in.
        /// </summary>
        void SetDistributionGroupManagers(
            ExchangeOnlineCredentials credentials,
            string identity,
            ExchangeOnlineAccount[] managedBy);

        /// <summary>
        /// The UpdateType argument decides how the members array is applied to the group; members
        /// use the same ExchangeOnlineAccount type as managers.
        /// </summary>
        void UpdateDistributionGroupMembers(ExchangeOnlineCredentials credentials, string identity,
                                                        ExchangeOnlineAccount[] members, UpdateType updateType);
        /// <summary>
        /// Uses the same ExchangeOnlineEmailAddress element type as the mailbox address members, so
        /// address-handling code can serve groups and mailboxes alike.
        /// </summary>
        List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(
                                                            ExchangeOnlineCredentials credentials,
                                                            string identity);

        void SetDistributionGroupEmailAdresses(
                                    ExchangeOnlineCredentials credentials,
                                    string identity,
                                    List<ExchangeOnlineEmailAddress> addresses);

        /// <summary>
        /// Membership of other groups is changed through a dedicated update type rather than a full
        /// list.
        /// </summary>
        void UpdateDistributionGroupMemberOf(ExchangeOnlineCredentials credentials,
                                                        string identity,
                                                        ExchangeOnlineDistributionGroupMemberOfUpdate updates);

        /// <summary>
        /// Get and set share ExchangeOnlineDistributionGroupPermissions, so permissions can be
        /// read, edited and written back for the same identity.
        /// </summary>
        ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(
                                                    ExchangeOnlineCredentials credentials,
                                                    string identity);

        void SetDistributionGroupPermissions(ExchangeOnlineCredentials credentials,
                                        string identity,
                                        ExchangeOnlineDistributionGroupPermissions permissions);

        /// <summary>
        /// Get and set share ExchangeOnlineDistributionGroupMailFlow, keyed by identity.
        /// </summary>
        ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(
                                                    ExchangeOnlineCredentials credentials,
                                                    string identity);

        void SetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity,
                                                    ExchangeOnlineDistributionGroupMailFlow mailFlow);
        #endregion


        /// <summary>
        /// Takes a whole ExchangeOnlineEmailAddress object rather than a string and reports
        /// availability as a bool.
        /// </summary>
        bool CheckEmailAdressesAvailability(ExchangeOnlineCredentials credentials, ExchangeOnlineEmailAddress address);
        /// <summary>
        /// Reads return ExchangeOnlineMailboxMemberOf, while SetMailboxMemberOf takes a distinct
        /// ExchangeOnlineMailboxMemberOfUpdate.
        /// </summary>
        ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(
                                                ExchangeOnlineCredentials credentials,
                                                string mailboxName);

        void SetMailboxMemberOf(
            ExchangeOnlineCredentials credentials,
            string mailboxName,
            ExchangeOnlineMailboxMemberOfUpdate memberOfList);

        /// <summary>
        /// Returns plain strings, not mailbox objects, so callers need a further lookup for
        /// details.
        /// </summary>
        List<string> GetArchiveEnabledMailboxes(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// GetMailboxFeatures and SetMailboxFeatures share ExchangeOnlineMailoboxFeatures, allowing
        /// read-modify-write.
        /// </summary>
        ExchangeOnlineMailoboxFeatures GetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName);

        void SetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName,
            ExchangeOnlineMailoboxFeatures features);

        /// <summary>
        /// The enableAutoExpandingArchive flag is passed with the request, and the outcome comes
        /// back as an ExchangeOnlineArchiveEnableResult rather than void.
        /// </summary>
        ExchangeOnlineArchiveEnableResult EnableMailboxArchive(
            ExchangeOnlineCredentials credentials,
            string mailboxName, bool enableAutoExpandingArchive);

        void StartManagedFolderAssistant(
            ExchangeOnlineCredentials credentials,
            string mailboxName);
        /// <summary>
        /// Takes no arguments, unlike every credentials-based member.
        /// </summary>
        bool TestConnection();

        /// <summary>
        /// Returns ExchangeOnlineAccount, the type accepted by SetDistributionGroupManagers,
        /// UpdateDistributionGroupMembers and SetAlternateJournalingAddress.
        /// </summary>
        ExchangeOnlineAccount GetAccount(ExchangeOnlineCredentials credentials, string identity);

        List<ExchangeOnlineContactsTableItem> GetMailContacts(
            ExchangeOnlineCredentials credentials, long filter);

        void RemoveContact(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Creation uses ExchangeOnlineCreateContact, while GetContact and SetContact use
        /// ExchangeOnlineContact.
        /// </summary>
        void CreateContact(ExchangeOnlineCredentials credentials, ExchangeOnlineCreateContact newContact);

        ExchangeOnlineContact GetContact(
            ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Existence check by email rather than identity, returning only a bool.
        /// </summary>
        bool ContactExistWithEmail(
            ExchangeOnlineCredentials credentials, string email);

        void SetContact(
            ExchangeOnlineCredentials credentials,
            string identity,
            ExchangeOnlineContact contact);

        /// <summary>
        /// These two setters each change one bool flag on the mailbox named by identity.
        /// </summary>
        void SetMailboxMessageCopyForSentAsEnabled(ExchangeOnlineCredentials credentials,
                                                string identity,
                                                bool messageCopyForSentAsEnabled);

        void SetMailboxMessageCopyForSendOnBehalfEnabled(ExchangeOnlineCredentials credentials,
                                                string identity,
                                                bool messageCopyForSendOnBehalfEnabled);

        /// <summary>
        /// GetContactMailFlow and SetContactMailFlow share one type, so a contact's mail flow can
        /// be read, edited and written back.
        /// </summary>
        ExchangeOnlineContactMailFlow GetContactMailFlow(ExchangeOnlineCredentials credentials,
                                            string identity);

        void SetContactMailFlow(ExchangeOnlineCredentials credentials,
                                            string identity,
                                            ExchangeOnlineContactMailFlow contactFlow);

        #region Retentions
        /// <summary>
        /// Tag create and update return ResultObject, which callers must inspect. The policy create
        /// and update members below return void.
        /// </summary>
        List<ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTags(ExchangeOnlineCredentials credentials);
        ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity);
        ResultObject CreateRetentionPolicyTag(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag);
        /// <summary>
        /// Takes only the tag object, so the tag to update is identified by data inside it.
        /// </summary>
        ResultObject UpdateRetentionPolicyTag(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicyTag tag);
        void RemoveRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity);

        List<ExchangeOnlineRetentionPolicy> GetRetentionPolicies(ExchangeOnlineCredentials credentials);

        ExchangeOnlineRetentionPolicy GetRetentionPolicy(ExchangeOnlineCredentials credentials, string identity);

        void CreateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy);

        /// <summary>
        /// Takes only the policy object. UpdateJournalingRule, by contrast, receives the identity
        /// separately.
        /// </summary>
        void UpdateRetentionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineRetentionPolicy policy);

        void RemoveRetentionPolicy(ExchangeOnlineCredentials credentials, string identity);
        #endregion

        #region Journaling

        ExchangeOnlineTransportConfig GetTransportConfig(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// The alternate journaling address is given as an ExchangeOnlineAccount, the type
        /// GetAccount returns.
        /// </summary>
        void SetAlternateJournalingAddress(ExchangeOnlineCredentials credentials, ExchangeOnlineAccount account);

        List<ExchangeOnlineJournalingRule> GetJournalingRules(ExchangeOnlineCredentials credentials);

        ExchangeOnlineJournalingRule GetJournalingRule(ExchangeOnlineCredentials credentials, string identity);

        void CreateJournalingRule(ExchangeOnlineCredentials credentials, ExchangeOnlineJournalingRule rule);

        /// <summary>
        /// Receives the rule identity as its own argument in addition to the rule object.
        /// </summary>
        void UpdateJournalingRule(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineJournalingRule rule);

        void RemoveJournalingRule(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// The inbound list comes back as an array, while GetOutboundConnectorList returns a List.
        /// </summary>
        ExchangeOnlineInboundConnector[] GetInboundConnectorList(ExchangeOnlineCredentials credentials);

        ExchangeOnlineInboundConnector GetInboundConnector(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Takes only the connector object. SetEnabledInboundConnector and RemoveInboundConnector
        /// take an identity string instead.
        /// </summary>
        void SetInboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineInboundConnector connector);

        /// <summary>
        /// Uses the same ExchangeOnlineInboundConnector model as SetInboundConnector.
        /// </summary>
        void UpdateEnhancedFiltersInboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineInboundConnector connector);

        /// <summary>
        /// One member covers both directions: the enabled flag turns the connector on or off.
        /// </summary>
        void SetEnabledInboundConnector(ExchangeOnlineCredentials credentials, string identity, bool enabled);

        void RemoveInboundConnector(ExchangeOnlineCredentials credentials, string identity);

        List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(ExchangeOnlineCredentials credentials);

        ExchangeOnlineOutboundConnector GetOutboundConnector(ExchangeOnlineCredentials credentials, string identity);

        void SetOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector);

        void RemoveOutboundConnector(ExchangeOnlineCredentials credentials, string identity);
        #endregion

        ExchangeOnlineMailboxStatistics GetMailboxStatistics(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Credentials come last here, unlike most members, so positional calls must follow this
        /// order.
        /// </summary>
        void SetMailboxSignature(string identity, string signatureHtml, string signatureText, ExchangeOnlineCredentials credentials);

        /// <summary>
        /// The target type is passed as a free string rather than an enum.
        /// </summary>
        void SetMailboxType(string identity, string accountType, ExchangeOnlineCredentials credentials);


        /// <summary>
        /// Takes a forwarding account name, a forwarding SMTP address and a forwardToBoth flag
        /// together, with credentials last; callers passing arguments by position must keep this
        /// order.
        /// </summary>
        void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth, ExchangeOnlineCredentials credentials);

        /// <summary>
        /// Lists devices by account name. The single-device, wipe, cancel and remove members take a
        /// device id string instead.
        /// </summary>
        ExchangeOnlineMobileDevice[] GetMobileDevices(ExchangeOnlineCredentials credentials, string accountName);


        ExchangeOnlineMobileDevice GetMobileDevice(ExchangeOnlineCredentials credentials, string id);


        void WipeDataFromDevice(ExchangeOnlineCredentials credentials, string id);


        void CancelRemoteWipeRequest(ExchangeOnlineCredentials credentials, string id);

        void RemoveDevice(ExchangeOnlineCredentials credentials, string id);


        /// <summary>
        /// The caller supplies the archive database and litigation hold state separately. The V2
        /// form below takes them from an ExchangeOnlineMailboxTableItem as returned by
        /// GetExchangeOnlineMailBoxes.
        /// </summary>
        ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled);

        ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailedV2(ExchangeOnlineCredentials credentials, ExchangeOnlineMailboxTableItem exchangeOnlineMailbox);

        /// <summary>
        /// Keyed by tenantId instead of credentials, like the other Graph-style members.
        /// </summary>
        MailboxUsageDetail[] GetMailboxesUsageDetails(string tenantId);

        string GetMailboxTypeIfExists(string tenantId, string userPrincipalName);

        ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// These organization-level reads take only credentials and return lists.
        /// </summary>
        List<ExchangeOnlineRMSTemplate> GetRMSTemplate(ExchangeOnlineCredentials credentials);
        List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(ExchangeOnlineCredentials credentials);
        List<ExchangeOnlineDataClassification> GetDataClassification(ExchangeOnlineCredentials credentials);
        void EnableOrganizationCustomizationIfNotYet(ExchangeOnlineCredentials credentials);

        List<ExchangeOnlineEmptyDistributionListModel> GetEmptyDistributionLists(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// Remove, Update and Move return ResultObject, Create returns a string, and Enable and
        /// Disable return bool. Only the first four take organizationId.
        /// </summary>
        ResultObject RemoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity);

        ResultObject UpdateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule, string identity);

        /// <summary>
        /// The moveUp flag chooses the direction of the move for the rule named by identity.
        /// </summary>
        ResultObject MoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp);

        string CreateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule);

        ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// Takes organizationid, accountName and identity together and returns an array of rule
        /// instances.
        /// </summary>
        ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity);

        bool EnableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity);

        bool DisableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity);

        #region Transport rules
        /// <summary>
        /// getOnlyBasicInfo defaults to false through this interface, so callers must opt in to the
        /// reduced result.
        /// </summary>
        ExchangeOnlineTransportRule[] GetTransportRules(ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo = false);

        /// <summary>
        /// Create returns a string, while update, remove, enable, disable and priority changes
        /// return bool.
        /// </summary>
        string CreateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule);

        bool UpdateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule);

        bool RemoveTransportRule(ExchangeOnlineCredentials credentials, string identity);

        bool EnableTransportRule(ExchangeOnlineCredentials credentials, string identity);

        bool DisableTransportRule(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Sets a rule's position from an explicit int rather than moving it step by step.
        /// </summary>
        bool UpdateTransportRulePriority(ExchangeOnlineCredentials credentials, string identity, int priority);
        #endregion
        #region Exchange Online dynamic distribution groups(Azure AD)

        /// <summary>
        /// identity is optional and defaults to null through this interface.
        /// </summary>
        ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(ExchangeOnlineCredentials credentials, string identity = null);

        /// <summary>
        /// Create returns a string. Each update below takes only the group object, so the target is
        /// identified by data inside that object.
        /// </summary>
        string CreateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group);

        bool UpdateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group);

        bool RemoveExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Each aspect of a dynamic group has a get and update pair sharing one model type,
        /// allowing read-modify-write per aspect.
        /// </summary>
        ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, string identity);

        bool UpdateDynamicDistributionGroupMailTip(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMailTip group);

        ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, string identity);

        bool UpdateDynamicDistributionGroupDeliveryManagement(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDeliveryManagement group);

        ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, string identity);

        bool UpdateDynamicDistributionGroupDelegation(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupDelegation group);

        ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, string identity);

        bool UpdateDynamicDistributionGroupMessageApproval(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupMessageApproval group);

        ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, string identity);

        bool UpdateDynamicDistributionGroupEmailOptions(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroupEmailOptions group);

        /// <summary>
        /// Returns a List of recipients, not an array like the group getter.
        /// </summary>
        List<DynamicDistributionGroupRecipient> GetDynamicDistributionGroupRecipients(ExchangeOnlineCredentials credentials, string identity);

        #endregion

        #region Full mailbox access permissions

        /// <summary>
        /// Two entry points grant full access: this one takes no automapping argument, while the
        /// next takes it explicitly.
        /// </summary>
        bool AddMailboxPermissionFullAccessWithAutomapping(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity);

        bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity, bool automapping);

        /// <summary>
        /// Checks for an existing grant for the same pair of identities used by the add members.
        /// </summary>
        bool IsMailboxPermissionFullAccessExist(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity);

        #endregion
        #region Modern authentication


        /// <summary>
        /// A bool getter paired with a bool setter for the same organization setting.
        /// </summary>
        bool IsOrganizationModernAuthenticationEnabled(ExchangeOnlineCredentials credentials);

        void SetOrganizationModernAuthentication(ExchangeOnlineCredentials credentials, bool modernAuthenticationEnabled);

        #endregion
        #region Unified audit logs

        bool IsUnifiedAuditLogEnabled(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// Filters travel in a GetUnifiedAuditLogsRequest object rather than separate arguments.
        /// </summary>
        List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(ExchangeOnlineCredentials credentials, GetUnifiedAuditLogsRequest request);

        #endregion
        #region Safe links

        /// <summary>
        /// Getters take an identity string and return arrays, creates return a string, and updates
        /// take the whole model.
        /// </summary>
        ExchangeOnlineSafeLinksPolicy[] GetSafeLinksPolicies(ExchangeOnlineCredentials credentials, string identity);

        string CreateSafeLinksPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksPolicy policy);

        void UpdateSafeLinksPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksPolicy policy);

        void RemoveSafeLinksPolicy(ExchangeOnlineCredentials credentials, string identity);

        ExchangeOnlineSafeLinksRule[] GetSafeLinksRules(ExchangeOnlineCredentials credentials, string identity);

        string CreateSafeLinksRule(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksRule rule);

        /// <summary>
        /// Takes only the rule object, so the rule is identified by data inside it.
        /// </summary>
        void UpdateSafeLinksRule(ExchangeOnlineCredentials credentials, ExchangeOnlineSafeLinksRule rule);

        void RemoveSafeLinksRule(ExchangeOnlineCredentials credentials, string identity);

        void EnableSafeLinksRule(ExchangeOnlineCredentials credentials, string identity);

        void DisableSafeLinksRule(ExchangeOnlineCredentials credentials, string identity);
        #endregion
        #region Malware filter

        /// <summary>
        /// Malware filter policies follow the same get, create, update and remove shape as the Safe
        /// Links policies.
        /// </summary>
        ExchangeOnlineMalwareFilterPolicy[] GetMalwareFilterPolicies(ExchangeOnlineCredentials credentials, string identity);

        string CreateMalwareFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineMalwareFilterPolicy policy);

        void UpdateMalwareFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineMalwareFilterPolicy policy);

        void RemoveMalwareFilterPolicy(ExchangeOnlineCredentials credentials, string identity);
        #endregion
        #region PhishPolicy

        /// <summary>
        /// Anti-phish and hosted content filter policies follow the same shape: array getters by
        /// identity, string-returning create, and object-taking update.
        /// </summary>
        ExchangeOnlineAntiPhishPolicy[] GetAntiPhishPolicies(ExchangeOnlineCredentials credentials, string identity);

        string CreateAntiPhishPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineAntiPhishPolicy policy);

        void UpdateAntiPhishPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineAntiPhishPolicy policy);

        void RemoveAntiPhishPolicy(ExchangeOnlineCredentials credentials, string identity);

        ExchangeOnlineHostedContentFilterPolicy[] GetHostedContentFilterPolicies(ExchangeOnlineCredentials credentials, string identity);

        string CreateHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineHostedContentFilterPolicy policy);
        void UpdateHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineHostedContentFilterPolicy policy);
        void RemoveHostedContentFilterPolicy(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Returns the same element type as SearchQuarantineMessages but takes a different request
        /// type.
        /// </summary>
        List<ExchangeOnlineQuarantineMessage> GetQuarantineMessages(ExchangeOnlineCredentials credentials, GetQuarantineMessagesRequest request);


        #endregion
        #region Email triage
        /// <summary>
        /// The summary trace and its detail each take their own request type.
        /// </summary>
        List<ExchangeOnlineMessageTrace> GetMessageTrace(ExchangeOnlineCredentials credentials, GetMessageTraceRequest request);
        List<ExchangeOnlineMessageTraceDetail> GetMessageTraceDetail(ExchangeOnlineCredentials credentials, GetMessageTraceDetailRequest request);

        List<ExchangeOnlineQuarantineMessage> SearchQuarantineMessages(ExchangeOnlineCredentials credentials, SearchQuarantineMessagesRequest request);

        /// <summary>
        /// Header and preview both need the message identity plus a recipient address.
        /// </summary>
        string GetQuarantineMessageHeader(ExchangeOnlineCredentials credentials, string identity, string recipientAddress);

        ExchangeOnlineQuarantineMessagePreview PreviewQuarantineMessage(ExchangeOnlineCredentials credentials, string identity, string recipientAddress);

        ExchangeOnlineQuarantineMessage GetQuarantineMessageByIdentity(ExchangeOnlineCredentials credentials, string identity);

        List<ExchangeOnlineQuarantinePolicy> GetQuarantinePolicies(ExchangeOnlineCredentials credentials);

        /// <summary>
        /// Release and delete both take a request object rather than an identity string.
        /// </summary>
        void ReleaseQuarantineMessage(ExchangeOnlineCredentials credentials, ReleaseQuarantineMessageRequest request);

        void DeleteQuarantineMessage(ExchangeOnlineCredentials credentials, DeleteQuarantineMessageRequest request);

        /// <summary>
        /// Looks up entries by list type and entry strings; creation below returns the items as a
        /// List.
        /// </summary>
        List<ExchangeOnlineTenantAllowBlockListItem> GetTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, string listType, string entry);

        List<ExchangeOnlineTenantAllowBlockListItem> NewTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, NewTenantAllowBlockListItemRequest request);

        void RemoveTenantAllowBlockListItems(ExchangeOnlineCredentials credentials, RemoveTenantAllowBlockListItemRequest request);

        #endregion
        #region Disclaimers
        void CreateDisclaimer(ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer);

        void UpdateDisclaimer(ExchangeOnlineCredentials credentials, ExchangeDisclaimer disclaimer);
        /// <summary>
        /// Add and remove take memberEmail before disclaimerName, while SyncDisclaimerMembers takes
        /// disclaimerName first. Positional arguments must follow each member's order.
        /// </summary>
        void AddDisclaimerMember(ExchangeOnlineCredentials credentials, string memberEmail, string disclaimerName);

        /// <summary>
        /// Method that adds or removes new conditions to disclaimer and return the result list
        /// </summary>
        /// <param name="credentials">Exchange online credentials</param>
        /// <param name="disclaimerName">Name of the disclaimer</param>
        /// <param name="memberEmails">List of email addresses that should be in the disclaimer list in the end</param>
        /// <returns>Array of disclaimer condition email addresses</returns>
        string[] SyncDisclaimerMembers(ExchangeOnlineCredentials credentials, string disclaimerName, string[] memberEmails);
        void RemoveDisclaimerMember(ExchangeOnlineCredentials credentials, string memberEmail, string disclaimerName);

        /// <summary>
        /// Takes both an identity and a name for the disclaimer.
        /// </summary>
        void RemoveDisclaimer(ExchangeOnlineCredentials credentials, string identity, string name);
        #endregion

        #region DKIM
        /// <summary>
        /// Reports the signing state for the given identity as a bool only.
        /// </summary>
        bool GetDkimSigningConfigEnabled(ExchangeOnlineCredentials credentials, string identity);
        #region LessPower
        /// <summary>
        /// The DKIM region is closed only by the final endregion, so the following regions nest
        /// inside it. Regions affect editor folding only and change nothing in the interface.
        /// </summary>
        ExchangeOnlineAdminAuditLogConfig GetAdminAuditLogConfig(ExchangeOnlineCredentials credentials);
        /// <summary>
        /// Takes the same config type that GetAdminAuditLogConfig returns, so settings can be read,
        /// edited and written back.
        /// </summary>
        void UpdateAdminAuditLogConfig(ExchangeOnlineCredentials credentials, ExchangeOnlineAdminAuditLogConfig config);

        #endregion

        #region Config

        bool IsOrganizationDirectSendEnabled(ExchangeOnlineCredentials credentials);

        #endregion

        #region Spam filtering policies

        /// <summary>
        /// The bool check can be used to decide whether to call the getter before setting the
        /// standard protection policy.
        /// </summary>
        bool StandardProtectionPolicyInitialized(ExchangeOnlineCredentials credentials);

        ExchangeOnlineStandardProtectionPolicy GetStandardProtectionPolicy(ExchangeOnlineCredentials credentials);

        void SetStandardProtectionPolicy(ExchangeOnlineCredentials credentials, ExchangeOnlineStandardProtectionPolicy policy);

        /// <summary>
        /// Takes only credentials, unlike SetStandardProtectionPolicy, which needs a full policy
        /// model.
        /// </summary>
        void DisableStandardProtectionPolicy(ExchangeOnlineCredentials credentials);
        #endregion
        #endregion
    }
}
