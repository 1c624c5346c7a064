<%@ Control Language="C#" AutoEventWireup="true" Inherits="ValreLor.Portal.ExchangeServer.UserControls.WinAgentSettingsEdit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="WindowsUpdateSettings" Src="~/DesktopModules/ExchangeServer/UserControls/WindowsUpdateSettings.ascx" %>
<%@ Register TagPrefix="uc" TagName="InternetZoneSettings" Src="~/DesktopModules/ExchangeServer/UserControls/InternetZoneSettings.ascx" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="hdnSelectedTab" runat="server" />
<asp:Label ID="lblName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<tr:CollapsiblePanel ID="secSettings" runat="server" />
<asp:Panel ID="Settings" runat="server" />
<asp:GridView ID="gvSettings" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:TemplateField HeaderText="Setting"><ItemTemplate><asp:Label ID="lbName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="Enabled"><ItemTemplate><asp:CheckBox ID="chkValue" Text="Enabled" runat="server" Checked='<%# Eval("Value") %>' Visible='<%# Eval("ConrolBoolValue") %>' Enabled='<%# Eval("Enabled") %>' /></ItemTemplate></asp:TemplateField>
<asp:TemplateField HeaderText="colAllowUserControl"><ItemTemplate><asp:CheckBox ID="chkEnabled" Text="Allow User Control" runat="server" Checked='<%# Eval("AllowUserControl") %>' Visible='<%# Eval("ConrolInheritance") %>' /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<asp:Label ID="lblMaxUploadSize" runat="server" Text="Max Upload Size" />
<asp:TextBox ID="txtMaxUploadSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireMaxUploadSize" runat="server" ControlToValidate="txtMaxUploadSize" ErrorMessage="Enter the maximum upload size" />
<asp:RegularExpressionValidator ID="valMaxUploadSize" runat="server" ControlToValidate="txtMaxUploadSize" ValidationExpression="\d+" ErrorMessage="Enter a valid maximum upload size" />
<asp:Label ID="lblUploadTimeout" runat="server" Text="Upload Timeout" />
<asp:TextBox ID="txtUploadTime" runat="server" />
<asp:RequiredFieldValidator ID="valRequireMessage" runat="server" ControlToValidate="txtUploadTime" ErrorMessage="Enter the upload timeout" />
<asp:RegularExpressionValidator ID="valUploadTimeout" runat="server" ControlToValidate="txtUploadTime" ValidationExpression="\d+" ErrorMessage="Enter a valid upload timeout" />
<asp:Label ID="lblLowSpaceAlert" runat="server" Text="Low Space Alert" />
<asp:TextBox ID="txtLowSpaceAlert" runat="server" />
<asp:RequiredFieldValidator ID="valRequireLowSpaceAlert" runat="server" ControlToValidate="txtLowSpaceAlert" ErrorMessage="Enter the low space alert threshold" />
<asp:RegularExpressionValidator ID="valRegExpLowSpaceAlert" runat="server" ControlToValidate="txtLowSpaceAlert" ValidationExpression="\d+" ErrorMessage="Enter a valid low space alert threshold" />
<asp:Label ID="lblNumberOfDaysBeforeOrphaned" runat="server" Text="Number Of Days Before Orphaned" />
<asp:TextBox ID="txtNumberOfDaysBeforeOrphaned" runat="server" />
<asp:RequiredFieldValidator ID="valRequireNumberOfDaysBeforeOrphaned" runat="server" ControlToValidate="txtNumberOfDaysBeforeOrphaned" ErrorMessage="Enter the number of days before a device is orphaned" />
<asp:RegularExpressionValidator ID="valRegExpNumberOfDaysBeforeOrphaned" runat="server" ControlToValidate="txtNumberOfDaysBeforeOrphaned" ValidationExpression="\d+" ErrorMessage="Enter a valid number of days before a device is orphaned" />
<asp:Label ID="lblRemoteAppFolderName" runat="server" Text="Remote App Folder Name" />
<asp:TextBox ID="txtRemoteAppFolderName" runat="server" />
<asp:RequiredFieldValidator ID="txtRemoteAppFolderNameRequiredFieldValidator" runat="server" ControlToValidate="txtRemoteAppFolderName" ErrorMessage="Enter the RemoteApp folder name" />
<asp:RegularExpressionValidator ID="txtRemoteAppFolderNameRegularExpressionValidator" runat="server" ControlToValidate="txtRemoteAppFolderName" ValidationExpression="[^\\/:*?\x22\x3C\x3E|]+" ErrorMessage="Enter a valid RemoteApp folder name" />
<asp:Label ID="lblFederatedSearchFolderName" runat="server" Text="Federated Search Folder Name" />
<asp:TextBox ID="txtFederatedSearchFolderName" runat="server" />
<asp:RequiredFieldValidator ID="txtFederatedSearchFolderNameRequiredFieldValidator" runat="server" ControlToValidate="txtFederatedSearchFolderName" ErrorMessage="Enter the federated search folder name" />
<asp:RegularExpressionValidator ID="txtFederatedSearchFolderNameRegularExpressionValidator" runat="server" ControlToValidate="txtFederatedSearchFolderName" ValidationExpression="[^\\/:*?\x22\x3C\x3E|]+" ErrorMessage="Enter a valid federated search folder name" />
<asp:Label ID="lblMapiProfileType" runat="server" Text="Mapi Profile Type" />
<tr:BootstrapDropDownList ID="ddlMapiProfileType" runat="server" />
<asp:Label ID="lblMapiExchangeCache" runat="server" Text="Mapi Exchange Cache" />
<tr:BootstrapDropDownList ID="ddlMapiExchangeCache" runat="server" />
<asp:Label ID="lblEmailSignaturePrefix" runat="server" Text="Email Signature Prefix" />
<asp:TextBox ID="txtEmailSignaturePrefix" runat="server" />
<asp:RegularExpressionValidator ID="valEmailSignaturePrefix" runat="server" ControlToValidate="txtEmailSignaturePrefix" ValidationExpression="[^\\/:*?\x22\x3C\x3E|]+" ErrorMessage="Enter a valid e-mail signature prefix" />
<asp:Label ID="lblWsusServer" runat="server" Text="Wsus Server" />
<asp:TextBox ID="txtWsusServer" runat="server" />
<asp:RequiredFieldValidator ID="txtWsusServerRequiredFieldValidator1" runat="server" ControlToValidate="txtWsusServer" ErrorMessage="Enter the WSUS server" />
<asp:RegularExpressionValidator ID="txtWsusServerRegularExpressionValidator" runat="server" ControlToValidate="txtWsusServer" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid WSUS server" />
<asp:Label ID="lblScreenConnetUrl" runat="server" Text="Screen Connet Url" />
<asp:TextBox ID="txtScreenConnetUrl" runat="server" />
<asp:RegularExpressionValidator ID="txtScreenConnetUrlRegularExpressionValidator" runat="server" ControlToValidate="txtScreenConnetUrl" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid ScreenConnect URL" />
<div id="rowAllowUseCredentialsForPeers" runat="server">
<tr:SimpleCheckBox ID="chkAllowUseCredentialsForPeers" runat="server" />
</div>
<asp:Label ID="lblScreenConnetUserName" runat="server" Text="Screen Connet User Name" />
<asp:TextBox ID="txtScreenConnetUserName" runat="server" />
<asp:Label ID="lblScreenConnetPassword" runat="server" Text="Screen Connet Password" />
<tr:PasswordControl ID="txtScreenConnetPassword" runat="server" ShowValue="true" />
<asp:Label ID="lblScreenSaver" runat="server" Text="Screen Saver" />
<tr:BootstrapDropDownList ID="ddlScreenSaver" runat="server" />
<tr:SimpleCheckBox ID="chkScreenSaverIsSecure" runat="server" />
<asp:Label ID="lblScreenSaverTimeOut" runat="server" Text="Screen Saver Time Out" />
<asp:TextBox ID="txtScreenSaverTimeOut" runat="server" />
<asp:RequiredFieldValidator ID="valRequireScreenSaverTimeOut" runat="server" ControlToValidate="txtScreenSaverTimeOut" ErrorMessage="Enter the screen saver timeout" />
<asp:RegularExpressionValidator ID="valScreenSaverTimeOut" runat="server" ControlToValidate="txtScreenSaverTimeOut" ValidationExpression="\d+" ErrorMessage="Enter a valid screen saver timeout" />
<asp:TextBox ID="txtPowerManagementSleepTimeout" runat="server" />
<asp:RegularExpressionValidator ID="valRegexPowerManagementSleepTimeout" runat="server" ControlToValidate="txtPowerManagementSleepTimeout" ValidationExpression="\d+" ErrorMessage="Enter a valid sleep timeout" />
<tr:SimpleCheckBox ID="chkPowerManagementSleepTimeoutNever" runat="server" AutoPostBack="true" OnCheckedChanged="chkPowerManagementSleepTimeoutNever_OnCheckedChanged" />
<asp:TextBox ID="txtPowerManagementSleepTimeoutDCPower" runat="server" />
<asp:RegularExpressionValidator ID="valRegexPowerManagementSleepTimeoutDCPower" runat="server" ControlToValidate="txtPowerManagementSleepTimeoutDCPower" ValidationExpression="\d+" ErrorMessage="Enter a valid sleep timeout on battery" />
<tr:SimpleCheckBox ID="chkPowerManagementSleepTimeoutDCPowerNever" runat="server" AutoPostBack="true" OnCheckedChanged="chkPowerManagementSleepTimeoutDCPowerNever_OnCheckedChanged" />
<asp:TextBox ID="txtPowerManagementDisplayTimeout" runat="server" />
<asp:RegularExpressionValidator ID="valRegexPowerManagementDisplayTimeout" runat="server" ControlToValidate="txtPowerManagementDisplayTimeout" ValidationExpression="\d+" ErrorMessage="Enter a valid display timeout" />
<tr:SimpleCheckBox ID="chkPowerManagementDisplayTimeoutNever" runat="server" AutoPostBack="true" OnCheckedChanged="chkPowerManagementDisplayTimeoutNever_OnCheckedChanged" />
<asp:TextBox ID="txtPowerManagementDisplayTimeoutDCPower" runat="server" />
<asp:RegularExpressionValidator ID="valRegexPowerManagementDisplayTimeoutDCPower" runat="server" ControlToValidate="txtPowerManagementDisplayTimeoutDCPower" ValidationExpression="\d+" ErrorMessage="Enter a valid display timeout on battery" />
<tr:SimpleCheckBox ID="chkPowerManagementDisplayTimeoutDCPowerNever" runat="server" AutoPostBack="true" OnCheckedChanged="chkPowerManagementDisplayTimeoutDCPowerNever_OnCheckedChanged" />
<tr:IotConnectionString ID="iotConnectionString" runat="server" />
<div id="rowBelnetiaSiteId" runat="server">
<asp:Label ID="lblBelnetiaSiteId" runat="server" Text="Belnetia Site Id" />
<tr:BootstrapDropDownList ID="ddlBelnetiaSiteId" runat="server" DataValueField="Value" DataTextField="Text" />
<asp:RequiredFieldValidator ID="valRequiredBelnetiaSiteId" runat="server" ControlToValidate="ddlBelnetiaSiteId" ErrorMessage="Select the Belnetia site" />
</div>
<div id="rowGeolocationApiKey" runat="server">
<asp:Label ID="lblGeolocationApiKey" runat="server" Text="Geolocation Api Key" />
<tr:PasswordControl ID="txtGeolocationApiKey" runat="server" ShowValue="true" />
</div>
<tr:CollapsiblePanel ID="colLogAnalytics" runat="server" />
<asp:Panel ID="panLogAnalytics" runat="server">
<div id="rowAnalyticsUrl32" runat="server">
<asp:Label ID="lblLogAnalyticsUrl32" runat="server" Text="Log Analytics Url32" />
<asp:TextBox ID="txtLogAnalyticsUrl32" runat="server" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="txtLogAnalyticsUrl32" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid Log Analytics 32-bit agent URL" />
</div>
<div id="rowLogAnalyticsUrl64" runat="server">
<asp:Label ID="lblLogAnalyticsUrl64" runat="server" Text="Log Analytics Url64" />
<asp:TextBox ID="txtLogAnalyticsUrl64" runat="server" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="txtLogAnalyticsUrl64" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid Log Analytics 64-bit agent URL" />
</div>
<div id="rowLogAnalyticsDependencyUrl" runat="server">
<asp:Label ID="lblLogAnalyticsDependencyUrl" runat="server" Text="Log Analytics Dependency Url" />
<asp:TextBox ID="txtLogAnalyticsDependencyUrl" runat="server" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="txtLogAnalyticsDependencyUrl" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid Log Analytics dependency agent URL" />
</div>
<div id="rowLogAnalyticsRulesUrl" runat="server">
<asp:Label ID="lblLogAnalyticsRulesUrl" runat="server" Text="Log Analytics Rules Url" />
<asp:TextBox ID="txtLogAnalyticsRulesUrl" runat="server" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator4" runat="server" ControlToValidate="txtLogAnalyticsRulesUrl" ValidationExpression="https?://[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid Log Analytics rules URL" />
</div>
<div id="rowLogAnalyticsWorkspaceId" runat="server">
<asp:Label ID="lblLogAnalyticsWorkspaceId" runat="server" Text="Log Analytics Workspace Id" />
<tr:BootstrapDropDownList ID="ddlLogAnalyticsWorkspaceId" runat="server" DataValueField="Value" DataTextField="Text" />
<asp:RequiredFieldValidator ID="valRequiredLogAnalyticsWorkspaceId" runat="server" ControlToValidate="ddlLogAnalyticsWorkspaceId" ErrorMessage="Select the Log Analytics workspace" />
</div>
</asp:Panel>
<tr:CollapsiblePanel ID="colTSPrint" runat="server" />
<asp:Panel ID="panTSPrint" runat="server">
<asp:TextBox ID="txtTSPrinterUrl" runat="server" />
<asp:TextBox ID="txtTSScanUrl" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="colWarrantyInfo" runat="server" />
<asp:Panel ID="panWarrantyInfo" runat="server">
<asp:TextBox ID="txtWarrantyInfoHpApiKey" runat="server" />
<tr:PasswordControl ID="txtWarrantyInfoHpApiSecret" runat="server" ShowValue="true" />
</asp:Panel>
<uc:WindowsUpdateSettings ID="windowsUpdateSettings" runat="server" />
<uc:InternetZoneSettings ID="internetZoneSettings" runat="server" />
<tr:CollapsiblePanel ID="secTrustedSite" runat="server" />
<asp:Panel ID="TrustedSites" runat="server" />
<asp:GridView ID="gvTrustedSites" runat="server" AutoGenerateColumns="false" OnRowCommand="gvTrustedSites_RowCommand">
<Columns>
<asp:BoundField DataField="Url" HeaderText="Url" />
<asp:BoundField DataField="Comment" HeaderText="Comment" />
<asp:BoundField DataField="Zone" HeaderText="Zone" />
<asp:TemplateField><ItemTemplate><asp:LinkButton ID="btnEdit" runat="server" CommandName="EditItem" CommandArgument='<%# Eval("Url") %>' Visible='<%# !(bool)Eval("IsInherited") %>' CausesValidation="false" Text="Edit" /> <asp:LinkButton ID="btnDelete" runat="server" CommandName="DeleteItem" CommandArgument='<%# Eval("Url") %>' Visible='<%# !(bool)Eval("IsInherited") %>' CausesValidation="false" Text="Delete" /></ItemTemplate></asp:TemplateField>
</Columns>
</asp:GridView>
<div id="divTrustedSitesEdit" runat="server">
<asp:Label ID="lblTrustedSiteUrl" runat="server" Text="Trusted Site Url" />
<asp:TextBox ID="txtTrustedSiteUrl" runat="server" />
<asp:RequiredFieldValidator ID="valRequireTrustedSiteUrl" runat="server" ControlToValidate="txtTrustedSiteUrl" ValidationGroup="CreateTrustedSite" ErrorMessage="Enter the trusted site URL" />
<asp:RegularExpressionValidator ID="valRegexUrl" runat="server" ControlToValidate="txtTrustedSiteUrl" ValidationGroup="CreateTrustedSite" ValidationExpression="(https?://)?(\*\.)?[\w\-]+(\.[\w\-]+)*(:\d+)?(/\S*)?" ErrorMessage="Enter a valid trusted site URL" />
<asp:Label ID="lblTrustedSiteComments" runat="server" Text="Trusted Site Comments" />
<asp:TextBox ID="txtTrustedSiteComments" runat="server" />
<asp:Label ID="lblTrustedSiteZone" runat="server" Text="Trusted Site Zone" />
<tr:BootstrapDropDownList ID="ddlTrustedSiteZone" runat="server"><asp:ListItem Value="Trusted" Text="Trusted" /><asp:ListItem Value="Intranet" Text="Intranet" /></tr:BootstrapDropDownList>
<tr:SimpleButton ID="btnAddTrustedSite" runat="server" Text="Add Trusted Site" OnClick="btnAddTrustedSite_Click" ValidationGroup="CreateTrustedSite" />
<tr:SimpleButton ID="btnUpdateTrustedSite" runat="server" Text="Update Trusted Site" OnClick="btnUpdateTrustedSite_Click" ValidationGroup="CreateTrustedSite" />
</div>
<uc:CynedexDataTable ID="tableDevices" runat="server" ApiUrl="DataTableHandler.ashx?callMethod=WinAgent.Settings.GetDevicesDataSource">
  <cdt:Column ID="ColumnName" DisplayName="Device Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" />
</uc:CynedexDataTable>
