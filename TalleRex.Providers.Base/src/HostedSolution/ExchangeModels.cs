using System;
using System.Xml.Serialization;

namespace TalleRex.Providers.HostedSolution
{
    /// <summary>
    /// Members are numbered by position, 0 to 5, and Terminate is 0. Reordering or inserting
    /// changes every later number.
    /// </summary>
    [Serializable]
    public enum CallActionType
    {
        Terminate,
        TransferToQueue,
        TransferToQuestion,
        TransferToUri,
        TransferToVoiceMailUri,
        TransferToPSTN
    }

    #region Enums

    #region ActiveSync

#pragma warning disable 1591

    /// <summary>
    /// User is 0, so an unset plan type is User.
    /// </summary>
    public enum ExchangeMailboxPlanType : int
    {
        User = 0,
        Reseller = 1,
        Administrator = 2,
        RegularUserMailbox = 3,
        SharedUserMailbox = 4
    }

    /// <summary>
    /// None is 6, not 0, so default(ExchangeMailboxExportRequestStatuses) is AutoSuspended rather
    /// than None.
    /// </summary>
    public enum ExchangeMailboxExportRequestStatuses
    {
        AutoSuspended = 0, //: The export request has been automatically suspended by the system.
        Completed = 1, //: The export request has been completed successfully.
        CompletedWithWarning = 2, //: The export request has been completed, but one or more data corruptions have not been repaired.
        CompletionInProgress = 3, //: The export request is in the process of being completed.
        Failed = 4, //: The export request has encountered a fatal error and has been removed from processing queue.
        InProgress = 5, //: The export request is in progress and moving mailbox data at this time.
        None = 6, //: No export requests exist.
        Queued = 7, //: The export request is in the process of being queued and will be processed in the order it was queued.
        Suspended = 8, //: The export request has been suspended.
        Synced = 9, //: The full contents of the source mailbox have been copied to the target success.
    }

#pragma warning restore 1591

    #endregion

    #region TransportRule

    /// <summary>
    /// Numbered by position, from DisplayName = 0 to Manager = 25. CustomAttributeN is 25 + N, so
    /// CustomAttribute1 is 26 and CustomAttribute15 is 40. Inserting a member shifts all later
    /// values.
    /// </summary>
    public enum ExchangeTransportRuleADComparisonAttributeEnum
    {
        /// <summary>
        /// Display name
        /// </summary>
        DisplayName,
        /// <summary>
        /// First name
        /// </summary>
        FirstName,
        /// <summary>
        /// Initials
        /// </summary>
        Initials,
        /// <summary>
        /// Last name
        /// </summary>
        LastName,
        /// <summary>
        /// office
        /// </summary>
        Office,
        /// <summary>
        /// Phone number
        /// </summary>
        PhoneNumber,
        /// <summary>
        /// 	Other phone number
        /// </summary>
        OtherPhoneNumber,
        /// <summary>
        /// Email address
        /// </summary>
        Email,
        /// <summary>
        /// Street
        /// </summary>
        Street,
        /// <summary>
        /// PO Box
        /// </summary>
        POBox,
        /// <summary>
        /// City
        /// </summary>
        City,
        /// <summary>
        /// State/Province
        /// </summary>
        State,
        /// <summary>
        /// Zip/Postal Code
        /// </summary>
        ZipCode,
        /// <summary>
        /// Country or region
        /// </summary>
        Country,
        /// <summary>
        /// User logon alias
        /// </summary>
        UserLogonName,
        /// <summary>
        /// Home phone
        /// </summary>
        HomePhoneNumber,
         /// <summary>
        /// 	Other home phone
        /// </summary>
        OtherHomePhoneNumber,
        /// <summary>
        /// Pager
        /// </summary>
        PagerNumber,
        /// <summary>
        /// Mobile phone
        /// </summary>
        MobileNumber,
        /// <summary>
        /// Fax
        /// </summary>
        FaxNumber,
         /// <summary>
        /// 	Other fax
        /// </summary>
        OtherFaxNumber,
        /// <summary>
        /// Notes
        /// </summary>
        Notes,
        /// <summary>
        /// Title
        /// </summary>
        Title,
        /// <summary>
        /// Department
        /// </summary>
        Department,
        /// <summary>
        /// Company
        /// </summary>
        Company,
        /// <summary>
        /// Manager
        /// </summary>
        Manager,
         /// <summary>
        /// Extension attribute 1
        /// </summary>
        CustomAttribute1,
         /// <summary>
        /// Extension attribute 2
        /// </summary>
        CustomAttribute2,
         /// <summary>
        /// Extension attribute 3
        /// </summary>
        CustomAttribute3,
         /// <summary>
        /// Extension attribute 4
        /// </summary>
        CustomAttribute4,
         /// <summary>
        /// Extension attribute 5
        /// </summary>
        CustomAttribute5,
         /// <summary>
        /// Extension attribute 6
        /// </summary>
        CustomAttribute6,
         /// <summary>
        /// Extension attribute 7
        /// </summary>
        CustomAttribute7,
         /// <summary>
        /// Extension attribute 8
        /// </summary>
        CustomAttribute8,
         /// <summary>
        /// Extension attribute 9
        /// </summary>
        CustomAttribute9,
         /// <summary>
        /// Extension attribute 10
        /// </summary>
        CustomAttribute10,
         /// <summary>
        /// Extension attribute 11
        /// </summary>
        CustomAttribute11,
         /// <summary>
        /// Extension attribute 12
        /// </summary>
        CustomAttribute12,
         /// <summary>
        /// Extension attribute 13
        /// </summary>
        CustomAttribute13,
         /// <summary>
        /// Extension attribute 14
        /// </summary>
        CustomAttribute14,
         /// <summary>
        /// Extension attribute 15
        /// </summary>
        CustomAttribute15
    }

    /// <summary>
    /// Equal is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleADComparisonOperatorEnum
    {
        /// <summary>
        /// Is equal to
        /// </summary>
        Equal,
        /// <summary>
        /// Is not equal to
        /// </summary>
        NotEqual
    }


    /// <summary>
    /// To is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleAddManagerAsRecipientTypeEnum
    {
        /// <summary>
        /// To
        /// </summary>
        To,
        /// <summary>
        /// CC
        /// </summary>
        Cc,
        /// <summary>
        /// BCC
        /// </summary>
        Bcc,
        /// <summary>
        /// Redirect
        /// </summary>
        Redirect
    }

    /// <summary>
    /// Wrap is 0, so an unset fallback action wraps the message rather than ignoring or rejecting
    /// it.
    /// </summary>
    public enum ExchangeTransportRuleDisclaimerFallbackActionEnum
    {
        /// <summary>
        /// Wrap the message and attach it to the fallback action mail
        /// </summary>
        Wrap,
        /// <summary>
        /// Deliver the original message
        /// </summary>
        Ignore,
        /// <summary>
        /// Reject the message
        /// </summary>
        Reject
    }

    /// <summary>
    /// Prepend is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleDisclaimerLocationEnum
    {
        /// <summary>
        /// Prepend
        /// </summary>
        Prepend,
        /// <summary>
        /// Append
        /// </summary>
        Append
    }

    /// <summary>
    /// Ignore is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleErrorActionModeEnum
    {
        /// <summary>
        /// Ignore
        /// </summary>
        Ignore,
        /// <summary>
        /// Defer
        /// </summary>
        Defer
    }

    /// <summary>
    /// Same member names and order as the first two members of
    /// ExchangeTransportRuleSentToScopeEnum, but it is a separate type. A numeric cast between them
    /// holds only for 0 and 1.
    /// </summary>
    public enum ExchangeTransportRuleFromScopeEnum
    {
        /// <summary>
        /// Inside
        /// </summary>
        InOrganization,
        /// <summary>
        /// Outside
        /// </summary>
        NotInOrganization
    }

    /// <summary>
    /// Numbered 0 to 11 (Sender 0, AttachOriginalMail 11), with no [Flags]. These values cannot be
    /// OR'd together, so a set of report items needs a collection.
    /// </summary>
    public enum ExchangeTransportRuleIncidentReportContentEnum
    {
        /// <summary>
        /// Sender
        /// </summary>
        Sender,
        /// <summary>
        /// Recipients
        /// </summary>
        Recipients,
        /// <summary>
        /// Subject
        /// </summary>
        Subject,
        /// <summary>
        /// CC recipients
        /// </summary>
        CC,
        /// <summary>
        /// BCC recipients
        /// </summary>
        BCC,
        /// <summary>
        /// Severity
        /// </summary>
        Severity,
        /// <summary>
        /// Override
        /// </summary>
        Override,
        /// <summary>
        /// Rule Detections
        /// </summary>
        RuleDetections,
        /// <summary>
        /// False positive
        /// </summary>
        FalsePositive,
        /// <summary>
        /// Data classification content
        /// </summary>
        DataClassifications,
        /// <summary>
        /// IdMatch evidence
        /// </summary>
        IdMatch,
        /// <summary>
        /// Original mail
        /// </summary>
        AttachOriginalMail
    }

    /// <summary>
    /// Sender is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleManagerForEvaluatedUserEnum
    {
        /// <summary>
        /// Manager of message sender
        /// </summary>
        Sender,
        /// <summary>
        /// Manager of message recipient
        /// </summary>
        Recipient
    }

    /// <summary>
    /// Sequential values from 0 (OOF) to 8 (ReadReceipt) with no [Flags], so one value names one
    /// message type.
    /// </summary>
    public enum ExchangeTransportRuleMessageTypeMatchesEnum
    {
        /// <summary>
        /// Out of Office message
        /// </summary>
        OOF,
        /// <summary>
        /// Auto-forward
        /// </summary>
        AutoForward,
        /// <summary>
        /// Encrypted
        /// </summary>
        Encrypted,
        /// <summary>
        /// Calendaring
        /// </summary>
        Calendaring,
        /// <summary>
        /// Permission-controlled message
        /// </summary>
        PermissionControlled,
        /// <summary>
        /// Voicemail
        /// </summary>
        Voicemail,
        /// <summary>
        /// Signed
        /// </summary>
        Signed,
        /// <summary>
        /// Approval request
        /// </summary>
        ApprovalRequest,
        /// <summary>
        /// Read-receipt
        /// </summary>
        ReadReceipt
    }

    /// <summary>
    /// Enforce is 0, so a default-initialized mode enforces the rule rather than testing it.
    /// </summary>
    public enum ExchangeTransportRuleModeEnum
    {
        /// <summary>
        /// Enforce
        /// </summary>
        Enforce,
        /// <summary>
        /// Test with notifications
        /// </summary>
        AuditAndNotify,
        /// <summary>
        /// Test without notifications
        /// </summary>
        Audit
    }

    /// <summary>
    /// Numbered 0 to 4 by position. RejectUnlessFalsePositiveOverride is 2 and
    /// RejectUnlessExplicitOverride is 4; they share a summary text but are separate values.
    /// </summary>
    public enum ExchangeTransportRuleNotifySenderEnum
    {
        /// <summary>
        /// Notify sender (non-blocking)
        /// </summary>
        NotifyOnly,
        /// <summary>
        /// Reject message
        /// </summary>
        RejectMessage,
        /// <summary>
        /// Reject unless explicit override
        /// </summary>
        RejectUnlessFalsePositiveOverride,
        /// <summary>
        /// Reject unless silent override
        /// </summary>
        RejectUnlessSilentOverride,
        /// <summary>
        /// Reject unless explicit override
        /// </summary>
        RejectUnlessExplicitOverride
    }

    /// <summary>
    /// Header is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleSenderAddressLocationEnum
    {
        /// <summary>
        /// Always use the message header for evaluation
        /// </summary>
        Header,
        /// <summary>
        /// Always use the message envelope for evaluation
        /// </summary>
        Envelope,
        /// <summary>
        /// Header or envelope
        /// </summary>
        HeaderOrEnvelope
    }

    /// <summary>
    /// Manager is 0 and the default.
    /// </summary>
    public enum ExchangeTransportRuleSenderManagementRelationshipEnum
    {
        /// <summary>
        /// Evelluated user is a manager
        /// </summary>
        Manager,
        /// <summary>
        /// Evelluated user is a direct report of the other party
        /// </summary>
        DirectReport
    }

    /// <summary>
    /// Allow is 0, so an unset value allows.
    /// </summary>
    public enum ExchangeTransportRuleSenderRecipientSupervisionListEnum
    {
        /// <summary>
        /// Allow
        /// </summary>
        Allow,
        /// <summary>
        /// Reject
        /// </summary>
        Reject
    }

    /// <summary>
    /// Numbered 0 to 3: InOrganization 0, NotInOrganization 1, ExternalPartner 2 and
    /// ExternalNonPartner 3.
    /// </summary>
    public enum ExchangeTransportRuleSentToScopeEnum
    {
        /// <summary>
        /// Inside
        /// </summary>
        InOrganization,
        /// <summary>
        /// Outside
        /// </summary>
        NotInOrganization,
        /// <summary>
        /// External partner
        /// </summary>
        ExternalPartner,
        /// <summary>
        /// External non partner
        /// </summary>
        ExternalNonPartner
    }

    /// <summary>
    /// DoNotAudit is 0, so an unset severity means no audit.
    /// </summary>
    public enum ExchangeTransportRuleSetAuditSeverityEnum
    {
        /// <summary>
        /// Do not audit rule
        /// </summary>
        DoNotAudit,
        /// <summary>
        /// Low severity audit
        /// </summary>
        Low,
        /// <summary>
        /// Medium severity audit
        /// </summary>
        Medium,
        /// <summary>
        /// High severity audit
        /// </summary>
        High,
        Off = 4, // audit switched off (ExchangeTransportRuleEdit names it)
    }

    /// <summary>
    /// Low is 0, so an unset importance is Low, not Normal.
    /// </summary>
    public enum ExchangeTransportRuleWithImportanceEnum
    {
        /// <summary>
        /// Low priority messages
        /// </summary>
        Low,
        /// <summary>
        /// Normal priority messages
        /// </summary>
        Normal,
        /// <summary>
        /// High priority messages
        /// </summary>
        High
    }

    #endregion

    #region AntispamFilter

    /// <summary>
    /// Authoritative is 0 and the default.
    /// </summary>
    public enum ExchangeAcceptedDomainType
    {
        Authoritative = 0,
        InternalRelay = 1,
        ExternalRelay = 2
    }

    #region Retention

/// <summary>
    /// Action on the message when it reaches its retention limit.
    /// </summary>
    public enum ExchangeRetentionPolicyTagAction
    {
        /// <summary>
        /// Moves the message to the Deleted Items folder in the mailbox.
        /// </summary>
        MoveToDeletedItems,
        /// <summary>
        ///  Moves the item to the default user-defined folder in the mailbox.
        /// </summary>
        MoveToFolder,
        /// <summary>
        /// Deletes the message and retains the message in the dumpster (you can recover the deleted item).
        /// </summary>
        DeleteAndAllowRecovery,
        /// <summary>
        /// Permanently deletes the message from the mailbox, and the message can't be recovered.
        /// </summary>
        PermanentlyDelete,
        /// <summary>
        /// Flags the message as past its retention limit.
        /// </summary>
        MarkAsPastRetentionLimit,
        /// <summary>
        /// Moves the message to the online archive.
        /// </summary>
        MoveToArchive
    }

    /// <summary>
    /// Special retention type.
    /// </summary>
    public enum ExchangeRetentionPolicyTagType
    {
        /// <summary>
        /// Applied to default calendar folder.
        /// </summary>
        Calendar,
        /// <summary>
        /// Applied to default contacts folder.
        /// </summary>
        Contacts,
        /// <summary>
        /// Applied to Deleted Items folder.
        /// </summary>
        DeletedItems,
        /// <summary>
        /// Applied to default drafts folder.
        /// </summary>
        Drafts,
        /// <summary>
        /// Applied to default inbox folder.
        /// </summary>
        Inbox,
        /// <summary>
        /// Applied to default junk email folder.
        /// </summary>
        JunkEmail,
        /// <summary>
        /// Applied to default journal folder.
        /// </summary>
        Journal,
        /// <summary>
        /// Applied to notes folder.
        /// </summary>
        Notes,
        /// <summary>
        /// Applied to Outbox folder.
        /// </summary>
        Outbox,
        /// <summary>
        /// Applied to Sent Items folder.
        /// </summary>
        SentItems,
        /// <summary>
        /// Applied to default tasks folder.
        /// </summary>
        Tasks,
        /// <summary>
        /// Applied to entire mailbox.
        /// </summary>
        All,
        /// <summary>
        /// Applied to a specific user-defined folder.
        /// </summary>
        ManagedCustomFolder,
        /// <summary>
        /// Applied to folder where RSS feed items are stored.
        /// </summary>
        RssSubscriptions,
        /// <summary>
        /// Applied to Sync Issues folder.
        /// </summary>
        SyncIssues,
        /// <summary>
        /// Applied to Conversation History folder.
        /// </summary>
        ConversationHistory,
        /// <summary>
        /// Used by the system for Administrator audit logging.
        /// </summary>
        Personal,
        /// <summary>
        /// Applied to Recoverable Items folder.
        /// </summary>
        RecoverableItems,
        /// <summary>
        /// Applied to NonIpmRoot folder.
        /// </summary>
        NonIpmRoot,
        /// <summary>
        /// Applied to Journals folder.
        /// </summary>
        LegacyArchiveJournals
    }

    #endregion

    #region DistributionGroup

    /// <summary>
    /// default(...) is None, so an unset value falls under the condition noted beside it.
    /// </summary>
    public enum ExchangeDynamicDistributionGroupRecipientsType
    {
        None = 0, // When using this value, the manager, accepted domain or external filters parameters must be specified
        MailboxUsers = 1,
        Resources = 2,
        MailContacts = 3,
        MailGroups = 4,
        MailUsers = 5,
        AllRecipients = 6,
        All = AllRecipients
    }

    #endregion

    /// <summary>
    /// Always is 0 and the default. The numbers do not run from least to most restrictive.
    /// </summary>
    public enum ExchangeDynamicDistributionGroupTransportModerationNotificationFlags
    {
        Always = 0,
        Internal = 1,
        Never = 2
    }

#pragma warning restore 1591
    #endregion

    #endregion
}
