<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.LocationIPAddresses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocumentationTabs" Src="~/DesktopModules/Documentation/Notes/DocumentationTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:PageTitleControl ID="locationExternalIPAddressesPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:DocumentationTabs ID="tabs" runat="server" SelectedTab="locations_ip_addresses" />
<uc:CynedexDataTable ID="TableIPAddresses" runat="server" ApiUrl="/api/LocationIPAddresses/GetOrganizationLocationIpAddresses">
  <cdt:CustomFilters FiltersBlockId="locationIPAddressesFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="chkSelect" />
  <cdt:Column ID="ColumnExternalIP" DisplayName="External IP" />
  <cdt:Column ID="ColumnInternalIP" DisplayName="Internal IP" />
  <cdt:Column ID="ColumnDefaultGateway" DisplayName="Default Gateway" />
  <cdt:Column ID="ColumnSubnetMask" DisplayName="Subnet Mask" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<div id="locationIPAddressesFilters">
<asp:HiddenField ID="LocationId" OnLoad="Location_Load" runat="server" />
<asp:HiddenField ID="PoolValue" OnLoad="PoolValue_Load" runat="server" />
<asp:HiddenField ID="AllocateAddressesControlValue" OnLoad="AllocateAddressesControlValue_Load" runat="server" />
</div>
<tr:SimpleButton ID="btnAddItem" runat="server" Text="Add" OnClick="btnAddItem_Click" />
<tr:SimpleButton ID="btnAllocateAddress" runat="server" Text="Allocate Address" OnClick="BtnAllocateAddress_Click" />
<tr:SimpleButton ID="btnDeallocateAddresses" runat="server" Text="Deallocate Addresses" OnClick="BtnDeallocateAddresses_Click" />
