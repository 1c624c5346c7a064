/*
 * Defines enums for an Exchange Online management layer: account selector groups, dynamic
 * distribution groups, mailbox rules, mobile devices, recipient types and transport rule options.
 * Every enum here uses implicit numbering from 0 in declaration order, so inserting or reordering
 * members changes the integer behind every later member. Several enums share member names but not
 * positions, so converting between them by integer cast would pair the wrong members.
 */
#region Usings
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Collections.Generic;
using System.Security;
#endregion

namespace TalleRex.Providers.ExchangeOnlineServices
{
    /// <summary>
    /// Each member carries a DescriptionAttribute with display text read through reflection; for
    /// example, DistributionList (1) carries "Distribution List".
    /// </summary>
    public enum ExchangeOnlineAccountSelectorGroupType
    {
        [System.ComponentModel.Description("Mailboxes")]
        Mailbox,
        [System.ComponentModel.Description("Distribution List")]
        DistributionList,
        [System.ComponentModel.Description("Public Folders")]
        PublicFolder,
        [System.ComponentModel.Description("Contacts")]
        Contact,
        [System.ComponentModel.Description("Users")]
        User,
        [System.ComponentModel.Description("Security Groups")]
        SecurityGroup,
        [System.ComponentModel.Description("Other")]
        Other
    }

    /// <summary>
    /// None is 0, so an unset field of this type reads as None.
    /// </summary>
    public enum ExchangeOnlineDynamicDistributionGroupRecipientsType
    {
        None,
        MailboxUsers,
        Resources,
        MailContacts,
        MailGroups,
        MailUsers,
        AllRecipients
    }

    public enum ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags
    {
        Always,
        Internal,
        Never
    }

    /// <summary>
    /// Lines up with ExchangeOnlineTransportRuleMessageTypeMatchesEnum only up to Calendaring (3);
    /// after that, this enum inserts CalendaringResponse, so PermissionControlled is 5 here but 4
    /// there.
    /// </summary>
    public enum ExchangeOnlineMailboxRuleMessageType
    {
        AutomaticReply,
        AutomaticForward,
        Encrypted,
        Calendaring,
        CalendaringResponse,
        PermissionControlled,
        Voicemail,
        Signed,
        ApprovalRequest,
        ReadReceipt,
        NonDeliveryReport
    }

    public enum ExchangeOnlineMailboxRuleSensitivity
    {
        Normal,
        Personal,
        Private,
        CompanyConfidential
    }

    /// <summary>
    /// Low, Normal and High are 0, 1 and 2, matching ExchangeOnlineTransportRuleWithImportanceEnum
    /// member for member.
    /// </summary>
    public enum ExchangeOnlineMailboxRuleImportance
    {
        Low,
        Normal,
        High
    }

    /// <summary>
    /// Any is 0 and so the default.
    /// </summary>
    public enum ExchangeOnlineMailboxRuleFlaggedForAction
    {
        Any,
        Call,
        DoNotForward,
        FollowUp,
        ForYourInformation,
        Forward,
        NoResponseNecessary,
        Read,
        Reply,
        ReplyToAll,
        Review
    }

    public enum ExchangeOnlineMobileDeviceStatus
    {
        OK,
        PendingWipe,
        WipeSuccessful
    }

    /// <summary>
    /// Same-named members sit at different positions than in ExchangeOnlineRecipientTypeDetails:
    /// UserMailbox is 1 here and 0 there, and Undefined is 10 here and 16 there.
    /// </summary>
    public enum ExchangeOnlineRecipientType
    {
        DynamicDistributionGroup,
        UserMailbox,
        MailUser,
        MailContact,
        MailUniversalDistributionGroup,
        MailUniversalSecurityGroup,
        MailNonUniversalGroup,
        PublicFolder,
        User,
        SchedulingMailbox,
        Undefined
    }

    public enum ExchangeOnlineRecipientTypeDetails
    {
        UserMailbox,
        SharedMailbox,
        RoomMailbox,
        EquipmentMailbox,
        LinkedMailbox,
        MailUser,
        RemoteUserMailbox,
        RemoteRoomMailbox,
        RemoteEquipmentMailbox,
        RemoteSharedMailbox,
        MailContact,
        DiscoveryMailbox,
        MailUniversalDistributionGroup,
        MailUniversalSecurityGroup,
        User,
        SchedulingMailbox,
        Undefined
    }

    /// <summary>
    /// Equal is 0 and so the default operator.
    /// </summary>
    public enum ExchangeOnlineTransportRuleADComparisonOperatorEnum
    {
        Equal,
        NotEqual
    }
    /// <summary>
    /// The custom attributes follow 26 named fields, so CustomAttribute1 is 26 and
    /// CustomAttribute15 is 40.
    /// </summary>
    public enum ExchangeOnlineTransportRuleADComparisonAttributeEnum
    {
        DisplayName,
        FirstName,
        Initials,
        LastName,
        Office,
        PhoneNumber,
        OtherPhoneNumber,
        Email,
        Street,
        POBox,
        City,
        State,
        ZipCode,
        Country,
        UserLogonName,
        HomePhoneNumber,
        OtherHomePhoneNumber,
        PagerNumber,
        MobileNumber,
        FaxNumber,
        OtherFaxNumber,
        Notes,
        Title,
        Department,
        Company,
        Manager,
        CustomAttribute1,
        CustomAttribute2,
        CustomAttribute3,
        CustomAttribute4,
        CustomAttribute5,
        CustomAttribute6,
        CustomAttribute7,
        CustomAttribute8,
        CustomAttribute9,
        CustomAttribute10,
        CustomAttribute11,
        CustomAttribute12,
        CustomAttribute13,
        CustomAttribute14,
        CustomAttribute15
    }

    public enum ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum
    {
        Sender,
        Recipient
    }

    /// <summary>
    /// InOrganization and NotInOrganization hold 0 and 1, as in
    /// ExchangeOnlineTransportRuleFromScopeEnum, and the two external scopes add 2 and 3.
    /// </summary>
    public enum ExchangeOnlineTransportRuleSentToScopeEnum
    {
        InOrganization,
        NotInOrganization,
        ExternalPartner,
        ExternalNonPartner
    }
    /// <summary>
    /// Enforce is 0, so an unset mode reads as Enforce.
    /// </summary>
    public enum ExchangeOnlineTransportRuleModeEnum
    {
        Enforce,
        AuditAndNotify,
        Audit
    }

    public enum ExchangeOnlineTransportRuleWithImportanceEnum
    {
        Low,
        Normal,
        High
    }

    public enum ExchangeOnlineTransportRuleMessageTypeMatchesEnum
    {
        OOF,
        AutoForward,
        Encrypted,
        Calendaring,
        PermissionControlled,
        Voicemail,
        Signed,
        ApprovalRequest,
        ReadReceipt
    }

    public enum ExchangeOnlineTransportRuleSenderManagementRelationshipEnum
    {
        Manager,
        DirectReport
    }

    public enum ExchangeOnlineTransportRuleErrorActionModeEnum
    {
        Ignore,
        Defer
    }

    /// <summary>
    /// DoNotAudit takes 0, which shifts Low, Medium and High to 1, 2 and 3, unlike
    /// ExchangeOnlineTransportRuleWithImportanceEnum, where Low is 0.
    /// </summary>
    public enum ExchangeOnlineTransportRuleSetAuditSeverityEnum
    {
        DoNotAudit,
        Low,
        Medium,
        High
    }

    public enum ExchangeOnlineTransportRuleSenderAddressLocationEnum
    {
        Header,
        Envelope,
        HeaderOrEnvelope
    }

    public enum ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum
    {
        Allow,
        Reject
    }

    /// <summary>
    /// To is 0 and so the default.
    /// </summary>
    public enum ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum
    {
        To,
        Cc,
        Bcc,
        Redirect
    }

    /// <summary>
    /// NotifyOnly is 0, so an unset value reads as NotifyOnly.
    /// </summary>
    public enum ExchangeOnlineTransportRuleNotifySenderEnum
    {
        NotifyOnly,
        RejectMessage,
        RejectUnlessFalsePositiveOverride,
        RejectUnlessSilentOverride,
        RejectUnlessExplicitOverride
    }

    /// <summary>
    /// Wrap is 0, so an unset fallback reads as Wrap.
    /// </summary>
    public enum ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum
    {
        Wrap,
        Ignore,
        Reject
    }

    public enum ExchangeOnlineTransportRuleDisclaimerLocationEnum
    {
        Prepend,
        Append
    }

    public enum ExchangeOnlineTransportRuleFromScopeEnum
    {
        InOrganization,
        NotInOrganization
    }
    
    /// <summary>
    /// The enum has no Flags attribute, so one field holds a single item, and several report items
    /// need a collection; AttachOriginalMail is 11.
    /// </summary>
    public enum ExchangeOnlineTransportRuleIncidentReportContentEnum
    {
        Sender,
        Recipients,
        Subject,
        CC,
        BCC,
        Severity,
        Override,
        RuleDetections,
        FalsePositive,
        DataClassifications,
        IdMatch,
        AttachOriginalMail
    }
}
