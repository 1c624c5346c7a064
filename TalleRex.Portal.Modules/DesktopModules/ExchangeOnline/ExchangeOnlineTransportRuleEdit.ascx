<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineTransportRuleEdit" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<%@ Register TagPrefix="uc" TagName="EoTransportRuleManageProperties" Src="~/DesktopModules/ExchangeOnline/UserControls/EoTransportRuleManageProperties.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineTransportRuleSensitiveInfo" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineTransportRuleSensitiveInfo.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divTitle" runat="server"></div>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="New transport rule" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Label ID="lblComments" runat="server" Text="Comments" />
<asp:TextBox ID="txtComments" runat="server" />
<asp:Label ID="lblPriority" runat="server" Text="Priority" />
<asp:TextBox ID="txtPriority" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredPriority" runat="server" ControlToValidate="txtPriority" ErrorMessage="Enter the priority" />
<asp:RangeValidator ID="valRangePriority" runat="server" ControlToValidate="txtPriority" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Priority must be a whole number of 0 or more" />
<asp:Label ID="lblInfoPriority" runat="server" Text="Info Priority" />
<asp:Label ID="lblEnabled" runat="server" Text="Enabled" />
<tr:SimpleCheckBox ID="cbEnabled" runat="server" />
<tr:CollapsiblePanel ID="secConditions" runat="server" />
<asp:Panel ID="pnlConditions" runat="server" />
<asp:Label ID="lblApplyIfSenderIsThisPerson" runat="server" Text="Apply If Sender Is This Person" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfSenderIsThisPerson" runat="server" />
<asp:Label ID="lblApplyIfFromScope" runat="server" Text="Apply If From Scope" />
<tr:BootstrapDropDownList ID="ddlApplyIfFromScope" runat="server" />
<asp:Label ID="lblApplyIfSenderIsAMemberOfThisGroup" runat="server" Text="Apply If Sender Is AMember Of This Group" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfIsAMemberOfThisGroup" runat="server" />
<asp:Label ID="lblApplyIfSenderAddressIncludeWords" runat="server" Text="Apply If Sender Address Include Words" />
<asp:TextBox ID="tbApplyIfSenderAddressIncludeWords" runat="server" />
<asp:Label ID="lblApplyIfSenderAddressMatchesPatterns" runat="server" Text="Apply If Sender Address Matches Patterns" />
<asp:TextBox ID="tbApplyIfSenderAddressMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfSenderIsOnARecipientList" runat="server" Text="Apply If Sender Is On ARecipient List" />
<tr:BootstrapDropDownList ID="dllApplyIfSenderIsOnARecipientList" runat="server" />
<asp:Label ID="lblApplyIfSenderADAttributeContainsWords" runat="server" Text="Apply If Sender ADAttribute Contains Words" />
<uc:EoTransportRuleManageProperties ID="mprApplyIfSenderADAttributeContainsWords" runat="server" />
<asp:Label ID="lblApplyIfSenderADAttributeMatchesPatterns" runat="server" Text="Apply If Sender ADAttribute Matches Patterns" />
<uc:EoTransportRuleManageProperties ID="mprApplyIfSenderADAttributeMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfSenderHasOverriddenThePolicyTip" runat="server" Text="Apply If Sender Has Overridden The Policy Tip" />
<asp:CheckBox ID="chkApplyIfSenderHasOverriddenThePolicyTip" Text="Apply If Sender Has Overridden The Policy Tip" runat="server" />
<asp:Label ID="lblApplyIfSenderIpRanges" runat="server" Text="Apply If Sender Ip Ranges" />
<asp:TextBox ID="tbApplyIfSenderIpRanges" runat="server" />
<asp:Label ID="lblApplyIfSenderDomainIs" runat="server" Text="Apply If Sender Domain Is" />
<asp:TextBox ID="tbApplyIfSenderDomainIs" runat="server" />
<asp:Label ID="lblApplyIfSentTo" runat="server" Text="Apply If Sent To" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfSentTo" runat="server" />
<asp:Label ID="lblApplyIfSentToScope" runat="server" Text="Apply If Sent To Scope" />
<tr:BootstrapDropDownList ID="ddlApplyIfSentToScope" runat="server" />
<asp:Label ID="lblApplyIfSentToMemberOf" runat="server" Text="Apply If Sent To Member Of" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfSentToMemberOf" runat="server" />
<asp:Label ID="lblApplyIfRecipientAddressContainsWords" runat="server" Text="Apply If Recipient Address Contains Words" />
<asp:TextBox ID="tbApplyIfRecipientAddressContainsWords" runat="server" />
<asp:Label ID="lblApplyIfRecipientAddressMatchesPatterns" runat="server" Text="Apply If Recipient Address Matches Patterns" />
<asp:TextBox ID="tbApplyIfRecipientAddressMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfRecipientInSenderList" runat="server" Text="Apply If Recipient In Sender List" />
<tr:BootstrapDropDownList ID="ddlApplyIfRecipientInSenderList" runat="server" />
<asp:Label ID="lblApplyIfRecipientADAttributeContainsWords" runat="server" Text="Apply If Recipient ADAttribute Contains Words" />
<uc:EoTransportRuleManageProperties ID="mprApplyIfRecipientADAttributeContainsWords" runat="server" />
<asp:Label ID="lblApplyIfRecipientADAttributeMatchesPatterns" runat="server" Text="Apply If Recipient ADAttribute Matches Patterns" />
<uc:EoTransportRuleManageProperties ID="mprApplyIfRecipientADAttributeMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfRecipientDomainIs" runat="server" Text="Apply If Recipient Domain Is" />
<asp:TextBox ID="tbApplyIfRecipientDomainIs" runat="server" />
<asp:Label ID="lblApplyIfSubjectContainsWords" runat="server" Text="Apply If Subject Contains Words" />
<asp:TextBox ID="tbApplyIfSubjectContainsWords" runat="server" />
<asp:Label ID="lblApplyIfSubjectMatchesPatterns" runat="server" Text="Apply If Subject Matches Patterns" />
<asp:TextBox ID="tbApplyIfSubjectMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfSubjectOrBodyContainsWords" runat="server" Text="Apply If Subject Or Body Contains Words" />
<asp:TextBox ID="tbApplyIfSubjectOrBodyContainsWords" runat="server" />
<asp:Label ID="lblApplyIfSubjectOrBodyMatchesPatterns" runat="server" Text="Apply If Subject Or Body Matches Patterns" />
<asp:TextBox ID="tbApplyIfSubjectOrBodyMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfAttachmentContainsWords" runat="server" Text="Apply If Attachment Contains Words" />
<asp:TextBox ID="tbApplyIfAttachmentContainsWords" runat="server" />
<asp:Label ID="lblApplyIfAttachmentMatchesPatterns" runat="server" Text="Apply If Attachment Matches Patterns" />
<asp:TextBox ID="tbApplyIfAttachmentMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfAttachmentIsUnsupported" runat="server" Text="Apply If Attachment Is Unsupported" />
<asp:CheckBox ID="cbApplyIfAttachmentIsUnsupported" Text="Apply If Attachment Is Unsupported" runat="server" />
<asp:Label ID="lblApplyIfAttachmentNameMatchesPatterns" runat="server" Text="Apply If Attachment Name Matches Patterns" />
<asp:TextBox ID="tbApplyIfAttachmentNameMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfAttachmentExtensionMatchesWords" runat="server" Text="Apply If Attachment Extension Matches Words" />
<asp:TextBox ID="tbApplyIfAttachmentExtensionMatchesWords" runat="server" />
<asp:Label ID="lblApplyIfAttachmentSizeOver" runat="server" Text="Apply If Attachment Size Over" />
<asp:TextBox ID="tbApplyIfAttachmentSizeOver" runat="server" />
<asp:RegularExpressionValidator ID="revApplyIfAttachmentSizeOver" runat="server" ControlToValidate="tbApplyIfAttachmentSizeOver" ValidationExpression="\d+" ErrorMessage="Enter a valid attachment size" />
<asp:Label ID="lblApplyIfAttachmentProcessingLimitExceeded" runat="server" Text="Apply If Attachment Processing Limit Exceeded" />
<asp:CheckBox ID="cbApplyIfAttachmentProcessingLimitExceeded" Text="Apply If Attachment Processing Limit Exceeded" runat="server" />
<asp:Label ID="lblApplyIfAttachmentHasExecutableContent" runat="server" Text="Apply If Attachment Has Executable Content" />
<asp:CheckBox ID="cbApplyIfAttachmentHasExecutableContent" Text="Apply If Attachment Has Executable Content" runat="server" />
<asp:Label ID="lblApplyIfAttachmentIsPasswordProtected" runat="server" Text="Apply If Attachment Is Password Protected" />
<asp:CheckBox ID="cbApplyIfAttachmentIsPasswordProtected" Text="Apply If Attachment Is Password Protected" runat="server" />
<asp:Label ID="lblApplyIfAttachmentPropertyContainsWords" runat="server" Text="Apply If Attachment Property Contains Words" />
<uc:EoTransportRuleManageProperties ID="mprApplyIfAttachmentPropertyContainsWords" runat="server" />
<asp:Label ID="lblApplyIfAnyOfRecipientAddressContainsWords" runat="server" Text="Apply If Any Of Recipient Address Contains Words" />
<asp:TextBox ID="tbApplyIfAnyOfRecipientAddressContainsWords" runat="server" />
<asp:Label ID="lblApplyIfAnyOfRecipientAddressMatchesPatterns" runat="server" Text="Apply If Any Of Recipient Address Matches Patterns" />
<asp:TextBox ID="tbApplyIfAnyOfRecipientAddressMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyIfMessageContainsDataClassifications" runat="server" Text="Apply If Message Contains Data Classifications" />
<uc:ExchangeOnlineTransportRuleSensitiveInfo ID="mrpApplyIfMessageContainsDataClassifications" runat="server" />
<asp:Label ID="lblApplyIfAnyOfToHeader" runat="server" Text="Apply If Any Of To Header" />
<uc:ExchangeOnlineAccountList ID="acApplyIfAnyOfToHeader" runat="server" />
<asp:Label ID="lblApplyIfAnyOfToHeaderMemberOf" runat="server" Text="Apply If Any Of To Header Member Of" />
<uc:ExchangeOnlineAccountList ID="acApplyIfAnyOfToHeaderMemberOf" runat="server" />
<asp:Label ID="lblApplyIfAnyOfCcHeader" runat="server" Text="Apply If Any Of Cc Header" />
<uc:ExchangeOnlineAccountList ID="acApplyIfAnyOfCcHeader" runat="server" />
<asp:Label ID="lblApplyIfAnyOfCcHeaderMemberOf" runat="server" Text="Apply If Any Of Cc Header Member Of" />
<uc:ExchangeOnlineAccountList ID="acApplyIfAnyOfCcHeaderMemberOf" runat="server" />
<asp:Label ID="lblApplyIfAnyOfToCcHeader" runat="server" Text="Apply If Any Of To Cc Header" />
<uc:ExchangeOnlineAccountList ID="acApplyIfAnyOfToCcHeader" runat="server" />
<asp:Label ID="lblApplyIfAnyOfToCcHeaderMemberOf" runat="server" Text="Apply If Any Of To Cc Header Member Of" />
<uc:ExchangeOnlineAccountList ID="acApplyIfAnyOfToCcHeaderMemberOf" runat="server" />
<asp:Label ID="lblApplyIfMessageSizeOver" runat="server" Text="Apply If Message Size Over" />
<asp:TextBox ID="tbApplyIfMessageSizeOver" runat="server" />
<asp:RegularExpressionValidator ID="revApplyIfMessageSizeOver" runat="server" ControlToValidate="tbApplyIfMessageSizeOver" ValidationExpression="\d+" ErrorMessage="Enter a valid message size" />
<asp:Label ID="lblApplyIfContentCharacterSetContainsWords" runat="server" Text="Apply If Content Character Set Contains Words" />
<asp:TextBox ID="tbApplyIfContentCharacterSetContainsWords" runat="server" />
<asp:Label ID="lblApplyIfSenderManagementRelationship" runat="server" Text="Apply If Sender Management Relationship" />
<tr:BootstrapDropDownList ID="ddlApplyIfSenderManagementRelationship" runat="server" />
<asp:Label ID="lblApplyIfBetweenMemberOf" runat="server" Text="Apply If Between Member Of" />
<asp:Label ID="lblApplyIfBetweenMemberOf1" runat="server" Text="Apply If Between Member Of1" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfBetweenMemberOf1" runat="server" />
<asp:Label ID="lblApplyIfBetweenMemberOf2" runat="server" Text="Apply If Between Member Of2" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfBetweenMemberOf2" runat="server" />
<asp:Label ID="lblApplyIfManagerForEvaluatedUserBlock" runat="server" Text="Apply If Manager For Evaluated User Block" />
<asp:Label ID="lblApplyIfManagerForEvaluatedUser" runat="server" Text="Apply If Manager For Evaluated User" />
<tr:BootstrapDropDownList ID="ddlApplyIfManagerForEvaluatedUser" runat="server" />
<asp:Label ID="lblApplyIfManagerAddresses" runat="server" Text="Apply If Manager Addresses" />
<uc:ExchangeOnlineAccountList ID="acListApplyIfManagerAddresses" runat="server" />
<asp:Label ID="lblApplyIfADComparison" runat="server" Text="Apply If ADComparison" />
<asp:Label ID="lblApplyIfADComparisonAttribute" runat="server" Text="Apply If ADComparison Attribute" />
<tr:BootstrapDropDownList ID="ddlApplyIfADComparisonAttribute" runat="server" />
<asp:Label ID="lblApplyIfADComparisonOperator" runat="server" Text="Apply If ADComparison Operator" />
<tr:BootstrapDropDownList ID="ddlApplyIfADComparisonOperator" runat="server" />
<asp:Label ID="lblApplyIfMessageTypeMatches" runat="server" Text="Apply If Message Type Matches" />
<tr:BootstrapDropDownList ID="ddlApplyIfMessageTypeMatches" runat="server" />
<asp:Label ID="lblApplyIfHasClassification" runat="server" Text="Apply If Has Classification" />
<tr:BootstrapDropDownList ID="ddlApplyIfHasClassification" runat="server" DataTextField="DisplayName" DataValueField="Identity" />
<asp:Label ID="lblApplyIfHasNoClassification" runat="server" Text="Apply If Has No Classification" />
<asp:CheckBox ID="cbApplyIfHasNoClassification" Text="Apply If Has No Classification" runat="server" />
<asp:Label ID="lblApplyIfSCLOver" runat="server" Text="Apply If SCLOver" />
<tr:BootstrapDropDownList ID="ddlApplyIfSCLOver" runat="server" />
<asp:Label ID="lblApplyIfWithImportance" runat="server" Text="Apply If With Importance" />
<tr:BootstrapDropDownList ID="ddlApplyIfWithImportance" runat="server" />
<asp:Label ID="lblApplyIfHeaderIncludes" runat="server" Text="Apply If Header Includes" />
<asp:Label ID="lblApplyIfHeaderContainsMessageHeader" runat="server" Text="Apply If Header Contains Message Header" />
<asp:TextBox ID="tbApplyIfHeaderContainsMessageHeader" runat="server" />
<asp:RegularExpressionValidator ID="valRegexTbApplyIfHeaderContainsMessageHeader" runat="server" ControlToValidate="tbApplyIfHeaderContainsMessageHeader" ValidationExpression="[\x21-\x39\x3B-\x7E]+" ErrorMessage="Enter a valid message header name" />
<asp:Label ID="lblApplyIfHeaderContainsWords" runat="server" Text="Apply If Header Contains Words" />
<asp:TextBox ID="tbApplyIfHeaderContainsWords" runat="server" />
<asp:Label ID="lblApplyIfHeaderMatches" runat="server" Text="Apply If Header Matches" />
<asp:Label ID="lblApplyIfHeaderMatchesMessageHeader" runat="server" Text="Apply If Header Matches Message Header" />
<asp:TextBox ID="tbApplyIfHeaderMatchesMessageHeader" runat="server" />
<asp:RegularExpressionValidator ID="valRegexTbApplyIfHeaderMatchesMessageHeader" runat="server" ControlToValidate="tbApplyIfHeaderMatchesMessageHeader" ValidationExpression="[\x21-\x39\x3B-\x7E]+" ErrorMessage="Enter a valid message header name" />
<asp:Label ID="lblApplyIfHeaderMatchesPatterns" runat="server" Text="Apply If Header Matches Patterns" />
<asp:TextBox ID="tbApplyIfHeaderMatchesPatterns" runat="server" />
<asp:Label ID="lblApplyToAll" runat="server" Text="Apply To All" />
<asp:CheckBox ID="cbApplyToAll" Text="Apply To All" runat="server" />
<tr:CollapsiblePanel ID="secActions" runat="server" />
<asp:Panel ID="pnlActions" runat="server" />
<asp:Label ID="lblActionModerateMessageByUser" runat="server" Text="Action Moderate Message By User" />
<uc:ExchangeOnlineAccountList ID="acListActionModerateMessageByUser" runat="server" />
<asp:Label ID="lblActionModerateMessageByManager" runat="server" Text="Action Moderate Message By Manager" />
<asp:CheckBox ID="cbActionModerateMessageByManager" Text="Moderate Message By Manager" runat="server" />
<asp:Label ID="lblActionRedirectMessageTo" runat="server" Text="Action Redirect Message To" />
<uc:ExchangeOnlineAccountList ID="acListActionRedirectMessageTo" runat="server" />
<asp:Label ID="lblActionQuarantine" runat="server" Text="Action Quarantine" />
<asp:CheckBox ID="cbActionQuarantine" Text="Quarantine" runat="server" />
<asp:Label ID="lblActionRouteMessageOutboundConnector" runat="server" Text="Action Route Message Outbound Connector" />
<tr:BootstrapDropDownList ID="ddlActionRouteMessageOutboundConnector" runat="server" DataTextField="Name" DataValueField="Identity" />
<asp:Label ID="lblActionRejectMessageReasonText" runat="server" Text="Action Reject Message Reason Text" />
<asp:TextBox ID="tbActionRejectMessageReasonText" runat="server" />
<asp:Label ID="lblActionRejectMessageEnhancedStatusCode" runat="server" Text="Action Reject Message Enhanced Status Code" />
<asp:TextBox ID="tbActionRejectMessageEnhancedStatusCode" runat="server" />
<asp:Label ID="lblActionDeleteMessage" runat="server" Text="Action Delete Message" />
<asp:CheckBox ID="cbActionDeleteMessage" Text="Delete Message" runat="server" />
<asp:Label ID="lblActionBlindCopyTo" runat="server" Text="Action Blind Copy To" />
<uc:ExchangeOnlineAccountList ID="acListActionBlindCopyTo" runat="server" />
<asp:Label ID="lblActionAddToRecipients" runat="server" Text="Action Add To Recipients" />
<uc:ExchangeOnlineAccountList ID="acListActionAddToRecipients" runat="server" />
<asp:Label ID="lblActionCopyTo" runat="server" Text="Action Copy To" />
<uc:ExchangeOnlineAccountList ID="acListActionCopyTo" runat="server" />
<asp:Label ID="lblActionAddManagerAsRecipientType" runat="server" Text="Action Add Manager As Recipient Type" />
<tr:BootstrapDropDownList ID="ddlActionAddManagerAsRecipientType" runat="server" />
<asp:Label ID="lblActionRemoveHeader" runat="server" Text="Action Remove Header" />
<asp:TextBox ID="tbActionRemoveHeader" runat="server" />
<asp:RegularExpressionValidator ID="revActionRemoveHeader" runat="server" ControlToValidate="tbActionRemoveHeader" ValidationExpression="[\x21-\x39\x3B-\x7E]+" ErrorMessage="Enter a valid message header name" />
<asp:Label ID="lblSetHeader" runat="server" Text="Set Header" />
<asp:Label ID="lblActionSetHeaderName" runat="server" Text="Action Set Header Name" />
<asp:TextBox ID="tbActionSetHeaderName" runat="server" />
<asp:RegularExpressionValidator ID="revActionSetHeaderName" runat="server" ControlToValidate="tbActionSetHeaderName" ValidationExpression="[\x21-\x39\x3B-\x7E]+" ErrorMessage="Enter a valid message header name" />
<asp:Label ID="lblActionSetHeaderValue" runat="server" Text="Action Set Header Value" />
<asp:TextBox ID="tbActionSetHeaderValue" runat="server" />
<asp:Label ID="lblActionApplyClassification" runat="server" Text="Action Apply Classification" />
<tr:BootstrapDropDownList ID="ddlActionApplyClassification" runat="server" DataTextField="DisplayName" DataValueField="Identity" />
<asp:Label ID="lblActionSetSCL" runat="server" Text="Action Set SCL" />
<tr:BootstrapDropDownList ID="ddlActionSetSCL" runat="server" />
<asp:Label ID="lblActionApplyRightsProtectionTemplate" runat="server" Text="Action Apply Rights Protection Template" />
<tr:BootstrapDropDownList ID="ddlActionApplyRightsProtectionTemplate" runat="server" DataTextField="Name" DataValueField="Identity" />
<asp:Label ID="lblActionApplyRightsProtectionCustomizationTemplate" runat="server" Text="Action Apply Rights Protection Customization Template" />
<tr:BootstrapDropDownList ID="ddlActionApplyRightsProtectionCustomizationTemplate" runat="server" DataTextField="Name" DataValueField="Identity" />
<asp:Label ID="lblActionRouteMessageOutboundRequirTls" runat="server" Text="Action Route Message Outbound Requir Tls" />
<asp:CheckBox ID="cbActionRouteMessageOutboundRequireTls" Text="Route Message Outbound Require TLS" runat="server" />
<asp:Label ID="lblActionApplyOME" runat="server" Text="Action Apply OME" />
<asp:CheckBox ID="cbActionApplyOME" Text="Apply OME" runat="server" />
<asp:Label ID="lblActionRemoveOME" runat="server" Text="Action Remove OME" />
<asp:CheckBox ID="cbActionRemoveOME" Text="Remove OME" runat="server" />
<asp:Label ID="lblActionRemoveOMEv2" runat="server" Text="Action Remove OMEv2" />
<asp:CheckBox ID="cbActionRemoveOMEv2" Text="Remove OME v2" runat="server" />
<asp:Label ID="lblActionPrependSubjectPrefix" runat="server" Text="Action Prepend Subject Prefix" />
<asp:TextBox ID="tbActionPrependSubjectPrefix" runat="server" />
<asp:Label ID="lblActionHtmlDisclaimer" runat="server" Text="Action Html Disclaimer" />
<asp:Label ID="lblActionHtmlDisclaimerLocation" runat="server" Text="Action Html Disclaimer Location" />
<tr:BootstrapDropDownList ID="ddlActionHtmlDisclaimerLocation" runat="server" />
<asp:Label ID="lblActionHtmlDisclaimerFallbackAction" runat="server" Text="Action Html Disclaimer Fallback Action" />
<tr:BootstrapDropDownList ID="ddlActionHtmlDisclaimerFallbackAction" runat="server" />
<asp:Label ID="lblActionHtmlDisclaimerText" runat="server" Text="Action Html Disclaimer Text" />
<asp:TextBox ID="tbActionHtmlDisclaimerText" runat="server" />
<asp:Label ID="lblActionNotifySender" runat="server" Text="Action Notify Sender" />
<tr:BootstrapDropDownList ID="ddlActionNotifySender" runat="server" />
<asp:Label ID="lblGenerateIncidentReport" runat="server" Text="Generate Incident Report" />
<asp:Label ID="lblActionGenerateIncidentReport" runat="server" Text="Action Generate Incident Report" />
<uc:ExchangeOnlineAccountSelector ID="acActionGenerateIncidentReport" runat="server" />
<asp:Label ID="lblActionIncidentReportContent" runat="server" Text="Action Incident Report Content" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_Sender" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_Recipients" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_Subject" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_CC" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_BCC" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_Severity" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_Override" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_RuleDetections" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_FalsePositive" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_DataClassifications" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_IdMatch" runat="server" />
<tr:SimpleCheckBox ID="cbActionIncidentReportContent_AttachOriginalMail" runat="server" />
<asp:Label ID="lblActionGenerateNotification" runat="server" Text="Action Generate Notification" />
<asp:TextBox ID="tbActionGenerateNotification" runat="server" />
<tr:CollapsiblePanel ID="secExceptConditions" runat="server" />
<asp:Panel ID="pnlExceptConditions" runat="server" />
<asp:Label ID="lblExceptIfSenderIsThisPerson" runat="server" Text="Except If Sender Is This Person" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfSenderIsThisPerson" runat="server" />
<asp:Label ID="lblExceptIfFromScope" runat="server" Text="Except If From Scope" />
<tr:BootstrapDropDownList ID="ddlExceptIfFromScope" runat="server" />
<asp:Label ID="lblExceptIfSenderIsAMemberOfThisGroup" runat="server" Text="Except If Sender Is AMember Of This Group" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfIsAMemberOfThisGroup" runat="server" />
<asp:Label ID="lblExceptIfSenderAddressIncludeWords" runat="server" Text="Except If Sender Address Include Words" />
<asp:TextBox ID="tbExceptIfSenderAddressIncludeWords" runat="server" />
<asp:Label ID="lblExceptIfSenderAddressMatchesPatterns" runat="server" Text="Except If Sender Address Matches Patterns" />
<asp:TextBox ID="tbExceptIfSenderAddressMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfSenderIsOnARecipientList" runat="server" Text="Except If Sender Is On ARecipient List" />
<tr:BootstrapDropDownList ID="dllExceptIfSenderIsOnARecipientList" runat="server" />
<asp:Label ID="lblExceptIfSenderADAttributeContainsWords" runat="server" Text="Except If Sender ADAttribute Contains Words" />
<uc:EoTransportRuleManageProperties ID="mprExceptIfSenderADAttributeContainsWords" runat="server" />
<asp:Label ID="lblExceptIfSenderADAttributeMatchesPatterns" runat="server" Text="Except If Sender ADAttribute Matches Patterns" />
<uc:EoTransportRuleManageProperties ID="mprExceptIfSenderADAttributeMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfSenderHasOverriddenThePolicyTip" runat="server" Text="Except If Sender Has Overridden The Policy Tip" />
<asp:CheckBox ID="chkExceptIfSenderHasOverriddenThePolicyTip" Text="Except If Sender Has Overridden The Policy Tip" runat="server" />
<asp:Label ID="lblExceptIfSenderIpRanges" runat="server" Text="Except If Sender Ip Ranges" />
<asp:TextBox ID="tbExceptIfSenderIpRanges" runat="server" />
<asp:Label ID="lblExceptIfSenderDomainIs" runat="server" Text="Except If Sender Domain Is" />
<asp:TextBox ID="tbExceptIfSenderDomainIs" runat="server" />
<asp:Label ID="lblExceptIfSentTo" runat="server" Text="Except If Sent To" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfSentTo" runat="server" />
<asp:Label ID="lblExceptIfSentToScope" runat="server" Text="Except If Sent To Scope" />
<tr:BootstrapDropDownList ID="ddlExceptIfSentToScope" runat="server" />
<asp:Label ID="lblExceptIfSentToMemberOf" runat="server" Text="Except If Sent To Member Of" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfSentToMemberOf" runat="server" />
<asp:Label ID="lblExceptIfRecipientAddressContainsWords" runat="server" Text="Except If Recipient Address Contains Words" />
<asp:TextBox ID="tbExceptIfRecipientAddressContainsWords" runat="server" />
<asp:Label ID="lblExceptIfRecipientAddressMatchesPatterns" runat="server" Text="Except If Recipient Address Matches Patterns" />
<asp:TextBox ID="tbExceptIfRecipientAddressMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfRecipientInSenderList" runat="server" Text="Except If Recipient In Sender List" />
<tr:BootstrapDropDownList ID="ddlExceptIfRecipientInSenderList" runat="server" />
<asp:Label ID="lblExceptIfRecipientADAttributeContainsWords" runat="server" Text="Except If Recipient ADAttribute Contains Words" />
<uc:EoTransportRuleManageProperties ID="mprExceptIfRecipientADAttributeContainsWords" runat="server" />
<asp:Label ID="lblExceptIfRecipientADAttributeMatchesPatterns" runat="server" Text="Except If Recipient ADAttribute Matches Patterns" />
<uc:EoTransportRuleManageProperties ID="mprExceptIfRecipientADAttributeMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfRecipientDomainIs" runat="server" Text="Except If Recipient Domain Is" />
<asp:TextBox ID="tbExceptIfRecipientDomainIs" runat="server" />
<asp:Label ID="lblExceptIfSubjectContainsWords" runat="server" Text="Except If Subject Contains Words" />
<asp:TextBox ID="tbExceptIfSubjectContainsWords" runat="server" />
<asp:Label ID="lblExceptIfSubjectMatchesPatterns" runat="server" Text="Except If Subject Matches Patterns" />
<asp:TextBox ID="tbExceptIfSubjectMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfSubjectOrBodyContainsWords" runat="server" Text="Except If Subject Or Body Contains Words" />
<asp:TextBox ID="tbExceptIfSubjectOrBodyContainsWords" runat="server" />
<asp:Label ID="lblExceptIfSubjectOrBodyMatchesPatterns" runat="server" Text="Except If Subject Or Body Matches Patterns" />
<asp:TextBox ID="tbExceptIfSubjectOrBodyMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfAttachmentContainsWords" runat="server" Text="Except If Attachment Contains Words" />
<asp:TextBox ID="tbExceptIfAttachmentContainsWords" runat="server" />
<asp:Label ID="lblExceptIfAttachmentMatchesPatterns" runat="server" Text="Except If Attachment Matches Patterns" />
<asp:TextBox ID="tbExceptIfAttachmentMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfAttachmentIsUnsupported" runat="server" Text="Except If Attachment Is Unsupported" />
<asp:CheckBox ID="cbExceptIfAttachmentIsUnsupported" Text="Except If Attachment Is Unsupported" runat="server" />
<asp:Label ID="lblExceptIfAttachmentNameMatchesPatterns" runat="server" Text="Except If Attachment Name Matches Patterns" />
<asp:TextBox ID="tbExceptIfAttachmentNameMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfAttachmentExtensionMatchesWords" runat="server" Text="Except If Attachment Extension Matches Words" />
<asp:TextBox ID="tbExceptIfAttachmentExtensionMatchesWords" runat="server" />
<asp:Label ID="lblExceptIfAttachmentSizeOver" runat="server" Text="Except If Attachment Size Over" />
<asp:TextBox ID="tbExceptIfAttachmentSizeOver" runat="server" />
<asp:RegularExpressionValidator ID="revExceptIfAttachmentSizeOver" runat="server" ControlToValidate="tbExceptIfAttachmentSizeOver" ValidationExpression="\d+" ErrorMessage="Enter a valid attachment size" />
<asp:Label ID="lblExceptIfAttachmentProcessingLimitExceeded" runat="server" Text="Except If Attachment Processing Limit Exceeded" />
<asp:CheckBox ID="cbExceptIfAttachmentProcessingLimitExceeded" Text="Except If Attachment Processing Limit Exceeded" runat="server" />
<asp:Label ID="lblExceptIfAttachmentHasExecutableContent" runat="server" Text="Except If Attachment Has Executable Content" />
<asp:CheckBox ID="cbExceptIfAttachmentHasExecutableContent" Text="Except If Attachment Has Executable Content" runat="server" />
<asp:Label ID="lblExceptIfAttachmentIsPasswordProtected" runat="server" Text="Except If Attachment Is Password Protected" />
<asp:CheckBox ID="cbExceptIfAttachmentIsPasswordProtected" Text="Except If Attachment Is Password Protected" runat="server" />
<asp:Label ID="lblExceptIfAttachmentPropertyContainsWords" runat="server" Text="Except If Attachment Property Contains Words" />
<uc:EoTransportRuleManageProperties ID="mprExceptIfAttachmentPropertyContainsWords" runat="server" />
<asp:Label ID="lblExceptIfAnyOfRecipientAddressContainsWords" runat="server" Text="Except If Any Of Recipient Address Contains Words" />
<asp:TextBox ID="tbExceptIfAnyOfRecipientAddressContainsWords" runat="server" />
<asp:Label ID="lblExceptIfAnyOfRecipientAddressMatchesPatterns" runat="server" Text="Except If Any Of Recipient Address Matches Patterns" />
<asp:TextBox ID="tbExceptIfAnyOfRecipientAddressMatchesPatterns" runat="server" />
<asp:Label ID="lblExceptIfMessageContainsDataClassifications" runat="server" Text="Except If Message Contains Data Classifications" />
<uc:ExchangeOnlineTransportRuleSensitiveInfo ID="mrpExceptIfMessageContainsDataClassifications" runat="server" />
<asp:Label ID="lblExceptIfAnyOfToHeader" runat="server" Text="Except If Any Of To Header" />
<uc:ExchangeOnlineAccountList ID="acExceptIfAnyOfToHeader" runat="server" />
<asp:Label ID="lblExceptIfAnyOfToHeaderMemberOf" runat="server" Text="Except If Any Of To Header Member Of" />
<uc:ExchangeOnlineAccountList ID="acExceptIfAnyOfToHeaderMemberOf" runat="server" />
<asp:Label ID="lblExceptIfAnyOfCcHeader" runat="server" Text="Except If Any Of Cc Header" />
<uc:ExchangeOnlineAccountList ID="acExceptIfAnyOfCcHeader" runat="server" />
<asp:Label ID="lblExceptIfAnyOfCcHeaderMemberOf" runat="server" Text="Except If Any Of Cc Header Member Of" />
<uc:ExchangeOnlineAccountList ID="acExceptIfAnyOfCcHeaderMemberOf" runat="server" />
<asp:Label ID="lblExceptIfAnyOfToCcHeader" runat="server" Text="Except If Any Of To Cc Header" />
<uc:ExchangeOnlineAccountList ID="acExceptIfAnyOfToCcHeader" runat="server" />
<asp:Label ID="lblExceptIfAnyOfToCcHeaderMemberOf" runat="server" Text="Except If Any Of To Cc Header Member Of" />
<uc:ExchangeOnlineAccountList ID="acExceptIfAnyOfToCcHeaderMemberOf" runat="server" />
<asp:Label ID="lblExceptIfMessageSizeOver" runat="server" Text="Except If Message Size Over" />
<asp:TextBox ID="tbExceptIfMessageSizeOver" runat="server" />
<asp:RegularExpressionValidator ID="revExceptIfMessageSizeOver" runat="server" ControlToValidate="tbExceptIfMessageSizeOver" ValidationExpression="\d+" ErrorMessage="Enter a valid message size" />
<asp:Label ID="lblExceptIfContentCharacterSetContainsWords" runat="server" Text="Except If Content Character Set Contains Words" />
<asp:TextBox ID="tbExceptIfContentCharacterSetContainsWords" runat="server" />
<asp:Label ID="lblExceptIfSenderManagementRelationship" runat="server" Text="Except If Sender Management Relationship" />
<tr:BootstrapDropDownList ID="ddlExceptIfSenderManagementRelationship" runat="server" />
<asp:Label ID="lblExceptIfBetweenMemberOf" runat="server" Text="Except If Between Member Of" />
<asp:Label ID="lblExceptIfBetweenMemberOf1" runat="server" Text="Except If Between Member Of1" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfBetweenMemberOf1" runat="server" />
<asp:Label ID="lblExceptIfBetweenMemberOf2" runat="server" Text="Except If Between Member Of2" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfBetweenMemberOf2" runat="server" />
<asp:Label ID="lblExceptIfManagerForEvaluatedUserBlock" runat="server" Text="Except If Manager For Evaluated User Block" />
<asp:Label ID="lblExceptIfManagerForEvaluatedUser" runat="server" Text="Except If Manager For Evaluated User" />
<tr:BootstrapDropDownList ID="ddlExceptIfManagerForEvaluatedUser" runat="server" />
<asp:Label ID="lblExceptIfManagerAddresses" runat="server" Text="Except If Manager Addresses" />
<uc:ExchangeOnlineAccountList ID="acListExceptIfManagerAddresses" runat="server" />
<asp:Label ID="lblExceptIfADComparison" runat="server" Text="Except If ADComparison" />
<asp:Label ID="lblExceptIfADComparisonAttribute" runat="server" Text="Except If ADComparison Attribute" />
<tr:BootstrapDropDownList ID="ddlExceptIfADComparisonAttribute" runat="server" />
<asp:Label ID="lblExceptIfADComparisonOperator" runat="server" Text="Except If ADComparison Operator" />
<tr:BootstrapDropDownList ID="ddlExceptIfADComparisonOperator" runat="server" />
<asp:Label ID="lblExceptIfMessageTypeMatches" runat="server" Text="Except If Message Type Matches" />
<tr:BootstrapDropDownList ID="ddlExceptIfMessageTypeMatches" runat="server" />
<asp:Label ID="lblExceptIfHasClassification" runat="server" Text="Except If Has Classification" />
<tr:BootstrapDropDownList ID="ddlExceptIfHasClassification" runat="server" DataTextField="DisplayName" DataValueField="Identity" />
<asp:Label ID="lblExceptIfHasNoClassification" runat="server" Text="Except If Has No Classification" />
<asp:CheckBox ID="cbExceptIfHasNoClassification" Text="Except If Has No Classification" runat="server" />
<asp:Label ID="lblExceptIfSCLOver" runat="server" Text="Except If SCLOver" />
<tr:BootstrapDropDownList ID="ddlExceptIfSCLOver" runat="server" />
<asp:Label ID="lblExceptIfWithImportance" runat="server" Text="Except If With Importance" />
<tr:BootstrapDropDownList ID="ddlExceptIfWithImportance" runat="server" />
<asp:Label ID="lblExceptIfHeaderIncludes" runat="server" Text="Except If Header Includes" />
<asp:Label ID="lblExceptIfHeaderContainsMessageHeader" runat="server" Text="Except If Header Contains Message Header" />
<asp:TextBox ID="tbExceptIfHeaderContainsMessageHeader" runat="server" />
<asp:RegularExpressionValidator ID="valRegexTbExceptIfHeaderContainsMessageHeader" runat="server" ControlToValidate="tbExceptIfHeaderContainsMessageHeader" ValidationExpression="[\x21-\x39\x3B-\x7E]+" ErrorMessage="Enter a valid message header name" />
<asp:Label ID="lblExceptIfHeaderContainsWords" runat="server" Text="Except If Header Contains Words" />
<asp:TextBox ID="tbExceptIfHeaderContainsWords" runat="server" />
<asp:Label ID="lblExceptIfHeaderMatches" runat="server" Text="Except If Header Matches" />
<asp:Label ID="lblExceptIfHeaderMatchesMessageHeader" runat="server" Text="Except If Header Matches Message Header" />
<asp:TextBox ID="tbExceptIfHeaderMatchesMessageHeader" runat="server" />
<asp:RegularExpressionValidator ID="valRegexTbExceptIfHeaderMatchesMessageHeader" runat="server" ControlToValidate="tbExceptIfHeaderMatchesMessageHeader" ValidationExpression="[\x21-\x39\x3B-\x7E]+" ErrorMessage="Enter a valid message header name" />
<asp:Label ID="lblExceptIfHeaderMatchesPatterns" runat="server" Text="Except If Header Matches Patterns" />
<asp:TextBox ID="tbExceptIfHeaderMatchesPatterns" runat="server" />
<tr:CollapsiblePanel ID="cpPropertiesOfRule" runat="server" />
<asp:Panel ID="pnlPropertiesOfRule" runat="server" />
<asp:Label ID="lblSetAuditSeverity" runat="server" Text="Set Audit Severity" />
<tr:SimpleCheckBox ID="cbSetAuditSeverity" runat="server" />
<tr:BootstrapDropDownList ID="ddlSetAuditSeverity" runat="server" />
<asp:Label ID="lblMode" runat="server" Text="Mode" />
<asp:RadioButton ID="rbMode_Enforce" Text="Enforce" runat="server" GroupName="Mode" Checked="true" />
<asp:RadioButton ID="rbMode_AuditAndNotify" Text="Audit And Notify" runat="server" GroupName="Mode" />
<asp:RadioButton ID="rbMode_Audit" Text="Audit" runat="server" GroupName="Mode" />
<asp:Label ID="lblActivationDate" runat="server" Text="Activation Date" />
<tr:SimpleCheckBox ID="cbActivationDate" runat="server" />
<tr:DateAndHalfHourDdl ID="dtDllActivationDate" runat="server" />
<asp:Label ID="lblExpiryDate" runat="server" Text="Expiry Date" />
<tr:SimpleCheckBox ID="cbExpiryDate" runat="server" />
<tr:DateAndHalfHourDdl ID="dtDllExpiryDate" runat="server" />
<asp:Label ID="lblStopRuleProcessing" runat="server" Text="Stop Rule Processing" />
<tr:SimpleCheckBox ID="cbStopRuleProcessing" runat="server" />
<asp:Label ID="lblRuleErrorAction" runat="server" Text="Rule Error Action" />
<tr:SimpleCheckBox ID="cbRuleErrorAction" runat="server" />
<asp:Label ID="lblSenderAddressLocation" runat="server" Text="Sender Address Location" />
<tr:BootstrapDropDownList ID="ddlSenderAddressLocation" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="buttonPanel_CancelClick" OnSaveClick="btnAdd_Click" OnSaveExitClick="btnSaveExit_Click" runat="server" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
