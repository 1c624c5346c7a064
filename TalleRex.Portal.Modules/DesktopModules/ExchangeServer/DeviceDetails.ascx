<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.DeviceDetails" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocumentationTabs" Src="~/DesktopModules/Documentation/Notes/DocumentationTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="GeoLocationViewer" Src="~/DesktopModules/ExchangeServer/UserControls/GeoLocationViewer.ascx" %>
<%@ Register TagPrefix="uc" TagName="Telemetry" Src="~/DesktopModules/ExchangeServer/UserControls/Telemetry.ascx" %>
<%@ Register TagPrefix="html" Namespace="System.Web.UI.HtmlControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="dv" Namespace="System.Web.UI.DataVisualization.Charting" Assembly="System.Web.DataVisualization" %>
<%@ Register TagPrefix="sk" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Device Details" />
<asp:Literal ID="litSeparator" runat="server" Text="Separator" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:DocumentationTabs ID="tabs" runat="server" SelectedTab="device_details" />
<asp:Repeater ID="rptUsers" runat="server"><ItemTemplate><%# Eval("AccountDisplayName") %> (<%# Eval("Name") %>)<br /></ItemTemplate></asp:Repeater>
<asp:Label ID="AntivirusLabel" runat="server" />
<asp:Label ID="ConnectedToWsusServerLabel" runat="server" />
<asp:Label ID="UpdatesLabel" runat="server" />
<asp:Label ID="lblLastCheckin" runat="server" Text="Last Checkin" />
<div id="divAzureIoTName" runat="server">
<asp:Label ID="lblAzureIoTName" runat="server" Text="Azure Io TName" />
</div>
<div id="div1" runat="server"></div>
<asp:Label ID="lblLogAnaliticName" runat="server" Text="Log Analitic Name" />
<div id="div2" runat="server"></div>
<asp:Label ID="lblSoftwareInstallationStatus" runat="server" Text="Software Installation Status" />
<div id="divWarrantyEndDate" runat="server">
<asp:Label ID="lblWarrantyEndDate" runat="server" Text="Warranty End Date" />
</div>
<div id="divUnsignedDrivers" runat="server"></div>
<asp:Label ID="lblUnsignedDrivers" runat="server" Text="Unsigned Drivers" />
<div id="divIntuneCompliantStatus" runat="server"></div>
<asp:Label ID="lblIntuneCompliantStatus" runat="server" Text="Intune Compliant Status" />
<uc:GeoLocationViewer ID="geolocation" runat="server" />
<div id="liMemory" runat="server">
<uc:Telemetry ID="telemetryMemory" runat="server" />
</div>
<div id="updatesDropdown" runat="server">
<a id="criticalUpdatesLink" runat="server" href="#criticalUpdates">Critical Updates</a>
<a id="definitionUpdatesLink" runat="server" href="#definitionUpdates">Definition Updates</a>
<a id="driversLink" runat="server" href="#drivers">Drivers</a>
<a id="featurePacksLink" runat="server" href="#featurePacks">Feature Packs</a>
<a id="securityUpdatesLink" runat="server" href="#securityUpdates">Security Updates</a>
<a id="servicePacksLink" runat="server" href="#servicePacks">Service Packs</a>
<a id="toolsLink" runat="server" href="#tools">Tools</a>
<a id="updateRollupsLink" runat="server" href="#updateRollups">Update Rollups</a>
<a id="updatesLink" runat="server" href="#updates">Updates</a>
</div>
<div id="liLocation" runat="server">
<uc:Telemetry ID="telemetryLocation" runat="server" />
</div>
<asp:Repeater ID="rptOS" runat="server"><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptCPU" runat="server"><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater>
<uc:Telemetry ID="telemetryCpu" runat="server" />
<asp:Repeater ID="rptBIOS" runat="server"><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptMotherboard" runat="server"><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptMonitor" runat="server"><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptSystem" runat="server"><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptNetwork" runat="server"><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptPhysDisks" runat="server"><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptLogicDisks" runat="server"><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptSoftware" runat="server"><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<uc:Telemetry ID="telemetryNetwork" runat="server" />
<uc:Telemetry ID="telemetryDrives" runat="server" />
<asp:UpdatePanel ID="UpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="DomainNetworksLabel" runat="server" />
<asp:CheckBox ID="DomainNetworksCheckbox" Text="Domain Networks" runat="server" OnCheckedChanged="DomainNetworksCheckbox_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="NoDomainLabel" runat="server" />
<asp:Label ID="EnablingDomainLabel" runat="server" />
<asp:Label ID="DisablingDomainLabel" runat="server" />
<asp:Label ID="PrivateNetworksLabel" runat="server" />
<asp:CheckBox ID="PrivateNetworksCheckbox" Text="Private Networks" runat="server" OnCheckedChanged="PrivateNetworksCheckbox_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="EnablingPrivateLabel" runat="server" />
<asp:Label ID="DisablingPrivateLabel" runat="server" />
<asp:Label ID="PublicNetworksLabel" runat="server" />
<asp:CheckBox ID="PublicNetworksCheckbox" Text="Public Networks" runat="server" OnCheckedChanged="PublicNetworksCheckbox_CheckedChanged" AutoPostBack="true" />
<asp:Label ID="EnablingPublicLabel" runat="server" />
<asp:Label ID="DisablingPublicLabel" runat="server" />
<asp:Repeater ID="rptCriticalUpdates" runat="server"><HeaderTemplate><div id="criticalUpdates"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptDefinitionUpdates" runat="server"><HeaderTemplate><div id="definitionUpdates"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptDrivers" runat="server"><HeaderTemplate><div id="drivers"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptFeaturePacks" runat="server"><HeaderTemplate><div id="featurePacks"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptSecurityUpdates" runat="server"><HeaderTemplate><div id="securityUpdates"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptServicePacks" runat="server"><HeaderTemplate><div id="servicePacks"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptTools" runat="server"><HeaderTemplate><div id="tools"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptUpdateRollups" runat="server"><HeaderTemplate><div id="updateRollups"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:Repeater ID="rptUpdates" runat="server"><HeaderTemplate><div id="updates"></div></HeaderTemplate><ItemTemplate><asp:Repeater ID="rptProperties" runat="server" DataSource='<%# Container.DataItem %>'><ItemTemplate><%# GetName(Container.DataItem) %>: <%# GetValue(Container.DataItem) %><br /></ItemTemplate></asp:Repeater><hr /></ItemTemplate></asp:Repeater>
<asp:UpdatePanel ID="UpdatePanel1" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBoxSettings" runat="server" />
<div id="rowRemoteAdSsl" runat="server">
<sk:SimpleCheckBox ID="chkRemoteAdSsl" runat="server" />
</div>
<div id="rowAdSyncLogin" runat="server">
<asp:TextBox ID="txtAdSyncLogin" runat="server" />
</div>
<div id="rowAdSyncPassword" runat="server">
<tr:PasswordControl ID="txtAdSyncPassword" runat="server" />
</div>
<div id="rowAdLastLoginStatus" runat="server">
<asp:TextBox ID="txtAdLastLoginStatus" runat="server" />
</div>
<div id="rowSyncPasswords" runat="server"></div>
<div id="fieldsetVeeam" runat="server">
<sk:SimpleCheckBox ID="chkVeeamSyncEnabled" runat="server" AutoPostBack="true" OnCheckedChanged="chkVeeamSyncEnabled_OnCheckedChanged" />
<div id="divForceFullSync" runat="server">
<sk:SimpleButton ID="btnForceVeeamFullSync" runat="server" Text="Force Veeam Full Sync" OnClick="btnForceVeeamFullSync_OnClick" />
</div>
<div id="rowVeeamServer" runat="server">
<asp:TextBox ID="txtVeeamSever" runat="server" />
</div>
<div id="rowVeeamDatabase" runat="server">
<asp:TextBox ID="txtVeeamDatabase" runat="server" />
</div>
<div id="rowVeeamTrusted" runat="server">
<sk:SimpleCheckBox ID="chkVeeamTrusted" runat="server" AutoPostBack="true" OnCheckedChanged="chkVeeamTrusted_OnCheckedChanged" />
</div>
<div id="rowVeeamLogin" runat="server">
<asp:TextBox ID="txtVeeamLogin" runat="server" />
</div>
<div id="rowVeeamPassword" runat="server">
<tr:PasswordControl ID="txtVeeamPassword" runat="server" />
</div>
<div id="rowVeeamLastConnectStatus" runat="server">
<asp:TextBox ID="txtVeeamLastConnectStatus" runat="server" />
</div>
<div id="rowVeeamMaxLastSeenDaysCount" runat="server">
<asp:Localize ID="locMaxLastSeenDaysCount" runat="server" Text="Max Last Seen Days Count" />
<asp:TextBox ID="txtVeeamMaxLastSeenDaysCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMaxLastSeenDaysCount" runat="server" ControlToValidate="txtVeeamMaxLastSeenDaysCount" ValidationExpression="\d+" ErrorMessage="Enter a valid maximum number of days since last seen" />
</div>
<div id="rowVeeamMinRestorePointsCount" runat="server">
<asp:Localize ID="locMinRestorePointsCount" runat="server" Text="Min Restore Points Count" />
<asp:TextBox ID="txtVeeamMinRestorePointsCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMinRestorePointsCount" runat="server" ControlToValidate="txtVeeamMinRestorePointsCount" ValidationExpression="\d+" ErrorMessage="Enter a valid minimum number of restore points" />
</div>
<div id="rowVeeamMinCopiesCount" runat="server">
<asp:Localize ID="locMinCopiesCount" runat="server" Text="Min Copies Count" />
<asp:TextBox ID="txtVeeamMinCopiesCount" runat="server" />
<asp:RegularExpressionValidator ID="valRegexMinCopiesCount" runat="server" ControlToValidate="txtVeeamMinCopiesCount" ValidationExpression="\d+" ErrorMessage="Enter a valid minimum number of copies" />
</div>
</div>
<div id="fieldsetLowDriveSpaceAlert" runat="server" visible="false">
<sk:SimpleCheckBoxList ID="cblLowDriveSpaceAlertDisks1" runat="server" />
</div>
<div id="fieldsetAzureIoT" runat="server"></div>
<html:HtmlIframe ID="iframeScreenConnect" runat="server" />
<asp:TextBox ID="txtNewName" runat="server" />

<dv:Chart ID="UpdatesChart" runat="server"><Series><dv:Series Name="Series1" /></Series></dv:Chart>
<sk:BootstrapDropDownList ID="ddlDeviceCommands" runat="server" />
<sk:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<sk:SimpleButton ID="btnRename" runat="server" Text="Rename" />
<sk:BootstrapDropDownList ID="ddlOrganizationLocations" runat="server" />
<sk:SimpleButton ID="btnSetLocation" runat="server" Text="Set Location" OnClick="btnSetLocation_OnClick" />
<sk:BootstrapDropDownList ID="ddlSettings" runat="server" DataTextField="Name" DataValueField="Id" />
<sk:SimpleButton ID="btnSetSettings" runat="server" Text="Set Settings" OnClick="btnSetSettings_OnClick" />
<sk:SimpleButton ID="btnScreenConnect" runat="server" Text="Connect" OnClick="btnScreenConnect_Click" />
<asp:Label ID="FirewallLabel" runat="server" />
<asp:Label ID="InternalIpAddressLabel" runat="server" />
<asp:Label ID="ExternalIpAddressLabel" runat="server" />
<asp:Label ID="lblTalleRexWindowsAgentVersion" runat="server" />
<asp:Label ID="lblTalleRexTSPrint" runat="server" />
<asp:Label ID="lblTalleRexTSScan" runat="server" />
<asp:Label ID="lblOfficeVersion" runat="server" />
<asp:Label ID="lblChromeVersion" runat="server" />
<asp:Label ID="lblTeamsVersion" runat="server" />
<asp:Label ID="lblAdobeAcrobatVersion" runat="server" />
<asp:Label ID="lblAzureInfoProtectionVersion" runat="server" />
<sk:SimpleCheckBox ID="chkAdSyncEnabled" runat="server" AutoPostBack="true" OnCheckedChanged="chkAdSyncEnabled_OnCheckedChanged" />
<sk:SimpleCheckBox ID="chkSyncPasswords" runat="server" />
<sk:SimpleCheckBox ID="chkAzureIoTDisabled" runat="server" />
<sk:SimpleButton ID="btnUpdateDeviceSettings" runat="server" Text="Update Device Settings" OnClick="btnUpdateDeviceSettings_OnClick" />
<sk:SimpleButton ID="btnRenameDevice" runat="server" Text="Rename Device" OnClick="btnRenameDevice_Click" />
<script type="text/javascript">
    // The Connect button opens the device's ScreenConnect control in the frame, as btnScreenConnect_Click does.
    function screenConnectJoin(deviceGuid, itemId) {
        document.getElementById('<%= iframeScreenConnect.ClientID %>').src = '<%= ResolveUrl(EditUrl("device_screen_connect", "SpaceID=" + TalleRex.Portal.PanelRequest.SpaceID)) %>&Id=' + deviceGuid + '&ItemID=' + itemId;
        return false;
    }
</script>
