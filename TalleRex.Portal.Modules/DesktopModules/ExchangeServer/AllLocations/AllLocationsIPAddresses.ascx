<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.AllLocations.AllLocationsIPAddresses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="allLocationsIPAddressesDataTable" runat="server" ApiUrl="/api/AllLocationsIPAddresses/GetAllLocationsIPAddresses">
  <cdt:CustomFilters FiltersBlockId="allLocationsIPAddressesFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="cbSelectedAddressesIds" />
  <cdt:Column ID="ColumnExternalIP" DisplayName="External IP" />
  <cdt:Column ID="ColumnInternalIP" DisplayName="Internal IP" />
  <cdt:Column ID="ColumnDefaultGateway" DisplayName="Default Gateway" />
  <cdt:Column ID="ColumnSubnetMask" DisplayName="Subnet Mask" />
  <cdt:Column ID="ColumnLocation" DisplayName="Location" />
  <cdt:Column ID="ColumnComments" DisplayName="Comments" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize2" runat="server" />
<tr:SimpleButton ID="btnAddItem" runat="server" Text="Add" OnClick="btnAddItem_Click" />
<tr:SimpleButton ID="btnAllocateAddress" OnLoad="btnAllocateAddress_Load" runat="server" Text="Allocate Address" OnClick="btnAllocateAddress_Click" />
<tr:SimpleButton ID="btnDeallocateAddresses" runat="server" Text="Deallocate Addresses" OnClick="btnDeallocateAddresses_Click" />
<tr:SimpleButton ID="btnDeleteSelected" runat="server" Text="Delete Selected" OnClick="btnDeleteSelected_Click" />
<div id="allLocationsIPAddressesFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:BootstrapDropDownList ID="filterDdlLocation" OnLoad="filterDdlLocation_Load" runat="server" DataTextField="LocationName" DataValueField="Id" />
</div>
<tr:SimpleButton ID="btnDownloadReport" runat="server" Text="Download Report" OnClick="btnDownloadReport_Click" />
<tr:SimpleButton ID="btnUnallocatedIPAddresses" runat="server" Text="Unallocated IP Addresses" OnClick="btnUnallocatedIPAddresses_Click" />
