/*
 * Declares what a provider must offer to manage an Exchange Online tenant: mailboxes and their
 * settings, distribution and dynamic distribution groups, contacts, retention tags and policies,
 * journaling rules and outbound connectors, statistics, mobile devices, inbox and transport rules,
 * full-access permissions, and the lookups in the ExchangeIRM region. The interface holds no
 * credentials of its own, so most members take an ExchangeOnlineCredentials argument on every
 * call. Settings mostly come as Get/Set pairs that share one model type, so a caller can read,
 * edit and write back. For general information, organization, delegation and member-of, the setter
 * instead takes a separate short or update type.
 */
using System;
using System.Collections.Generic;

using TalleRex.Providers.Common;
using TalleRex.Providers.Base.ExchangeOnlineServices;
using TalleRex.Providers.Base.ExchangeOnlineServices.Journaling;
using DistributionGroups = TalleRex.Providers.Base.ExchangeOnlineServices.DistributionGroups;
using Retentions = TalleRex.Providers.Base.ExchangeOnlineServices.Retentions;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    public interface IExchangeOnlineServer
    {
        #region Access & Infrastructure
        /// <summary>
        /// Takes a plain username and password rather than ExchangeOnlineCredentials and answers
        /// with a bool. Only this member and TestConnection need no credentials object.
        /// </summary>
        bool CheckAccountCredentials(String username, String password);
        #endregion

        #region Mailboxes
        // Get
        List<ExchangeOnlineMailboxTableItem> GetExchangeOnlineMailBoxes(ExchangeOnlineCredentials credentials, string userPrincipalName = null);
        /// <summary>
        /// Public folders are listed for the whole tenant, with no identity filter.
        /// GetExchangeOnlineMailBoxes above takes an optional userPrincipalName that is null when
        /// omitted.
        /// </summary>
        List<ExchangeOnlinePublicFolder> GetExchangeOnlinePublicFolders(ExchangeOnlineCredentials credentials);
        /// <summary>
        /// Returns one mailbox model for the given identity, a different type from the table items
        /// that the list method returns.
        /// </summary>
        ExchangeOnlineMailbox GetExchangeOnlineMailbox(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// EnableMailbox and DisableMailbox return void, so the caller gets no status back from
        /// them.
        /// </summary>
        void EnableMailbox(ExchangeOnlineCredentials credentials, string identity);
        void DisableMailbox(ExchangeOnlineCredentials credentials, string identity);
        // General
        ExchangeOnlineMailboxGeneral GetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// CreateMailbox returns a ResultObject, where most setters here return void. It takes the
        /// same short general type that SetMailboxGeneralInformation accepts, while
        /// GetMailboxGeneralInformation returns the fuller ExchangeOnlineMailboxGeneral.
        /// </summary>
        ResultObject CreateMailbox(ExchangeOnlineCredentials credentials, string mailboxName, string password, ExchangeOnlineMailboxShortGeneral generalInformation);
        void SetMailboxGeneralInformation(ExchangeOnlineCredentials credentials, string mailboxName,
                                          ExchangeOnlineMailboxShortGeneral generalInformation);
        /// <summary>
        /// The getter and setter share ExchangeOnlineOutOfOffice, so the settings read here can be
        /// edited and passed back to SetMailboxOofSettings.
        /// </summary>
        ExchangeOnlineOutOfOffice GetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity);
        void SetMailboxOofSettings(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineOutOfOffice settings);

        // Contact
        ExchangeOnlineMailboxContactInformation GetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// Takes the same contact information type that GetMailBoxContactInformation returns.
        /// </summary>
        void SetMailBoxContactInformation(ExchangeOnlineCredentials credentials, string mailboxName,
                                          ExchangeOnlineMailboxContactInformation contactInformation);
        void SetMailBoxCustomAttributes(ExchangeOnlineCredentials credentials, string mailboxName,
                                        ExchangeOnlineMailBoxCustomAttributes attributes);

        // MailTip
        ExchangeOnlineMailboxMailTips GetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// Uses the same mail tips type as GetMailBoxMailTip, keyed by mailbox name.
        /// </summary>
        void SetMailBoxMailTip(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMailTips mailtip);

        // Aliases
        List<ExchangeOnlineEmailAddress> GetMailboxEmailAddress(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// SetMailBoxAddresses takes the whole address list as GetMailboxEmailAddress returns it.
        /// AddMailBoxAddress instead takes one address string plus its recipient type.
        /// </summary>
        void SetMailBoxAddresses(ExchangeOnlineCredentials credentials, string identity, List<ExchangeOnlineEmailAddress> addresses);
        void AddMailBoxAddress(ExchangeOnlineCredentials credentials, string identity, string address, ExchangeOnlineRecipientType recipientType);

        // Mailflow
        ExchangeOnlineMailboxMailFlow GetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Mail flow is read and written as one ExchangeOnlineMailboxMailFlow object keyed by
        /// identity.
        /// </summary>
        void SetMailboxMailFlow(ExchangeOnlineCredentials credentials, string identity,
                                ExchangeOnlineMailboxMailFlow mailFlow);

        // Organization
        ExchangeOnlineMailboxOrganization GetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// The setter takes ExchangeOnlineMailboxOrganizationUpdate, not the
        /// ExchangeOnlineMailboxOrganization type that the getter returns, so a read result cannot
        /// be passed straight back.
        /// </summary>
        void SetMailboxOrganization(ExchangeOnlineCredentials credentials, string mailboxName,
                                    ExchangeOnlineMailboxOrganizationUpdate organization);

        // BillingInfo
        ExchangeOnlineMailboxUsage GetMailboxUsage(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// Batch form of GetMailboxUsage: takes an array of mailbox names and returns an array of
        /// usage objects.
        /// </summary>
        ExchangeOnlineMailboxUsage[] GetMailboxesUsage(ExchangeOnlineCredentials credentials, string[] mailboxesNames);

        // Delegation
        ExchangeOnlineMailboxDelegation GetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// Like organization, delegation is written through a separate update type rather than the
        /// type GetMailboxDelegation returns.
        /// </summary>
        void SetMailboxDelegation(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxDelegationUpdate delegation);
        #endregion

        #region DistributionGroups

        // Get
        ExchangeOnlineDistributionGroup GetExchangeOnlineDistributionGroup(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Returns table-item rows, a different type from the single
        /// ExchangeOnlineDistributionGroup that GetExchangeOnlineDistributionGroup returns.
        /// </summary>
        List<ExchangeOnlineDistributionGroupTableItem> GetExchangeOnlineDistributionGroups(ExchangeOnlineCredentials credentials);
        /// <summary>
        /// Returns void, so no identity for the new group comes back to the caller.
        /// CreateTransportRule, by contrast, returns a string.
        /// </summary>
        void CreateDistributionGroup(ExchangeOnlineCredentials credentials, DistributionGroups.ExchangeOnlineCreateDistributionGroup model);
        void DeleteDistributionGroup(ExchangeOnlineCredentials credentials, string identity);
        // General Settings
        DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings GetDistributionGroupGeneralSettings(
             ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Unlike its getter, this takes no identity argument; only the credentials and newSettings
        /// are passed.
        /// </summary>
        void SetDistributionGroupGeneralSettings(ExchangeOnlineCredentials credentials, DistributionGroups.ExchangeOnlineDistributionGroupGeneralSettings newSettings);
        // Membership
        void UpdateDistributionGroupMembers(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineAccount[] members, Base.Common.Enums.UpdateType updateType);
        // Email Addresses
        List<ExchangeOnlineEmailAddress> GetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Takes the full address list in the same type that GetDistributionGroupEmailAdresses
        /// returns.
        /// </summary>
        void SetDistributionGroupEmailAdresses(ExchangeOnlineCredentials credentials, string identity, List<ExchangeOnlineEmailAddress> addresses);
        // MemberOf
        void UpdateDistributionGroupMemberOf(ExchangeOnlineCredentials credentials, string identity,
                                ExchangeOnlineDistributionGroupMemberOfUpdate updates);
        // Permissions
        ExchangeOnlineDistributionGroupPermissions GetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Permissions use one type for reading and writing, keyed by the group identity.
        /// </summary>
        void SetDistributionGroupPermissions(ExchangeOnlineCredentials credentials, string identity, ExchangeOnlineDistributionGroupPermissions permissions);
        // Mail Flow
        DistributionGroups.ExchangeOnlineDistributionGroupMailFlow GetDistributionGroupMailFlow(
            ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Mail flow uses the model from the DistributionGroups namespace alias, not the mailbox
        /// mail flow type.
        /// </summary>
        void SetDistributionGroupMailFlow(ExchangeOnlineCredentials credentials, string identity,
            DistributionGroups.ExchangeOnlineDistributionGroupMailFlow mailFlow);

        
        // Check Email Availability
        bool CheckEmailAdressesAvailability(ExchangeOnlineCredentials credentials, ExchangeOnlineEmailAddress address);

        // MemberOf
        ExchangeOnlineMailboxMemberOf GetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName);
        /// <summary>
        /// Member-of is read as ExchangeOnlineMailboxMemberOf but written as
        /// ExchangeOnlineMailboxMemberOfUpdate.
        /// </summary>
        void SetMailboxMemberOf(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailboxMemberOfUpdate memberOfList);
        
        /// <summary>
        /// The getter and setter share the ExchangeOnlineMailoboxFeatures type, keyed by mailbox
        /// name.
        /// </summary>
        ExchangeOnlineMailoboxFeatures GetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName);
        void SetMailboxFeatures(ExchangeOnlineCredentials credentials, string mailboxName, ExchangeOnlineMailoboxFeatures features);
        
        /// <summary>
        /// Takes no arguments at all, not even credentials.
        /// </summary>
        bool TestConnection();
        /// <summary>
        /// Looks up a single ExchangeOnlineAccount by identity. The same account type is used for
        /// group members and the alternate journaling address.
        /// </summary>
        ExchangeOnlineAccount GetAccount(ExchangeOnlineCredentials credentials, string identity);
        #endregion

        #region Contacts

        /// <summary>
        /// The filter parameter is typed long rather than an enum, so any numeric value compiles
        /// here.
        /// </summary>
        List<Contacts.ExchangeOnlineContactsTableItem> GetMailContacts(ExchangeOnlineCredentials credentials, long filter);
        void RemoveContact(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Creation takes ExchangeOnlineCreateContact, a separate type from the
        /// ExchangeOnlineContact that GetContact and SetContact use.
        /// </summary>
        void CreateContact(ExchangeOnlineCredentials credentials, Contacts.ExchangeOnlineCreateContact newContact);
        Contacts.ExchangeOnlineContact GetContact(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Answers with a bool whether any contact has the given email address.
        /// </summary>
        bool ContactExistWithEmail(ExchangeOnlineCredentials credentials, string email);
        void SetContact(ExchangeOnlineCredentials credentials, string identity, Contacts.ExchangeOnlineContact contact);
        Contacts.ExchangeOnlineContactMailFlow GetContactMailFlow(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Contact mail flow has its own model type, distinct from the mailbox and group mail flow
        /// types.
        /// </summary>
        void SetContactMailFlow(ExchangeOnlineCredentials credentials, string identity, Contacts.ExchangeOnlineContactMailFlow contactFlow);

        #endregion

        #region RetentionPolicy

        /// <summary>
        /// Tags and policies both come from the Retentions namespace alias and are listed for the
        /// whole tenant.
        /// </summary>
        List<Retentions.ExchangeOnlineRetentionPolicyTag> GetRetentionPolicyTags(ExchangeOnlineCredentials credentials);
        Retentions.ExchangeOnlineRetentionPolicyTag GetRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Tag create and update return a ResultObject, while the policy create and update below
        /// return void. Neither update takes a separate identity, only the model.
        /// </summary>
        ResultObject CreateRetentionPolicyTag(ExchangeOnlineCredentials credentials, Retentions.ExchangeOnlineRetentionPolicyTag tag);
        ResultObject UpdateRetentionPolicyTag(ExchangeOnlineCredentials credentials, Retentions.ExchangeOnlineRetentionPolicyTag tag);
        void RemoveRetentionPolicyTag(ExchangeOnlineCredentials credentials, string identity);

        List<Retentions.ExchangeOnlineRetentionPolicy> GetRetentionPolicies(ExchangeOnlineCredentials credentials);
        Retentions.ExchangeOnlineRetentionPolicy GetRetentionPolicy(ExchangeOnlineCredentials credentials,string identity);
        void CreateRetentionPolicy(ExchangeOnlineCredentials credentials, Retentions.ExchangeOnlineRetentionPolicy policy);
        void UpdateRetentionPolicy(ExchangeOnlineCredentials credentials, Retentions.ExchangeOnlineRetentionPolicy policy);
        void RemoveRetentionPolicy(ExchangeOnlineCredentials credentials, string identity);

        #endregion

        #region Journaling

        /// <summary>
        /// Returns the tenant transport configuration. SetAlternateJournalingAddress sets its
        /// address from an ExchangeOnlineAccount.
        /// </summary>
        ExchangeOnlineTransportConfig GetTransportConfig(ExchangeOnlineCredentials credentials);
        void SetAlternateJournalingAddress(ExchangeOnlineCredentials credentials, ExchangeOnlineAccount account);

        List<ExchangeOnlineJournalingRule> GetJournalingRules(ExchangeOnlineCredentials credentials);
        ExchangeOnlineJournalingRule GetJournalingRule(ExchangeOnlineCredentials credentials, string identity);
        void CreateJournalingRule(ExchangeOnlineCredentials credentials, ExchangeOnlineJournalingRule rule);
        /// <summary>
        /// Unlike the retention updates, this takes the rule's identity separately from the rule
        /// model.
        /// </summary>
        void UpdateJournalingRule(ExchangeOnlineCredentials credentials, string identity,
                                ExchangeOnlineJournalingRule rule);
        void RemoveJournalingRule(ExchangeOnlineCredentials credentials, string identity);

        List<ExchangeOnlineOutboundConnector> GetOutboundConnectorList(ExchangeOnlineCredentials credentials);
        ExchangeOnlineOutboundConnector GetOutboundConnector(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// A single setter takes the whole connector model, and no separate create method is
        /// declared for connectors.
        /// </summary>
        void SetOutboundConnector(ExchangeOnlineCredentials credentials, ExchangeOnlineOutboundConnector connector);
        void RemoveOutboundConnector(ExchangeOnlineCredentials credentials, string identity);

        #endregion

        #region Mailboxes Statistics

        ExchangeOnlineMailboxStatistics GetMailboxStatistics(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Batch form of GetMailboxStatistics: an identity array in, a statistics array out.
        /// </summary>
        ExchangeOnlineMailboxStatistics[] GetMailboxesStatistics(ExchangeOnlineCredentials credentials, string[] identities);

        #endregion

        #region Mailbox Signature

        /// <summary>
        /// This and the two following setters take the credentials as their last argument, not
        /// their first. Both an HTML and a plain text signature are passed.
        /// </summary>
        void SetMailboxSignature(string identity, String signatureHtml, String signatureText, ExchangeOnlineCredentials credentials);

        #endregion

        #region Mailbox Type

        /// <summary>
        /// The account type arrives as a string, not as an enum.
        /// </summary>
        void SetMailboxType(string identity, string accountType, ExchangeOnlineCredentials credentials);

        #endregion

        #region Mailbox Forwarding

        /// <summary>
        /// Takes enableForwarding and forwardToBoth flags, plus both a forwarding account name and
        /// an SMTP address.
        /// </summary>
        void SetForwardingAddress(string accountName, bool enableForwarding, string forwardingAccountName, string forwardingSmtpAddress,
            bool forwardToBoth, ExchangeOnlineCredentials credentials);

        #endregion

        #region Mailbox Mobile Devices

        /// <summary>
        /// Devices are listed by account name. The single-device get, wipe, cancel-wipe and remove
        /// calls all address one device by its id string.
        /// </summary>
        ExchangeOnlineMobileDevice[] GetMobileDevices(ExchangeOnlineCredentials credentials, String accountName);
        ExchangeOnlineMobileDevice GetMobileDevice(ExchangeOnlineCredentials credentials, String id);
        void WipeDataFromDevice(ExchangeOnlineCredentials credentials, String id);
        void CancelRemoteWipeRequest(ExchangeOnlineCredentials credentials, String id);
        void RemoveDevice(ExchangeOnlineCredentials credentials, String id);

        #endregion

        # region ExchangeMailboxStorageUsage

        /// <summary>
        /// Besides the mailbox name, the caller supplies an archive database name and whether
        /// litigation hold is enabled.
        /// </summary>
        ExchangeOnlineMailboxStorageUsageDetailed GetMailboxStorageUsageDetailed(ExchangeOnlineCredentials credentials, string mailboxName, string archiveDatabase, bool litigationHoldEnabled);

        # endregion

        # region ExchangeMailboxRule

        /// <summary>
        /// Remove, update and move return a ResultObject, and each takes an organizationId and
        /// accountName along with the rule identity.
        /// </summary>
        ResultObject RemoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity);
        ResultObject UpdateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule, string identity);
        /// <summary>
        /// The moveUp flag chooses the direction of the move, so only one step is requested per
        /// call.
        /// </summary>
        ResultObject MoveMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, string identity, bool moveUp);
        /// <summary>
        /// Returns a string rather than a ResultObject, and no rule identity is passed in.
        /// </summary>
        string CreateMailboxRule(ExchangeOnlineCredentials credentials, string organizationId, string accountName, ExchangeOnlineMailboxRule rule);
        /// <summary>
        /// Message classifications are read for the tenant, with no account or rule identity.
        /// </summary>
        ExchangeOnlineMailboxRuleMessageClassification[] GetMessageClassification(ExchangeOnlineCredentials credentials);
        ExchangeOnlineMailboxRuleInstance[] GetMailboxRules(ExchangeOnlineCredentials credentials, string organizationid, string accountName, string identity);
        /// <summary>
        /// EnableMailboxRule and DisableMailboxRule take no organizationId and return a bool
        /// instead of a ResultObject.
        /// </summary>
        bool EnableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity);
        bool DisableMailboxRule(ExchangeOnlineCredentials credentials, string accountName, string identity);

        # endregion

        # region ExchangeTransportRule

        /// <summary>
        /// Returns an array for the given identity. getOnlyBasicInfo defaults to false when
        /// omitted.
        /// </summary>
        ExchangeOnlineTransportRule[] GetTransportRules(ExchangeOnlineCredentials credentials, string identity, bool getOnlyBasicInfo = false);
        /// <summary>
        /// Creation returns a string. Update, remove, enable, disable and priority changes each
        /// return a bool.
        /// </summary>
        string CreateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule);
        bool UpdateTransportRule(ExchangeOnlineCredentials credentials, ExchangeOnlineTransportRule rule);
        bool RemoveTransportRule(ExchangeOnlineCredentials credentials, string identity);
        bool EnableTransportRule(ExchangeOnlineCredentials credentials, string identity);
        bool DisableTransportRule(ExchangeOnlineCredentials credentials, string identity);
        /// <summary>
        /// Sets the rule's priority to the given integer, addressing the rule by identity.
        /// </summary>
        bool UpdateTransportRulePriority(ExchangeOnlineCredentials credentials, string identity, int priority);

        /// <summary>
        /// The identity parameter is optional and null when omitted.
        /// </summary>
        ExchangeOnlineDynamicDistributionGroup[] GetExchangeOnlineDynamicDistributionGroups(ExchangeOnlineCredentials credentials, string identity = null);
        /// <summary>
        /// Creation returns a string, while update and remove return a bool. Update takes only the
        /// group model.
        /// </summary>
        string CreateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group);
        bool UpdateExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, ExchangeOnlineDynamicDistributionGroup group);
        bool RemoveExchangeOnlineDynamicDistributionGroup(ExchangeOnlineCredentials credentials, string identity);

        /// <summary>
        /// Four Get/Update pairs follow, for mail tip, delivery management, delegation, message
        /// approval and email options. Each update takes the same type its getter returns, with no
        /// separate identity, and answers with a bool.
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


        # endregion
        # region ExchangeMailboxPermissionFullAccess

        /// <summary>
        /// Grants full access on the accessForIdentity mailbox to accessByIdentity. The automapping
        /// flag is passed through with the request.
        /// </summary>
        bool AddMailboxPermissionFullAccess(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity, bool automapping);

        /// <summary>
        /// Checks for the same pair of identities that AddMailboxPermissionFullAccess takes, so it
        /// can be called before adding.
        /// </summary>
        bool IsMailboxPermissionFullAccessExist(ExchangeOnlineCredentials credentials, string accessForIdentity, string accessByIdentity);
    

        # endregion
        # region ExchangeMailboxUsageAndLimitOnly

        /// <summary>
        /// Returns an ExchangeOnlineMailboxUsageLimitOnly for one mailbox name, a narrower type
        /// than ExchangeOnlineMailboxUsage.
        /// </summary>
        ExchangeOnlineMailboxUsageLimitOnly GetExchangeOnlineMailboxUsageAndLimitOnly(ExchangeOnlineCredentials credentials, string mailboxName);

        # endregion


        # region ExchangeIRM

        /// <summary>
        /// The three lookups in this region take only credentials and return tenant-wide lists.
        /// </summary>
        List<ExchangeOnlineRMSTemplate> GetRMSTemplate(ExchangeOnlineCredentials credentials);

        List<ExchangeOnlineOMEConfiguration> GetOMEConfiguration(ExchangeOnlineCredentials credentials);

        List<ExchangeOnlineDataClassification> GetDataClassification(ExchangeOnlineCredentials credentials);

        # endregion

    }
}
