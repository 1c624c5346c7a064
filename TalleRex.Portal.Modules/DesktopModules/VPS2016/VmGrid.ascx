<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.VmGrid" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="VmActions" Src="~/DesktopModules/VPS2016/UserControls/VmActions.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server" OnRowCommand="gvServers_RowCommand" ApiUrl="<%# ApiUrl %>">
  <cdt:Actions ID="ActionCreate" />
  <cdt:Actions ID="ActionImport" />
  <cdt:Actions ID="ActionReplication" />
  <cdt:CustomFilters FiltersBlockId="vmGridFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="SelectedVmIds" />
  <cdt:Column PropertyName="Username" DisplayName="User" Sorted="true" />
  <cdt:Column PropertyName="ItemName" DisplayName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column PropertyName="StorageSpaceName" DisplayName="Storage Space" />
  <cdt:Column PropertyName="ExternalIP" DisplayName="External IP" Sorted="true" />
  <cdt:Column PropertyName="IPAddress" DisplayName="Private IP" />
  <cdt:Column PropertyName="PackageName" DisplayName="Space" Sorted="true" />
  <cdt:Column PropertyName="Replication" DisplayName="Replication" />
  <cdt:Column ID="ColumnActions" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<div id="vmGridFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<asp:HiddenField ID="ReplicationVisibility" OnLoad="ReplicationVisibility_Load" runat="server" />
</div>
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<tr:SimpleButton ID="btnImport" runat="server" Text="Import" OnClick="btnImport_Click" />
<tr:SimpleButton ID="btnReplicaStates" runat="server" Text="Replica States" OnClick="btnReplicaStates_Click" />
<asp:HiddenField ID="Mid" OnLoad="Mid_Load" runat="server" />
<uc:VmActions ID="actions" runat="server" OnActionFinished="actions_ActionFinished" />
