<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DevicesGrid" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DownloadAgentLink" Src="~/DesktopModules/ExchangeServer/UserControls/DownloadAgentLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="DevicesGridDataTable" runat="server">
  <cdt:CustomFilters FiltersBlockId="devicesGridFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="SelectedUsersIds" />
  <cdt:Column ID="ColumnUserName" DisplayName="User" PropertyName="Username" Sorted="true" />
  <cdt:Column ID="ColumnName" DisplayName="Device Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnFeatures" />
  <cdt:Column ID="ColumnFriendlyName" DisplayName="Friendly Name" />
  <cdt:Column ID="ColumnCurrentUser" DisplayName="Current User" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" />
  <cdt:Column ID="ColumnOS" DisplayName="OS" />
  <cdt:Column ID="ColumnSettingName" DisplayName="Settings" />
  <cdt:Column ID="ColumnAgentVersion" DisplayName="Agent Version" />
  <cdt:Column ID="ColumnAntivirus" DisplayName="Antivirus" />
  <cdt:Column ID="ColumnSpace" DisplayName="Space" />
  <cdt:Column ID="ColumnFirewall" DisplayName="Firewall" />
  <cdt:Column ID="ColumnUpdates" DisplayName="Updates" />
  <cdt:Column ID="ColumnScreenConnect" DisplayName="ScreenConnect" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Devices" />
<tr:SimpleButton ID="btnMissingUpdatesReport" OnClick="btnMissingUpdatesReport_OnClick" runat="server" Text="Missing Updates Report" />
<uc:DownloadAgentLink ID="hypDownloadAgent" runat="server" />
<div id="devicesGridFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:BootstrapDropDownList ID="DeviceStatus" OnLoad="DeviceStatus_OnLoad" runat="server" />
<tr:BootstrapDropDownList ID="ddlGridCustomers" OnLoad="ddlGridCustomers_OnLoad" runat="server" />
<tr:SimpleCheckBox ID="chkOnlineOnly" runat="server" />
<uc:LocationSelector ID="OrganizationLocationId" OnLoad="OrganizationLocationId_OnLoad" runat="server" />
</div>
<html:HtmlIframe ID="iframeScreenConnect" runat="server" />
<asp:HiddenField ID="hdnDeviceId" runat="server" />
<asp:TextBox ID="txtFriendlyName" runat="server" />
<tr:SimpleButton ID="btnSetFriendlyName" runat="server" Text="Set Friendly Name" OnClick="btnSetFriendlyName_Click" />
<script type="text/javascript">
    // The devices table's links: the friendly name goes to the fields that btnSetFriendlyName_Click reads, and Connect
    // opens the device's ScreenConnect control in the frame.
    function setFriendlyName(deviceId, friendlyName) {
        document.getElementById('<%= hdnDeviceId.ClientID %>').value = deviceId;
        document.getElementById('<%= txtFriendlyName.ClientID %>').value = friendlyName;
    }
    function screenConnectJoin(deviceGuid, itemId) {
        document.getElementById('<%= iframeScreenConnect.ClientID %>').src = '<%= ResolveUrl(EditUrl("device_screen_connect", "SpaceID=" + TalleRex.Portal.PanelRequest.SpaceID)) %>&Id=' + deviceGuid + '&ItemID=' + itemId;
        return false;
    }
</script>
