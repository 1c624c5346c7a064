using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TalleRex.Providers.Base.ExchangeOnlineServices;

namespace TalleRex.Providers.ExchangeOnlineServices
{
    [Serializable]
    [AutoDataContract]
    [DataContract]
    public class ExchangeOnlineTransportRule
    {
        [DataMember]
        public Guid Id { get; set; }
        [DataMember]
        public String Identity { get; set; }
        [DataMember]
        public String Name { get; set; }
        [DataMember]
        public Int32 Priority { get; set; }
        [DataMember]
        public bool Enabled { get; set; }
        [DataMember]
        public string Comments { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSetAuditSeverityEnum? SetAuditSeverity { get; set; } //	Specifies whether to log the event generated in the message tracking logs when a rule is applied to a message.
        [DataMember]
        public ExchangeOnlineTransportRuleModeEnum? Mode { get; set; } //	Specifies what action the transport rule will take and which conditions of the rule are evaluated. Possible values are:Audit: The conditions of a rule are evaluated and logged but the action is not taken.AuditAndNotify: The conditions of a rule are evaluated and logged and a non-delivery report (NDR also known as a bounce message) that lists the transport rule that has been applied to the message is sent to an administrator. The written action is not taken.Enforce: The conditions of a rule are evaluated and the action of a rule is taken.
        [DataMember]
        public DateTime? ActivationDate { get; set; } //	Specifies the date and time that you want the transport rule to run. The conditions of a rule are not evaluated until this date and time is reached.
        [DataMember]
        public DateTime? ExpiryDate { get; set; } //	Specifies the date and time that you want the transport rule to stop running. You can use the ActivationDate parameter with the ExpiryDate parameter together to create a time window to control the rule evaluation
        [DataMember]
        public bool StopRuleProcessing { get; set; } //	Specifies whether to ignore rules with lower priority if the following conditions are met: The conditions of a rule matches a message. The criteria defined in the conditions is determined to be matched. The action defined in the rule is carried out.
        [DataMember]
        public ExchangeOnlineTransportRuleErrorActionModeEnum? RuleErrorAction { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSenderAddressLocationEnum? SenderAddressLocation { get; set; }

        // Conditions

        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfFrom { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleFromScopeEnum? ApplyIfFromScope { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfFromMemberOf { get; set; } //	The FromMemberOf condition is met if the sender's email address is a member of the specified distribution list, security group, or dynamic distribution list.
        [DataMember]
        public String ApplyIfFromAddressContainsWords { get; set; }    //	The SenderAddressWords condition is met if the words or phrases that you specify are present in the message From address.This condition is only applicable to the envelope-from, message From header, or the message Sender header. In order to specify another header field, use the HeaderContainsWords condition.You can use multiple words or phrases separated by commas in a quoted string. The words in the list are matched as complete words by default. You can specify partial matches or specific formats by using wildcards.
        [DataMember]
        public string ApplyIfFromAddressMatchesPatterns { get; set; } //	The ExceptIfSenderAddressMatches condition is met if the message sender matches the specified patterns.This condition is only applicable to the envelope-from, message From header, or the message Sender header. In order to specify another header field, use the ExceptIfHeaderMatchesPatterns condition.
        [DataMember]
        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ApplyIfSenderInRecipientList { get; set; } //	The SenderInSupervisionList condition is met if the sender is on a supervision list.Use this predicate to apply this rule to senders on a supervision list, in which senders can contact the recipients defined in the list only by email.Use the SetSCL action to quarantine messages sent from senders who aren't defined in the supervision list.
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfSenderADAttributeContainsWords { get; set; }
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfSenderADAttributeMatchesPatterns { get; set; }
        [DataMember]
        public bool ApplyIfHasSenderOverride { get; set; } //	The HasSenderOverride parameter is met if the sender chooses to ignore a policy tip warning about possible policy violations.  This enables users to confirm that they still wish to send the message.
        [DataMember]
        public String ApplyIfSenderIpRanges { get; set; } //	You use the RemoteIPRanges condition to specify sender IP address ranges. This allows you to be more flexible when routing email based on where it is sent as opposed to who it is sent from.The IP address ranges that you specify can't contain any wildcards. You can include multiple ranges separated by commas.
        [DataMember]
        public String ApplyIfSenderDomainIs { get; set; } //	If the message From header or Sender header, or the envelope-from matches any of the accepted domains in the list, the condition is met.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfSentTo { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSentToScopeEnum? ApplyIfSentToScope { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfSentToMemberOf { get; set; } //	Specifies to whom a message was sent. You need to identify all the recipients of a message, for example, [To + Cc + Bcc]. The condition is met if one of the message recipients is a member of a distribution list, security group, or dynamic distribution list.
        [DataMember]
        public String ApplyIfRecipientAddressContainsWords { get; set; }
        [DataMember]
        public String ApplyIfRecipientAddressMatchesPatterns { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ApplyIfRecipientInSenderList { get; set; } //	The RecipientInSupervisionList condition is met if recipients are on a supervision list.Use this predicate to apply this rule to recipients on a supervision list.Use the SetSCL action to quarantine messages sent to recipients who aren't defined in the supervision list.
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfRecipientADAttributeContainsWords { get; set; }
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfRecipientADAttributeMatchesPatterns { get; set; }
        [DataMember]
        public String ApplyIfRecipientDomainIs { get; set; } //	If the SMTP addresses in the To, Cc, or Bcc fields matches all the specified domains, the message will be subject to the rule.
		[DataMember]
		public String ApplyIfSubjectContainsWords { get; set; } //	The SubjectContainsWords condition is met if the words or phrases that you specify are present in the message Subject: header field.Use this predicate to apply the rule if the subject contains the specified words.
        [DataMember]
        public String ApplyIfSubjectMatchesPatterns { get; set; } //	The SubjectMatchesPatterns condition is met if the message subject matches the specified patterns.Use this predicate to apply this rule if the subject matches the specified patterns.
        [DataMember]
        public String ApplyIfSubjectOrBodyContainsWords { get; set; } //	The SubjectOrBodyContainsWords condition is met if the words or phrases that you specify are present in the message body or the subject.Use this predicate to apply the rule if the text in the subject line or body of the message contains the specified words.
        [DataMember]
        public String ApplyIfSubjectOrBodyMatchesPatterns { get; set; } //	Use this predicate to apply the rule if the subject or body of the message matches patterns.
        [DataMember]
        public String ApplyIfAttachmentContainsWords { get; set; }
        [DataMember]
        public String ApplyIfAttachmentMatchesPatterns { get; set; }
        [DataMember]
        public bool ApplyIfAttachmentIsUnsupported { get; set; } //	The AttachmentIsUnsupported condition is met if an attached to a message file cannot be scanned for viruses or malware. Possible reasons for scanning failure include the following: the file content can’t be disassembled for data loss prevention (DLP) or malware scanning.Use AttachmentProcessingLimitExceeded to match attachments with complex format that are typically prohibited by organizations.
        [DataMember]
        public String ApplyIfAttachmentNameMatchesPatterns { get; set; } //	The AttachmentNameMatches condition is met if the name of an attached file matches the characters that you specify.
        [DataMember]
        public String ApplyIfAttachmentExtensionMatchesWords { get; set; } //	The AttachmentExtensionMatchesWords condition is met if the line matches attachment file extensions.
        [DataMember]
        public Nullable<long> ApplyIfAttachmentSizeOver { get; set; } //	The AttachmentSizeOver condition is met if the size of an attached to a message file is over the specified value.
        [DataMember]
        public bool ApplyIfAttachmentProcessingLimitExceeded { get; set; } //	The AttachmentProcessingLimitExceeded condition is met if an attached to a message file cannot be scanned for viruses or malware because it exceeds the limit on content scanning by the content filter agent. For information about configuring the limits and the message size limit for scanning, see Configure Attachment Size Limits for Safe Attachments.
        [DataMember]
        public bool ApplyIfAttachmentHasExecutableContent { get; set; } //	The AttachmentHasExecutableContent condition is met if an attached to a message file has executable content. Examples of such content include Windows executables and scripts that run inside files such as Microsoft Office files.  Use the AttachmentHasExecutableContent predicate to flag messages containing executable files.
		[DataMember]
		public bool ApplyIfAttachmentIsPasswordProtected { get; set; } //	The AttachmentIsPasswordProtected condition is met if an attached to a message file is password protected. Use the AttachmentIsPasswordProtected predicate to flag messages with password-protected attachments and prohibit intentional circumvention of scanning. 
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ApplyIfAttachmentPropertyContainsWords { get; set; }
        [DataMember]
        public String ApplyIfAnyOfRecipientAddressContainsWords { get; set; }//	The RecipientAddressContainsWords condition is met if the rule contains a specified word in the recipient's address. Multiple words or phrases can be specified and matched with AND/OR operations to all recipients of the message.
        [DataMember]
        public String ApplyIfAnyOfRecipientAddressMatchesPatterns { get; set; }//	Use this predicate to apply this rule if the recipient address matches patterns.
        [DataMember]
        public List<ExchangeOnlineTransportSensitiveInfoParameter> ApplyIfMessageContainsDataClassifications { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfAnyOfToHeader { get; set; } //	The AnyOfToHeader condition is met if a value is present in the message To header.Use this predicate to apply the rule only if the specified address values are present in the To: field. A partial match on the address might cause the rule to match.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfAnyOfToHeaderMemberOf { get; set; } //	The AnyOfToHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfAnyOfCcHeader { get; set; } //	The ApplyIfAnyOfCcHeader condition is met if a value is present in the message Cc header.Use this predicate to apply the rule only if the specified address values are present in the Cc: field. A partial match on the address might cause the rule to match.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfAnyOfCcHeaderMemberOf { get; set; } //	The (Any Of) Cc Header Member-Of condition is met if a value is present in the message Cc header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfAnyOfToCcHeader { get; set; } //	The (Any Of) To or Cc Header condition is met if a value is present in the message To or Cc header.Use this predicate to apply the rule only if the specified address values are present in the To: or Cc: fields. A partial match on the address might cause the rule to match.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfAnyOfToCcHeaderMemberOf { get; set; } //	The AnyOfToCcHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
        [DataMember]
        public Nullable<long> ApplyIfMessageSizeOver { get; set; } //	The MessageSizeOver predicate is met if the size of the message is greater than a specified value.
        [DataMember]
        public String ApplyIfContentCharacterSetContainsWords { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSenderManagementRelationshipEnum? ApplyIfSenderManagementRelationship { get; set; } //	The SenderManagementRelationship condition is met if the specified relationship is present between the sender and recipient. 
        /// <summary>
        /// AnyCondition counts this list only when ApplyIfBetweenMemberOf2 also has entries.
        /// </summary>
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfBetweenMemberOf1 { get; set; } //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfBetweenMemberOf2 { get; set; } //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
        /// <summary>
        /// AnyCondition counts this only together with a non-empty ApplyIfManagerAddresses.
        /// </summary>
        [DataMember]
        public ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum? ApplyIfManagerForEvaluatedUser { get; set; } //	Use the ManagerForEvaluatedUser condition to apply actions if an email address is a manager of the sender or recipient, or if an email address is a manager of the sender or recipient including their manager chain.Use this condition in combination with the ManagerAddresses condition. The email addresses that you specify with ManagerAddresses are searched in the manager attribute of the sender, recipient, or both (and in their manager chains, if applicable) to determine a match.
        [DataMember]
        public List<ExchangeOnlineAccount> ApplyIfManagerAddresses { get; set; } //	Use this condition in combination with the ManagerForEvaluatedUser condition. The email addresses that you specify with ManagerAddresses are searched in the manager attribute of the sender, recipient, or both (and in their manager chains, if applicable) to determine a match.
        /// <summary>
        /// AnyCondition counts this only when ApplyIfADComparisonOperator also has a value.
        /// </summary>
        [DataMember]
        public ExchangeOnlineTransportRuleADComparisonAttributeEnum? ApplyIfADComparisonAttribute { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleADComparisonOperatorEnum? ApplyIfADComparisonOperator { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleMessageTypeMatchesEnum? ApplyIfMessageTypeMatches { get; set; }
        [DataMember]
        public String ApplyIfHasClassification { get; set; } //	The HasClassification condition is met if a message is classified by using the classification specified.Use the HasClassification condition to identify messages that match any creator-defined sensitive information types. These can be created by using the New-ClassificationRuleCollection cmdlet.You can specify multiple classifications using commas in a string to create a lookup list.
        [DataMember]
        public bool ApplyIfHasNoClassification { get; set; } //	The HasNoClassification condition is met if a message is not classified by using sensitive information types or sensitivity labels.
        [DataMember]
        public Nullable<int> ApplyIfSCLOver { get; set; } //	The SCLOver condition is met if the spam confidence level (SCL) of a message is equal to or higher than the specified value.This condition should be used in conjunction with the SetSCL action.If this condition is the only one you define for the rule, you should also select No sender or recipient condition.You might want to reserve this condition as the last rule in your transport rules pack. Messages that haven't otherwise met any of the conditions in your previous rules can be completely blocked using this rule based only on the evaluation of the SCL of the message.
        [DataMember]
        public Nullable<ExchangeOnlineTransportRuleWithImportanceEnum> ApplyIfWithImportance { get; set; }
        /// <summary>
        /// AnyCondition counts this header name only when ApplyIfHeaderContainsWords is also
        /// non-blank.
        /// </summary>
        [DataMember]
        public String ApplyIfHeaderContainsMessageHeader { get; set; } //	The HeaderContainsMessageHeader condition is met if a specified header field contains a specific message header value.
        [DataMember]
        public String ApplyIfHeaderContainsWords { get; set; } //	The HeaderContainsWords condition is met if a specific header field contains a word or phrase. This condition requires a header field value and a header value.
        /// <summary>
        /// AnyCondition counts this header name only when ApplyIfHeaderMatchesPatterns is also
        /// non-blank.
        /// </summary>
        [DataMember]
        public String ApplyIfHeaderMatchesMessageHeader { get; set; } //	The HeaderMatchesMessageHeader condition is met if a specific header field contains a specified message header value.
        [DataMember]
        public String ApplyIfHeaderMatchesPatterns { get; set; } //	The HeaderMatchesPatterns condition is met if a specific header field matches search patterns. Only exact matches will work (wildcard matches will not work).
        [DataMember]
        public List<ExchangeOnlineAccount> ActionModerateMessageByUser { get; set; }
        [DataMember]
        public bool ActionModerateMessageByManager { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ActionRedirectMessageTo { get; set; }
        [DataMember]
        public bool ActionQuarantine { get; set; }
        [DataMember]
        public String ActionRouteMessageOutboundConnector { get; set; }
        [DataMember]
        public String ActionRejectMessageReasonText { get; set; } //	The RejectMessageReasonText action rejects the message and includes the specified explanation as the body text of the rejection message that is returned to the sender. Use this action to block emails with blank Subject and To, Cc, and Bcc lines.
        [DataMember]
        public String ActionRejectMessageEnhancedStatusCode { get; set; } //	The RejectMessageEnhancedStatusCode action specifies the SMTP reject (Enhanced Status Code Value) that's returned to the sender (see RFC 1893). Use this action to block emails with blank Subject and To, Cc, and Bcc lines.
        [DataMember]
        public bool ActionDeleteMessage { get; set; } //	The DeleteMessage action deletes the email and does not send an NDR to any party. Use this action to block emails with blank Subject and To, Cc, and Bcc lines.
        [DataMember]
        public List<ExchangeOnlineAccount> ActionBlindCopyTo { get; set; } //	The BlindCopyTo action delivers a copy of the email blindly copied to the recipients specified as individual users or groups users.
        [DataMember]
        public List<ExchangeOnlineAccount> ActionAddToRecipients { get; set; } //	The AddToRecipients specifies all or some of the recipients that should be added to the message
        [DataMember]
        public List<ExchangeOnlineAccount> ActionCopyTo { get; set; } //	The CopyTo action delivers a copy of the message to the specified list of identities.This parameter only accepts identities on the To field.Use the BlindCopyTo parameter to specify the identities that will be added to the Bcc field.
        [DataMember]
        public ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum? ActionAddManagerAsRecipientType { get; set; } //	The AddManagerAsRecipientType action specifies whether to add the manager to the To, Cc, or Bcc field of a message to which the rule applies.
        [DataMember]
        public String ActionRemoveHeader { get; set; } //	The RemoveHeader action removes the specified message header. This action doesn't require a header value.
        /// <summary>
        /// AnyAction counts this only when ActionSetHeaderValue is also non-blank.
        /// </summary>
        [DataMember]
        public String ActionSetHeaderName { get; set; } //	The SetHeaderName action gives the ability to set a value for a specified header. If the specified field doesn't exist, it's added and its value is set.
        [DataMember]
        public String ActionSetHeaderValue { get; set; } //	The SetHeaderName action gives the ability to set a value for a specified header. If the specified field doesn't exist, it's added and its value is set.
        [DataMember]
        public String ActionApplyClassification { get; set; } //	The ApplyClassification action modifies the sensitivity label metadata of the message. The user that receives the message must have access to the sensitivity label metadata for this rule to be effective.
        [DataMember]
        public Nullable<int> ActionSetSCL { get; set; } //	Use the SetSCL action to set the spam confidence level (SCL) of a message.
        [DataMember]
        public String ActionApplyRightsProtectionTemplate { get; set; } //	The ApplyRightsProtectionTemplate action selects an RMS template that will be used to encrypt messages and specify who can access them.
        [DataMember]
        public String ActionApplyRightsProtectionCustomizationTemplate { get; set; }
        [DataMember]
        public bool ActionRouteMessageOutboundRequireTls { get; set; }
        [DataMember]
        public bool ActionApplyOME { get; set; }
        [DataMember]
        public bool ActionRemoveOME { get; set; } //	The RemoveOME action lets you bypass OME encryption for email sent to recipients who are identified in the ExceptIfSentTo condition.
        [DataMember]
        public bool ActionRemoveOMEv2 { get; set; } //	Use the RemoveOMEv2 action to selectively open messages that are encrypted by OME.
        [DataMember]
        public String ActionPrependSubjectPrefix { get; set; } //	Use the PrependSubject action to insert text or a value in the beginning of the subject of a message. This action utilizes the ActionSubjectPrefix parameter and requires a value.
        /// <summary>
        /// AnyAction counts the disclaimer only when location, fallback action and text are all
        /// set.
        /// </summary>
        [DataMember]
        public Nullable<ExchangeOnlineTransportRuleDisclaimerLocationEnum> ActionHtmlDisclaimerLocation { get; set; } //	The ApplyHtmlDisclaimerLocation action specifies a location to insert the text in the ActionHtmlDisclaimerText parameter.
        [DataMember]
        public Nullable<ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum> ActionHtmlDisclaimerFallbackAction { get; set; } //	If a message body contains HTML information or if it's a multipart message that's marked as HTML or alternative, a transport rule specifies whether to wrap the disclaimer (Wrap).  Choose a fallback action (FallbackAction) if the previous setting fails (Ignore). You can specify Ignore to do nothing, or you can specify Reject to reject the message and return it to the sender with a specified reason
        [DataMember]
        public String ActionHtmlDisclaimerText { get; set; } //	Type the disclaimer text that will be inserted in the message. The text can be plain text or HTML.
        [DataMember]
        public Nullable<ExchangeOnlineTransportRuleNotifySenderEnum> ActionNotifySender { get; set; } //	The NotifySender action sends a non-delivery report (NDR) to the message sender. The NDR explains that the message violated an Exchange transport rule and wasn't delivered to any the recipients.You can specify one of the following options for this action: NotifyOnly (the default value): Send an NDR regardless of whether the message has any recipients on internal domains. RejectOnly: Send an NDR only if the message has no recipients on internal domains. RejectUnlessSilentlyDelete: Send an NDR only if you haven't configured the DeleteMessage action.
        /// <summary>
        /// AnyAction counts this only when ActionIncidentReportContent is non-null and non-empty.
        /// </summary>
        [DataMember]
        public ExchangeOnlineAccount ActionGenerateIncidentReport { get; set; }
        [DataMember]
        public List<String> ActionIncidentReportContent { get; set; } //	Including the headers of the original message.
        [DataMember]
        public String ActionGenerateNotification { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfFrom { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleFromScopeEnum? ExceptIfFromScope { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfFromMemberOf { get; set; } //	The FromMemberOf condition is met if the sender's email address is a member of the specified distribution list, security group, or dynamic distribution list.
        [DataMember]
        public String ExceptIfFromAddressContainsWords { get; set; }    //	The SenderAddressWords condition is met if the words or phrases that you specify are present in the message From address.This condition is only applicable to the envelope-from, message From header, or the message Sender header. In order to specify another header field, use the HeaderContainsWords condition.You can use multiple words or phrases separated by commas in a quoted string. The words in the list are matched as complete words by default. You can specify partial matches or specific formats by using wildcards.
        [DataMember]
        public string ExceptIfFromAddressMatchesPatterns { get; set; } //	The ExceptIfSenderAddressMatches condition is met if the message sender matches the specified patterns.This condition is only applicable to the envelope-from, message From header, or the message Sender header. In order to specify another header field, use the ExceptIfHeaderMatchesPatterns condition.
        [DataMember]
        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ExceptIfSenderInRecipientList { get; set; } //	The SenderInSupervisionList condition is met if the sender is on a supervision list.Use this predicate to apply this rule to senders on a supervision list, in which senders can contact the recipients defined in the list only by email.Use the SetSCL action to quarantine messages sent from senders who aren't defined in the supervision list.
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfSenderADAttributeContainsWords { get; set; }
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfSenderADAttributeMatchesPatterns { get; set; }
        [DataMember]
        public bool ExceptIfHasSenderOverride { get; set; } //	The HasSenderOverride parameter is met if the sender chooses to ignore a policy tip warning about possible policy violations.  This enables users to confirm that they still wish to send the message.
        [DataMember]
        public String ExceptIfSenderIpRanges { get; set; } //	You use the RemoteIPRanges condition to specify sender IP address ranges. This allows you to be more flexible when routing email based on where it is sent as opposed to who it is sent from.The IP address ranges that you specify can't contain any wildcards. You can include multiple ranges separated by commas.
        [DataMember]
        public String ExceptIfSenderDomainIs { get; set; } //	If the message From header or Sender header, or the envelope-from matches any of the accepted domains in the list, the condition is met.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfSentTo { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSentToScopeEnum? ExceptIfSentToScope { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfSentToMemberOf { get; set; } //	Specifies to whom a message was sent. You need to identify all the recipients of a message, for example, [To + Cc + Bcc]. The condition is met if one of the message recipients is a member of a distribution list, security group, or dynamic distribution list.
        [DataMember]
        public String ExceptIfRecipientAddressContainsWords { get; set; }
        [DataMember]
        public String ExceptIfRecipientAddressMatchesPatterns { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum? ExceptIfRecipientInSenderList { get; set; } //	The RecipientInSupervisionList condition is met if recipients are on a supervision list.Use this predicate to apply this rule to recipients on a supervision list.Use the SetSCL action to quarantine messages sent to recipients who aren't defined in the supervision list.
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfRecipientADAttributeContainsWords { get; set; }
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfRecipientADAttributeMatchesPatterns { get; set; }
        [DataMember]
        public String ExceptIfRecipientDomainIs { get; set; } //	If the SMTP addresses in the To, Cc, or Bcc fields matches all the specified domains, the message will be subject to the rule.
        [DataMember]
        public String ExceptIfSubjectContainsWords { get; set; } //	The SubjectContainsWords condition is met if the words or phrases that you specify are present in the message Subject: header field.Use this predicate to apply the rule if the subject contains the specified words.
        [DataMember]
        public String ExceptIfSubjectMatchesPatterns { get; set; } //	The SubjectMatchesPatterns condition is met if the message subject matches the specified patterns.Use this predicate to apply this rule if the subject matches the specified patterns.
        [DataMember]
        public String ExceptIfSubjectOrBodyContainsWords { get; set; } //	The SubjectOrBodyContainsWords condition is met if the words or phrases that you specify are present in the message body or the subject.Use this predicate to apply the rule if the text in the subject line or body of the message contains the specified words.
        [DataMember]
        public String ExceptIfSubjectOrBodyMatchesPatterns { get; set; } //	Use this predicate to apply the rule if the subject or body of the message matches patterns.
        [DataMember]
        public String ExceptIfAttachmentContainsWords { get; set; }
        [DataMember]
        public String ExceptIfAttachmentMatchesPatterns { get; set; }
        [DataMember]
        public bool ExceptIfAttachmentIsUnsupported { get; set; } //	The AttachmentIsUnsupported condition is met if an attached to a message file cannot be scanned for viruses or malware. Possible reasons for scanning failure include the following: the file content can’t be disassembled for data loss prevention (DLP) or malware scanning.Use AttachmentProcessingLimitExceeded to match attachments with complex format that are typically prohibited by organizations.
        [DataMember]
        public String ExceptIfAttachmentNameMatchesPatterns { get; set; } //	The AttachmentNameMatches condition is met if the name of an attached file matches the characters that you specify.
        [DataMember]
        public String ExceptIfAttachmentExtensionMatchesWords { get; set; } //	The AttachmentExtensionMatchesWords condition is met if the line matches attachment file extensions.
        [DataMember]
        public Nullable<long> ExceptIfAttachmentSizeOver { get; set; } //	The AttachmentSizeOver condition is met if the size of an attached to a message file is over the specified value.
        [DataMember]
        public bool ExceptIfAttachmentProcessingLimitExceeded { get; set; } //	The AttachmentProcessingLimitExceeded condition is met if an attached to a message file cannot be scanned for viruses or malware because it exceeds the limit on content scanning by the content filter agent. For information about configuring the limits and the message size limit for scanning, see Configure Attachment Size Limits for Safe Attachments.
        [DataMember]
        public bool ExceptIfAttachmentHasExecutableContent { get; set; } //	The AttachmentHasExecutableContent condition is met if an attached to a message file has executable content. Examples of such content include Windows executables and scripts that run inside files such as Microsoft Office files.  Use the AttachmentHasExecutableContent predicate to flag messages containing executable files.
        [DataMember]
        public bool ExceptIfAttachmentIsPasswordProtected { get; set; } //	The AttachmentIsPasswordProtected condition is met if an attached to a message file is password protected. Use the AttachmentIsPasswordProtected predicate to flag messages with password-protected attachments and prohibit intentional circumvention of scanning. 
        [DataMember]
        public List<ExchangeOnlineTransportRulePropertyParameter> ExceptIfAttachmentPropertyContainsWords { get; set; }
        [DataMember]
        public String ExceptIfAnyOfRecipientAddressContainsWords { get; set; }//	The RecipientAddressContainsWords condition is met if the rule contains a specified word in the recipient's address. Multiple words or phrases can be specified and matched with AND/OR operations to all recipients of the message.
        [DataMember]
        public String ExceptIfAnyOfRecipientAddressMatchesPatterns { get; set; }//	Use this predicate to apply this rule if the recipient address matches patterns.
        [DataMember]
        public List<ExchangeOnlineTransportSensitiveInfoParameter> ExceptIfMessageContainsDataClassifications { get; set; }
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfAnyOfToHeader { get; set; } //	The AnyOfToHeader condition is met if a value is present in the message To header.Use this predicate to apply the rule only if the specified address values are present in the To: field. A partial match on the address might cause the rule to match.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfAnyOfToHeaderMemberOf { get; set; } //	The AnyOfToHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfAnyOfCcHeader { get; set; } //	The ApplyIfAnyOfCcHeader condition is met if a value is present in the message Cc header.Use this predicate to apply the rule only if the specified address values are present in the Cc: field. A partial match on the address might cause the rule to match.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfAnyOfCcHeaderMemberOf { get; set; } //	The (Any Of) Cc Header Member-Of condition is met if a value is present in the message Cc header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfAnyOfToCcHeader { get; set; } //	The (Any Of) To or Cc Header condition is met if a value is present in the message To or Cc header.Use this predicate to apply the rule only if the specified address values are present in the To: or Cc: fields. A partial match on the address might cause the rule to match.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfAnyOfToCcHeaderMemberOf { get; set; } //	The AnyOfToCcHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
        [DataMember]
        public Nullable<long> ExceptIfMessageSizeOver { get; set; } //	The MessageSizeOver predicate is met if the size of the message is greater than a specified value.
        [DataMember]
        public String ExceptIfContentCharacterSetContainsWords { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleSenderManagementRelationshipEnum? ExceptIfSenderManagementRelationship { get; set; } //	The SenderManagementRelationship condition is met if the specified relationship is present between the sender and recipient. 
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfBetweenMemberOf1 { get; set; } //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfBetweenMemberOf2 { get; set; } //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
        [DataMember]
        public ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum? ExceptIfManagerForEvaluatedUser { get; set; } //	Use the ExceptIfManagerForEvaluatedUser condition to apply actions if an email address is a manager of the sender or recipient, or if an email address is a manager of the sender or recipient including their manager chain.Use this condition in combination with the ExceptIfManagerAddresses condition. The email addresses that you specify with ExceptIfManagerAddresses are searched in the manager attribute of the sender, recipient, or both (and in their manager chains, if applicable) to determine a match.
        [DataMember]
        public List<ExchangeOnlineAccount> ExceptIfManagerAddresses { get; set; } //	Use this condition in combination with the ExceptIfManagerForEvaluatedUser condition. The email addresses that you specify with ExceptIfManagerAddresses are searched in the manager attribute of the sender, recipient, or both (and in their manager chains, if applicable) to determine a match.
        [DataMember]
        public ExchangeOnlineTransportRuleADComparisonAttributeEnum? ExceptIfADComparisonAttribute { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleADComparisonOperatorEnum? ExceptIfADComparisonOperator { get; set; }
        [DataMember]
        public ExchangeOnlineTransportRuleMessageTypeMatchesEnum? ExceptIfMessageTypeMatches { get; set; }
        [DataMember]
        public String ExceptIfHasClassification { get; set; } //	The ExceptIfHasClassification condition is met if a message is classified by using the classification specified.Use the ExceptIfHasClassification condition to identify messages that match any creator-defined sensitive information types. These can be created by using the New-ClassificationRuleCollection cmdlet.You can specify multiple classifications using commas in a string to create a lookup list.
        [DataMember]
        public bool ExceptIfHasNoClassification { get; set; } //	The ExceptIfHasNoClassification condition is met if a message is not classified by using sensitive information types or sensitivity labels.
        [DataMember]
        public Nullable<int> ExceptIfSCLOver { get; set; } //	The ExceptIfSCLOver condition is met if the spam confidence level (SCL) of a message is equal to or higher than the specified value.This condition should be used in conjunction with the SetSCL action.If this condition is the only one you define for the rule, you should also select No sender or recipient condition.You might want to reserve this condition as the last rule in your transport rules pack. Messages that haven't otherwise met any of the conditions in your previous rules can be completely blocked using this rule based only on the evaluation of the SCL of the message.
        [DataMember]
        public Nullable<ExchangeOnlineTransportRuleWithImportanceEnum> ExceptIfWithImportance { get; set; }
        [DataMember]
        public String ExceptIfHeaderContainsMessageHeader { get; set; } //	The ExceptIfHeaderContainsMessageHeader condition is met if a specified header field contains a specific message header value.
        [DataMember]
        public String ExceptIfHeaderContainsWords { get; set; } //	The ExceptIfHeaderContainsWords condition is met if a specific header field contains a word or phrase. This condition requires a header field value and a header value.
        [DataMember]
        public String ExceptIfHeaderMatchesMessageHeader { get; set; } //	The ExceptIfHeaderMatchesMessageHeader condition is met if a specific header field contains a specified message header value.
        [DataMember]
        public String ExceptIfHeaderMatchesPatterns { get; set; } //	The ExceptIfHeaderMatchesPatterns condition is met if a specific header field matches search patterns. Only exact matches will work (wildcard matches will not work).


        /// <summary>
        /// Reports whether at least one action is filled in. Booleans count when true, nullable
        /// values count when they have a value, strings count when they hold more than whitespace,
        /// and lists count when they have at least one entry.
        /// </summary>
        public Boolean AnyAction()
        {
            // Some actions count only as a group. A header name needs a header value, a disclaimer
            // needs its location, fallback action and text, and an incident report needs its
            // recipient and at least one content entry. A half-filled group adds nothing to the
            // result.
            return (ActionModerateMessageByUser.Count > 0 || 
                ActionModerateMessageByManager != false || 
                ActionRedirectMessageTo.Count > 0 || 
                ActionQuarantine != false || 
                String.IsNullOrWhiteSpace(ActionRouteMessageOutboundConnector) == false || 
                String.IsNullOrWhiteSpace(ActionRejectMessageReasonText) == false || 
                String.IsNullOrWhiteSpace(ActionRejectMessageEnhancedStatusCode) == false || 
                ActionDeleteMessage != false || 
                ActionBlindCopyTo.Count > 0 || 
                ActionAddToRecipients.Count > 0 || 
                ActionCopyTo.Count > 0 || 
                ActionAddManagerAsRecipientType.HasValue || 
                String.IsNullOrWhiteSpace(ActionRemoveHeader) == false || 
                (String.IsNullOrWhiteSpace(ActionSetHeaderName) == false && 
                    String.IsNullOrWhiteSpace(ActionSetHeaderValue) == false) || 
                String.IsNullOrWhiteSpace(ActionApplyClassification) == false || 
                ActionSetSCL.HasValue || 
                String.IsNullOrWhiteSpace(ActionApplyRightsProtectionTemplate) == false || 
                String.IsNullOrWhiteSpace(ActionApplyRightsProtectionCustomizationTemplate) == false || 
                ActionRouteMessageOutboundRequireTls != false || 
                ActionApplyOME != false || 
                ActionRemoveOME != false || 
                ActionRemoveOMEv2 != false || 
                String.IsNullOrWhiteSpace(ActionPrependSubjectPrefix) == false || 
                (ActionHtmlDisclaimerLocation.HasValue &&
                    ActionHtmlDisclaimerFallbackAction.HasValue &&
                    String.IsNullOrWhiteSpace(ActionHtmlDisclaimerText) == false) || 
                ActionNotifySender.HasValue || 
                (ActionGenerateIncidentReport != null && 
                    ActionIncidentReportContent != null && ActionIncidentReportContent.Count > 0) ||
                String.IsNullOrWhiteSpace(ActionGenerateNotification) == false);
        }

        /// <summary>
        /// Reports whether at least one ApplyIf condition is filled in, using the same emptiness
        /// rules as AnyAction.
        /// </summary>
        public Boolean AnyCondition()
        {
            // Some conditions count only in pairs: BetweenMemberOf1 with BetweenMemberOf2,
            // ManagerForEvaluatedUser with ManagerAddresses, ADComparisonAttribute with
            // ADComparisonOperator, and each header name with its words or patterns. Only the AD
            // attribute, attachment property and data classification lists are checked for null
            // before Count.
            return (ApplyIfFrom.Count > 0 ||
                ApplyIfFromScope.HasValue ||
                ApplyIfFromMemberOf.Count > 0 || 
                String.IsNullOrWhiteSpace(ApplyIfFromAddressContainsWords) == false || 
                String.IsNullOrWhiteSpace(ApplyIfFromAddressMatchesPatterns) == false || 
                ApplyIfSenderInRecipientList.HasValue || 
                (ApplyIfSenderADAttributeContainsWords != null && ApplyIfSenderADAttributeContainsWords.Count > 0) || 
                (ApplyIfSenderADAttributeMatchesPatterns != null && ApplyIfSenderADAttributeMatchesPatterns.Count > 0) || 
                ApplyIfHasSenderOverride != false || 
                String.IsNullOrWhiteSpace(ApplyIfSenderIpRanges) == false || 
                String.IsNullOrWhiteSpace(ApplyIfSenderDomainIs) == false || 
                ApplyIfSentTo.Count > 0 || 
                ApplyIfSentToScope.HasValue ||
                ApplyIfSentToMemberOf.Count > 0 || 
                String.IsNullOrWhiteSpace(ApplyIfRecipientAddressContainsWords) == false || 
                String.IsNullOrWhiteSpace(ApplyIfRecipientAddressMatchesPatterns) == false || 
                ApplyIfRecipientInSenderList.HasValue || 
                (ApplyIfRecipientADAttributeContainsWords != null && ApplyIfRecipientADAttributeContainsWords.Count > 0) ||
                (ApplyIfRecipientADAttributeMatchesPatterns != null && ApplyIfRecipientADAttributeMatchesPatterns.Count > 0) || 
                String.IsNullOrWhiteSpace(ApplyIfRecipientDomainIs) == false || 
                String.IsNullOrWhiteSpace(ApplyIfSubjectContainsWords) == false || 
                String.IsNullOrWhiteSpace(ApplyIfSubjectMatchesPatterns) == false || 
                String.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyContainsWords) == false || 
                String.IsNullOrWhiteSpace(ApplyIfSubjectOrBodyMatchesPatterns) == false || 
                String.IsNullOrWhiteSpace(ApplyIfAttachmentContainsWords) == false || 
                String.IsNullOrWhiteSpace(ApplyIfAttachmentMatchesPatterns) == false || 
                ApplyIfAttachmentIsUnsupported != false || 
                String.IsNullOrWhiteSpace(ApplyIfAttachmentNameMatchesPatterns) == false || 
                String.IsNullOrWhiteSpace(ApplyIfAttachmentExtensionMatchesWords) == false || 
                ApplyIfAttachmentSizeOver.HasValue || 
                ApplyIfAttachmentProcessingLimitExceeded != false || 
                ApplyIfAttachmentHasExecutableContent != false || 
                ApplyIfAttachmentIsPasswordProtected != false || 
                (ApplyIfAttachmentPropertyContainsWords != null && ApplyIfAttachmentPropertyContainsWords.Count > 0) || 
                String.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressContainsWords) == false ||
                String.IsNullOrWhiteSpace(ApplyIfAnyOfRecipientAddressMatchesPatterns) == false || 
                (ApplyIfMessageContainsDataClassifications != null && ApplyIfMessageContainsDataClassifications.Count > 0) || 
                ApplyIfAnyOfToHeader.Count > 0 || 
                ApplyIfAnyOfToHeaderMemberOf.Count > 0 || 
                ApplyIfAnyOfCcHeader.Count > 0 || 
                ApplyIfAnyOfCcHeaderMemberOf.Count > 0 || 
                ApplyIfAnyOfToCcHeader.Count > 0 || 
                ApplyIfAnyOfToCcHeaderMemberOf.Count > 0 ||
                ApplyIfMessageSizeOver.HasValue || 
                String.IsNullOrWhiteSpace(ApplyIfContentCharacterSetContainsWords) == false || 
                ApplyIfSenderManagementRelationship.HasValue || 
                (ApplyIfBetweenMemberOf1.Count > 0 && 
                    ApplyIfBetweenMemberOf2.Count > 0) || 
                (ApplyIfManagerForEvaluatedUser.HasValue && 
                    ApplyIfManagerAddresses.Count > 0) || 
                (ApplyIfADComparisonAttribute.HasValue &&
                    ApplyIfADComparisonOperator.HasValue) || 
                ApplyIfMessageTypeMatches.HasValue || 
                String.IsNullOrWhiteSpace(ApplyIfHasClassification) == false || 
                ApplyIfHasNoClassification != false || 
                ApplyIfSCLOver.HasValue || 
                ApplyIfWithImportance.HasValue || 
                (String.IsNullOrWhiteSpace(ApplyIfHeaderContainsMessageHeader) == false && 
                    String.IsNullOrWhiteSpace(ApplyIfHeaderContainsWords) == false) ||
                (String.IsNullOrWhiteSpace(ApplyIfHeaderMatchesMessageHeader) == false && 
                    String.IsNullOrWhiteSpace(ApplyIfHeaderMatchesPatterns) == false));         
        }

        /// <summary>
        /// Mirrors AnyCondition for the ExceptIf members. A change to one of the two methods needs
        /// the same change in the other.
        /// </summary>
        public Boolean AnyExceptCondition()
        {
            // The same pairing rules apply here as in AnyCondition, so a single filled half of a
            // pair does not count as an exception.
            return (ExceptIfFrom.Count > 0 ||
                ExceptIfFromScope.HasValue ||
                ExceptIfFromMemberOf.Count > 0 || 
                String.IsNullOrWhiteSpace(ExceptIfFromAddressContainsWords) == false || 
                String.IsNullOrWhiteSpace(ExceptIfFromAddressMatchesPatterns) == false || 
                ExceptIfSenderInRecipientList.HasValue || 
                (ExceptIfSenderADAttributeContainsWords != null && ExceptIfSenderADAttributeContainsWords.Count > 0) || 
                (ExceptIfSenderADAttributeMatchesPatterns != null && ExceptIfSenderADAttributeMatchesPatterns.Count > 0) || 
                ExceptIfHasSenderOverride != false || 
                String.IsNullOrWhiteSpace(ExceptIfSenderIpRanges) == false || 
                String.IsNullOrWhiteSpace(ExceptIfSenderDomainIs) == false || 
                ExceptIfSentTo.Count > 0 || 
                ExceptIfSentToScope.HasValue ||
                ExceptIfSentToMemberOf.Count > 0 || 
                String.IsNullOrWhiteSpace(ExceptIfRecipientAddressContainsWords) == false || 
                String.IsNullOrWhiteSpace(ExceptIfRecipientAddressMatchesPatterns) == false || 
                ExceptIfRecipientInSenderList.HasValue || 
                (ExceptIfRecipientADAttributeContainsWords != null && ExceptIfRecipientADAttributeContainsWords.Count > 0) ||
                (ExceptIfRecipientADAttributeMatchesPatterns != null && ExceptIfRecipientADAttributeMatchesPatterns.Count > 0) || 
                String.IsNullOrWhiteSpace(ExceptIfRecipientDomainIs) == false || 
                String.IsNullOrWhiteSpace(ExceptIfSubjectContainsWords) == false || 
                String.IsNullOrWhiteSpace(ExceptIfSubjectMatchesPatterns) == false || 
                String.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyContainsWords) == false || 
                String.IsNullOrWhiteSpace(ExceptIfSubjectOrBodyMatchesPatterns) == false || 
                String.IsNullOrWhiteSpace(ExceptIfAttachmentContainsWords) == false || 
                String.IsNullOrWhiteSpace(ExceptIfAttachmentMatchesPatterns) == false || 
                ExceptIfAttachmentIsUnsupported != false || 
                String.IsNullOrWhiteSpace(ExceptIfAttachmentNameMatchesPatterns) == false || 
                String.IsNullOrWhiteSpace(ExceptIfAttachmentExtensionMatchesWords) == false || 
                ExceptIfAttachmentSizeOver.HasValue || 
                ExceptIfAttachmentProcessingLimitExceeded != false || 
                ExceptIfAttachmentHasExecutableContent != false || 
                ExceptIfAttachmentIsPasswordProtected != false || 
                (ExceptIfAttachmentPropertyContainsWords != null && ExceptIfAttachmentPropertyContainsWords.Count > 0) || 
                String.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressContainsWords) == false ||
                String.IsNullOrWhiteSpace(ExceptIfAnyOfRecipientAddressMatchesPatterns) == false || 
                (ExceptIfMessageContainsDataClassifications != null && ExceptIfMessageContainsDataClassifications.Count > 0) || 
                ExceptIfAnyOfToHeader.Count > 0 || 
                ExceptIfAnyOfToHeaderMemberOf.Count > 0 || 
                ExceptIfAnyOfCcHeader.Count > 0 || 
                ExceptIfAnyOfCcHeaderMemberOf.Count > 0 || 
                ExceptIfAnyOfToCcHeader.Count > 0 || 
                ExceptIfAnyOfToCcHeaderMemberOf.Count > 0 ||
                ExceptIfMessageSizeOver.HasValue || 
                String.IsNullOrWhiteSpace(ExceptIfContentCharacterSetContainsWords) == false || 
                ExceptIfSenderManagementRelationship.HasValue || 
                (ExceptIfBetweenMemberOf1.Count > 0 && 
                    ExceptIfBetweenMemberOf2.Count > 0) || 
                (ExceptIfManagerForEvaluatedUser.HasValue && 
                    ExceptIfManagerAddresses.Count > 0) || 
                (ExceptIfADComparisonAttribute.HasValue &&
                    ExceptIfADComparisonOperator.HasValue) || 
                ExceptIfMessageTypeMatches.HasValue || 
                String.IsNullOrWhiteSpace(ExceptIfHasClassification) == false || 
                ExceptIfHasNoClassification != false || 
                ExceptIfSCLOver.HasValue || 
                ExceptIfWithImportance.HasValue || 
                (String.IsNullOrWhiteSpace(ExceptIfHeaderContainsMessageHeader) == false && 
                    String.IsNullOrWhiteSpace(ExceptIfHeaderContainsWords) == false) ||
                (String.IsNullOrWhiteSpace(ExceptIfHeaderMatchesMessageHeader) == false && 
                    String.IsNullOrWhiteSpace(ExceptIfHeaderMatchesPatterns) == false));
        }

        /// <summary>
        /// The defaults set here apply only to instances built with new. DataContractSerializer
        /// creates instances without running constructors, so members missing from a payload keep
        /// their type defaults.
        /// </summary>
        public ExchangeOnlineTransportRule()
        {
            // Lists start empty rather than null because AnyCondition, AnyExceptCondition and
            // AnyAction call Count on most of them without a null check.
            ApplyIfFrom = new List<ExchangeOnlineAccount>();
            ApplyIfFromMemberOf = new List<ExchangeOnlineAccount>(); //	The FromMemberOf condition is met if the sender's email address is a member of the specified distribution list, security group, or dynamic distribution list.
            ApplyIfSentTo = new List<ExchangeOnlineAccount>();
            ApplyIfSentToMemberOf = new List<ExchangeOnlineAccount>(); //	Specifies to whom a message was sent. You need to identify all the recipients of a message, for example, [To + Cc + Bcc]. The condition is met if one of the message recipients is a member of a distribution list, security group, or dynamic distribution list.
            ApplyIfHasSenderOverride = false; //	The HasSenderOverride parameter is met if the sender chooses to ignore a policy tip warning about possible policy violations.  This enables users to confirm that they still wish to send the message.
            ApplyIfAttachmentIsUnsupported = false; //	The AttachmentIsUnsupported condition is met if an attached to a message file cannot be scanned for viruses or malware. Possible reasons for scanning failure include the following: the file content can’t be disassembled for data loss prevention (DLP) or malware scanning.Use AttachmentProcessingLimitExceeded to match attachments with complex format that are typically prohibited by organizations.
            ApplyIfAttachmentProcessingLimitExceeded = false; //	The AttachmentProcessingLimitExceeded condition is met if an attached to a message file cannot be scanned for viruses or malware because it exceeds the limit on content scanning by the content filter agent. For information about configuring the limits and the message size limit for scanning, see Configure Attachment Size Limits for Safe Attachments.
            ApplyIfAttachmentHasExecutableContent = false; //	The AttachmentHasExecutableContent condition is met if an attached to a message file has executable content. Examples of such content include Windows executables and scripts that run inside files such as Microsoft Office files.  Use the AttachmentHasExecutableContent predicate to flag messages containing executable files.
            ApplyIfAttachmentIsPasswordProtected = false; //	The AttachmentIsPasswordProtected condition is met if an attached to a message file is password protected. Use the AttachmentIsPasswordProtected predicate to flag messages with password-protected attachments and prohibit intentional circumvention of scanning. 
            ApplyIfAnyOfToHeader = new List<ExchangeOnlineAccount>(); //	The AnyOfToHeader condition is met if a value is present in the message To header.Use this predicate to apply the rule only if the specified address values are present in the To: field. A partial match on the address might cause the rule to match.
            ApplyIfAnyOfToHeaderMemberOf = new List<ExchangeOnlineAccount>(); //	The AnyOfToHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
            ApplyIfAnyOfCcHeader = new List<ExchangeOnlineAccount>(); //	The ApplyIfAnyOfCcHeader condition is met if a value is present in the message Cc header.Use this predicate to apply the rule only if the specified address values are present in the Cc: field. A partial match on the address might cause the rule to match.
            ApplyIfAnyOfCcHeaderMemberOf = new List<ExchangeOnlineAccount>(); //	The (Any Of) Cc Header Member-Of condition is met if a value is present in the message Cc header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
            ApplyIfAnyOfToCcHeader = new List<ExchangeOnlineAccount>(); //	The (Any Of) To or Cc Header condition is met if a value is present in the message To or Cc header.Use this predicate to apply the rule only if the specified address values are present in the To: or Cc: fields. A partial match on the address might cause the rule to match.
            ApplyIfAnyOfToCcHeaderMemberOf = new List<ExchangeOnlineAccount>(); //	The AnyOfToCcHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
            ApplyIfBetweenMemberOf1 = new List<ExchangeOnlineAccount>(); //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
            ApplyIfBetweenMemberOf2 = new List<ExchangeOnlineAccount>(); //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
            ApplyIfManagerAddresses = new List<ExchangeOnlineAccount>(); //	Use this condition in combination with the ManagerForEvaluatedUser condition. The email addresses that you specify with ManagerAddresses are searched in the manager attribute of the sender, recipient, or both (and in their manager chains, if applicable) to determine a match.
            ApplyIfHasNoClassification = false; //	The HasNoClassification condition is met if a message is not classified by using sensitive information types or sensitivity labels.
            ApplyIfSenderADAttributeContainsWords = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ApplyIfSenderADAttributeMatchesPatterns = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ApplyIfRecipientADAttributeContainsWords = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ApplyIfRecipientADAttributeMatchesPatterns = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ApplyIfAttachmentPropertyContainsWords = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ApplyIfMessageContainsDataClassifications = new List<ExchangeOnlineTransportSensitiveInfoParameter>();

            ExceptIfFrom = new List<ExchangeOnlineAccount>();
            ExceptIfFromMemberOf = new List<ExchangeOnlineAccount>(); //	The FromMemberOf condition is met if the sender's email address is a member of the specified distribution list, security group, or dynamic distribution list.
            ExceptIfSentTo = new List<ExchangeOnlineAccount>();
            ExceptIfSentToMemberOf = new List<ExchangeOnlineAccount>(); //	Specifies to whom a message was sent. You need to identify all the recipients of a message, for example, [To + Cc + Bcc]. The condition is met if one of the message recipients is a member of a distribution list, security group, or dynamic distribution list.
            ExceptIfHasSenderOverride = false; //	The HasSenderOverride parameter is met if the sender chooses to ignore a policy tip warning about possible policy violations.  This enables users to confirm that they still wish to send the message.
            ExceptIfAttachmentIsUnsupported = false; //	The AttachmentIsUnsupported condition is met if an attached to a message file cannot be scanned for viruses or malware. Possible reasons for scanning failure include the following: the file content can’t be disassembled for data loss prevention (DLP) or malware scanning.Use AttachmentProcessingLimitExceeded to match attachments with complex format that are typically prohibited by organizations.
            ExceptIfAttachmentProcessingLimitExceeded = false; //	The AttachmentProcessingLimitExceeded condition is met if an attached to a message file cannot be scanned for viruses or malware because it exceeds the limit on content scanning by the content filter agent. For information about configuring the limits and the message size limit for scanning, see Configure Attachment Size Limits for Safe Attachments.
            ExceptIfAttachmentHasExecutableContent = false; //	The AttachmentHasExecutableContent condition is met if an attached to a message file has executable content. Examples of such content include Windows executables and scripts that run inside files such as Microsoft Office files.  Use the AttachmentHasExecutableContent predicate to flag messages containing executable files.
            ExceptIfAttachmentIsPasswordProtected = false; //	The AttachmentIsPasswordProtected condition is met if an attached to a message file is password protected. Use the AttachmentIsPasswordProtected predicate to flag messages with password-protected attachments and prohibit intentional circumvention of scanning. 
            ExceptIfAnyOfToHeader = new List<ExchangeOnlineAccount>(); //	The AnyOfToHeader condition is met if a value is present in the message To header.Use this predicate to apply the rule only if the specified address values are present in the To: field. A partial match on the address might cause the rule to match.
            ExceptIfAnyOfToHeaderMemberOf = new List<ExchangeOnlineAccount>(); //	The AnyOfToHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
            ExceptIfAnyOfCcHeader = new List<ExchangeOnlineAccount>(); //	The ApplyIfAnyOfCcHeader condition is met if a value is present in the message Cc header.Use this predicate to apply the rule only if the specified address values are present in the Cc: field. A partial match on the address might cause the rule to match.
            ExceptIfAnyOfCcHeaderMemberOf = new List<ExchangeOnlineAccount>(); //	The (Any Of) Cc Header Member-Of condition is met if a value is present in the message Cc header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
            ExceptIfAnyOfToCcHeader = new List<ExchangeOnlineAccount>(); //	The (Any Of) To or Cc Header condition is met if a value is present in the message To or Cc header.Use this predicate to apply the rule only if the specified address values are present in the To: or Cc: fields. A partial match on the address might cause the rule to match.
            ExceptIfAnyOfToCcHeaderMemberOf = new List<ExchangeOnlineAccount>(); //	The AnyOfToCcHeaderMemberOf condition is met if a value is present in the message To header and the address is a proper member of the specified distribution list.Use this predicate to apply the rule only if a message is received by a member of the specified list.
            ExceptIfBetweenMemberOf1 = new List<ExchangeOnlineAccount>(); //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
            ExceptIfBetweenMemberOf2 = new List<ExchangeOnlineAccount>(); //	Both of the distribution lists that you reference with these conditions act as the conditions. The rule is matched if the relationship between the sender and recipient exists.The SenderManagementRelationship condition must be used in combination with either the FromMemberOf or SentToMemberOf condition. 
            ExceptIfManagerAddresses = new List<ExchangeOnlineAccount>(); //	Use this condition in combination with the ExceptIfManagerForEvaluatedUser condition. The email addresses that you specify with ExceptIfManagerAddresses are searched in the manager attribute of the sender, recipient, or both (and in their manager chains, if applicable) to determine a match.
            ExceptIfHasNoClassification = false; //	The ExceptIfHasNoClassification condition is met if a message is not classified by using sensitive information types or sensitivity labels.
            ExceptIfSenderADAttributeContainsWords = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ExceptIfSenderADAttributeMatchesPatterns = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ExceptIfRecipientADAttributeContainsWords = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ExceptIfRecipientADAttributeMatchesPatterns = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ExceptIfAttachmentPropertyContainsWords = new List<ExchangeOnlineTransportRulePropertyParameter>();
            ExceptIfMessageContainsDataClassifications = new List<ExchangeOnlineTransportSensitiveInfoParameter>();

            // These are the action lists that AnyAction reads through Count. The incident report
            // content list is not created here, and AnyAction checks it for null itself.
            ActionModerateMessageByUser = new List<ExchangeOnlineAccount>();
            ActionRedirectMessageTo = new List<ExchangeOnlineAccount>();
            ActionBlindCopyTo = new List<ExchangeOnlineAccount>(); //	The BlindCopyTo action delivers a copy of the email blindly copied to the recipients specified as individual users or groups users.
            ActionAddToRecipients = new List<ExchangeOnlineAccount>(); //	The AddToRecipients specifies all or some of the recipients that should be added to the message
            ActionCopyTo = new List<ExchangeOnlineAccount>(); //	The CopyTo action delivers a copy of the message to the specified list of identities.This parameter only accepts identities on the To field.Use the BlindCopyTo parameter to specify the identities that will be added to the Bcc field.


            // A null report recipient makes AnyAction ignore the incident report group, even if
            // content entries are present.
            ActionGenerateIncidentReport = null;

            SetAuditSeverity = null;
            // A new rule takes effect by default rather than only auditing.
            Mode = ExchangeOnlineTransportRuleModeEnum.Enforce;
            ActivationDate = null;
            ExpiryDate = null;
            StopRuleProcessing = false;
            RuleErrorAction = ExchangeOnlineTransportRuleErrorActionModeEnum.Ignore;
            SenderAddressLocation = ExchangeOnlineTransportRuleSenderAddressLocationEnum.Header;
        }
    }
}
