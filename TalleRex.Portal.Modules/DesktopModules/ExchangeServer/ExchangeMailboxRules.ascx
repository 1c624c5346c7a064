<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeMailboxRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="MailboxRulesDataTable" runat="server" ApiUrl="/api/ExchangeMailboxRules/GetExchangeMailboxRules" OnRowCommand="gvMailboxRule_RowCommand">
  <cdt:Title ID="MailboxRulesTitle"><Content>Mailbox Rules</Content></cdt:Title>
  <cdt:Actions ID="ActionAddMailboxRule"><Content><tr:SimpleButton ID="btnAddMailboxRule" runat="server" Text="Add Mailbox Rule" OnClick="btnAddMailboxRule_Click" OnLoad="AddButton_Load" /></Content></cdt:Actions>
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnAddToNewMailboxes" DisplayName="Add to New Mailboxes" />
  <cdt:Column ID="ColumnCommands" DisplayName="" />
</uc:CynedexDataTable>
<asp:Panel ID="pnlQuota" runat="server">
<asp:Localize ID="locQuota" runat="server" Text="Quota" />
<tr:QuotaViewer ID="rulesQuota" runat="server" />
</asp:Panel>
