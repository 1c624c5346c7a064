<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeJournalRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<h2><asp:Localize ID="Localize1" runat="server" Text="Journal Rules" /></h2>
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="Button1" runat="server" Text="Create" OnClick="btnCreateList_Click" />
<uc:CynedexDataTable ID="gvLists" runat="server" OnRowCommand="gvLists_RowCommand" ApiUrl="/api/ExchangeJournalRules/GetExchangeAccountsPage">
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" PropertyName="DisplayName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEmailAddress" DisplayName="E-mail Address" PropertyName="PrimaryEmailAddress" Sorted="true" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<p><asp:Localize ID="locQuota" runat="server" Text="Journal rules:" /> <tr:QuotaViewer ID="listsQuota" runat="server" /></p>
