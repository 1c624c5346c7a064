<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeMailboxesDelete" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Delete Mailbox {0}" />
<asp:UpdatePanel ID="updPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="locDeleteWarningMailBox" runat="server" Text="Delete Warning Mail Box" />
<tr:CollapsiblePanel ID="secDeleteOptions" runat="server" />
<asp:Panel ID="panelDeleteOptions" runat="server" />
<div id="rowDeleteFromRemoteAd" runat="server">
<tr:SimpleCheckBox ID="cbDeleteFromRemoteAd" runat="server" />
</div>
<tr:CollapsiblePanel ID="secEmailAliases" runat="server" />
<asp:Panel ID="panelEmailAliases" runat="server">
<asp:Repeater ID="repAliases" runat="server"><ItemTemplate><tr:BootstrapDropDownList ID="ddNewAliases" OnDataBinding="ddNewAliases_DataBinding" runat="server" /><asp:Literal ID="litAlias" runat="server" /></ItemTemplate></asp:Repeater>
</asp:Panel>
<tr:CollapsiblePanel ID="secOffice365Info" runat="server" />
<asp:Panel ID="panelO356Info" runat="server">
<tr:SimpleCheckBox ID="cbLeaveO365User" runat="server" />
<div id="OneDrivaUsagePanel" runat="server">
<tr:Gauge ID="OneDriveGauge" runat="server" />
<asp:Label ID="OneDriveUsageText" runat="server" />
</div>
<tr:SimpleCheckBox ID="cbArchiveExchangeOnlineMailbox" runat="server" />
<asp:Label ID="lblMailboxNotExists" runat="server" Text="Mailbox Not Exists" />
</asp:Panel>
<tr:SimpleCheckBox ID="cbDeleteUser" runat="server" AutoPostBack="true" OnCheckedChanged="cbDeleteUser_CheckedChanged" />
<tr:SimpleCheckBox ID="cbArchiveUser" runat="server" />
<tr:SimpleCheckBox ID="cbArchive" runat="server" />
<tr:SimpleCheckBox ID="cbEmailForwarding" runat="server" AutoPostBack="true" OnCheckedChanged="cbEmailForwarding_CheckedChanged" />
<tr:SimpleButton ID="btnDeleteMailbox" runat="server" Text="Delete Mailbox" OnClick="btnDeleteMailbox_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
