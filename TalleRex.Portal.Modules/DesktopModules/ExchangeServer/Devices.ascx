<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.Devices" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DownloadAgentLink" Src="~/DesktopModules/ExchangeServer/UserControls/DownloadAgentLink.ascx" %>
<%@ Register TagPrefix="uc" TagName="DevicePropertiesSelector" Src="~/DesktopModules/ExchangeServer/UserControls/DevicePropertiesSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:HiddenField ID="itemIdOfOrg" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="DevicesDataTable" runat="server" ApiUrl="/api/Devices/GetDevicesPage">
  <cdt:CustomFilters FiltersBlockId="devicesFilters" />
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="SelectedUsersIds" />
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnImages" DisplayName="" />
  <cdt:Column ID="ColumnFriendlyName" DisplayName="Friendly Name" />
  <cdt:Column ID="ColumnUserName" DisplayName="User Name" />
  <cdt:Column ID="ColumnOnline" DisplayName="Online" />
  <cdt:Column ID="ColumnOS" DisplayName="OS" />
  <cdt:Column ID="ColumnConnection" DisplayName="Connection" />
  <cdt:Column ID="ColumnAgentVersion" DisplayName="Agent Version" />
  <cdt:Column ID="ColumnAntivirus" DisplayName="Antivirus" />
  <cdt:Column ID="ColumnDiskSpace" DisplayName="Disk Space" />
  <cdt:Column ID="ColumnFirewall" DisplayName="Firewall" />
  <cdt:Column ID="ColumnUpdates" DisplayName="Updates" />
  <cdt:Column ID="ColumnRemoteSupport" DisplayName="Remote Support" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Devices" />
<tr:BootstrapDropDownList ID="DownloadReports" runat="server" OnSelectedIndexChanged="DownloadReports_SelectedIndexChanged" AutoPostBack="true" />
<tr:SimpleButton ID="btnShowKey" runat="server" Text="Show Key" />
<uc:DownloadAgentLink ID="hypDownloadAgent" runat="server" />
<div id="devicesFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:BootstrapDropDownList ID="DeviceStatus" OnLoad="DeviceStatus_OnLoad" runat="server" />
<tr:SimpleCheckBox ID="chkOnlineOnly" runat="server" />
<uc:DevicePropertiesSelector ID="DevicePropertyValue" runat="server" />
<uc:LocationSelector ID="OrganizationLocationId" OnLoad="OrganizationLocationId_OnLoad" runat="server" />
</div>
<asp:UpdatePanel ID="tblActions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="headerKey" runat="server" />
<asp:Label ID="lblDomain" runat="server" Text="Domain" />
<asp:TextBox ID="txtDomain" runat="server" />
<asp:Label ID="lblKey" runat="server" Text="Key" />
<asp:TextBox ID="txtKey" runat="server" />
<asp:Label ID="lblExpiresPrefix" runat="server" Text="Expires in" />
<asp:Label ID="lblExpires" runat="server" />
<tr:SimpleButton ID="btnRenewKey" runat="server" Text="Renew Key" OnClick="btnRenewKey_Click" />
<tr:SimpleButton ID="btnShowKeyOk" runat="server" Text="OK" />
<html:HtmlIframe ID="iframeScreenConnect" runat="server" />
<asp:HiddenField ID="hdnDeviceId" runat="server" />
<asp:TextBox ID="txtFriendlyName" runat="server" />
<tr:SimpleButton ID="btnSetFriendlyName" runat="server" Text="Set Friendly Name" OnClick="btnSetFriendlyName_Click" />
<asp:Label ID="lblExcludeDeviceStorage" runat="server" Text="Exclude Device Storage" />
<tr:SimpleCheckBox ID="chbExcludeDeviceStorage" runat="server" />
<asp:Label ID="lblDeviceLocation" runat="server" Text="Device Location" />
<uc:LocationSelector ID="DeviceLocationId" runat="server" />
<tr:SimpleButton ID="btnDownloadReport" OnClick="btnDownloadReport_OnClick" runat="server" Text="Download Report" />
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
    // The key's expiry (UTC, as SetProvisioningKeys writes it) counts down with jquery.countdown.
    $(function () {
        var expires = $('#<%= lblExpires.ClientID %>'), date = new Date(expires.text());
        if (!isNaN(date.getTime()) && $.fn.countdown)
            expires.countdown(date, function (e) { expires.text(e.strftime('%D days %H:%M:%S')); });
    });
</script>
