<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.BackupReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divTitle" runat="server">
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Backup Report" />
</div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<div id="divCustomerFilter" runat="server">
<tr:BootstrapDropDownList ID="ddlCustomer" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCustomer_OnSelectedIndexChanged" />
</div>
<asp:LinkButton ID="lnkLicenseError" OnClick="lnkLicenseError_OnClick" runat="server" />
<asp:LinkButton ID="lnkOfflineDivices" OnClick="lnkOfflineDivices_OnClick" runat="server" />
<asp:LinkButton ID="lnkConnectErrorDevices" OnClick="lnkConnectErrorDevices_OnClick" runat="server" />
<asp:LinkButton ID="lnkLowSpaceError" runat="server" />
<asp:Label ID="lblNotSeenVms" runat="server" Text="Not Seen Vms" />
<asp:LinkButton ID="lnkNotSeenVms" OnClick="lnkNotSeenVms_OnClick" runat="server" />
<asp:TextBox ID="txtEmailAddress" runat="server" />
<uc:CynedexDataTable ID="tableMetricDetails" runat="server" ApiUrl="DataTableHandler.ashx?callMethod=BackupReport.GetMetricDetailsDataSource">
  <cdt:Column ID="ColumnCompanyName" DisplayName="Company" />
  <cdt:Column ID="ColumnDevice" DisplayName="Device" />
  <cdt:Column ID="ColumnConnect" DisplayName="" />
  <cdt:Column ID="ColumnLastHeartbeat" DisplayName="Last Seen" PropertyName="LastHeartbeat" />
  <cdt:Column ID="ColumnVeeamLicenseExpirationDate" DisplayName="License Expiration" PropertyName="VeeamLicenseExpirationDate" />
  <cdt:Column ID="ColumnVeeamLastConnectMessage" DisplayName="Connect Error" PropertyName="VeeamLastConnectMessage" />
  <cdt:Column ID="ColumnLowSpaceReasons" DisplayName="Low Space" PropertyName="LowSpaceReasons" />
</uc:CynedexDataTable>
<asp:HiddenField ID="hdnUserId" runat="server" />
<html:HtmlIframe ID="iframeScreenConnect" runat="server" />
<tr:BootstrapDropDownList ID="ddlReportType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlReportType_OnSelectedIndexChanged"><asp:ListItem Value="Overview" /><asp:ListItem Value="Backup" /><asp:ListItem Value="ReplicaJob" /><asp:ListItem Value="BackupJob" /></tr:BootstrapDropDownList>
<tr:SimpleCheckBox ID="chkReceiveReports" runat="server" />
<tr:SimpleCheckBox ID="chkSuccess" runat="server" />
<tr:SimpleCheckBox ID="chkWarning" runat="server" />
<tr:SimpleCheckBox ID="chkError" runat="server" />
<tr:SimpleButton ID="btnSaveNotificationSettings" runat="server" Text="Save Notification Settings" OnClick="btnSaveNotificationSettings_Click" />
<script type="text/javascript">
    // The metric details' Connect link opens the device's ScreenConnect control in the frame.
    function screenConnectJoin(deviceGuid, itemId) {
        document.getElementById('<%= iframeScreenConnect.ClientID %>').src = '<%= ResolveUrl(EditUrl("device_screen_connect", "SpaceID=" + TalleRex.Portal.PanelRequest.SpaceID)) %>&Id=' + deviceGuid + '&ItemID=' + itemId;
        return false;
    }
</script>
