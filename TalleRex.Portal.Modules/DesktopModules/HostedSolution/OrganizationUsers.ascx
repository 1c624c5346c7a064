<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.HostedSolution.OrganizationUsers" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="O365UsersImport" Src="~/DesktopModules/ExchangeServer/UserControls/Office365/O365UsersImport.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeImport" Src="~/DesktopModules/ExchangeServer/UserControls/ExchangeImport.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="UserActions" Src="~/DesktopModules/UserActions.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="UsersDataTable" OnPreRender="UsersDataTable_OnPreRender" OnRowCommand="gvUsers_RowCommand" runat="server" ApiUrl="/api/OrganizationUsers/GetOrganizationUsersPage">
  <cdt:Actions ID="importO365Users" />
  <cdt:Actions ID="ActionCreateUser"><Content><tr:SimpleButton ID="btnCreateUser" runat="server" Text="Create User" OnClick="btnCreateUser_Click" /></Content></cdt:Actions>
  <cdt:Actions ID="ActionExportUsers"><Content><tr:SimpleButton ID="btnExportUsers" runat="server" Text="Export Users" OnClick="btnExportUsers_Click" /></Content></cdt:Actions>
  <cdt:Actions ID="ActionCancelPendingState"><Content><tr:SimpleButton ID="btnCancelPendingState" runat="server" Text="Cancel Pending State" OnClick="btnCancelPendingState_Click" /></Content></cdt:Actions>
  <cdt:CustomFilters FiltersBlockId="organizationUsersFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="SelectedUsersIds" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" PropertyName="DisplayName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnUserPrincipalName" DisplayName="User Principal Name" PropertyName="UserPrincipalName" Sorted="true" />
  <cdt:Column ID="ColumnPrimaryEmailAddress" DisplayName="E-mail Address" PropertyName="PrimaryEmailAddress" Sorted="true"><Content><asp:Label ID="UsersEmailLabel" runat="server" OnLoad="UsersEmailLabel_Load" /></Content></cdt:Column>
  <cdt:Column ID="ColumnFeatures" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Users" />
<div id="organizationUsersFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:BootstrapDropDownList ID="UserStatus" OnLoad="UserStatus_OnLoad" runat="server"><asp:ListItem Value="0" Text="All Users" /><asp:ListItem Value="3" Text="Users with Office 365" /><asp:ListItem Value="4" Text="Users without Office 365" /><asp:ListItem Value="5" Text="Users with RDS" /><asp:ListItem Value="10" Text="Users without RDS" /><asp:ListItem Value="6" Text="Users without Service Level" /></tr:BootstrapDropDownList>
</div>
<uc:O365UsersImport ID="ImporO365Users1" OnImportFinished="ImporO365Users1_OnImportFinished" runat="server" />
<uc:ExchangeImport ID="ExchangeImport1" OnImportFinished="ExchangeImport1_OnImportFinished" runat="server" />
<uc:LocationSelector ID="OrganizationLocationId" OnLoad="OrganizationLocationId_OnLoad" runat="server" />
<uc:UserActions ID="UsersAction" OnActionFinished="UsersAction_OnActionFinished" runat="server" CheckboxesName="SelectedUsersIds" ShowActiveUsersActions="true" />
<asp:Localize ID="locQuota" runat="server" Text="Quota" />
<tr:QuotaViewer ID="usersQuota" runat="server" />
<div id="o365UsersQuotaRow" runat="server" visible="false">
<asp:Localize ID="loco365UsersQuota" runat="server" Text="o365Users Quota" />
<tr:QuotaViewer ID="o365UsersQuota" runat="server" />
</div>
<asp:Repeater ID="dlServiceLevelQuotas" runat="server"><ItemTemplate><div><%# Eval("QuotaDescription") %> <tr:QuotaViewer ID="serviceLevelQuota" runat="server" QuotaValue='<%# Eval("QuotaValue") %>' QuotaUsedValue='<%# Eval("QuotaUsedValue") %>' QuotaUsedOthersValue='<%# Eval("QuotaUsedOthersValue") %>' QuotaAvailable='<%# Eval("QuotaAvailable") %>' /></div></ItemTemplate></asp:Repeater>
<asp:Repeater ID="repO365Offers" runat="server"><ItemTemplate><div><%# Eval("QuotaDescription") %> <tr:QuotaViewer ID="offerQuota" runat="server" QuotaValue='<%# Eval("QuotaValue") %>' QuotaUsedValue='<%# Eval("QuotaUsedValue") %>' QuotaAvailable='<%# Eval("QuotaAvailable") %>' /></div></ItemTemplate></asp:Repeater>
<asp:Label ID="test" runat="server" />
