<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserArchives" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="ex" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Timer ID="tasksTimer" runat="server" />
<ex:UserTitle ID="UserTitle" runat="server" />
<ex:UserTabs ID="UserTabs" runat="server" />
<ex:DeletedUserTabs ID="DeletedUserTabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="hdUserPrincipalName" runat="server" />
<asp:HiddenField ID="organizationPackageId" runat="server" />
<asp:HiddenField ID="hdArchivingMode" runat="server" />
<asp:HiddenField ID="hdGridRowCounter" runat="server" />
<asp:UpdatePanel ID="archivesUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate>
<asp:GridView ID="gvArchives" runat="server" OnRowCommand="gvMailboxes_RowCommand" />
</ContentTemplate></asp:UpdatePanel>
<tr:SimpleButton ID="btExportOnpremiseMailbox" runat="server" Text="Archive on-premise Mailbox to PST" OnClick="btExportOnpremiseMailbox_Click" />
<tr:SimpleButton ID="btExportOnlineMailbox" runat="server" Text="Archive online Mailbox to PST" OnClick="btExportOnlineMailbox_OnClick" />
<tr:SimpleButton ID="btResetAccountState" runat="server" Text="Reset Account State" OnClick="btResetAccountState_OnClick" />
<tr:SimpleButton ID="btnExit" runat="server" Text="Exit" OnClick="btnExit_Click" />
