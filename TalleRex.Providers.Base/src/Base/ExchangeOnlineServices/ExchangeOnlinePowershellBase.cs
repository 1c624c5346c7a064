/*
 * Declares the enumerations that name Exchange Online recipient kinds, device states, inbox rule
 * conditions, filter and anti-phish actions, transport rule options and account selector groups.
 * Each enum is an int whose members take positional values from zero, and several add alias
 * members that reuse an earlier value. Enums sharing member names often differ in numbers, so
 * moving a value between two of them must go by name, not by cast.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Security;
using System.Resources;

namespace TalleRex.Providers.Base.ExchangeOnlineServices
{
    //https://learn.microsoft.com/en-us/powershell/module/exchange/get-recipient?view=exchange-ps
    public enum ExchangeOnlineRecipientType : int
    {
        /// <summary>
        /// Values run from 0 to 10 in order, so DynamicDistributionGroup is 0 and Undefined is 10;
        /// the two aliases below take 3 and 4.
        /// </summary>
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
        Undefined,
        // The portal's names for a mail contact and a distribution group.
        Contact = MailContact,
        Group = MailUniversalDistributionGroup
    }

    //https://learn.microsoft.com/en-us/powershell/module/exchange/get-recipient?view=exchange-ps
    public enum ExchangeOnlineRecipientTypeDetails : int
    {
        /// <summary>
        /// These numbers differ from ExchangeOnlineRecipientType for the same names: MailUser is 5
        /// here but 2 there, and DynamicDistributionGroup is 18 here but 0 there.
        /// </summary>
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
        /// <summary>
        /// Undefined is 16 and None below shares it, so Enum.ToString on 16 may return either name,
        /// while Enum.Parse accepts both.
        /// </summary>
        Undefined,
        GuestMailUser,
        DynamicDistributionGroup,
        // The name ExchangeOnlineController answers for an account type with no recipient type.
        None = Undefined
    }

    public enum ExchangeOnlineMobileDeviceStatus : int {
        OK, PendingWipe, WipeSuccessful
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchangepowershell/set-dynamicdistributiongroup?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineDynamicDistributionGroupRecipientsType : int {
        /// <summary>
        /// AllRecipients is 6 and All is its alias; None is 0, the value an unset field of this
        /// type holds.
        /// </summary>
        None, MailboxUsers, Resources, MailContacts, MailGroups, MailUsers, AllRecipients,
        All = AllRecipients
    }

    public enum ExchangeOnlineDynamicDistributionGroupTransportModerationNotificationFlags : int {
        Always, Internal, Never
    }

    public enum ExchangeOnlineMailboxRuleMessageType : int { 
        /// <summary>
        /// Shares names with ExchangeOnlineTransportRuleMessageTypeMatchesEnum but not numbers:
        /// CalendaringResponse at 4 pushes PermissionControlled to 5 and Voicemail to 6, where the
        /// transport enum has 4 and 5.
        /// </summary>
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

    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchangepowershell/new-inboxrule?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineMailboxRuleImportance : int {
        Low, Normal, High
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchangepowershell/new-inboxrule?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineMailboxRuleSensitivity : int {
        Normal, Personal, Private, CompanyConfidential
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchangepowershell/new-inboxrule?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineMailboxRuleFlaggedForAction: int {
        Any, Call, DoNotForward, FollowUp, ForYourInformation, Forward, NoResponseNecessary, Read, Reply, ReplyToAll, Review
    }

    public enum ExchangeOnlineHostedContentFilterTestModeActionEnum : int {
        /// <summary>
        /// Plain actions take 0 to 2 and the TestMode_ names 3 and 4; any text form of those two
        /// keeps the underscore.
        /// </summary>
        None, AddXHeader, BccMessage, TestMode_None, TestMode_BCCToRecipients
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchange/New-HostedContentFilterPolicy?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineHostedContentFilterPolicyHighConfidenceSpamActionEnum : int {
        /// <summary>
        /// Quarantine is 4 here and in the next two enums, but 5 in the bulk spam enum and 2 in the
        /// high-confidence phish enum.
        /// </summary>
        AddXHeader, Delete, ModifySubject, MoveToJmf, Quarantine, Redirect,
    }
    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchange/New-HostedContentFilterPolicy?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineHostedContentFilterPolicyPhishSpamActionEnum : int {
        AddXHeader, Delete, ModifySubject, MoveToJmf, Quarantine, Redirect,
    }
    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchange/New-HostedContentFilterPolicy?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineHostedContentFilterPolicySpamActionEnum : int {
        AddXHeader, Delete, ModifySubject, MoveToJmf, Quarantine, Redirect,
    }
    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchange/New-HostedContentFilterPolicy?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineHostedContentFilterPolicyBulkSpamActionEnum : int {
        /// <summary>
        /// Among the four spam action enums only this one has NoAction, and placing it at 4 shifts
        /// Quarantine to 5 and Redirect to 6.
        /// </summary>
        AddXHeader, Delete, ModifySubject, MoveToJmf, NoAction, Quarantine, Redirect
    }


    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchange/New-HostedContentFilterPolicy?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineHostedContentFilterPolicyHighConfidencePhishActionEnum : int {
        /// <summary>
        /// Holds three of the actions in a different order: MoveToJmf 0, Redirect 1, Quarantine 2.
        /// </summary>
        MoveToJmf, Redirect, Quarantine
    }

    /// <summary>
    /// https://learn.microsoft.com/en-us/powershell/module/exchange/New-HostedContentFilterPolicy?view=exchange-ps
    /// </summary>
    public enum ExchangeOnlineHostedContentFilterPolicySpamFilteringOptionEnum : int {
        Off, On, Test
    }

    public enum ExchangeOnlineAntiPhishPolicyMailboxIntelligenceProtectionActionEnum : int {
        /// <summary>
        /// The three protection action enums share this member list and numbering, NoAction 0
        /// through Redirect 5, so a cast between them keeps the name.
        /// </summary>
        NoAction, BccMessage, Delete, MoveToJmf, Quarantine, Redirect
    }

    public enum ExchangeOnlineAntiPhishPolicyTargetedUserProtectionActionEnum : int {
        NoAction, BccMessage, Delete, MoveToJmf, Quarantine, Redirect
    }

    public enum ExchangeOnlineAntiPhishPolicyTargetedDomainProtectionActionEnum : int {
        NoAction, BccMessage, Delete, MoveToJmf, Quarantine, Redirect
    }

    public enum ExchangeOnlineAntiPhishPolicyImpersonationProtectionStateEnum : int {
        Automatic, Manual, Off, Disabled
    }

    public enum ExchangeOnlineAntiPhishPolicyDmarcQuarantineActionEnum : int {
        /// <summary>
        /// The two DMARC enums place Quarantine differently: 1 here, 0 in the reject enum below,
        /// where MoveToJmf moves to 2.
        /// </summary>
        MoveToJmf, Quarantine
    }

    public enum ExchangeOnlineAntiPhishPolicyDmarcRejectActionEnum : int {
        Quarantine, Reject, MoveToJmf
    }

    public enum ExchangeOnlineAntiPhishPolicyAuthenticationFailActionEnum : int {
        MoveToJmf, Quarantine
    }


    public enum ExchangeOnlineMalwareFilterPolicyFileTypeActionEnum : int {
        Quarantine, Reject, DeleteAttachment
    }


    public enum ExchangeOnlineTransportRuleWithImportanceEnum : int {
        Low, Normal, High
    }

    public enum ExchangeOnlineTransportRuleADComparisonAttributeEnum : int {
        /// <summary>
        /// Positions follow this order: DisplayName is 0, Manager 25, and CustomAttributeN is N +
        /// 25, so CustomAttribute1 is 26 and CustomAttribute15 is 40.
        /// </summary>
        DisplayName, FirstName, Initials, LastName, Office, PhoneNumber, OtherPhoneNumber, Email, Street, POBox, City, State, ZipCode, Country, UserLogonName, HomePhoneNumber, OtherHomePhoneNumber, PagerNumber, MobileNumber, FaxNumber, OtherFaxNumber, Notes, Title, Department, Company, Manager, CustomAttribute1, CustomAttribute2, CustomAttribute3, CustomAttribute4, CustomAttribute5, CustomAttribute6, CustomAttribute7, CustomAttribute8, CustomAttribute9, CustomAttribute10, CustomAttribute11, CustomAttribute12, CustomAttribute13, CustomAttribute14, CustomAttribute15
    }

    public enum ExchangeOnlineTransportRuleADComparisonOperatorEnum : int {
        Equal, NotEqual
    }

    public enum ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum : int {
        Allow, Reject
    }

    public enum ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum : int {
        Wrap, Ignore, Reject
    }

    public enum ExchangeOnlineTransportRuleDisclaimerLocationEnum : int {
        Prepend, Append
    }

    public enum ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum : int {
        To, Cc, Bcc, Redirect
    }

    public enum ExchangeOnlineTransportRuleSetAuditSeverityEnum : int {
        /// <summary>
        /// DoNotAudit takes 0, so Low is 1 and High 3 here, one more than in the importance enums.
        /// </summary>
        DoNotAudit, Low, Medium, High
    }

    public enum ExchangeOnlineTransportRuleErrorActionModeEnum : int {
        Ignore, Defer
    }

    public enum ExchangeOnlineTransportRuleFromScopeEnum : int {
        InOrganization, NotInOrganization
    }

    public enum ExchangeOnlineTransportRuleSentToScopeEnum : int {
        /// <summary>
        /// The first two members match ExchangeOnlineTransportRuleFromScopeEnum in name and number;
        /// ExternalPartner and ExternalNonPartner, 2 and 3, have no counterpart there.
        /// </summary>
        InOrganization, NotInOrganization, ExternalPartner, ExternalNonPartner
    }

    public enum ExchangeOnlineTransportRuleModeEnum : int {
        Enforce, AuditAndNotify, Audit
    }

    public enum ExchangeOnlineTransportRuleNotifySenderEnum : int {
        NotifyOnly, RejectMessage, RejectUnlessFalsePositiveOverride, RejectUnlessSilentOverride, RejectUnlessExplicitOverride
    }

    public enum ExchangeOnlineTransportRuleSenderAddressLocationEnum : int {
        Header, Envelope, HeaderOrEnvelope
    }

    public enum ExchangeOnlineTransportRuleSenderManagementRelationshipEnum : int {
        Manager, DirectReport
    }

    public enum ExchangeOnlineTransportRuleMessageTypeMatchesEnum : int {
        /// <summary>
        /// OOF and AutoForward stand where AutomaticReply and AutomaticForward stand in the inbox
        /// rule enum; with no CalendaringResponse here, ReadReceipt ends at 8.
        /// </summary>
        OOF, AutoForward, Encrypted, Calendaring, PermissionControlled, Voicemail, Signed, ApprovalRequest, ReadReceipt
    }

    public enum ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum : int {
        Sender, Recipient
    }

    public enum ExchangeOnlineTransportRuleIncidentReportContentEnum : int {
        Sender, Recipients, Subject, CC, BCC, Severity, Override, RuleDetections, FalsePositive, DataClassifications, IdMatch, AttachOriginalMail
    }



    public enum ExchangeOnlineAccountSelectorGroupType: int
    {
        /// <summary>
        /// DescriptionAttribute text is read through reflection and is separate from the member
        /// name, so renaming a member leaves its label unchanged.
        /// </summary>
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
        Other,

        [System.ComponentModel.Description("Guest MailUser")]
        GuestMailUser,

        [System.ComponentModel.Description("Dynamic Distribution Group")]
        DynamicDistributionGroup,

        [System.ComponentModel.Description("Mail-Enabled Security Group")]
        MailEnabledSecurityGroup,

        /// <summary>
        /// ExtraAccount, 10, is the one member with no Description attribute, so code reading that
        /// attribute gets none for it.
        /// </summary>
        ExtraAccount,

        // Names ExchangeOnlineController maps recipient types to (a shared mailbox is listed among the mailboxes).
        Users = User,
        /// <summary>
        /// SharedMailbox and Mailboxes are 0 with Mailbox, Distribution_Groups and
        /// DistributionLists 1, Contacts 3, Users 4, SecurityGroups 5; Enum.GetValues lists each
        /// alias, so 0 appears three times.
        /// </summary>
        SharedMailbox = Mailbox,
        SecurityGroups = SecurityGroup,
        DistributionLists = DistributionList,
        // The plural names TalleRex.Portal.Modules ExchangeOnlineTransportRuleEdit tags its account groups with (the Descriptions above).
        Mailboxes = Mailbox,
        Distribution_Groups = DistributionList,
        Contacts = Contact
    }
}
