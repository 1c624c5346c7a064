<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserDelete" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" meta:resourcekey="locTitle" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDeleteWarningUser" runat="server" meta:resourcekey="locDeleteWarningUser" />
<asp:UpdatePanel ID="updDeleteOptions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:CollapsiblePanel ID="secDeleteOptions" runat="server" />
<asp:Panel ID="panelDeleteOptions" runat="server" />
<tr:SimpleCheckBox ID="cbArchiveUser" meta:resourcekey="cbArchiveUser" OnCheckedChanged="cbArchiveUser_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="rowDeleteFromRemoteAd" runat="server">
<tr:SimpleCheckBox ID="cbDeleteFromRemoteAd" meta:resourcekey="cbDeleteFromRemoteAd" runat="server" />
</div>
<tr:SimpleCheckBox ID="cbArchiveMailbox" meta:resourcekey="cbArchiveMailbox" runat="server" />
<tr:SimpleCheckBox ID="cbEmailForwarding" meta:resourcekey="cbEmailForwarding" runat="server" OnCheckedChanged="cbEmailForwarding_CheckedChanged" AutoPostBack="true" />
<tr:SimpleCheckBox ID="cbDeletePersonalFolder" meta:resourcekey="cbDeletePersonalFolder" runat="server" OnCheckedChanged="cbDeletePersonalFolder_CheckedChanged" AutoPostBack="true" />
<div id="divDdl" runat="server">
<asp:Localize ID="lblUsersPermissions" runat="server" meta:resourcekey="lblUsersPermissions" />
<tr:BootstrapDropDownList ID="ddlUsersPermissions" runat="server" />
<asp:Localize ID="locDriveLetter" runat="server" meta:resourcekey="locDriveLetter" />
<tr:DriveLetterSelector ID="driveLetter" runat="server" />
</div>
<tr:CollapsiblePanel ID="secEmailAliases" runat="server" />
<asp:Panel ID="panelEmailAliases" runat="server">
<asp:Repeater ID="repAliases" runat="server"><ItemTemplate><tr:BootstrapDropDownList ID="ddNewAliases" OnDataBinding="ddNewAliases_DataBinding" runat="server" /><asp:Literal ID="litAlias" runat="server" Text='<%# Eval("EmailAddress") %>' /><tr:BootstrapDropDownList ID="ddlMailboxes" runat="server" /><asp:Literal ID="litEmailAddress" runat="server" /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="repExchangeOnlineEmailAddresses" runat="server"><ItemTemplate><tr:BootstrapDropDownList ID="ddNewAliases" runat="server" /><asp:Literal ID="litAlias" runat="server" /><tr:BootstrapDropDownList ID="ddlMailboxes" OnDataBinding="ddMailboxes_DataBinding" runat="server" /><asp:Literal ID="litEmailAddress" runat="server" Text='<%# Eval("EmailAddress") %>' /></ItemTemplate></asp:Repeater>
</asp:Panel>
<tr:CollapsiblePanel ID="secOffice365Info" runat="server" />
<asp:Panel ID="panelO356Info" runat="server">
<tr:SimpleCheckBox ID="cbLeaveO365User" meta:resourcekey="cbLeaveO365User" OnCheckedChanged="cbLeaveO365User_OnCheckedChanged" AutoPostBack="true" runat="server" />
<div id="OneDrivaUsagePanel" runat="server">
<tr:Gauge ID="OneDriveGauge" runat="server" />
<asp:Label ID="OneDriveUsageText" runat="server" />
</div>
<tr:SimpleCheckBox ID="cbArchiveExchangeOnlineMailbox" meta:resourcekey="cbArchiveExchangeOnlineMailbox" runat="server" />
<asp:Label ID="lblMailboxNotExists" runat="server" meta:resourcekey="lblMailboxNotExists" />
</asp:Panel>
<asp:Localize ID="locDeletedUsersQuota" runat="server" meta:resourcekey="locDeletedUsersQuota" />
<tr:QuotaViewer ID="deletedUsersQuota" runat="server" />
<tr:SimpleButton ID="btnDeleteUser" runat="server" Text="Delete User" OnClick="btnDeleteUser_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
