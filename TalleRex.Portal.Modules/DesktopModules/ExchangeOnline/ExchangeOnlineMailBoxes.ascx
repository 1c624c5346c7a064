<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.ExchangeOnlineMailBoxes" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="EoMailboxListActions" Src="~/DesktopModules/ExchangeOnline/UserControls/EoMailboxListActions.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnCreateMailbox" runat="server" Text="Create Mailbox" OnClick="btnCreateMailbox_Click" />
<uc:EoMailboxListActions ID="eoMailboxListActions" runat="server" CheckboxesName="chkSelectedUsersIds" />
<uc:CynedexDataTable ID="exchangeOnlineMailboxesDataTable" runat="server" OnRowCommand="exchangeOnlineMailboxesDataTable_RowCommand" ApiUrl="/api/ExchangeOnlineMailBoxes/GetMailboxesPaged">
  <cdt:CustomFilters FiltersBlockId="eoMailboxesFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="chkSelectedUsersIds" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" PropertyName="DisplayName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnUserPrincipalName" DisplayName="User Principal Name" PropertyName="UserPrincipalName" Sorted="true" />
  <cdt:Column ID="ColumnPrimaryEmailAddress" DisplayName="E-mail Address" PropertyName="PrimaryEmailAddress" Sorted="true" />
  <cdt:Column ID="ColumnFeatures" />
</uc:CynedexDataTable>
<div id="eoMailboxesFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<asp:CheckBox ID="chkMailboxes" Text="Mailboxes" OnLoad="chkMailboxes_Load" runat="server" />
<asp:CheckBox ID="chkResourceMailboxes" Text="Resource Mailboxes" OnLoad="chkResourceMailboxes_Load" runat="server" />
<asp:CheckBox ID="chkSharedMailboxes" Text="Shared Mailboxes" OnLoad="chkSharedMailboxes_Load" runat="server" />
<asp:HiddenField ID="AccountTypes" OnLoad="AccountTypes_Load" runat="server" />
</div>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
