<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeersInvitations" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="PeersInvitationsDataTable" OnRowCommand="PeersInvitationsDataTable_OnRowCommand" runat="server" ApiUrl="/api/PeersInvitations/GetPeersInvitationsPage">
  <cdt:CustomFilters FiltersBlockId="peersInvitationsFilters" />
  <cdt:Column ID="ColumnCustomerName" DisplayName="Customer" PropertyName="CustomerName" Sorted="true" />
  <cdt:Column ID="ColumnUserName" DisplayName="Account Name" PropertyName="UserName" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnEmail" DisplayName="E-mail" />
  <cdt:Column ID="ColumnPhone" DisplayName="Phone" />
  <cdt:Column ID="ColumnCreated" DisplayName="Created" />
  <cdt:Column ID="ColumnExpires" DisplayName="Expires" />
  <cdt:Column ID="ColumnRegenerateAndSend" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Peers Invitations" />
<div id="peersInvitationsFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server"><asp:ListItem Value="UserName" Text="Account Name" /><asp:ListItem Value="CustomerName" Text="Customer" /></tr:BootstrapDropDownList>
</div>
