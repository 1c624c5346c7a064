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
<asp:GridView ID="gvArchives" runat="server" OnRowCommand="gvMailboxes_RowCommand" AutoGenerateColumns="false">
  <Columns>
    <asp:BoundField DataField="Name" HeaderText="Name" />
    <asp:BoundField DataField="Type" HeaderText="Type" />
    <asp:BoundField DataField="Date" HeaderText="Date" />
    <asp:TemplateField HeaderText="Size"><ItemTemplate><%# GetArchiveSize((long?)Eval("Size")) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField><ItemTemplate>
      <asp:LinkButton ID="cmdDownload" runat="server" CommandName="Download" CommandArgument='<%# Eval("Id") %>' Text="Download" />
      <asp:LinkButton ID="cmdDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Id") %>' Text="Delete" />
    </ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
</ContentTemplate><Triggers><asp:PostBackTrigger ControlID="gvArchives" /></Triggers></asp:UpdatePanel>
<tr:SimpleButton ID="btExportOnpremiseMailbox" runat="server" Text="Archive on-premise Mailbox to PST" OnClick="btExportOnpremiseMailbox_Click" />
<tr:SimpleButton ID="btExportOnlineMailbox" runat="server" Text="Archive online Mailbox to PST" OnClick="btExportOnlineMailbox_OnClick" />
<tr:SimpleButton ID="btResetAccountState" runat="server" Text="Reset Account State" OnClick="btResetAccountState_OnClick" />
<tr:SimpleButton ID="btnExit" runat="server" Text="Exit" OnClick="btnExit_Click" />
