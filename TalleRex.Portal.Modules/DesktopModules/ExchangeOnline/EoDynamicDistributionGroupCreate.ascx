<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoDynamicDistributionGroupCreate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoDynamicDistributionGroupEditTabs" Src="~/DesktopModules/ExchangeOnline/UserControls/EoDynamicDistributionGroupEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divWrapper" runat="server"></div>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="New dynamic distribution group" />
<div id="editTabsSection" runat="server">
<uc:EoDynamicDistributionGroupEditTabs ID="editTabs" runat="server" SelectedTab="eo_dynamic_distribution_lists_edit" />
</div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDisplayName" runat="server" Text="Display Name" />
<asp:TextBox ID="txtDisplayName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDisplayName" runat="server" ControlToValidate="txtDisplayName" ErrorMessage="Enter the display name" />
<asp:Localize ID="locAlias" runat="server" Text="Alias" />
<asp:TextBox ID="txtAlias" runat="server" />
<asp:RequiredFieldValidator ID="varRequiredAlias" runat="server" ControlToValidate="txtAlias" ErrorMessage="Enter the alias" />
<asp:RegularExpressionValidator ID="valEmptySpaceAlias" runat="server" ControlToValidate="txtAlias" ValidationExpression="\S+" ErrorMessage="The alias must not contain spaces" />
<div id="emailAddressBlock" runat="server">
<asp:Localize ID="locEmailAddress" runat="server" Text="Email Address" />
<tr:EmailAddress ID="emailAddress" runat="server" />
</div>
<asp:Localize ID="locNotes" runat="server" Text="Notes" />
<asp:TextBox ID="txtNotes" runat="server" />
<asp:Localize ID="locOwner" runat="server" Text="Owner" />
<uc:ExchangeOnlineAccountSelector ID="ddlOwner" runat="server" />
<asp:Localize ID="locHiddenFromAddressListsEnabled" runat="server" Text="Hidden From Address Lists Enabled" />
<tr:SimpleCheckBox ID="scbHiddenFromAddressListsEnabled" runat="server" />
<tr:CollapsiblePanel ID="sectionMembers" runat="server" />
<asp:Panel ID="MembersPanel" runat="server" />
<asp:Localize ID="locIncludeRecipients" runat="server" Text="Include Recipients" />
<asp:RadioButton ID="rbAllRecipientTypes" Text="All Recipient Types" runat="server" GroupName="RecipientTypes" Checked="true" />
<asp:RadioButton ID="rbCustomRecipientTypes" Text="Custom Recipient Types" runat="server" GroupName="RecipientTypes" />
<tr:SimpleCheckBox ID="scbRecipientTypeMailboxUsers" runat="server" />
<tr:SimpleCheckBox ID="scbRecipientTypeMailUsers" runat="server" />
<tr:SimpleCheckBox ID="scbRecipientTypeResources" runat="server" />
<tr:SimpleCheckBox ID="scbRecipientTypeMailContacts" runat="server" />
<tr:SimpleCheckBox ID="scbRecipientTypeMailGroups" runat="server" />
<tr:CollapsiblePanel ID="sectionMembersRules" runat="server" />
<asp:Panel ID="MembersRulesPanel" runat="server" />
<asp:Localize ID="locConditionalStateOrProvince" runat="server" Text="Conditional State Or Province" />
<asp:TextBox ID="tbConditionalStateOrProvince" runat="server" />
<asp:Localize ID="locConditionalCompany" runat="server" Text="Conditional Company" />
<asp:TextBox ID="tbConditionalCompany" runat="server" />
<asp:Localize ID="locConditionalDepartment" runat="server" Text="Conditional Department" />
<asp:TextBox ID="tbConditionalDepartment" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute1" runat="server" Text="Conditional Custom Attribute1" />
<asp:TextBox ID="tbConditionalCustomAttribute1" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute2" runat="server" Text="Conditional Custom Attribute2" />
<asp:TextBox ID="tbConditionalCustomAttribute2" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute3" runat="server" Text="Conditional Custom Attribute3" />
<asp:TextBox ID="tbConditionalCustomAttribute3" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute4" runat="server" Text="Conditional Custom Attribute4" />
<asp:TextBox ID="tbConditionalCustomAttribute4" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute5" runat="server" Text="Conditional Custom Attribute5" />
<asp:TextBox ID="tbConditionalCustomAttribute5" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute6" runat="server" Text="Conditional Custom Attribute6" />
<asp:TextBox ID="tbConditionalCustomAttribute6" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute7" runat="server" Text="Conditional Custom Attribute7" />
<asp:TextBox ID="tbConditionalCustomAttribute7" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute8" runat="server" Text="Conditional Custom Attribute8" />
<asp:TextBox ID="tbConditionalCustomAttribute8" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute9" runat="server" Text="Conditional Custom Attribute9" />
<asp:TextBox ID="tbConditionalCustomAttribute9" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute10" runat="server" Text="Conditional Custom Attribute10" />
<asp:TextBox ID="tbConditionalCustomAttribute10" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute11" runat="server" Text="Conditional Custom Attribute11" />
<asp:TextBox ID="tbConditionalCustomAttribute11" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute12" runat="server" Text="Conditional Custom Attribute12" />
<asp:TextBox ID="tbConditionalCustomAttribute12" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute13" runat="server" Text="Conditional Custom Attribute13" />
<asp:TextBox ID="tbConditionalCustomAttribute13" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute14" runat="server" Text="Conditional Custom Attribute14" />
<asp:TextBox ID="tbConditionalCustomAttribute14" runat="server" />
<asp:Localize ID="locConditionalCustomAttribute15" runat="server" Text="Conditional Custom Attribute15" />
<asp:TextBox ID="tbConditionalCustomAttribute15" runat="server" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnUpdateAndExit" runat="server" Text="Update and Exit" OnClick="btnUpdateAndExit_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
<asp:ValidationSummary ID="ValSummary" runat="server" />
