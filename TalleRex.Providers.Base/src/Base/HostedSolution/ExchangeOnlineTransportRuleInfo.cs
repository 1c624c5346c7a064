/*
 * Option sets for transport rule conditions, actions and modes. Three enums fix their values
 * explicitly from 0, and the rest number implicitly in declaration order. A stored or serialized
 * integer therefore depends on that order, so a new member belongs at the end.
 */
namespace TalleRex.Providers.Base.HostedSolution
{
    #region Transport Rule

    public enum ExchangeTransportRuleMessageTypeMatchesEnum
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

    public enum ExchangeTransportRuleSentToScopeEnum
    {
        /// <summary>
        /// InOrganization and NotInOrganization share values 0 and 1 with
        /// ExchangeTransportRuleFromScopeEnum, which lacks the two partner scopes.
        /// </summary>
        InOrganization = 0,
        NotInOrganization = 1,
        ExternalPartner = 2,
        ExternalNonPartner = 3
    }

    public enum ExchangeTransportRuleModeEnum
    {
        /// <summary>
        /// Enforce is 0, so a default-initialised mode is Enforce rather than an audit mode.
        /// </summary>
        Enforce = 0,
        AuditAndNotify = 1,
        Audit = 2
    }

    public enum ExchangeTransportRuleFromScopeEnum
    {
        InOrganization = 0,
        NotInOrganization = 1
    }

    public enum ExchangeTransportRuleSenderAddressLocationEnum
    {
        Header,
        Envelope,
        HeaderOrEnvelope
    }

    public enum ExchangeTransportRuleSenderRecipientSupervisionListEnum
    {
        Allow,
        Reject
    }

    public enum ExchangeTransportRuleADComparisonOperatorEnum
    {
        Equal,
        NotEqual
    }

    public enum ExchangeTransportRuleADComparisonAttributeEnum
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
        /// <summary>
        /// CustomAttribute1 through CustomAttribute15 take values 26 through 40, following Manager
        /// at 25.
        /// </summary>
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

    public enum ExchangeTransportRuleManagerForEvaluatedUserEnum
    {
        Sender,
        Recipient
    }

    public enum ExchangeTransportRuleSenderManagementRelationshipEnum
    {
        Manager,
        DirectReport
    }

    public enum ExchangeTransportRuleErrorActionModeEnum
    {
        Ignore,
        Defer
    }

    public enum ExchangeTransportRuleNotifySenderEnum
    {
        /// <summary>
        /// NotifyOnly is 0 and so is the default, and the four reject options take 1 through 4.
        /// </summary>
        NotifyOnly,
        RejectMessage,
        RejectUnlessFalsePositiveOverride,
        RejectUnlessSilentOverride,
        RejectUnlessExplicitOverride
    }

    public enum ExchangeTransportRuleAddManagerAsRecipientTypeEnum
    {
        To,
        Cc,
        Bcc,
        Redirect
    }

    public enum ExchangeTransportRuleIncidentReportContentEnum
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
        /// <summary>
        /// AttachOriginalMail is 11, the last value counted from Sender at 0.
        /// </summary>
        AttachOriginalMail
    }

    public enum ExchangeTransportRuleSetAuditSeverityEnum
    {
        /// <summary>
        /// DoNotAudit takes 0, so a default-initialised severity is DoNotAudit and Low is 1.
        /// </summary>
        DoNotAudit,
        Low,
        Medium,
        High
    }

    public enum ExchangeTransportRuleDisclaimerFallbackActionEnum
    {
        Wrap,
        Ignore,
        Reject
    }

    public enum ExchangeTransportRuleDisclaimerLocationEnum
    {
        Prepend,
        Append
    }

    public enum ExchangeTransportRuleWithImportanceEnum
    {
        /// <summary>
        /// Low is 0 here but 1 in ExchangeTransportRuleSetAuditSeverityEnum, so casting between the
        /// two by number shifts the level by one step.
        /// </summary>
        Low,
        Normal,
        High
    }


    #endregion
}
