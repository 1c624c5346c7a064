<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.AllLocations.UnallocatedIPsComments" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="unallocatedIPAddressesDataTable" runat="server" ApiUrl="/api/UnallocatedIPAddressesComments/GetUnallocatedIPAddresses">
  <cdt:Column ID="ColumnExternalIP" DisplayName="IP Address" PropertyName="ExternalIP" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnComments" DisplayName="Comments" PropertyName="Comments" Sorted="true" />
  <cdt:Column ID="ColumnLastSeen" DisplayName="Last Seen" PropertyName="LastSeen" Sorted="true" />
  <cdt:Column ID="ColumnAssociatedDevices" DisplayName="Associated Devices" PropertyName="AssociatedDevices" Sorted="true" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Unallocated IP Address Comments" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnBackToLocationsIPAddresses" runat="server" Text="Back to Locations IP Addresses" OnClick="btnBackToLocationsIPAddresses_Click" />
