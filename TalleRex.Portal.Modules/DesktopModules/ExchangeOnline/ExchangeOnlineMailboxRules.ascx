<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailboxRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Button ID="btnAddMailboxRule" runat="server" Text="Add Mailbox Rule" OnClick="btnAddMailboxRule_Click" OnLoad="AddButton_Load" />
<uc:CynedexDataTable ID="MailboxRulesDataTable" runat="server" OnRowCommand="gvMailboxRule_RowCommand" ApiUrl="/api/ExchangeOnlineMailboxRules/GetExchangeOnlineMailboxRules">
  <cdt:Column ID="ColumnMailboxRuleName" DisplayName="Mailbox Rule" />
  <cdt:Column ID="ColumnAddToNewMailboxesAutomatically" DisplayName="Add to New Mailboxes Automatically" />
  <cdt:Column ID="ColumnCommands" />
</uc:CynedexDataTable>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<div id="globalRulesCountSection" runat="server">
<asp:Localize ID="locGlobalTotal" runat="server" Text="Global Total" />
<asp:Label ID="lblGlobalTotal" runat="server" Text="Global Total" />
</div>
