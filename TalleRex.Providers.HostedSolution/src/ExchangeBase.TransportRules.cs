/*
 * Exposes Exchange transport rules through PowerShell. The code can list rules, create a rule or
 * update a rule. Each public method opens its own runspace, runs one cmdlet and closes the
 * runspace in a finally block, so no runspace is shared between calls. Reading turns each returned
 * PSObject into an ExchangeTransportRule using property-reader helpers. Writing hands
 * rule-to-command translation to CreateUpdateTransportRuleCommand, whose boolean selects create or
 * update. Non-empty PowerShell error output is joined into one exception message, which the reader
 * logs and swallows and the writers log and rethrow.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Collections.ObjectModel;
using TalleRex.Providers.HostedSolution;
using TalleRex.Providers.Base;
using TalleRex.Providers.Common;
using System.Linq;
using System.Net.Mail;

namespace TalleRex.Providers.HostedSolution
{
	public abstract partial class ExchangeBase : HostingServiceProviderBase, IExchangeServer
	{
		/// <summary>
		/// Never throws for shell or parse failures; failures are logged, and the caller gets
		/// whatever rules were collected, often an empty array. When getOnlyBasicInfo is true, only
		/// the identifying fields, priority, state and comments are filled and all condition,
		/// action and exception properties stay unset, which avoids the extra recipient lookups.
		/// </summary>
		public virtual ExchangeTransportRule[] GetTransportRules(string organizationId, string organizationDistinguishedName, string identity, bool getOnlyBasicInfo = false)
		{
			ExchangeLog.LogStart("Get Transport Rules. Organization id:'" + organizationId + "'.");
			// Accumulates parsed rules; it lives outside the try block so the final return still
			// works after an exception is caught.
			List<ExchangeTransportRule> transportRules = new List<ExchangeTransportRule>();

			Runspace runspace = null;
			try
			{
				// The same runspace is passed to the recipient-resolving helpers below, so every
				// lookup must finish before the finally block closes it.
				runspace = OpenRunspace();
				Command cmd = new Command("Get-TransportRule");
				// Without an identity, Get-TransportRule returns every rule visible to the
				// runspace; with one, the result is that single rule or an error.
				if (!string.IsNullOrEmpty(identity))
					cmd.Parameters.Add("Identity", identity);

				object[] errors;
				// Errors come back through the out array rather than as exceptions, so they are
				// checked explicitly next.
				Collection<PSObject> result = ExecuteShellCommand(runspace, cmd, out errors);

				// Joining with ". " turns errors "A" and "B" into the message "A. B"; the throw is
				// caught by the outer catch below, so it only ends the listing and is logged.
				if (errors.Length != 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				if (result != null)
				{
					// Upper-cased once here so the per-rule filter on FromMemberOf can compare
					// account names case-insensitively by upper-casing each side.
					var transportRulesGroupName = ExchangeTransportRuleHelper.BuildDynamicDistributionGroupName(organizationId).ToUpper();
					foreach (PSObject psRule in result)
					{
						// Each rule is parsed inside its own try, so one malformed rule is logged
						// and skipped while the remaining rules are still returned.
						try
						{
							// Basic fields use empty-string fallbacks, so Identity, Name and
							// Comments are never null. Enabled is true only when State is exactly
							// "Enabled" (case-sensitive); a missing State reads as "" and gives
							// false.
							var transportRule = new ExchangeTransportRule
							{
								Id = psRule.GetGuid("Guid"),
								Identity = psRule.GetString("Identity", ""),
								Name = psRule.GetString("Name", ""),
								Priority = psRule.GetInt("Priority"),
								Enabled = (psRule.GetString("State", "") == "Enabled"),
								Comments = psRule.GetString("Comments", "")
							};

							if (!getOnlyBasicInfo)
							{
								// Nullable enums given a null fallback stay null when the property
								// is absent, which keeps "not set" distinct from any enum member.
								transportRule.SetAuditSeverity = psRule.GetNullableEnum<ExchangeTransportRuleSetAuditSeverityEnum>("SetAuditSeverity", null);
								// Mode, RuleErrorAction and SenderAddressLocation fall back to the
								// enum's default value instead of null, so an absent property
								// yields that default member rather than an unset value.
								transportRule.Mode = psRule.GetNullableEnum<ExchangeTransportRuleModeEnum>("Mode", default(ExchangeTransportRuleModeEnum));
								transportRule.ActivationDate = psRule.GetNullableDateTime("ActivationDate", null);
								transportRule.ExpiryDate = psRule.GetNullableDateTime("ExpiryDate", null);
								transportRule.StopRuleProcessing = psRule.GetBool("StopRuleProcessing");
								transportRule.RuleErrorAction = psRule.GetNullableEnum<ExchangeTransportRuleErrorActionModeEnum>("RuleErrorAction", default(ExchangeTransportRuleErrorActionModeEnum));
								transportRule.SenderAddressLocation = psRule.GetNullableEnum<ExchangeTransportRuleSenderAddressLocationEnum>("SenderAddressLocation", default(ExchangeTransportRuleSenderAddressLocationEnum));

								// Recipient-list properties go through
								// GetTransportRuleRecipientIdParameter, which takes the live
								// runspace in addition to the rule object.
								transportRule.ApplyIfFrom = GetTransportRuleRecipientIdParameter(runspace, psRule, "From");
								transportRule.ApplyIfFromScope = psRule.GetNullableEnum<ExchangeTransportRuleFromScopeEnum>("FromScope", null);
								// Drops the group whose account name matches the name built from
								// organizationId, compared in upper case. For example, an entry
								// whose AccountName differs from that name only in letter case is
								// still removed. Of the recipient lists read here, only
								// FromMemberOf is filtered this way.
								transportRule.ApplyIfFromMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "FromMemberOf").Where(x => x.AccountName.ToUpper() != transportRulesGroupName).ToList();
								transportRule.ApplyIfFromAddressContainsWords = GetWordArrayProperty(psRule, "FromAddressContainsWords", true);
								transportRule.ApplyIfFromAddressMatchesPatterns = GetTransportRulePatternProperty(psRule, "FromAddressMatchesPatterns", true);
								transportRule.ApplyIfSenderADAttributeContainsWords = GetTransportRulePropertiesListParameter(psRule, "SenderADAttributeContainsWords");
								transportRule.ApplyIfSenderADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psRule, "SenderADAttributeMatchesPatterns");
								transportRule.ApplyIfHasSenderOverride = psRule.GetBool("HasSenderOverride");
								transportRule.ApplyIfSenderIpRanges = GetIpRangesProperty(psRule, "SenderIpRanges", true);
								transportRule.ApplyIfSenderDomainIs = GetWordArrayProperty(psRule, "SenderDomainIs", true);
								transportRule.ApplyIfSentTo = GetTransportRuleRecipientIdParameter(runspace, psRule, "SentTo");
								transportRule.ApplyIfSentToScope = psRule.GetNullableEnum<ExchangeTransportRuleSentToScopeEnum>("SentToScope", null);
								transportRule.ApplyIfSentToMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "SentToMemberOf");
								transportRule.ApplyIfRecipientAddressContainsWords = GetWordArrayProperty(psRule, "RecipientAddressContainsWords", true);
								transportRule.ApplyIfRecipientAddressMatchesPatterns = GetTransportRulePatternProperty(psRule, "RecipientAddressMatchesPatterns", true);
								transportRule.ApplyIfRecipientInSenderList = GetTransportRuleSenderRecipientSupervisionListProperty(psRule, "RecipientInSenderList");
								transportRule.ApplyIfRecipientADAttributeContainsWords = GetTransportRulePropertiesListParameter(psRule, "RecipientADAttributeContainsWords");
								transportRule.ApplyIfRecipientADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psRule, "RecipientADAttributeMatchesPatterns");
								transportRule.ApplyIfRecipientDomainIs = GetWordArrayProperty(psRule, "RecipientDomainIs", true);
								transportRule.ApplyIfSubjectContainsWords = GetWordArrayProperty(psRule, "SubjectContainsWords", true);
								transportRule.ApplyIfSubjectMatchesPatterns = GetTransportRulePatternProperty(psRule, "SubjectMatchesPatterns", true);
								transportRule.ApplyIfSubjectOrBodyContainsWords = GetWordArrayProperty(psRule, "SubjectOrBodyContainsWords", true);
								transportRule.ApplyIfSubjectOrBodyMatchesPatterns = GetTransportRulePatternProperty(psRule, "SubjectOrBodyMatchesPatterns", true);
								transportRule.ApplyIfAttachmentContainsWords = GetWordArrayProperty(psRule, "AttachmentContainsWords", true);
								transportRule.ApplyIfAttachmentMatchesPatterns = GetTransportRulePatternProperty(psRule, "AttachmentMatchesPatterns", true);
								transportRule.ApplyIfAttachmentIsUnsupported = psRule.GetBool("AttachmentIsUnsupported");
								transportRule.ApplyIfAttachmentNameMatchesPatterns = GetTransportRulePatternProperty(psRule, "AttachmentNameMatchesPatterns", true);
								transportRule.ApplyIfAttachmentExtensionMatchesWords = GetWordArrayProperty(psRule, "AttachmentExtensionMatchesWords", true);
								// Size conditions are read through ParseByteQuantifiedSizeProperty
								// rather than a plain numeric getter.
								transportRule.ApplyIfAttachmentSizeOver = ParseByteQuantifiedSizeProperty(psRule, "AttachmentSizeOver");
								transportRule.ApplyIfAttachmentProcessingLimitExceeded = psRule.GetBool("AttachmentProcessingLimitExceeded");
								transportRule.ApplyIfAttachmentHasExecutableContent = psRule.GetBool("AttachmentHasExecutableContent");
								transportRule.ApplyIfAttachmentIsPasswordProtected = psRule.GetBool("AttachmentIsPasswordProtected");
								transportRule.ApplyIfAttachmentPropertyContainsWords = GetTransportRulePropertiesListParameter(psRule, "AttachmentPropertyContainsWords");
								transportRule.ApplyIfAnyOfRecipientAddressContainsWords = GetWordArrayProperty(psRule, "AnyOfRecipientAddressContainsWords", true);
								transportRule.ApplyIfAnyOfRecipientAddressMatchesPatterns = GetTransportRulePatternProperty(psRule, "AnyOfRecipientAddressMatchesPatterns", true);
								transportRule.ApplyIfMessageContainsDataClassifications = GetTransportRuleSensitiveInfoListParameter(psRule, "MessageContainsDataClassifications");
								transportRule.ApplyIfAnyOfToHeader = GetTransportRuleRecipientIdParameter(runspace, psRule, "AnyOfToHeader");
								transportRule.ApplyIfAnyOfToHeaderMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "AnyOfToHeaderMemberOf");
								transportRule.ApplyIfAnyOfCcHeader = GetTransportRuleRecipientIdParameter(runspace, psRule, "AnyOfCcHeader");
								transportRule.ApplyIfAnyOfCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "AnyOfCcHeaderMemberOf");
								transportRule.ApplyIfAnyOfToCcHeader = GetTransportRuleRecipientIdParameter(runspace, psRule, "AnyOfToCcHeader");
								transportRule.ApplyIfAnyOfToCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "AnyOfToCcHeaderMemberOf");
								transportRule.ApplyIfMessageSizeOver = ParseByteQuantifiedSizeProperty(psRule, "MessageSizeOver");
								transportRule.ApplyIfContentCharacterSetContainsWords = GetWordArrayProperty(psRule, "ContentCharacterSetContainsWords", true);
								transportRule.ApplyIfSenderManagementRelationship = psRule.GetNullableEnum<ExchangeTransportRuleSenderManagementRelationshipEnum>("SenderManagementRelationship", null);
								transportRule.ApplyIfBetweenMemberOf1 = GetTransportRuleRecipientIdParameter(runspace, psRule, "BetweenMemberOf1");
								transportRule.ApplyIfBetweenMemberOf2 = GetTransportRuleRecipientIdParameter(runspace, psRule, "BetweenMemberOf2");
								transportRule.ApplyIfManagerForEvaluatedUser = psRule.GetNullableEnum<ExchangeTransportRuleManagerForEvaluatedUserEnum>("ManagerForEvaluatedUser", null);
								transportRule.ApplyIfManagerAddresses = GetTransportRuleRecipientIdParameter(runspace, psRule, "ManagerAddresses");
								transportRule.ApplyIfADComparisonAttribute = psRule.GetNullableEnum<ExchangeTransportRuleADComparisonAttributeEnum>("ADComparisonAttribute", null);
								transportRule.ApplyIfADComparisonOperator = psRule.GetNullableEnum<ExchangeTransportRuleADComparisonOperatorEnum>("ADComparisonOperator", null);
								transportRule.ApplyIfMessageTypeMatches = psRule.GetNullableEnum<ExchangeTransportRuleMessageTypeMatchesEnum>("MessageTypeMatches", null);
								transportRule.ApplyIfHasClassification = psRule.GetString("HasClassification", null);
								transportRule.ApplyIfHasNoClassification = psRule.GetBool("HasNoClassification");
								// SCL thresholds use GetSclValueProperty; the same helper serves
								// SetSCL and ExceptIfSCLOver below.
								transportRule.ApplyIfSCLOver = GetSclValueProperty(psRule, "SCLOver");
								transportRule.ApplyIfWithImportance = psRule.GetNullableEnum<ExchangeTransportRuleWithImportanceEnum>("WithImportance", null);
								transportRule.ApplyIfHeaderContainsMessageHeader = psRule.GetString("HeaderContainsMessageHeader", null);
								transportRule.ApplyIfHeaderContainsWords = GetWordArrayProperty(psRule, "HeaderContainsWords", true);
								transportRule.ApplyIfHeaderMatchesMessageHeader = psRule.GetString("HeaderMatchesMessageHeader", null);
								transportRule.ApplyIfHeaderMatchesPatterns = GetTransportRulePatternProperty(psRule, "HeaderMatchesPatterns", true);

								// Action properties follow, using the same reader helpers as the
								// conditions above.
								transportRule.ActionModerateMessageByUser = GetTransportRuleRecipientIdParameter(runspace, psRule, "ModerateMessageByUser");
								transportRule.ActionModerateMessageByManager = psRule.GetBool("ModerateMessageByManager");
								transportRule.ActionRedirectMessageTo = GetTransportRuleRecipientIdParameter(runspace, psRule, "RedirectMessageTo");
								transportRule.ActionRejectMessageReasonText = psRule.GetString("RejectMessageReasonText", null);
								transportRule.ActionRejectMessageEnhancedStatusCode = psRule.GetString("RejectMessageEnhancedStatusCode", null);
								transportRule.ActionDeleteMessage = psRule.GetBool("DeleteMessage");
								transportRule.ActionBlindCopyTo = GetTransportRuleRecipientIdParameter(runspace, psRule, "BlindCopyTo");
								transportRule.ActionAddToRecipients = GetTransportRuleRecipientIdParameter(runspace, psRule, "AddToRecipients");
								transportRule.ActionCopyTo = GetTransportRuleRecipientIdParameter(runspace, psRule, "CopyTo");
								transportRule.ActionAddManagerAsRecipientType = psRule.GetNullableEnum<ExchangeTransportRuleAddManagerAsRecipientTypeEnum>("AddManagerAsRecipientType", null);
								transportRule.ActionRemoveHeader = psRule.GetString("RemoveHeader", null);
								transportRule.ActionSetHeaderName = psRule.GetString("SetHeaderName", null);
								transportRule.ActionSetHeaderValue = psRule.GetString("SetHeaderValue", null);
								transportRule.ActionApplyClassification = psRule.GetString("ApplyClassification", null);
								transportRule.ActionSetSCL = GetSclValueProperty(psRule, "SetSCL");
								transportRule.ActionApplyRightsProtectionTemplate = psRule.GetString("ApplyRightsProtectionTemplate", null);
								transportRule.ActionRouteMessageOutboundRequireTls = psRule.GetBool("RouteMessageOutboundRequireTls");
								transportRule.ActionPrependSubjectPrefix = psRule.GetString("PrependSubject", null);
								transportRule.ActionHtmlDisclaimerLocation = psRule.GetNullableEnum<ExchangeTransportRuleDisclaimerLocationEnum>("ApplyHtmlDisclaimerLocation", null);
								transportRule.ActionHtmlDisclaimerFallbackAction = psRule.GetNullableEnum<ExchangeTransportRuleDisclaimerFallbackActionEnum>("ApplyHtmlDisclaimerFallbackAction", null);
								transportRule.ActionHtmlDisclaimerText = psRule.GetString("ApplyHtmlDisclaimerText", null);
								transportRule.ActionNotifySender = psRule.GetNullableEnum<ExchangeTransportRuleNotifySenderEnum>("NotifySender", null);
								// GenerateIncidentReport is read with the single-value variant of
								// the recipient helper, unlike the list-valued recipient
								// properties around it.
								transportRule.ActionGenerateIncidentReport = GetTransportRuleRecipientIdParameterSingle(runspace, psRule, "GenerateIncidentReport");
								transportRule.ActionIncidentReportContent = GetTransportRuleIncidentReportContentProperty(psRule, "IncidentReportContent");
								transportRule.ActionGenerateNotification = psRule.GetString("GenerateNotification", null);

								// The ExceptIf block reads each condition property again under its
								// ExceptIf-prefixed name, into the matching ExceptIf field.
								// ExceptIfFromMemberOf is not passed through the group-name filter
								// applied to ApplyIfFromMemberOf.
								transportRule.ExceptIfFrom = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfFrom");
								transportRule.ExceptIfFromScope = psRule.GetNullableEnum<ExchangeTransportRuleFromScopeEnum>("ExceptIfFromScope", null);
								transportRule.ExceptIfFromMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfFromMemberOf");
								transportRule.ExceptIfFromAddressContainsWords = GetWordArrayProperty(psRule, "ExceptIfFromAddressContainsWords", true);
								transportRule.ExceptIfFromAddressMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfFromAddressMatchesPatterns", true);
								transportRule.ExceptIfSenderADAttributeContainsWords = GetTransportRulePropertiesListParameter(psRule, "ExceptIfSenderADAttributeContainsWords");
								transportRule.ExceptIfSenderADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psRule, "ExceptIfSenderADAttributeMatchesPatterns");
								transportRule.ExceptIfHasSenderOverride = psRule.GetBool("ExceptIfHasSenderOverride");
								transportRule.ExceptIfSenderIpRanges = GetIpRangesProperty(psRule, "ExceptIfSenderIpRanges", true);
								transportRule.ExceptIfSenderDomainIs = GetWordArrayProperty(psRule, "ExceptIfSenderDomainIs", true);
								transportRule.ExceptIfSentTo = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfSentTo");
								transportRule.ExceptIfSentToScope = psRule.GetNullableEnum<ExchangeTransportRuleSentToScopeEnum>("ExceptIfSentToScope", null);
								transportRule.ExceptIfSentToMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfSentToMemberOf");
								transportRule.ExceptIfRecipientAddressContainsWords = GetWordArrayProperty(psRule, "ExceptIfRecipientAddressContainsWords", true);
								transportRule.ExceptIfRecipientAddressMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfRecipientAddressMatchesPatterns", true);
								transportRule.ExceptIfRecipientInSenderList = GetTransportRuleSenderRecipientSupervisionListProperty(psRule, "ExceptIfRecipientInSenderList");
								transportRule.ExceptIfRecipientADAttributeContainsWords = GetTransportRulePropertiesListParameter(psRule, "ExceptIfRecipientADAttributeContainsWords");
								transportRule.ExceptIfRecipientADAttributeMatchesPatterns = GetTransportRulePropertiesListParameter(psRule, "ExceptIfRecipientADAttributeMatchesPatterns");
								transportRule.ExceptIfRecipientDomainIs = GetWordArrayProperty(psRule, "ExceptIfRecipientDomainIs", true);
								transportRule.ExceptIfSubjectContainsWords = GetWordArrayProperty(psRule, "ExceptIfSubjectContainsWords", true);
								transportRule.ExceptIfSubjectMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfSubjectMatchesPatterns", true);
								transportRule.ExceptIfSubjectOrBodyContainsWords = GetWordArrayProperty(psRule, "ExceptIfSubjectOrBodyContainsWords", true);
								transportRule.ExceptIfSubjectOrBodyMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfSubjectOrBodyMatchesPatterns", true);
								transportRule.ExceptIfAttachmentContainsWords = GetWordArrayProperty(psRule, "ExceptIfAttachmentContainsWords", true);
								transportRule.ExceptIfAttachmentMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfAttachmentMatchesPatterns", true);
								transportRule.ExceptIfAttachmentIsUnsupported = psRule.GetBool("ExceptIfAttachmentIsUnsupported");
								transportRule.ExceptIfAttachmentNameMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfAttachmentNameMatchesPatterns", true);
								transportRule.ExceptIfAttachmentExtensionMatchesWords = GetWordArrayProperty(psRule, "ExceptIfAttachmentExtensionMatchesWords", true);
								transportRule.ExceptIfAttachmentSizeOver = ParseByteQuantifiedSizeProperty(psRule, "ExceptIfAttachmentSizeOver");
								transportRule.ExceptIfAttachmentProcessingLimitExceeded = psRule.GetBool("ExceptIfAttachmentProcessingLimitExceeded");
								transportRule.ExceptIfAttachmentHasExecutableContent = psRule.GetBool("ExceptIfAttachmentHasExecutableContent");
								transportRule.ExceptIfAttachmentIsPasswordProtected = psRule.GetBool("ExceptIfAttachmentIsPasswordProtected");
								transportRule.ExceptIfAttachmentPropertyContainsWords = GetTransportRulePropertiesListParameter(psRule, "ExceptIfAttachmentPropertyContainsWords");
								transportRule.ExceptIfAnyOfRecipientAddressContainsWords = GetWordArrayProperty(psRule, "ExceptIfAnyOfRecipientAddressContainsWords", true);
								transportRule.ExceptIfAnyOfRecipientAddressMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfAnyOfRecipientAddressMatchesPatterns", true);
								transportRule.ExceptIfMessageContainsDataClassifications = GetTransportRuleSensitiveInfoListParameter(psRule, "ExceptIfMessageContainsDataClassifications");
								transportRule.ExceptIfAnyOfToHeader = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfAnyOfToHeader");
								transportRule.ExceptIfAnyOfToHeaderMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfAnyOfToHeaderMemberOf");
								transportRule.ExceptIfAnyOfCcHeader = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfAnyOfCcHeader");
								transportRule.ExceptIfAnyOfCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfAnyOfCcHeaderMemberOf");
								transportRule.ExceptIfAnyOfToCcHeader = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfAnyOfToCcHeader");
								transportRule.ExceptIfAnyOfToCcHeaderMemberOf = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfAnyOfToCcHeaderMemberOf");
								transportRule.ExceptIfMessageSizeOver = ParseByteQuantifiedSizeProperty(psRule, "ExceptIfMessageSizeOver");
								transportRule.ExceptIfContentCharacterSetContainsWords = GetWordArrayProperty(psRule, "ExceptIfContentCharacterSetContainsWords", true);
								transportRule.ExceptIfSenderManagementRelationship = psRule.GetNullableEnum<ExchangeTransportRuleSenderManagementRelationshipEnum>("ExceptIfSenderManagementRelationship", null);
								transportRule.ExceptIfBetweenMemberOf1 = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfBetweenMemberOf1");
								transportRule.ExceptIfBetweenMemberOf2 = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfBetweenMemberOf2");
								transportRule.ExceptIfManagerForEvaluatedUser = psRule.GetNullableEnum<ExchangeTransportRuleManagerForEvaluatedUserEnum>("ExceptIfManagerForEvaluatedUser", null);
								transportRule.ExceptIfManagerAddresses = GetTransportRuleRecipientIdParameter(runspace, psRule, "ExceptIfManagerAddresses");
								transportRule.ExceptIfADComparisonAttribute = psRule.GetNullableEnum<ExchangeTransportRuleADComparisonAttributeEnum>("ExceptIfADComparisonAttribute", null);
								transportRule.ExceptIfADComparisonOperator = psRule.GetNullableEnum<ExchangeTransportRuleADComparisonOperatorEnum>("ExceptIfADComparisonOperator", null);
								transportRule.ExceptIfMessageTypeMatches = psRule.GetNullableEnum<ExchangeTransportRuleMessageTypeMatchesEnum>("ExceptIfMessageTypeMatches", null);
								transportRule.ExceptIfHasClassification = psRule.GetString("ExceptIfHasClassification", null);
								transportRule.ExceptIfHasNoClassification = psRule.GetBool("ExceptIfHasNoClassification");
								transportRule.ExceptIfSCLOver = GetSclValueProperty(psRule, "ExceptIfSCLOver");
								transportRule.ExceptIfWithImportance = psRule.GetNullableEnum<ExchangeTransportRuleWithImportanceEnum>("ExceptIfWithImportance", null);
								transportRule.ExceptIfHeaderContainsMessageHeader = psRule.GetString("ExceptIfHeaderContainsMessageHeader", null);
								transportRule.ExceptIfHeaderContainsWords = GetWordArrayProperty(psRule, "ExceptIfHeaderContainsWords", true);
								transportRule.ExceptIfHeaderMatchesMessageHeader = psRule.GetString("ExceptIfHeaderMatchesMessageHeader", null);
								transportRule.ExceptIfHeaderMatchesPatterns = GetTransportRulePatternProperty(psRule, "ExceptIfHeaderMatchesPatterns", true);
							}

							// Reached only when every property read above succeeded; a throw from
							// any helper skips the rule through the catch below.
							transportRules.Add(transportRule);
						}
						catch (Exception ex)
						{
							// The full exception text is logged, and the rule is omitted from the
							// result.
							ExchangeLog.LogError($"GetTransportRules. Error on parsing transport rule. Organization id:'{organizationId}'. Message:'{ex.ToString()}'", ex);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Without an identity, any failure is logged as an error. With an identity, a
				// not-found message is treated as an expected outcome and logged at info level.
				if (!string.IsNullOrWhiteSpace(identity))
				{
					// Detection depends on the English wording of the cmdlet's error text
					// embedding the identity. If the message differs, the case falls through to an
					// error log and the method still returns an empty array.
					if (ex.Message.Contains($"The operation couldn't be performed because object '{identity}' couldn't be found on"))
					{
						ExchangeLog.LogInfo($"The object '{identity}' doesn't exist.");
					}
					else
					{
						ExchangeLog.LogError(ex);
					}
				}
				else
				{
					ExchangeLog.LogError(ex);
				}
			}
			finally
			{
				// Runs on success and on failure, including when OpenRunspace itself threw and
				// runspace is still null.
				CloseRunspace(runspace);
				ExchangeLog.LogEnd("GetTransportRules");
			}

			// Copies the list, so callers get an array independent of the internal list; it is
			// empty when the failure happened before or at the cmdlet call.
			return transportRules.ToArray();
		}

		/// <summary>
		/// Returns the Guid text of the created rule. Unlike GetTransportRules, every failure is
		/// logged and then rethrown to the caller.
		/// </summary>
		public string CreateTransportRule(string organizationId, string organizationDistinguishedName, ExchangeTransportRule rule)
		{
			ExchangeLog.LogStart("Create Transport Rule");
			Runspace runspace = null;
			try
			{
				runspace = OpenRunspace();

				object[] errors;
				// The false argument asks CreateUpdateTransportRuleCommand for the create form;
				// UpdateTransportRule passes true for the same rule data.
				Collection<PSObject> result = ExecuteShellCommand(runspace, CreateUpdateTransportRuleCommand(organizationId, organizationDistinguishedName, rule, false), out errors);

				if (errors.Length != 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				// Takes the first returned object's Guid property, falling back to "" when it is
				// absent. An empty result makes First throw InvalidOperationException, and a null
				// result makes it throw ArgumentNullException; both reach the catch below.
				return result.First().GetString("Guid", "");
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError(ex);
				// Rethrown after logging so callers see the failure; the finally block still
				// closes the runspace.
				throw ex;
			}
			finally
			{
				CloseRunspace(runspace);
				ExchangeLog.LogEnd("Create Transport Rule");
			}
		}

		/// <summary>
		/// Returns true on success and throws on any failure, so callers never receive false from
		/// this method.
		/// </summary>
		public bool UpdateTransportRule(string organizationId, string organizationDistinguishedName, ExchangeTransportRule rule)
		{
			ExchangeLog.LogStart("Update Transport Rule");
			Runspace runspace = null;
			try
			{
				runspace = OpenRunspace();
				object[] errors;
				// The cmdlet output is discarded; only the error array decides success, and the
				// same ". "-joined message as in the other methods is thrown.
				ExecuteShellCommand(runspace, CreateUpdateTransportRuleCommand(organizationId, organizationDistinguishedName, rule, true), out errors);

				if (errors.Length != 0)
				{
					throw new Exception(string.Join(". ", errors));
				}

				return true;
			}
			catch (Exception ex)
			{
				ExchangeLog.LogError(ex);
				// The log entry is written before rethrowing, so each failed update is recorded
				// once here even if the caller also handles it.
				throw ex;
			}
			finally
			{
				CloseRunspace(runspace);
				ExchangeLog.LogEnd("Update Transport Rule");
			}
		}
	}
}
