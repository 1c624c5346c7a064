/*
 * Reads Exchange Online transport rules by running Get-TransportRule through a runspace executor
 * obtained for the given credentials, and maps each returned PowerShell object onto an
 * ExchangeOnlineTransportRule. An optional identity narrows the query to one rule, and a flag
 * limits mapping to the rule's identity, name, priority, state and comments. Full mapping has
 * three groups: conditions, actions and exceptions. Each group reads its values through shared
 * helpers of the partial class for recipient lists, multi-valued properties, attribute lists,
 * sensitive-information lists and byte sizes. Failures after the executor is obtained are logged,
 * not thrown: a rule that fails to map is skipped, and a failed query returns the rules collected
 * so far.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Runtime.CompilerServices;
using TalleRex.Core;
using TalleRex.Providers.Common;
using TalleRex.Providers.ExchangeOnlineServices;
using Aspose.Email.Mapi;

namespace TalleRex.Providers.MicrosoftOnline.ExchangeOnlines
{
    public abstract partial class ExchangeOnline : HostingServiceProviderBase, IExchangeOnlineServer
    {
        #region TransportRule

        /// <summary>
        /// Returns the rules as an array, which is empty when the query fails or returns nothing.
        /// When getOnlyBasicInfo is true, only Id, Identity, Name, Priority, Enabled and Comments
        /// are filled, and none of the helpers that receive the executor are called. Callers that
        /// only list rules can pass true to skip mapping well over a hundred detail properties per
        /// rule.
        /// </summary>
        public virtual ExchangeOnlineTransportRule[] GetTransportRules(ExchangeOnlineCredentials credentials, string identity,
            bool getOnlyBasicInfo = false)
        {
            // LogStart runs before the try block, so its matching LogEnd in the finally block is
            // only reached once execution gets past GetRunspaceExecutor.
            ExchangeOnlineLog.LogStart("GetTransportRules");
            // The list is filled only with fully mapped rules. It is returned in its current state
            // from every path that reaches the final return, including the outer catch.
            List<ExchangeOnlineTransportRule> ruleList = new List<ExchangeOnlineTransportRule>();

            // GetRunspaceExecutor is called outside the try block. An exception it throws is
            // neither caught nor logged here and leaves the method without LogEnd.
            IRunspaceExecutor executor = GetRunspaceExecutor(credentials);

            try
            {
                // The command starts with no parameters. It returns all transport rules unless an
                // Identity parameter is added below.
                var cmd = new EoRunspaceCommand("Get-TransportRule");
                // A null or empty identity adds no Identity parameter, so the call lists every
                // rule. A whitespace-only identity is still passed through as a parameter.
                if (!String.IsNullOrEmpty(identity))
                {
                    cmd.AddParameter("Identity", identity);
                }

                // The second argument to Execute is null. If execution fails, control goes
                // straight to the outer catch with ruleList still empty.
                IEnumerable<PSObject> psObjects = executor.Execute(cmd, null);
                // A null result is treated the same as an empty one, and the method returns an
                // empty array.
                if (psObjects != null)
                {
                    // Enumeration itself sits outside the per-rule try. If the sequence throws
                    // while advancing, the outer catch handles it and the rules mapped up to that
                    // point are returned.
                    foreach (var psResult in psObjects)
                    {
                        // Each rule is mapped inside its own try. A missing or unconvertible
                        // property on one object drops only that rule, and the loop continues with
                        // the next object.
                        try
                        {
                            // A fresh object is created for every result, so a rule that fails
                            // part way is discarded and never added half-filled.
                            ExchangeOnlineTransportRule rule = new ExchangeOnlineTransportRule();


                            // Id is read from the Guid property, not from Identity. Identity and
                            // Name are separate string properties read next.
                            rule.Id = psResult.GetGuid("Guid");
                            // Basic string fields pass an empty string as the second argument.
                            // Most detail string fields further down pass null instead.
                            rule.Identity = psResult.GetString("Identity", "");
                            rule.Name = psResult.GetString("Name", "");
                            // Priority is read as a plain int, not a nullable one.
                            rule.Priority = psResult.GetInt("Priority");
                            // Enabled is true only when State is exactly "Enabled" under ordinal,
                            // case-sensitive string equality. Any other value, including a
                            // differently cased one, gives false.
                            rule.Enabled = psResult.GetString("State", "") == "Enabled";
                            rule.Comments = psResult.GetString("Comments", "");

                            // Everything inside this block is skipped in basic mode. This includes
                            // every GetTransportRuleRecipientIdParameter call, which are the only
                            // helpers given the executor.
                            if (!getOnlyBasicInfo)
                            {
                                // Most enum properties are read with no second argument. Mode,
                                // RuleErrorAction and SenderAddressLocation are the exceptions and
                                // pass a specific enum member.
                                rule.SetAuditSeverity = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSetAuditSeverityEnum>("SetAuditSeverity");
                                // Enforce is passed as the second argument for Mode.
                                rule.Mode = psResult.GetNullableEnum<ExchangeOnlineTransportRuleModeEnum>("Mode", ExchangeOnlineTransportRuleModeEnum.Enforce);
                                rule.ActivationDate = psResult.GetNullableDateTime("ActivationDate");
                                rule.ExpiryDate = psResult.GetNullableDateTime("ExpiryDate");
                                rule.StopRuleProcessing = psResult.GetBool("StopRuleProcessing");
                                // Ignore is passed as the second argument for RuleErrorAction, and
                                // Header for SenderAddressLocation on the next line.
                                rule.RuleErrorAction = psResult.GetNullableEnum<ExchangeOnlineTransportRuleErrorActionModeEnum>("RuleErrorAction", ExchangeOnlineTransportRuleErrorActionModeEnum.Ignore);
                                // Conditions
                                rule.SenderAddressLocation = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderAddressLocationEnum>("SenderAddressLocation", ExchangeOnlineTransportRuleSenderAddressLocationEnum.Header);
                                // Each condition reads the property of the same name without a
                                // prefix. For example, ApplyIfFrom reads "From" and ApplyIfSentTo
                                // reads "SentTo". Recipient-valued properties go through
                                // GetTransportRuleRecipientIdParameter, which also receives the
                                // shared executor.
                                rule.ApplyIfFrom = GetTransportRuleRecipientIdParameter(executor, psResult, "From");
                                rule.ApplyIfFromScope = psResult.GetNullableEnum<ExchangeOnlineTransportRuleFromScopeEnum>("FromScope");
                                rule.ApplyIfFromMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "FromMemberOf");
                                // Word and pattern lists, IP ranges and domains all go through
                                // GetMultiValuedProperty, which takes only the result object and a
                                // property name.
                                rule.ApplyIfFromAddressContainsWords = GetMultiValuedProperty(psResult, "FromAddressContainsWords");
                                rule.ApplyIfFromAddressMatchesPatterns = GetMultiValuedProperty(psResult, "FromAddressMatchesPatterns");
                                rule.ApplyIfSenderInRecipientList = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum>("SenderInRecipientList");
                                // The four SenderADAttribute and RecipientADAttribute properties,
                                // plus AttachmentPropertyContainsWords, use the properties-list
                                // helper instead of GetMultiValuedProperty.
                                rule.ApplyIfSenderADAttributeContainsWords = GetTransportRulePropertiesListParameter(psResult, "SenderADAttributeContainsWords");
                                rule.ApplyIfSenderADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psResult, "SenderADAttributeMatchesPatterns");
                                // Flag-style conditions such as HasSenderOverride are read with
                                // GetBool, not a nullable bool.
                                rule.ApplyIfHasSenderOverride = psResult.GetBool("HasSenderOverride");
                                rule.ApplyIfSenderIpRanges = GetMultiValuedProperty(psResult, "SenderIpRanges");
                                rule.ApplyIfSenderDomainIs = GetMultiValuedProperty(psResult, "SenderDomainIs");
                                rule.ApplyIfSentTo = GetTransportRuleRecipientIdParameter(executor, psResult, "SentTo");
                                rule.ApplyIfSentToScope = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSentToScopeEnum>("SentToScope");
                                rule.ApplyIfSentToMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "SentToMemberOf");
                                rule.ApplyIfRecipientAddressContainsWords = GetMultiValuedProperty(psResult, "RecipientAddressContainsWords");
                                rule.ApplyIfRecipientAddressMatchesPatterns = GetMultiValuedProperty(psResult, "RecipientAddressMatchesPatterns");
                                rule.ApplyIfRecipientInSenderList = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum>("RecipientInSenderList");
                                rule.ApplyIfRecipientADAttributeContainsWords = GetTransportRulePropertiesListParameter(psResult, "RecipientADAttributeContainsWords");
                                rule.ApplyIfRecipientADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psResult, "RecipientADAttributeMatchesPatterns");
                                rule.ApplyIfRecipientDomainIs = GetMultiValuedProperty(psResult, "RecipientDomainIs");
                                rule.ApplyIfSubjectContainsWords = GetMultiValuedProperty(psResult, "SubjectContainsWords");
                                rule.ApplyIfSubjectMatchesPatterns = GetMultiValuedProperty(psResult, "SubjectMatchesPatterns");
                                rule.ApplyIfSubjectOrBodyContainsWords = GetMultiValuedProperty(psResult, "SubjectOrBodyContainsWords");
                                rule.ApplyIfSubjectOrBodyMatchesPatterns = GetMultiValuedProperty(psResult, "SubjectOrBodyMatchesPatterns");
                                rule.ApplyIfAttachmentContainsWords = GetMultiValuedProperty(psResult, "AttachmentContainsWords");
                                rule.ApplyIfAttachmentMatchesPatterns = GetMultiValuedProperty(psResult, "AttachmentMatchesPatterns");
                                rule.ApplyIfAttachmentIsUnsupported = psResult.GetBool("AttachmentIsUnsupported");
                                rule.ApplyIfAttachmentNameMatchesPatterns = GetMultiValuedProperty(psResult, "AttachmentNameMatchesPatterns");
                                rule.ApplyIfAttachmentExtensionMatchesWords = GetMultiValuedProperty(psResult, "AttachmentExtensionMatchesWords");
                                // Size thresholds are parsed by ParseByteQuantifiedSizeProperty.
                                // The same helper handles MessageSizeOver and the two ExceptIf
                                // size properties.
                                rule.ApplyIfAttachmentSizeOver = ParseByteQuantifiedSizeProperty(psResult, "AttachmentSizeOver");
                                rule.ApplyIfAttachmentProcessingLimitExceeded = psResult.GetBool("AttachmentProcessingLimitExceeded");
                                rule.ApplyIfAttachmentHasExecutableContent = psResult.GetBool("AttachmentHasExecutableContent");
                                rule.ApplyIfAttachmentIsPasswordProtected = psResult.GetBool("AttachmentIsPasswordProtected");
                                rule.ApplyIfAttachmentPropertyContainsWords = GetTransportRulePropertiesListParameter(psResult, "AttachmentPropertyContainsWords");
                                rule.ApplyIfAnyOfRecipientAddressContainsWords = GetMultiValuedProperty(psResult, "AnyOfRecipientAddressContainsWords");
                                rule.ApplyIfAnyOfRecipientAddressMatchesPatterns = GetMultiValuedProperty(psResult, "AnyOfRecipientAddressMatchesPatterns");
                                // Data classifications are the only property read with
                                // GetTransportRuleSensitiveInfoListParameter, here and for the
                                // matching ExceptIf property.
                                rule.ApplyIfMessageContainsDataClassifications = GetTransportRuleSensitiveInfoListParameter(psResult, "MessageContainsDataClassifications");
                                rule.ApplyIfAnyOfToHeader = GetTransportRuleRecipientIdParameter(executor, psResult, "AnyOfToHeader");
                                rule.ApplyIfAnyOfToHeaderMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "AnyOfToHeaderMemberOf");
                                rule.ApplyIfAnyOfCcHeader = GetTransportRuleRecipientIdParameter(executor, psResult, "AnyOfCcHeader");
                                rule.ApplyIfAnyOfCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "AnyOfCcHeaderMemberOf");
                                rule.ApplyIfAnyOfToCcHeader = GetTransportRuleRecipientIdParameter(executor, psResult, "AnyOfToCcHeader");
                                rule.ApplyIfAnyOfToCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "AnyOfToCcHeaderMemberOf");
                                rule.ApplyIfMessageSizeOver = ParseByteQuantifiedSizeProperty(psResult, "MessageSizeOver");
                                rule.ApplyIfContentCharacterSetContainsWords = GetMultiValuedProperty(psResult, "ContentCharacterSetContainsWords");
                                rule.ApplyIfSenderManagementRelationship = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderManagementRelationshipEnum>("SenderManagementRelationship");
                                // BetweenMemberOf1 and BetweenMemberOf2 are read as two separate
                                // recipient lists and stored in separate fields.
                                rule.ApplyIfBetweenMemberOf1 = GetTransportRuleRecipientIdParameter(executor, psResult, "BetweenMemberOf1");
                                rule.ApplyIfBetweenMemberOf2 = GetTransportRuleRecipientIdParameter(executor, psResult, "BetweenMemberOf2");
                                rule.ApplyIfManagerForEvaluatedUser = psResult.GetNullableEnum<ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum>("ManagerForEvaluatedUser");
                                rule.ApplyIfManagerAddresses = GetTransportRuleRecipientIdParameter(executor, psResult, "ManagerAddresses");
                                rule.ApplyIfADComparisonAttribute = psResult.GetNullableEnum<ExchangeOnlineTransportRuleADComparisonAttributeEnum>("ADComparisonAttribute");
                                rule.ApplyIfADComparisonOperator = psResult.GetNullableEnum<ExchangeOnlineTransportRuleADComparisonOperatorEnum>("ADComparisonOperator");
                                rule.ApplyIfMessageTypeMatches = psResult.GetNullableEnum<ExchangeOnlineTransportRuleMessageTypeMatchesEnum>("MessageTypeMatches");
                                // Free-text condition values such as classification and header
                                // names pass null as the second argument, unlike the basic fields
                                // above.
                                rule.ApplyIfHasClassification = psResult.GetString("HasClassification", null);
                                rule.ApplyIfHasNoClassification = psResult.GetBool("HasNoClassification");
                                // SCLOver is read as a nullable int. SetSCL among the actions is
                                // read the same way.
                                rule.ApplyIfSCLOver = psResult.GetNullableInt("SCLOver");
                                rule.ApplyIfWithImportance = psResult.GetNullableEnum<ExchangeOnlineTransportRuleWithImportanceEnum>("WithImportance");
                                rule.ApplyIfHeaderContainsMessageHeader = psResult.GetString("HeaderContainsMessageHeader", null);
                                rule.ApplyIfHeaderContainsWords = GetMultiValuedProperty(psResult, "HeaderContainsWords");
                                rule.ApplyIfHeaderMatchesMessageHeader = psResult.GetString("HeaderMatchesMessageHeader", null);
                                rule.ApplyIfHeaderMatchesPatterns = GetMultiValuedProperty(psResult, "HeaderMatchesPatterns");
                                // Actions
                                rule.ActionModerateMessageByUser = GetTransportRuleRecipientIdParameter(executor, psResult, "ModerateMessageByUser");
                                rule.ActionModerateMessageByManager = psResult.GetBool("ModerateMessageByManager");
                                rule.ActionRedirectMessageTo = GetTransportRuleRecipientIdParameter(executor, psResult, "RedirectMessageTo");
                                rule.ActionQuarantine = psResult.GetBool("Quarantine");
                                rule.ActionRouteMessageOutboundConnector = psResult.GetString("RouteMessageOutboundConnector", null);
                                rule.ActionRejectMessageReasonText = psResult.GetString("RejectMessageReasonText", null);
                                // The reject reason text and the enhanced status code are read as
                                // two independent strings, with no check made here that they are
                                // set together.
                                rule.ActionRejectMessageEnhancedStatusCode = psResult.GetString("RejectMessageEnhancedStatusCode", null);
                                rule.ActionDeleteMessage = psResult.GetBool("DeleteMessage");
                                rule.ActionBlindCopyTo = GetTransportRuleRecipientIdParameter(executor, psResult, "BlindCopyTo");
                                rule.ActionAddToRecipients = GetTransportRuleRecipientIdParameter(executor, psResult, "AddToRecipients");
                                rule.ActionCopyTo = GetTransportRuleRecipientIdParameter(executor, psResult, "CopyTo");
                                rule.ActionAddManagerAsRecipientType = psResult.GetNullableEnum<ExchangeOnlineTransportRuleAddManagerAsRecipientTypeEnum>("AddManagerAsRecipientType");
                                rule.ActionRemoveHeader = psResult.GetString("RemoveHeader", null);
                                // SetHeaderName and SetHeaderValue are read into separate fields.
                                // Nothing here pairs or validates them.
                                rule.ActionSetHeaderName = psResult.GetString("SetHeaderName", null);
                                rule.ActionSetHeaderValue = psResult.GetString("SetHeaderValue", null);
                                rule.ActionApplyClassification = psResult.GetString("ApplyClassification", null);
                                rule.ActionSetSCL = psResult.GetNullableInt("SetSCL");
                                rule.ActionApplyRightsProtectionTemplate = psResult.GetString("ApplyRightsProtectionTemplate", null);
                                rule.ActionApplyRightsProtectionCustomizationTemplate = psResult.GetString("ApplyRightsProtectionCustomizationTemplate", null);
                                rule.ActionRouteMessageOutboundRequireTls = psResult.GetBool("RouteMessageOutboundRequireTls");
                                rule.ActionApplyOME = psResult.GetBool("ApplyOME");
                                rule.ActionRemoveOME = psResult.GetBool("RemoveOME");
                                rule.ActionRemoveOMEv2 = psResult.GetBool("RemoveOMEv2");
                                // The property name differs from the field name here:
                                // ActionPrependSubjectPrefix reads "PrependSubject". Renaming
                                // either side needs care.
                                rule.ActionPrependSubjectPrefix = psResult.GetString("PrependSubject", null);
                                // The disclaimer fields read properties that carry an
                                // "ApplyHtmlDisclaimer" prefix, not the "Action" prefix the fields
                                // use.
                                rule.ActionHtmlDisclaimerLocation = psResult.GetNullableEnum<ExchangeOnlineTransportRuleDisclaimerLocationEnum>("ApplyHtmlDisclaimerLocation");
                                rule.ActionHtmlDisclaimerFallbackAction = psResult.GetNullableEnum<ExchangeOnlineTransportRuleDisclaimerFallbackActionEnum>("ApplyHtmlDisclaimerFallbackAction");
                                rule.ActionHtmlDisclaimerText = psResult.GetString("ApplyHtmlDisclaimerText", null);
                                rule.ActionNotifySender = psResult.GetNullableEnum<ExchangeOnlineTransportRuleNotifySenderEnum>("NotifySender");
                                // GenerateIncidentReport is the only property read with the
                                // single-recipient variant of the recipient helper. All other
                                // recipient properties use the list form.
                                rule.ActionGenerateIncidentReport = GetTransportRuleRecipientIdParameterSingle(executor, psResult, "GenerateIncidentReport");
                                // IncidentReportContent has its own helper,
                                // GetTransportRuleIncidentReportContentProperty, used for no other
                                // property.
                                rule.ActionIncidentReportContent = GetTransportRuleIncidentReportContentProperty(psResult, "IncidentReportContent");
                                rule.ActionGenerateNotification = psResult.GetString("GenerateNotification", null);
                                // Exceptions 
                                rule.ExceptIfFrom = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfFrom");
                                // ExceptIfFromScope has no second argument. This matches
                                // FromScope, so neither scope gets a fallback value here.
                                rule.ExceptIfFromScope = psResult.GetNullableEnum<ExchangeOnlineTransportRuleFromScopeEnum>("ExceptIfFromScope");
                                rule.ExceptIfFromMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfFromMemberOf");
                                rule.ExceptIfFromAddressContainsWords = GetMultiValuedProperty(psResult, "ExceptIfFromAddressContainsWords");
                                rule.ExceptIfFromAddressMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfFromAddressMatchesPatterns");
                                rule.ExceptIfSenderInRecipientList = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum>("ExceptIfSenderInRecipientList");
                                rule.ExceptIfSenderADAttributeContainsWords = GetTransportRulePropertiesListParameter(psResult, "ExceptIfSenderADAttributeContainsWords");
                                rule.ExceptIfSenderADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psResult, "ExceptIfSenderADAttributeMatchesPatterns");
                                rule.ExceptIfHasSenderOverride = psResult.GetBool("ExceptIfHasSenderOverride");
                                rule.ExceptIfSenderIpRanges = GetMultiValuedProperty(psResult, "ExceptIfSenderIpRanges");
                                rule.ExceptIfSenderDomainIs = GetMultiValuedProperty(psResult, "ExceptIfSenderDomainIs");
                                rule.ExceptIfSentTo = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfSentTo");
                                rule.ExceptIfSentToScope = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSentToScopeEnum>("ExceptIfSentToScope");
                                rule.ExceptIfSentToMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfSentToMemberOf");
                                rule.ExceptIfRecipientAddressContainsWords = GetMultiValuedProperty(psResult, "ExceptIfRecipientAddressContainsWords");
                                rule.ExceptIfRecipientAddressMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfRecipientAddressMatchesPatterns");
                                rule.ExceptIfRecipientInSenderList = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderRecipientSupervisionListEnum>("ExceptIfRecipientInSenderList");
                                rule.ExceptIfRecipientADAttributeContainsWords = GetTransportRulePropertiesListParameter(psResult, "ExceptIfRecipientADAttributeContainsWords");
                                rule.ExceptIfRecipientADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psResult, "ExceptIfRecipientADAttributeMatchesPatterns");
                                rule.ExceptIfRecipientDomainIs = GetMultiValuedProperty(psResult, "ExceptIfRecipientDomainIs");
                                rule.ExceptIfSubjectContainsWords = GetMultiValuedProperty(psResult, "ExceptIfSubjectContainsWords");
                                rule.ExceptIfSubjectMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfSubjectMatchesPatterns");
                                rule.ExceptIfSubjectOrBodyContainsWords = GetMultiValuedProperty(psResult, "ExceptIfSubjectOrBodyContainsWords");
                                rule.ExceptIfSubjectOrBodyMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfSubjectOrBodyMatchesPatterns");
                                rule.ExceptIfAttachmentContainsWords = GetMultiValuedProperty(psResult, "ExceptIfAttachmentContainsWords");
                                rule.ExceptIfAttachmentMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfAttachmentMatchesPatterns");
                                rule.ExceptIfAttachmentIsUnsupported = psResult.GetBool("ExceptIfAttachmentIsUnsupported");
                                rule.ExceptIfAttachmentNameMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfAttachmentNameMatchesPatterns");
                                rule.ExceptIfAttachmentExtensionMatchesWords = GetMultiValuedProperty(psResult, "ExceptIfAttachmentExtensionMatchesWords");
                                // Exception size thresholds use the same byte-size parser as the
                                // conditions.
                                rule.ExceptIfAttachmentSizeOver = ParseByteQuantifiedSizeProperty(psResult, "ExceptIfAttachmentSizeOver");
                                rule.ExceptIfAttachmentProcessingLimitExceeded = psResult.GetBool("ExceptIfAttachmentProcessingLimitExceeded");
                                rule.ExceptIfAttachmentHasExecutableContent = psResult.GetBool("ExceptIfAttachmentHasExecutableContent");
                                rule.ExceptIfAttachmentIsPasswordProtected = psResult.GetBool("ExceptIfAttachmentIsPasswordProtected");
                                rule.ExceptIfAttachmentPropertyContainsWords = GetTransportRulePropertiesListParameter(psResult, "ExceptIfAttachmentPropertyContainsWords");
                                rule.ExceptIfAnyOfRecipientAddressContainsWords = GetMultiValuedProperty(psResult, "ExceptIfAnyOfRecipientAddressContainsWords");
                                rule.ExceptIfAnyOfRecipientAddressMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfAnyOfRecipientAddressMatchesPatterns");
                                // The exception data classifications go through the same
                                // sensitive-information helper as the condition at the top of the
                                // conditions block.
                                rule.ExceptIfMessageContainsDataClassifications = GetTransportRuleSensitiveInfoListParameter(psResult, "ExceptIfMessageContainsDataClassifications");
                                rule.ExceptIfAnyOfToHeader = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfAnyOfToHeader");
                                rule.ExceptIfAnyOfToHeaderMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfAnyOfToHeaderMemberOf");
                                rule.ExceptIfAnyOfCcHeader = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfAnyOfCcHeader");
                                rule.ExceptIfAnyOfCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfAnyOfCcHeaderMemberOf");
                                rule.ExceptIfAnyOfToCcHeader = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfAnyOfToCcHeader");
                                rule.ExceptIfAnyOfToCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfAnyOfToCcHeaderMemberOf");
                                rule.ExceptIfMessageSizeOver = ParseByteQuantifiedSizeProperty(psResult, "ExceptIfMessageSizeOver");
                                rule.ExceptIfContentCharacterSetContainsWords = GetMultiValuedProperty(psResult, "ExceptIfContentCharacterSetContainsWords");
                                rule.ExceptIfSenderManagementRelationship = psResult.GetNullableEnum<ExchangeOnlineTransportRuleSenderManagementRelationshipEnum>("ExceptIfSenderManagementRelationship");
                                rule.ExceptIfBetweenMemberOf1 = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfBetweenMemberOf1");
                                rule.ExceptIfBetweenMemberOf2 = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfBetweenMemberOf2");
                                rule.ExceptIfManagerForEvaluatedUser = psResult.GetNullableEnum<ExchangeOnlineTransportRuleManagerForEvaluatedUserEnum>("ExceptIfManagerForEvaluatedUser");
                                rule.ExceptIfManagerAddresses = GetTransportRuleRecipientIdParameter(executor, psResult, "ExceptIfManagerAddresses");
                                rule.ExceptIfADComparisonAttribute = psResult.GetNullableEnum<ExchangeOnlineTransportRuleADComparisonAttributeEnum>("ExceptIfADComparisonAttribute");
                                rule.ExceptIfADComparisonOperator = psResult.GetNullableEnum<ExchangeOnlineTransportRuleADComparisonOperatorEnum>("ExceptIfADComparisonOperator");
                                rule.ExceptIfMessageTypeMatches = psResult.GetNullableEnum<ExchangeOnlineTransportRuleMessageTypeMatchesEnum>("ExceptIfMessageTypeMatches");
                                rule.ExceptIfHasClassification = psResult.GetString("ExceptIfHasClassification", null);
                                rule.ExceptIfHasNoClassification = psResult.GetBool("ExceptIfHasNoClassification");
                                rule.ExceptIfSCLOver = psResult.GetNullableInt("ExceptIfSCLOver");
                                rule.ExceptIfWithImportance = psResult.GetNullableEnum<ExchangeOnlineTransportRuleWithImportanceEnum>("ExceptIfWithImportance");
                                rule.ExceptIfHeaderContainsMessageHeader = psResult.GetString("ExceptIfHeaderContainsMessageHeader", null);
                                rule.ExceptIfHeaderContainsWords = GetMultiValuedProperty(psResult, "ExceptIfHeaderContainsWords");
                                rule.ExceptIfHeaderMatchesMessageHeader = psResult.GetString("ExceptIfHeaderMatchesMessageHeader", null);
                                rule.ExceptIfHeaderMatchesPatterns = GetMultiValuedProperty(psResult, "ExceptIfHeaderMatchesPatterns");
                            }

                            // The rule is added only after every property read above completes
                            // without throwing, so the list never holds a partly mapped rule.
                            ruleList.Add(rule);
                        }
                        catch (Exception ex)
                        {
                            // The error is logged with its full ToString text in the message and
                            // also passed as the exception argument. The loop then moves to the
                            // next result.
                            ExchangeOnlineLog.LogError(string.Format("GetTransportRules. Error on parsing transport rule. Message:'{0}'", ex.ToString()), ex);
                        }
                    }
                }

            }

            catch (Exception ex)
            {
                // A lookup for a missing rule is recognised by a substring of the exception
                // message that embeds the identity. For identity "X", the message must contain
                // "The operation couldn't be performed because object 'X' couldn't be found on".
                // The match is case-sensitive, so a differently cased identity or differently
                // worded message is logged as an error.
                if (!String.IsNullOrWhiteSpace(identity) && ex.Message.Contains("The operation couldn't be performed because object '" + identity + "' couldn't be found on"))
                {
                    // A missing rule is logged at info level and the method returns an empty
                    // array. Callers cannot tell this case apart from an empty query result.
                    ExchangeOnlineLog.LogInfo(String.Format("The object '{0}' doesn't exist.", identity));
                }
                else
                {
                    // Every other failure, including one thrown while enumerating results, is
                    // logged as an error and swallowed. Any rules already mapped are still
                    // returned.
                    ExchangeOnlineLog.LogError(ex);
                }
            }
            finally
            {
                // LogEnd runs whether the try block completes or one of the catches handles an
                // exception, so every start logged after the executor is obtained gets a matching
                // end.
                ExchangeOnlineLog.LogEnd("GetTransportRules");
            }
            // ToArray copies the list into a new array, so the returned array does not share
            // storage with ruleList.
            return ruleList.ToArray();
        }

        #endregion
    }
}
