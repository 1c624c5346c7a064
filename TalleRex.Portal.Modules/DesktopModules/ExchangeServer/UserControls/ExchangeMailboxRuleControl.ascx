<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.ExchangeMailboxRuleControl" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cp" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<div id="divTitle" runat="server">
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="New mailbox rule" />
</div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<cp:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblName" runat="server" Text="Name" />
<asp:TextBox ID="txtMailboxRule" runat="server" />
<asp:RequiredFieldValidator ID="valRequireMailboxRule" runat="server" ControlToValidate="txtMailboxRule" ErrorMessage="Enter the rule name" />
<table><tr id="rowAddToNewMailboxesAutomatically" runat="server"><td>
<asp:Label ID="lblAddToNewMailboxesAutomatically" runat="server" Text="Add To New Mailboxes Automatically" />
</td><td>
<tr:SimpleCheckBox ID="chkAddToNewMailboxesAutomatically" runat="server" />
</td></tr></table>
<table><tr id="rowComments" runat="server"><td>
<asp:Label ID="lblComments" runat="server" Text="Comments" />
</td><td>
<asp:TextBox ID="txtComments" runat="server" />
</td></tr></table>
<cp:CollapsiblePanel ID="secActions" runat="server" />
<asp:Panel ID="pnlActions" runat="server" />
<asp:Label ID="lblApplyCategory" runat="server" Text="Apply Category" />
<asp:TextBox ID="tbApplyCategory" runat="server" />
<asp:Label ID="lblApplySystemCategory" runat="server" Text="Apply System Category" />
<asp:CheckBoxList ID="chkListApplySystemCategory" runat="server" />
<asp:Label ID="lblCopyToFolder" runat="server" Text="Copy To Folder" />
<asp:TextBox ID="tbCopyToFolder" runat="server" />
<asp:Label ID="lblDeleteMessage" runat="server" Text="Delete Message" />
<asp:CheckBox ID="chkDeleteMessage" Text="Delete Message" runat="server" />
<asp:Label ID="lblDeleteSystemCategory" runat="server" Text="Delete System Category" />
<asp:CheckBoxList ID="chkListDeleteSystemCategory" runat="server" />
<asp:Label ID="lblForwardTo" runat="server" Text="Forward To" />
<asp:TextBox ID="tbForwardTo" runat="server" />
<asp:RegularExpressionValidator ID="valRegexForwardTo" runat="server" ControlToValidate="tbForwardTo" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblForwardAsAttachmentTo" runat="server" Text="Forward As Attachment To" />
<asp:TextBox ID="tbForwardAsAttachmentTo" runat="server" />
<asp:RegularExpressionValidator ID="valRegexForwardAsAttachmentTo" runat="server" ControlToValidate="tbForwardAsAttachmentTo" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblMarkAsRead" runat="server" Text="Mark As Read" />
<asp:CheckBox ID="chkMarkAsRead" Text="Mark As Read" runat="server" />
<asp:Label ID="lblMarkImportance" runat="server" Text="Mark Importance" />
<tr:BootstrapDropDownList ID="ddlMarkImportance" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Low" /><asp:ListItem Value="Normal" /><asp:ListItem Value="High" /></tr:BootstrapDropDownList>
<asp:Label ID="lblMoveToFolder" runat="server" Text="Move To Folder" />
<asp:TextBox ID="tbMoveToFolder" runat="server" />
<asp:Label ID="lblPinMessage" runat="server" Text="Pin Message" />
<asp:CheckBox ID="chkPinMessage" Text="Pin Message" runat="server" />
<asp:Label ID="lblRedirectTo" runat="server" Text="Redirect To" />
<asp:TextBox ID="tbRedirectTo" runat="server" />
<asp:RegularExpressionValidator ID="valRegexRedirectTo" runat="server" ControlToValidate="tbRedirectTo" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblStopProcessingRules" runat="server" Text="Stop Processing Rules" />
<asp:CheckBox ID="chkStopProcessingRules" Text="Stop Processing Rules" runat="server" />
<cp:CollapsiblePanel ID="secConditions" runat="server" />
<asp:Panel ID="pnlConditions" runat="server" />
<asp:Label ID="lblbBodyContainsWords" runat="server" Text="b Body Contains Words" />
<asp:TextBox ID="tbBodyContainsWords" runat="server" />
<asp:Label ID="lblFlaggedForAction" runat="server" Text="Flagged For Action" />
<tr:BootstrapDropDownList ID="ddlFlaggedForAction" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Any" /><asp:ListItem Value="Call" /><asp:ListItem Value="DoNotForward" /><asp:ListItem Value="FollowUp" /><asp:ListItem Value="ForYourInformation" /><asp:ListItem Value="Forward" /><asp:ListItem Value="NoResponseNecessary" /><asp:ListItem Value="Read" /><asp:ListItem Value="Reply" /><asp:ListItem Value="ReplyToAll" /><asp:ListItem Value="Review" /></tr:BootstrapDropDownList>
<asp:Label ID="lblFrom" runat="server" Text="From" />
<asp:TextBox ID="tbFrom" runat="server" />
<asp:RegularExpressionValidator ID="valRegexFrom" runat="server" ControlToValidate="tbFrom" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblFromAddressContainsWords" runat="server" Text="From Address Contains Words" />
<asp:TextBox ID="tbFromAddressContainsWords" runat="server" />
<asp:Label ID="lblHasAttachment" runat="server" Text="Has Attachment" />
<asp:CheckBox ID="chkHasAttachment" Text="Has Attachment" runat="server" />
<asp:Label ID="lblHasClassification" runat="server" Text="Has Classification" />
<asp:TextBox ID="tbHasClassification" runat="server" />
<tr:BootstrapDropDownList ID="ddlHasClassification" runat="server" DataTextField="DisplayName" DataValueField="Identity" />
<asp:Label ID="lblHeaderContainsWords" runat="server" Text="Header Contains Words" />
<asp:TextBox ID="tbHeaderContainsWords" runat="server" />
<asp:Label ID="lblMessageTypeMatches" runat="server" Text="Message Type Matches" />
<tr:BootstrapDropDownList ID="ddlMessageTypeMatches" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="AutomaticReply" /><asp:ListItem Value="AutomaticForward" /><asp:ListItem Value="Encrypted" /><asp:ListItem Value="Calendaring" /><asp:ListItem Value="CalendaringResponse" /><asp:ListItem Value="PermissionControlled" /><asp:ListItem Value="Voicemail" /><asp:ListItem Value="Signed" /><asp:ListItem Value="ApprovalRequest" /><asp:ListItem Value="ReadReceipt" /><asp:ListItem Value="NonDeliveryReport" /></tr:BootstrapDropDownList>
<asp:Label ID="lblMyNameInCcBox" runat="server" Text="My Name In Cc Box" />
<asp:CheckBox ID="chkMyNameInCcBox" Text="My Name In Cc Box" runat="server" />
<asp:Label ID="lblMyNameInToBox" runat="server" Text="My Name In To Box" />
<asp:CheckBox ID="chkMyNameInToBox" Text="My Name In To Box" runat="server" />
<asp:Label ID="lblMyNameInToOrCcBox" runat="server" Text="My Name In To Or Cc Box" />
<asp:CheckBox ID="chkMyNameInToOrCcBox" Text="My Name In To Or Cc Box" runat="server" />
<asp:Label ID="lblMyNameNotInToBox" runat="server" Text="My Name Not In To Box" />
<asp:CheckBox ID="chkMyNameNotInToBox" Text="My Name Not In To Box" runat="server" />
<asp:Label ID="lblReceivedAfterDate" runat="server" Text="Received After Date" />
<asp:TextBox ID="tbReceivedAfterDate" runat="server" />
<asp:Label ID="lblReceivedBeforeDate" runat="server" Text="Received Before Date" />
<asp:TextBox ID="tbReceivedBeforeDate" runat="server" />
<asp:Label ID="lblRecipientAddressContainsWords" runat="server" Text="Recipient Address Contains Words" />
<asp:TextBox ID="tbRecipientAddressContainsWords" runat="server" />
<asp:Label ID="lblSentOnlyToMe" runat="server" Text="Sent Only To Me" />
<asp:CheckBox ID="chkSentOnlyToMe" Text="Sent Only To Me" runat="server" />
<asp:Label ID="lblSentTo" runat="server" Text="Sent To" />
<asp:TextBox ID="tbSentTo" runat="server" />
<asp:RegularExpressionValidator ID="valRegexSentTo" runat="server" ControlToValidate="tbSentTo" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblSubjectContainsWords" runat="server" Text="Subject Contains Words" />
<asp:TextBox ID="tbSubjectContainsWords" runat="server" />
<asp:Label ID="lblSubjectOrBodyContainsWords" runat="server" Text="Subject Or Body Contains Words" />
<asp:TextBox ID="tbSubjectOrBodyContainsWords" runat="server" />
<asp:Label ID="lblWithImportance" runat="server" Text="With Importance" />
<tr:BootstrapDropDownList ID="ddlWithImportance" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Low" /><asp:ListItem Value="Normal" /><asp:ListItem Value="High" /></tr:BootstrapDropDownList>
<asp:Label ID="lblWithinSizeRangeMaximum" runat="server" Text="Within Size Range Maximum" />
<asp:TextBox ID="tbWithinSizeRangeMaximum" runat="server" />
<asp:RegularExpressionValidator ID="valRegexWithinSizeRangeMaximum" runat="server" ControlToValidate="tbWithinSizeRangeMaximum" ValidationExpression="\d+" ErrorMessage="Enter a valid size" />
<asp:Label ID="lblWithinSizeRangeMinimum" runat="server" Text="Within Size Range Minimum" />
<asp:TextBox ID="tbWithinSizeRangeMinimum" runat="server" />
<asp:RegularExpressionValidator ID="valRegexWithinSizeRangeMinimum" runat="server" ControlToValidate="tbWithinSizeRangeMinimum" ValidationExpression="\d+" ErrorMessage="Enter a valid size" />
<asp:Label ID="lblWithSensitivity" runat="server" Text="With Sensitivity" />
<tr:BootstrapDropDownList ID="ddlWithSensitivity" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Normal" /><asp:ListItem Value="Personal" /><asp:ListItem Value="Private" /><asp:ListItem Value="CompanyConfidential" /></tr:BootstrapDropDownList>
<cp:CollapsiblePanel ID="secExceptConditions" runat="server" />
<asp:Panel ID="pnlExceptConditions" runat="server" />
<asp:Label ID="lblExceptIfbBodyContainsWords" runat="server" Text="Except Ifb Body Contains Words" />
<asp:TextBox ID="tbExceptIfBodyContainsWords" runat="server" />
<asp:Label ID="lblExceptIfFlaggedForAction" runat="server" Text="Except If Flagged For Action" />
<tr:BootstrapDropDownList ID="ddlExceptIfFlaggedForAction" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Any" /><asp:ListItem Value="Call" /><asp:ListItem Value="DoNotForward" /><asp:ListItem Value="FollowUp" /><asp:ListItem Value="ForYourInformation" /><asp:ListItem Value="Forward" /><asp:ListItem Value="NoResponseNecessary" /><asp:ListItem Value="Read" /><asp:ListItem Value="Reply" /><asp:ListItem Value="ReplyToAll" /><asp:ListItem Value="Review" /></tr:BootstrapDropDownList>
<asp:Label ID="lblExceptIfFrom" runat="server" Text="Except If From" />
<asp:TextBox ID="tbExceptIfFrom" runat="server" />
<asp:RegularExpressionValidator ID="valRegexExceptIfFrom" runat="server" ControlToValidate="tbExceptIfFrom" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblExceptIfFromAddressContainsWords" runat="server" Text="Except If From Address Contains Words" />
<asp:TextBox ID="tbExceptIfFromAddressContainsWords" runat="server" />
<asp:Label ID="lblExceptIfHasAttachment" runat="server" Text="Except If Has Attachment" />
<asp:CheckBox ID="chkExceptIfHasAttachment" Text="Except If Has Attachment" runat="server" />
<asp:Label ID="lblExceptIfHasClassification" runat="server" Text="Except If Has Classification" />
<asp:TextBox ID="tbExceptIfHasClassification" runat="server" />
<tr:BootstrapDropDownList ID="ddlExceptIfHasClassification" runat="server" DataTextField="DisplayName" DataValueField="Identity" />
<asp:Label ID="lblExceptIfHeaderContainsWords" runat="server" Text="Except If Header Contains Words" />
<asp:TextBox ID="tbExceptIfHeaderContainsWords" runat="server" />
<asp:Label ID="lblExceptIfMessageTypeMatches" runat="server" Text="Except If Message Type Matches" />
<tr:BootstrapDropDownList ID="ddlExceptIfMessageTypeMatches" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="AutomaticReply" /><asp:ListItem Value="AutomaticForward" /><asp:ListItem Value="Encrypted" /><asp:ListItem Value="Calendaring" /><asp:ListItem Value="CalendaringResponse" /><asp:ListItem Value="PermissionControlled" /><asp:ListItem Value="Voicemail" /><asp:ListItem Value="Signed" /><asp:ListItem Value="ApprovalRequest" /><asp:ListItem Value="ReadReceipt" /><asp:ListItem Value="NonDeliveryReport" /></tr:BootstrapDropDownList>
<asp:Label ID="lblExceptIfMyNameInCcBox" runat="server" Text="Except If My Name In Cc Box" />
<asp:CheckBox ID="chkExceptIfMyNameInCcBox" Text="Except If My Name In Cc Box" runat="server" />
<asp:Label ID="lblExceptIfMyNameInToBox" runat="server" Text="Except If My Name In To Box" />
<asp:CheckBox ID="chkExceptIfMyNameInToBox" Text="Except If My Name In To Box" runat="server" />
<asp:Label ID="lblExceptIfMyNameInToOrCcBox" runat="server" Text="Except If My Name In To Or Cc Box" />
<asp:CheckBox ID="chkExceptIfMyNameInToOrCcBox" Text="Except If My Name In To Or Cc Box" runat="server" />
<asp:Label ID="lblExceptIfMyNameNotInToBox" runat="server" Text="Except If My Name Not In To Box" />
<asp:CheckBox ID="chkExceptIfMyNameNotInToBox" Text="Except If My Name Not In To Box" runat="server" />
<asp:Label ID="lblExceptIfReceivedAfterDate" runat="server" Text="Except If Received After Date" />
<asp:TextBox ID="tbExceptIfReceivedAfterDate" runat="server" />
<asp:Label ID="lblExceptIfReceivedBeforeDate" runat="server" Text="Except If Received Before Date" />
<asp:TextBox ID="tbExceptIfReceivedBeforeDate" runat="server" />
<asp:Label ID="lblExceptIfRecipientAddressContainsWords" runat="server" Text="Except If Recipient Address Contains Words" />
<asp:TextBox ID="tbExceptIfRecipientAddressContainsWords" runat="server" />
<asp:Label ID="lblExceptIfSentOnlyToMe" runat="server" Text="Except If Sent Only To Me" />
<asp:CheckBox ID="chkExceptIfSentOnlyToMe" Text="Except If Sent Only To Me" runat="server" />
<asp:Label ID="lblExceptIfSentTo" runat="server" Text="Except If Sent To" />
<asp:TextBox ID="tbExceptIfSentTo" runat="server" />
<asp:RegularExpressionValidator ID="valRegexExceptIfSentTo" runat="server" ControlToValidate="tbExceptIfSentTo" ValidationExpression="[^,]*[^,\s][^,]*(,[^,]*[^,\s][^,]*)*" ErrorMessage="Enter recipients separated by commas" />
<asp:Label ID="lblExceptIfSubjectContainsWords" runat="server" Text="Except If Subject Contains Words" />
<asp:TextBox ID="tbExceptIfSubjectContainsWords" runat="server" />
<asp:Label ID="lblExceptIfSubjectOrBodyContainsWords" runat="server" Text="Except If Subject Or Body Contains Words" />
<asp:TextBox ID="tbExceptIfSubjectOrBodyContainsWords" runat="server" />
<asp:Label ID="lblExceptIfWithImportance" runat="server" Text="Except If With Importance" />
<tr:BootstrapDropDownList ID="ddlExceptIfWithImportance" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Low" /><asp:ListItem Value="Normal" /><asp:ListItem Value="High" /></tr:BootstrapDropDownList>
<asp:Label ID="lblExceptIfWithinSizeRangeMaximum" runat="server" Text="Except If Within Size Range Maximum" />
<asp:TextBox ID="tbExceptIfWithinSizeRangeMaximum" runat="server" />
<asp:RegularExpressionValidator ID="valRegexExceptIfWithinSizeRangeMaximum" runat="server" ControlToValidate="tbExceptIfWithinSizeRangeMaximum" ValidationExpression="\d+" ErrorMessage="Enter a valid size" />
<asp:Label ID="lblExceptIfWithinSizeRangeMinimum" runat="server" Text="Except If Within Size Range Minimum" />
<asp:TextBox ID="tbExceptIfWithinSizeRangeMinimum" runat="server" />
<asp:RegularExpressionValidator ID="valRegexExceptIfWithinSizeRangeMinimum" runat="server" ControlToValidate="tbExceptIfWithinSizeRangeMinimum" ValidationExpression="\d+" ErrorMessage="Enter a valid size" />
<asp:Label ID="lblExceptIfWithSensitivity" runat="server" Text="Except If With Sensitivity" />
<tr:BootstrapDropDownList ID="ddlExceptIfWithSensitivity" runat="server"><asp:ListItem Value="" /><asp:ListItem Value="Normal" /><asp:ListItem Value="Personal" /><asp:ListItem Value="Private" /><asp:ListItem Value="CompanyConfidential" /></tr:BootstrapDropDownList>
<tr:ItemButtonPanel ID="buttonPanel" OnCancelClick="buttonPanel_CancelClick" OnSaveClick="btnAdd_Click" OnSaveExitClick="btnSaveExit_Click" runat="server" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<asp:HiddenField ID="hfIdentity" runat="server" />
