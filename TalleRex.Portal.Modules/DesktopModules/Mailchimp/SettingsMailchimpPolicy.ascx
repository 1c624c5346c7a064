<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Mailchimp.SettingsMailchimpPolicy" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:UpdatePanel ID="MailChimpPolicyPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<tr:CollapsiblePanel ID="secPanelSettings" runat="server" />
<asp:Panel ID="PanelSettingsPanel" runat="server" />
<div id="tblSettings" runat="server"></div>
<asp:Localize ID="locApiKey" runat="server" Text="Api Key" />
<tr:PasswordControl ID="txtApiKey" runat="server" />
<asp:RequiredFieldValidator ID="reqApiUserName" runat="server" ControlToValidate="txtApiKey$txtPassword" ErrorMessage="Enter the API key" />
<asp:Localize ID="locMembersList1" runat="server" Text="Members List1" />
<tr:SimpleCheckBox ID="chkUseMemberList1" OnCheckedChanged="chkUseMemberList1_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="divMailList1" runat="server">
<asp:TextBox ID="txtMembersListId1" runat="server" />
<asp:TextBox ID="txtMembersListName1" runat="server" />
</div>
<asp:Localize ID="locMembersList2" runat="server" Text="Members List2" />
<tr:SimpleCheckBox ID="chkUseMemberList2" OnCheckedChanged="chkUseMemberList2_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="divMailList2" runat="server">
<asp:TextBox ID="txtMembersListId2" runat="server" />
<asp:TextBox ID="txtMembersListName2" runat="server" />
</div>
<asp:Localize ID="locMembersList3" runat="server" Text="Members List3" />
<tr:SimpleCheckBox ID="chkUseMemberList3" OnCheckedChanged="chkUseMemberList3_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="divMailList3" runat="server">
<asp:TextBox ID="txtMembersListId3" runat="server" />
<asp:TextBox ID="txtMembersListName3" runat="server" />
</div>
