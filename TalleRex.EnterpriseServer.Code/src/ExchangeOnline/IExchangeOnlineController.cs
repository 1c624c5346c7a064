/*
 * Declares the contract for managing hosted Exchange Online tenants: mailboxes, distribution and
 * dynamic groups, contacts, retention, journaling, connectors, mailbox and transport rules,
 * signatures, devices, caching, email security and the protection policies. Most members are keyed
 * by an int itemId; a few take a packageId or accountId instead, and the global template methods
 * take only a template id or nothing. Reads return project model types, paged wrappers, arrays,
 * Lists or Tasks of them, and writes mostly return void, bool, int, string ids or ResultObject.
 * Several groups follow shared shapes: Get/Set pairs on one model type, single and bulk forms,
 * sync and Task forms, and IsConfigured/Configure/Remove triads.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using TalleRex.EnterpriseServer.Base.HostedSolution;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Contacts;
using TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using TalleRex.Providers.Base.ExchangeOnlineServices.EmailTriage;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Providers.Base.ResultObjects;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline;
/// <summary>
/// Region markers group the members by feature. Some members sit outside the region their names
/// suggest, such as RemoveJournalingRule, which follows the Connectors region.
/// </summary>
public interface IExchangeOnlineController
{
    #region General
    /// <summary>
    /// Takes a packageId rather than an itemId. The int it returns has the same type as the
    /// serviceId argument of GetExchangeOnlineServer below.
    /// </summary>
    int GetMosServiceId(int packageId);
    /// <summary>
    /// The proxy type is written with an inline Core.Server.Client qualifier rather than imported
    /// by a using directive. The timeout is an optional nullable TimeSpan that defaults to null, so
    /// callers that omit it pass no explicit value.
    /// </summary>
    Core.Server.Client.MicrosoftOnlineServicesProxy GetExchangeOnlineServer(int serviceId, int itemId, TimeSpan? timeout = null);

    /// <summary>
    /// Overload pair. The second form adds a required bool withUsingOwnRunSpace, and
    /// GetMailboxUsage and GetMailboxFeatures repeat the same two-overload pattern further down.
    /// </summary>
    ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity);
    ExchangeOnlineMailbox GetExchangeOnlineMailbox(int itemId, string identity, bool withUsingOwnRunSpace);

    /// <summary>
    /// Paged query: startRow and maximumRows pick the window, filterColumn with filterValue narrows
    /// it, and sortColumn orders it, while account types arrive as one string. A call that gives
    /// only the seven required arguments gets writeErrorToLog true and both populateEmailSecurity
    /// and simpleVariant false.
    /// </summary>
    ExchangeOnlineMailboxesPaged GetExchangeOnlineMailboxes(int itemId, string accountTypes, string filterColumn,
        string filterValue, string sortColumn, int startRow, int maximumRows, bool writeErrorToLog = true, bool populateEmailSecurity = false,
        bool simpleVariant = false);
    /// <summary>
    /// Differs from the paged overload by returning a plain array. Its only optional argument is
    /// userPrincipalName, which defaults to null. The five members after it share this
    /// itemId-plus-optional-UPN shape and return arrays synchronously.
    /// </summary>
    ExchangeOnlineMailboxTableItem[] GetExchangeOnlineMailboxes(int itemId, string userPrincipalName = null);
    ExchangeOnlineMailboxSendOnBehalfItem[] GetMailboxesSendOfBehalfUsers(int itemId, string userPrincipalName = null);
    ExchangeOnlineMailboxSendAsItem[] GetMailboxesSensAsUsers(int itemId, string userPrincipalName = null);
    ExchangeOnlineMailboxFullAccessItem[] GetMailboxesFullAccessUsers(int itemId, string userPrincipalName = null);
    ExchangeOnlineMailboxFolderAccessItem[] GetMailboxesCalendarAccessUsers(int itemId, string userPrincipalName = null);
    ExchangeOnlineMailboxFolderAccessItem[] GetMailboxesContactsAccessUsers(int itemId, string userPrincipalName = null);

    /// <summary>
    /// Uses the same paging parameters as the mailbox listing but has no accountTypes argument and
    /// no optional flags.
    /// </summary>
    ExchangeOnlinePublicFoldersPaged GetExchangeOnlinePublicFolders(int itemId, string filterColumn,
                                                       string filterValue, string sortColumn, int startRow, int maximumRows);

    void EnableMailbox(int itemId, string identity);
    void DisableMailbox(int itemId, string identity);
    /// <summary>
    /// Bulk forms of the two methods above. They take a List&lt;string&gt; of identities and return
    /// nothing, so no per-identity outcome is carried by the signature.
    /// </summary>
    void EnableMailboxes(int itemId, List<string> identities);
    void DisableMailboxes(int itemId, List<string> identities);
    /// <summary>
    /// Reads and writes go through the same ExchangeOnlineOutOfOffice type, so a value returned
    /// here fits the settings argument of SetMailboxOofSettings unchanged.
    /// </summary>
    ExchangeOnlineOutOfOffice GetMailboxOofSettings(int itemId, string identity);

    void SetMailboxOofSettings(int itemId, string identity, ExchangeOnlineOutOfOffice settings);

    /// <summary>
    /// Returns a ResultObject instead of void. It also accepts an optional Action named
    /// onMailboxCreated that defaults to null, so callers who need no callback can omit it.
    /// </summary>
    ResultObject CreateExchangeOnlineMailbox(int itemId, string mailboxName, string password,
        ExchangeOnlineMailboxGeneral generalInfo, Action onMailboxCreated = null);

    /// <summary>
    /// Unlike most mailbox members, it takes an accountId alongside the itemId rather than a
    /// mailbox identity string.
    /// </summary>
    void SetupAutomaticMailboxRules(int itemId, int accountId);

    /// <summary>
    /// Takes the new account type as an int accountTypeId and returns an int.
    /// </summary>
    int SetMailBoxType(int itemId, string identity, int accountTypeId);

    ExchangeOnlineMailboxGeneral GetExchangeOnlineMaiboxGeneralData(int itemId, string mailboxName);
    ExchangeOnlineMailboxContactInformation GetExchangeOnlineMaiboxContactInformation(int itemId, string mailboxName);
    ExchangeOnlineMailboxMailTips GetExchangeOnlineMaiboxMailTip(int itemId, string mailboxName);
    /// <summary>
    /// Single-identity form. The array form below returns one flat List for all identities, so the
    /// return type alone does not group addresses per identity.
    /// </summary>
    List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(int itemId, string identity);
    List<ExchangeOnlineEmailAddress> GetMailboxesEmailAddress(int itemId, string[] identities);
    /// <summary>
    /// Get/Set pair sharing ExchangeOnlineMailboxMailFlow, so a returned object can be edited and
    /// passed back to SetMailboxMailFlow.
    /// </summary>
    ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(int itemId, string identity);
    void SetMailboxMailFlow(int itemId, string identity, ExchangeOnlineMailboxMailFlow mailFlow);

    /// <summary>
    /// Reading returns ExchangeOnlineMailboxOrganization, but SaveMailboxOrganization takes a
    /// separate ExchangeOnlineMailboxOrganizationUpdate. Member-of and delegation use the same
    /// split between read and update types.
    /// </summary>
    ExchangeOnlineMailboxOrganization GetMailboxOrganization(int itemId, string mailboxName);
    ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName);
    ExchangeOnlineMailboxUsage GetMailboxUsage(int itemId, string mailboxName, bool withUsingOwnRunSpace);

    /// <summary>
    /// Keyed by userPrincipalName rather than identity or mailboxName, and it returns a string
    /// rather than a bool.
    /// </summary>
    string GetMailboxTypeIfExists(int itemId, string userPrincipalName);
    ExchangeOnlineMailboxDelegation GetMailboxDelegation(int itemId, string mailboxName);

    /// <summary>
    /// Takes only an itemId and returns a single delegation object rather than a collection, unlike
    /// the plural array getters above.
    /// </summary>
    ExchangeOnlineMailboxDelegation GetMailboxesDelegation(int itemId);

    /// <summary>
    /// Returns one group by identity; the listing members further down return paged or list forms
    /// instead.
    /// </summary>
    ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(
        int itemId,
        string identity
        );

    /// <summary>
    /// Task-returning single-mailbox counterparts of the plural array getters above. They take a
    /// required mailboxName instead of an optional UPN and must be awaited.
    /// </summary>
    Task<ExchangeOnlineMailboxSendOnBehalfItem[]> GetMailboxSendOnBehalfUsers(int itemId, string mailboxName);
    Task<ExchangeOnlineMailboxSendAsItem[]> GetMailboxSendAsUsers(int itemId, string mailboxName);
    Task<ExchangeOnlineMailboxFullAccessItem[]> GetMailboxFullAccessUsers(int itemId, string mailboxName);
    Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxCalendarAccessUsers(int itemId, string mailboxName);
    Task<ExchangeOnlineMailboxFolderAccessItem[]> GetMailboxContactsAccessUsers(int itemId, string mailboxName);
    /// <summary>
    /// The next method has the same return type and also takes only itemId, so the two are
    /// interchangeable at the type level even though their names point to different sources.
    /// </summary>
    Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesByItemId(int itemId);

    Task<ExchangeOnlineMailboxTableItem[]> GetExchangeOnlineMailboxesFromGraph(int itemId);

    void RemoveMailboxFromSendAsPermissions(int itemId, string mailboxName);
    /// <summary>
    /// Distribution groups and mail-enabled security groups share this parameter list and the
    /// ExchangeOnlineDistributionGroupsPaged return type.
    /// </summary>
    ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineDistributionGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    /// <summary>
    /// Unpaged listing that returns a List of table items rather than a paged wrapper.
    /// </summary>
    List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroupsFromExchange(int itemId);
    bool DistributionGroupWithEmailAddressExists(int itemId, string emailAddress);
    ExchangeOnlineDistributionGroupsPaged GetExchangeOnlineMailEnabledSecurityGroups(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(int itemId, string identity);
    /// <summary>
    /// Has exactly the same parameters and return type as GetDistributionGroupGeneralSettings; at
    /// this level the two differ only by name.
    /// </summary>
    ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettingsWithoutLog(int itemId, string identity);
    /// <summary>
    /// Takes no separate identity argument, unlike SetDistributionGroupManagers and the other group
    /// setters, so the settings object is the only thing passed besides itemId.
    /// </summary>
    void SetDistributionGroupGeneralSettings(int itemId, ExchangeOnlineDistributionGroupGeneralSettings newSettings);
    /// <summary>
    /// Managers are passed as ExchangeOnlineAccount[], the same type GetAccount returns.
    /// </summary>
    void SetDistributionGroupManagers(int itemId, string identity, ExchangeOnlineAccount[] managedBy);
    void AddDistributionGroupMember(int itemId, string groupName, string mailboxPrimaryEmailAddress);
    /// <summary>
    /// Both creation methods take the same ExchangeOnlineCreateDistributionGroup model and return
    /// nothing, so no new identity is handed back.
    /// </summary>
    void CreateDistributionGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup);
    void CreateMailEnabledSecurityGroup(int itemId, ExchangeOnlineCreateDistributionGroup newGroup);
    /// <summary>
    /// Takes ExchangeAccount[], the type returned by the methods in the database region, rather
    /// than the ExchangeOnlineAccount model.
    /// </summary>
    void ImportDistributionGroupsFromExchange(int itemId, ExchangeAccount[] groupsForImport);

    void DeleteDistributionGroup(int itemId, string identifier);
    List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAddresses(int itemId, string identity);
    void SetDistributionGroupEmailAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses);
    /// <summary>
    /// Checks one address object at a time and returns a bool.
    /// </summary>
    bool CheckEmailAdressesAvailability(int itemId, ExchangeOnlineEmailAddress address);
    ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(int itemId, string mailboxName);
    /// <summary>
    /// Returns full group objects, while SetDistributionGroupMemberOf takes a separate
    /// ExchangeOnlineDistributionGroupMemberOfUpdate.
    /// </summary>
    List<ExchangeOnlineDistributionGroup> GetDistributionGroupMemberOf(int itemId, string identity);
    void SetDistributionGroupMemberOf(int itemId, string identity, ExchangeOnlineDistributionGroupMemberOfUpdate update);
    ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(int itemId, string identity);
    void SetDistributionGroupPermissions(int itemId, string identity, ExchangeOnlineDistributionGroupPermissions permissions);
    ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(int itemId, string identity);
    void SetDistributionGroupMailFlow(int itemId, string identity, ExchangeOnlineDistributionGroupMailFlow mailFlow);

    /// <summary>
    /// The save methods that follow mostly pair an itemId and mailbox name with one model object
    /// and return void.
    /// </summary>
    void SaveExchangeOnlineMailboxGeneralData(int itemId, string mailboxName, ExchangeOnlineMailboxGeneral generalInfo);

    void SaveExchangeOnlineMailboxCustomAttributes(int itemId, string mailboxName, ExchangeOnlineMailBoxCustomAttributes attributes);
    void SaveExchangeOnlineMailboxContactInformation(int itemId, string mailboxName, ExchangeOnlineMailboxContactInformation contact);
    void SaveExchangeOnlineMailboxTip(int itemId, string mailboxName, ExchangeOnlineMailboxMailTips tip);
    /// <summary>
    /// The only address save here that also takes an accountId, next to the identity and the full
    /// List of addresses.
    /// </summary>
    void SaveMailBoxAddresses(int itemId, string identity, List<ExchangeOnlineEmailAddress> addresses, int accountId);
    /// <summary>
    /// Adds one address given as a plain string and needs the ExchangeOnlineRecipientType that goes
    /// with it.
    /// </summary>
    void AddMailBoxAddress(int itemId, string identity, string address, ExchangeOnlineRecipientType recipientType);
    void SaveMailboxOrganization(int itemId, string mailboxName, ExchangeOnlineMailboxOrganizationUpdate organization);
    void SaveMailboxMemberOf(int itemId, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList);
    void SaveMailboxDelegation(int itemId, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation);

    /// <summary>
    /// Takes both a forwarding account name and a forwarding SMTP address, plus enableForwarding
    /// and forwardToBoth flags. None of the four has a default, so every call supplies all of them.
    /// </summary>
    void SetForwardingAddress(int itemId, string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress, bool forwardToBoth);
    // Archive Feature
    List<string> GetArchiveEnabledMailboxes(int itemId);
    /// <summary>
    /// Overload pair with the withUsingOwnRunSpace flag. The save method below additionally needs
    /// an accountId.
    /// </summary>
    ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName);
    ExchangeOnlineMailoboxFeatures GetMailboxFeatures(int itemId, string mailboxName, bool withUsingOwnRunSpace);
    void SaveMailboxFeatures(int itemId, int accountId, string mailboxName, ExchangeOnlineMailoboxFeatures features);

    // Handle Mailbox Managed Folder Assistant
    void StartManagedFolderAssistant(int itemId, string mailboxName);

    /// <summary>
    /// The sent-as setting and the send-on-behalf setting below are changed by separate calls, each
    /// taking one bool.
    /// </summary>
    void SetMailboxMessageCopyForSentAsEnabled(int itemId, string mailboxName, bool messageCopyForSentAsEnabled);

    void SetMailboxMessageCopyForSendOnBehalfEnabled(int itemId, string mailboxName, bool messageCopyForSendOnBehalfEnabled);

    bool CheckIfDomainIsAccepted(int itemId, string domain);
    /// <summary>
    /// Resolves a UPN to an int account id within the itemId's organization.
    /// </summary>
    int GetAccountIdByEoIdentity(int itemId, string upn);
    ExchangeOnlineAccount GetAccount(int itemId, string identity);
    /// <summary>
    /// Filters by the ExchangeAccountType enum rather than the accountTypes string used by the
    /// mailbox listings.
    /// </summary>
    List<string> GetMailboxesPrimaryEmailAddress(int itemId, ExchangeAccountType accountType);
    /// <summary>
    /// Contacts use the same paging parameter set as the other paged listings.
    /// </summary>
    ExchangeOnlineContactsPaged GetMailContactsPaged(int itemId, string filterColumn,
                                                       string filterValue, string sortColumn, int startRow,
                                                       int maximumRows);
    void RemoveContact(int itemId, string identity);
    void CreateContact(int itemId, ExchangeOnlineCreateContact newContact);
    ExchangeOnlineContact GetContact(int itemId, string identity);
    void SetContact(int itemId, string identity, ExchangeOnlineContact contact);
    ExchangeOnlineContactMailFlow GetContactMailFlow(int itemId, string identity);
    void SetContactMailFlow(int itemId, string identity, ExchangeOnlineContactMailFlow flow);

    #region Retention Policy
    /// <summary>
    /// Within retention, tag create and update return ResultObject, while policy create and update
    /// return void.
    /// </summary>
    ExchangeOnlineRetentionPolicyTagsPaged GetRetentionPolicyTags(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(int itemId, string identity);
    ResultObject CreateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag);
    ResultObject UpdateRetentionPolicyTag(int itemId, ExchangeOnlineRetentionPolicyTag tag);
    void RemoveRetentionPolicyTag(int itemId, string identity);
    ExchangeOnlineRetentionPoliciesPaged GetRetentionPolicies(int itemId, string filterColumn, string filterValue, string sortColumn, int startRow, int maximumRows);
    ExchangeOnlineRetentionPolicy GetRetentionPolicy(int itemId, string identity);
    void CreateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy);
    void UpdateRetentionPolicy(int itemId, ExchangeOnlineRetentionPolicy policy);
    void RemoveRetentionPolicy(int itemId, string identity);
    #endregion

    #region Journaling
    /// <summary>
    /// Journaling members take itemId plus a model or an identity; the removal method is declared
    /// after the Connectors region.
    /// </summary>
    ExchangeOnlineTransportConfig GetTransportConfig(int itemId);
    void CreateJournalingRuleContact(int itemId, ExchangeOnlineJournalingRuleContact contact);

    void SetAlternateJournalingAddress(int itemId, ExchangeOnlineAccount account);
    /// <summary>
    /// Paged form; GetJournalingRules below returns the whole set as a List.
    /// </summary>
    ExchangeOnlineJournalingRulesPaged GetJournalingRulesPaged(int itemId, string filterColumn,
                                                               string filterValue, string sortColumn, int startRow,
                                                               int maximumRows);

    List<ExchangeOnlineJournalingRule> GetJournalingRules(int itemId);

    ExchangeOnlineJournalingRule GetJournalingRule(int itemId, string identity);
    void CreateJournalingRule(int itemId, ExchangeOnlineJournalingRule rule);
    /// <summary>
    /// Identity and rule are passed separately, so the target does not come from the rule object
    /// alone.
    /// </summary>
    void UpdateJournalingRule(int itemId, string identity, ExchangeOnlineJournalingRule rule);

    #endregion
    #region Connectors
    /// <summary>
    /// The inbound list comes back as an array, the outbound list as a List.
    /// </summary>
    ExchangeOnlineInboundConnector[] GetInboundConnectorList(int itemId);
    ExchangeOnlineInboundConnector GetInboundConnector(int itemId, string identity);
    void SetInboundConnector(int itemId, ExchangeOnlineInboundConnector connector);
    /// <summary>
    /// Takes the same connector type as SetInboundConnector, while enabling and removal work by
    /// identity string.
    /// </summary>
    void UpdateEnhancedFiltersInboundConnector(int itemId, ExchangeOnlineInboundConnector connector);
    void SetEnabledInboundConnector(int itemId, string identity, bool enabled);
    void RemoveInboundConnector(int itemId, string identity);
    List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(int itemId);
    ExchangeOnlineOutboundConnector GetOutboundConnector(int itemId, string identity);
    void SetOutboundConnector(int itemId, ExchangeOnlineOutboundConnector connector);
    #endregion

    void RemoveJournalingRule(int itemId, string identity);

    /// <summary>
    /// Statistics are read by identity and returned as one object.
    /// </summary>
    ExchangeOnlineMailboxStatistics GetMailboxStatistics(int itemId, string identity);

    /// <summary>
    /// accountTypes is optional here and has a default value, unlike the required accountTypes of
    /// the paged mailbox listing.
    /// </summary>
    List<ExchangeAccount> GetExchangeOnlineAccounts(int itemId, string accountTypes = "");

    /// <summary>
    /// The argument order is accountId, emailSignatureId, itemId, with itemId last, unlike nearly
    /// every other member. Positional callers must follow this order.
    /// </summary>
    void SetMailBoxSignatureJustWriteToDb(int accountId, int emailSignatureId, int itemId);
    /// <summary>
    /// Sets one signature synchronously by account name. The Task forms below set both an email and
    /// a reply signature id, by identity or by accountId.
    /// </summary>
    void SetMailBoxSignatureByAccountName(int itemId, string identity, int emailSignatureId);
    Task SetMailBoxSignaturesByAccountName(int itemId, string identity, int emailSignatureId, int replySignatureId);

    Task SetMailBoxSignaturesByAccountId(int itemId, int accountId, int emailSignatureId, int replySignatureId);
    /// <summary>
    /// isSetupToDefault defaults to false.
    /// </summary>
    void UpdateOrganizationEmailSignatures(int itemId, bool isSetupToDefault = false);

    #region Mobile Devices

    /// <summary>
    /// Devices are listed by mailbox identity but then addressed by deviceId for fetch, wipe,
    /// cancel and removal.
    /// </summary>
    ExchangeOnlineMobileDevice[] GetMobileDevices(int itemId, string identity);
    ExchangeOnlineMobileDevice GetMobileDevice(int itemId, string deviceId);
    void WipeDataFromDevice(int itemId, string deviceId);
    void CancelRemoteWipeRequest(int itemId, string deviceId);
    void RemoveDevice(int itemId, string deviceId);
    #endregion

    #region Diskspace

    /// <summary>
    /// Three entry points: one returns an int, one takes a single object argument matching the
    /// shape of ParameterizedThreadStart and WaitCallback, and an Internal form returns void.
    /// </summary>
    int CalculateExchangeOnlineOrganizationDiskspace(int itemId);
    void CalculateExchangeOnlineOrganizationDiskspaceAsync(object objPrms);
    void CalculateExchangeOnlineOrganizationDiskSpaceInternal(int itemId);
    #endregion

    #region Caching

    /// <summary>
    /// Cache members take no itemId except ClearItemFromCache, and CountOfCachedRunspaceItems
    /// reports a count as an int.
    /// </summary>
    void ClearCache();
    void ClearExpiredItemsOfCache();
    int CountOfCachedRunspaceItems();
    void ClearItemFromCache(int itemId);
    #endregion

    /// <summary>
    /// Besides the identity, the caller supplies an archive database name and the litigation hold
    /// state.
    /// </summary>
    ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(int itemId, string identity,
                                                                               string archiveDatabase, bool litigationHoldEnabled);

    #region MailBox Rules
    /// <summary>
    /// Rule association works per accountId rather than per itemId.
    /// </summary>
    List<ExchangeOnlineMailboxRuleInstance> GetExchangeOnlineMailboxAssociatedRules(int accountId);

    /// <summary>
    /// Rules arrive as model objects and logErrors defaults to true. Dissociation below takes rule
    /// names as a string array, and both return an int.
    /// </summary>
    int AssociateExchangeOnlineMailboxRules(int accountId,
        List<ExchangeOnlineAssociateMailboxRuleModel> rules, bool logErrors = true);

    int DissociateExchangeOnlineMailboxRules(int accountId, string[] rules);

    /// <summary>
    /// itemId is a nullable int here and in the next two members and the apply/remove-to-all pair,
    /// so null is accepted where other members require a value.
    /// </summary>
    ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(int? itemId, int mailboxRuleId, bool isGlobalRule);
    List<ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRules(int? itemId);
    int GetExchangeOnlineMailboxOrgRulesCount(int? itemId, bool includeExchangeGlobalRules = false);
    /// <summary>
    /// Add, update and delete of rule definitions take no itemId and each return an int.
    /// </summary>
    int AddExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule);
    int UpdateExchangeOnlineMailboxRule(ExchangeOnlineMailboxRule mailboxRule);
    int DeleteExchangeOnlineMailboxRule(int mailboxRuleId);
    int CreateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId);

    /// <summary>
    /// Instance updates need the rule, the accountId and the instance identity string together.
    /// </summary>
    int UpdateExchangeOnlineMailboxRuleInstance(ExchangeOnlineMailboxRule mailboxRule, int accountId, string identity);

    ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(int accountId, string identity);

    /// <summary>
    /// The direction flag is named moveUp here but moveDown on MoveTransportRule, so passing true
    /// names opposite directions in the two methods.
    /// </summary>
    int MoveExchangeOnlineMailboxRule(int accountId, string identity, bool moveUp);

    ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(int itemId);

    /// <summary>
    /// Apply and remove both take the rule id, a nullable itemId and an isExchangeGlobalRule flag,
    /// and return nothing.
    /// </summary>
    void ExchangeOnlineMailboxRuleApplyToAll(int ruleId, int? itemId, bool isExchangeGlobalRule);

    void ExchangeOnlineMailboxRuleRemoveFromAll(int ruleId, int? itemId, bool isExchangeGlobalRule);
    /// <summary>
    /// Enable and disable are keyed by accountId and identity and report a bool.
    /// </summary>
    bool EnableMailboxRule(int accountId, string identity);
    bool DisableMailboxRule(int accountId, string identity);
    bool GetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId);
    void SetIsMailboxRuleAutomatic(int itemId, int mailboxRuleId, bool value);

    #endregion

    #region Transport Rules

    /// <summary>
    /// getOnlyBasicInfo defaults to true for the list but false for the single-rule fetch below, so
    /// omitting it gives different detail levels.
    /// </summary>
    List<ExchangeOnlineTransportRule> GetTransportRules(int itemId, bool getOnlyBasicInfo = true);
    ExchangeOnlineTransportRule GetTransportRule(int itemId, string identity, bool getOnlyBasicInfo = false);
    /// <summary>
    /// Creation returns a string, while update, remove, enable, disable and move return bool.
    /// </summary>
    string CreateTransportRule(int itemId, ExchangeOnlineTransportRule rule);
    bool UpdateTransportRule(int itemId, ExchangeOnlineTransportRule rule);

    bool RemoveTransportRule(int itemId, string identity);

    bool EnableTransportRule(int itemId, string identity);

    bool DisableTransportRule(int itemId, string identity);

    bool MoveTransportRule(int itemId, string identity, bool moveDown);

    /// <summary>
    /// Takes no parameters; the import list below is the per-itemId variant.
    /// </summary>
    List<GlobalExchangeOnlineTransportRuleTemplate> GetGlobalTransportRuleTemplates();

    List<GlobalExchangeOnlineTransportRuleTemplateForImport> GetGlobalTransportRuleTemplatesForImport(int itemId);

    GlobalExchangeOnlineTransportRuleTemplate GetGlobalTransportRuleTemplate(int id);

    /// <summary>
    /// Adding returns an int, while update and delete return void.
    /// </summary>
    int AddGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplate template);

    void UpdateGlobalTransportRuleTemplate(GlobalExchangeOnlineTransportRuleTemplate template);

    void DeleteGlobalTransportRuleTemplate(int id);

    /// <summary>
    /// Imports several templates by an int array of ids and returns a List of result items.
    /// </summary>
    List<ImportGlobalExchangeOnlineTransportRuleResultItem> ImportGlobalTransportRuleTemplates(int itemId, int[] templateIds);

    void SetupAutomaticTransportRules(int itemId);
    #endregion

    #region ExchangeOnlineDynamicDistributionGroups

    /// <summary>
    /// Create returns a string and update returns a bool; each later tab pair below follows this
    /// get-by-identity, update-by-model shape with its own model type.
    /// </summary>
    List<ExchangeOnlineDynamicDistributionGroup> GetExchangeOnlineDynamicDistributionGroups(int itemId);

    string CreateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group);

    bool UpdateExchangeOnlineDynamicDistributionGroup(int itemId, ExchangeOnlineDynamicDistributionGroup group);

    ExchangeOnlineDynamicDistributionGroup GetExchangeOnlineDynamicDistributionGroup(int itemId, string identity);

    bool RemoveExchangeOnlineDynamicDistributionGroup(int itemId, string identity);

    // Mail Tip Tab
    ExchangeOnlineDynamicDistributionGroupMailTip GetDynamicDistributionGroupMailTip(int itemId, string identity);

    bool UpdateDynamicDistributionGroupMailTip(int itemId, ExchangeOnlineDynamicDistributionGroupMailTip group);

    // Delivery Management
    ExchangeOnlineDynamicDistributionGroupDeliveryManagement GetDynamicDistributionGroupDeliveryManagement(
        int itemId, string identity);

    bool UpdateDynamicDistributionGroupDeliveryManagement(int itemId,
        ExchangeOnlineDynamicDistributionGroupDeliveryManagement group);

    // Delegation
    ExchangeOnlineDynamicDistributionGroupDelegation GetDynamicDistributionGroupDelegation(int itemId,
        string identity);

    bool UpdateDynamicDistributionGroupDelegation(int itemId, ExchangeOnlineDynamicDistributionGroupDelegation group);

    // Message Approval
    ExchangeOnlineDynamicDistributionGroupMessageApproval GetDynamicDistributionGroupMessageApproval(
        int itemId, string identity);

    bool UpdateDynamicDistributionGroupMessageApproval(int itemId,
        ExchangeOnlineDynamicDistributionGroupMessageApproval group);

    // Email Options
    ExchangeOnlineDynamicDistributionGroupEmailOptions GetDynamicDistributionGroupEmailOptions(
        int itemId, string identity);

    bool UpdateDynamicDistributionGroupEmailOptions(int itemId,
        ExchangeOnlineDynamicDistributionGroupEmailOptions group);

    // Recipient 
    List<DynamicDistributionGroupRecipient> GetDynamicDistributionGroupRecipients(int itemId, string identity);

    #endregion

    #region OME, RMS Templates
    /// <summary>
    /// Each of these three reads takes only itemId and returns a List.
    /// </summary>
    List<ExchangeOnlineRMSTemplate> GetRMSTemplate(int itemId);
    List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(int itemId);

    List<ExchangeOnlineDataClassification> GetDataClassification(int itemId);
    #endregion

    #region Email Security
    /// <summary>
    /// Direct and BackgroundTask forms share identical parameters. restoreDailyJournalEmailState
    /// defaults to false on all three security setters.
    /// </summary>
    void SetEmailSecurityForMultipleUsers(int itemId, List<string> identities, bool security, bool restoreDailyJournalEmailState = false);
    void SetEmailSecurityForMultipleUsersBackgroundTask(int itemId, List<string> identities, bool security, bool restoreDailyJournalEmailState = false);
    /// <summary>
    /// The single-identity form returns an int, unlike the void bulk forms above.
    /// </summary>
    int SetEmailSecurity(int itemId, string identity, bool security, bool restoreDailyJournalEmailState = false);
    bool IsEmailSecurityEnabled(int itemId, string identity);
    void SetDailyJournalEmailForMultipleUsers(int itemId, List<string> identities, bool enabled, Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency);
    void SetDailyJournalEmailForMultipleUsersBackgroundTask(int itemId, List<string> identities, bool enabled, Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency);
    /// <summary>
    /// Enabling requires a report frequency, while DisableDailyJournalEmail takes only the
    /// identity; both return an int.
    /// </summary>
    int EnableDailyJournalEmail(int itemId, string identity, Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency);
    /// <summary>
    /// Queue and Run forms take the same arguments, including an int createdBy and an
    /// enableAutoExpandingArchive flag.
    /// </summary>
    void QueueEnableArchiveForMultipleMailboxes(int itemId, List<int> accountIds, bool enableAutoExpandingArchive, int createdBy);
    void RunEnableArchiveForMultipleMailboxes(int itemId, List<int> accountIds, bool enableAutoExpandingArchive, int createdBy);
    int DisableDailyJournalEmail(int itemId, string identity);
    /// <summary>
    /// dbCheckOnly has no default, so every caller states it.
    /// </summary>
    bool IsDailyJournalEmailEnabled(int itemId, string identity, bool dbCheckOnly);
    Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(int itemId, string identity);
    #endregion

    #region Database methods of Controller
    /// <summary>
    /// The next three reads return ExchangeAccount by id or ids; the WithOnlineTypes form has the
    /// same signature as GetAccountById.
    /// </summary>
    ExchangeAccount GetAccountById(int itemId, int accountId);
    List<ExchangeAccount> GetAccountsByIds(int itemId, int[] accountIds);
    ExchangeAccount GetAccountByIdWithOnlineTypes(int itemId, int accountId);

    ExchangeAccount GetExchangeAccountByUpn(int itemId, string upn);

    /// <summary>
    /// Every parameter except alternateEmailAddress, which defaults to null, is required.
    /// deviceProfileOverride is a nullable int, so null is a valid argument for it.
    /// </summary>
    int AddAccountToDB(int itemId, ExchangeAccountType accountType, string accountName, string displayName, string primaryEmailAddress, bool mailEnabledPublicFolder, MailboxManagerActions mailboxManagerActions, string samAccountName, string accountPassword, int mailboxPlanId, string subscriberNumber, string twoFactorProvider, int? deviceProfileOverride, string alternateEmailAddress = null);
    void UpdateAccountAtDB(ExchangeAccount account);
    /// <summary>
    /// Returns a List of ExchangeAccount and takes both an email address and the id of the list
    /// being synced.
    /// </summary>
    List<ExchangeAccount> DeleteStaleDistributionListRecords(int itemId, string emailAddress, int listBeingSyncedAccountId);
    void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate);
    /// <summary>
    /// Overload that takes a caller-supplied UnitOfWork, letting the save join a unit of work the
    /// caller already holds.
    /// </summary>
    void SaveAccountEmailAddressesToDB(int accountId, List<ExchangeOnlineEmailAddress> emailAddressesToUpdate,
        UnitOfWork unitOfWork);
    #endregion
    void EnableOrganizationCustomizationIfNotYet(int itemId);
    List<ExchangeOnlineEmptyDistributionListModel> GetEmptyDistributionLists(int itemId);
    /// <summary>
    /// suppressErrorLog defaults to false here and on the other members that carry it.
    /// </summary>
    bool IsOrganizationModernAuthenticationEnabled(int itemId, bool suppressErrorLog = false);
    void SetOrganizationModernAuthentication(int itemId, bool modernAuthenticationEnabled);
    bool IsExchangeOnlineExists(int packageId);
    bool CheckExchangeOnlineLicensesUsing(int itemId);
    bool IsUnifiedAuditLogEnabled(int itemId);
    List<ExchangeOnlineUnifiedAuditLog> GetUnifiedAuditLogs(int itemId, GetUnifiedAuditLogsRequest request);
    ExchangeOnlineSafeLinksPolicy[] GetSafeLinksPolicies(int itemId, string identity, bool suppressErrorLog = false);

    string CreateSafeLinksPolicy(int itemId, ExchangeOnlineSafeLinksPolicy policy);

    void UpdateSafeLinksPolicy(int itemId, ExchangeOnlineSafeLinksPolicy policy);

    void RemoveSafeLinksPolicy(int itemId, string identity);
    ExchangeOnlineSafeLinksRule[] GetSafeLinksRules(int itemId, string identity, bool suppressErrorLog = false);
    string CreateSafeLinksRule(int itemId, ExchangeOnlineSafeLinksRule rule);
    void UpdateSafeLinksRule(int itemId, ExchangeOnlineSafeLinksRule rule);
    void RemoveSafeLinksRule(int itemId, string identity);
    /// <summary>
    /// SafeLinks follows an IsConfigured/Configure/Remove triad over domains and do-not-rewrite URL
    /// arrays; spam filtering and standard protection repeat it with their own config types.
    /// </summary>
    bool Microsoft365SecuritySafeLinksSettingsIsConfigured(int itemId, string[] domains, string[] doNotRewriteUrls, bool suppressErrorLog = false);

    void Microsoft365SecuritySafeLinksSettingsConfigure(int itemId, string[] domains, string[] doNotRewriteUrls);

    void Microsoft365SecuritySafeLinksSettingsRemove(int itemId);

    /// <summary>
    /// The two license-existence checks take a packageId, not an itemId.
    /// </summary>
    bool Microsoft365SecuritySafeLinksLicenseExists(int packageId);
    /// <summary>
    /// Malware, anti-phish and hosted content filter policies share one shape: an array getter by
    /// identity with suppressErrorLog, create returning a string, update and remove returning void.
    /// </summary>
    ExchangeOnlineMalwareFilterPolicy[] GetMalwareFilterPolicies(int itemId, string identity, bool suppressErrorLog = false);

    string CreateMalwareFilterPolicy(int itemId, ExchangeOnlineMalwareFilterPolicy policy);

    void UpdateMalwareFilterPolicy(int itemId, ExchangeOnlineMalwareFilterPolicy policy);

    void RemoveMalwareFilterPolicy(int itemId, string identity);
    ExchangeOnlineAntiPhishPolicy[] GetAntiPhishPolicies(int itemId, string identity, bool suppressErrorLog = false);

    string CreateAntiPhishPolicy(int itemId, ExchangeOnlineAntiPhishPolicy policy);

    void UpdateAntiPhishPolicy(int itemId, ExchangeOnlineAntiPhishPolicy policy);

    void RemoveAntiPhishPolicy(int itemId, string identity);
    ExchangeOnlineHostedContentFilterPolicy[] GetHostedContentFilterPolicies(int itemId, string identity, bool suppressErrorLog = false);
    string CreateHostedContentFilterPolicy(int itemId, ExchangeOnlineHostedContentFilterPolicy policy);
    void UpdateHostedContentFilterPolicy(int itemId, ExchangeOnlineHostedContentFilterPolicy policy);

    void RemoveHostedContentFilterPolicy(int itemId, string identity);
    bool Microsoft365SecuritySpamFilteringSettingsIsConfigured(int itemId, EsEoSpamFilteringConfigs esEoSpamFilteringConfigs, bool suppressErrorLog = false);
    void Microsoft365SecuritySpamFilteringSettingsConfigure(int itemId, EsEoSpamFilteringConfigs esEoSpamFilteringConfigs);
    void Microsoft365SecuritySpamFilteringSettingsRemove(int itemId);
    /// <summary>
    /// The plain getter takes only itemId, while SearchQuarantineMessages takes a request object;
    /// both return arrays.
    /// </summary>
    ExchangeOnlineQuarantineMessage[] GetQuarantineMessages(int itemId);
    ExchangeOnlineMessageTrace[] GetMessageTrace(int itemId, GetMessageTraceRequest request);
    ExchangeOnlineMessageTraceDetail[] GetMessageTraceDetail(int itemId, GetMessageTraceDetailRequest request);
    ExchangeOnlineQuarantineMessage[] SearchQuarantineMessages(int itemId, SearchQuarantineMessagesRequest request);
    string GetQuarantineMessageHeader(int itemId, string identity, string recipientAddress);

    /// <summary>
    /// Quarantined messages are addressed by identity plus recipientAddress for header and preview
    /// reads.
    /// </summary>
    ExchangeOnlineQuarantineMessagePreview PreviewQuarantineMessage(int itemId, string identity,
        string recipientAddress);

    ExchangeOnlineQuarantineMessage GetQuarantineMessageByIdentity(int itemId, string identity);
    ExchangeOnlineQuarantinePolicy[] GetQuarantinePolicies(int itemId);

    /// <summary>
    /// Release and delete each take a request object and return nothing.
    /// </summary>
    void ReleaseQuarantineMessage(int itemId, ReleaseQuarantineMessageRequest request);
    void DeleteQuarantineMessage(int itemId, DeleteQuarantineMessageRequest request);
    /// <summary>
    /// Allow/block entries are filtered by listType and entry strings; adding takes a request
    /// object and returns an array of items.
    /// </summary>
    ExchangeOnlineTenantAllowBlockListItem[] GetTenantAllowBlockListItems(int itemId, string listType, string entry);
    ExchangeOnlineTenantAllowBlockListItem[] NewTenantAllowBlockListItems(int itemId, NewTenantAllowBlockListItemRequest request);
    void RemoveTenantAllowBlockListItems(int itemId, RemoveTenantAllowBlockListItemRequest request);
    /// <summary>
    /// Both the domain's int id and its name are required.
    /// </summary>
    bool GetDkimSigningConfigEnabled(int itemId, int domainId, string domainName);
    ExchangeOnlineInboundConnector GetExchangeOnlineInboundConnectorByDomainName(int itemId, int domainId,
        string domainName);
    /// <summary>
    /// Grants full access of one identity to another, with an automapping flag, and returns a bool.
    /// </summary>
    bool AddMailboxPermissionFullAccess(int itemId, string accessForIdentity, string accessByIdentity, bool automapping);
    Task HideMailboxFromAddressLists(int itemId, string identity);
    /// <summary>
    /// The disclaimer members name their first argument orgItemId rather than itemId and return
    /// Tasks that must be awaited.
    /// </summary>
    Task SetDisclaimer(int orgItemId, ExchangeDisclaimer disclaimer, bool create);
    Task AddDisclaimerMember(int orgItemId, int accountId, int disclaimerId);
    Task RemoveDisclaimerMember(int orgItemId, int accountId, int disclaimerId);
    Task RemoveDisclaimer(int orgItemId, int disclaimerId);
    /// <summary>
    /// updateAccountsWithoutDisclaimer has no default, so callers always choose it.
    /// </summary>
    Task UpdateOrganizationEmailDisclaimerSettings(int itemId, ExchangeDisclaimerSettings settings, bool updateAccountsWithoutDisclaimer);
    /// <summary>
    /// The getter and the updater both accept suppressErrorLog with a default of false.
    /// </summary>
    ExchangeOnlineAdminAuditLogConfig GetAdminAuditLogConfig(int itemId, bool suppressErrorLog = false);
    void UpdateAdminAuditLogConfig(int itemId, ExchangeOnlineAdminAuditLogConfig config, bool suppressErrorLog = false);
    bool IsOrganizationDirectSendEnabled(int itemId, bool suppressErrorLog = false);

    /// <summary>
    /// The standard protection triad takes EsEoStandardProtectionPolicyConfigs; its Remove form
    /// takes only itemId.
    /// </summary>
    bool Microsoft365SecurityStandardProtectionSettingsIsConfigured(int itemId, EsEoStandardProtectionPolicyConfigs configs, bool suppressErrorLog = false);

    void Microsoft365SecurityStandardProtectionSettingsConfigure(int itemId, EsEoStandardProtectionPolicyConfigs configs);

    void Microsoft365SecurityStandardProtectionSettingsRemove(int itemId);

    bool Microsoft365SecurityStandardProtectionPolicyLicenseExists(int packageId);

    /// <summary>
    /// Keyed by itemId, while the license check above it takes a packageId.
    /// </summary>
    bool Microsoft365SecurityStandardProtectionPolicyInitialized(int itemId);
    #endregion
}
