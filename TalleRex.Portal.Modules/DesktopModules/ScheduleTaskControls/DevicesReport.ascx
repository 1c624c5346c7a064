<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.DevicesReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredEmail" runat="server" ControlToValidate="txtEmail" ErrorMessage="Enter the e-mail address" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
<asp:Label ID="lblSubject" runat="server" Text="Subject" />
<asp:TextBox ID="txtSubject" runat="server" />
<asp:Label ID="lblAdditionalText" runat="server" Text="Additional Text" />
<asp:TextBox ID="txtAdditionalText" runat="server" />
<asp:Label ID="lblShowDriveInfo" runat="server" Text="Show Drive Info" />
<tr:SimpleCheckBox ID="chkShowDriveInfo" runat="server" />
<asp:Label ID="lblDeviceUnknownLocations" runat="server" Text="Device Unknown Locations" />
<tr:SimpleCheckBox ID="chkDeviceUnknownLocations" runat="server" />
<asp:Label ID="lblAll" runat="server" Text="All" />
<tr:SimpleCheckBox ID="chkAll" runat="server" />
<asp:Label ID="lblOnlineDevices" runat="server" Text="Online Devices" />
<tr:SimpleCheckBox ID="chkOnlineDevices" runat="server" />
<asp:Label ID="lblOfflineDevices" runat="server" Text="Offline Devices" />
<tr:SimpleCheckBox ID="chkOfflineDevices" runat="server" />
<asp:Label ID="lblOrphanedDevices" runat="server" Text="Orphaned Devices" />
<tr:SimpleCheckBox ID="chkOrphanedDevices" runat="server" />
<asp:Label ID="lblAgentsNotUpToDate" runat="server" Text="Agents Not Up To Date" />
<tr:SimpleCheckBox ID="chkAgentsNotUpToDate" runat="server" />
<asp:Label ID="lblLowDriveSpace" runat="server" Text="Low Drive Space" />
<tr:SimpleCheckBox ID="chkLowDriveSpace" runat="server" />
<asp:Label ID="lblFirewallNotOptimal" runat="server" Text="Firewall Not Optimal" />
<tr:SimpleCheckBox ID="chkFirewallNotOptimal" runat="server" />
<asp:Label ID="lblAntiVirusNotOptimal" runat="server" Text="Anti Virus Not Optimal" />
<tr:SimpleCheckBox ID="chkAntiVirusNotOptimal" runat="server" />
<asp:Label ID="lblMissingUpdates" runat="server" Text="Missing Updates" />
<tr:SimpleCheckBox ID="chkMissingUpdates" runat="server" />
<asp:Label ID="lblUnsignedDrivers" runat="server" Text="Unsigned Drivers" />
<tr:SimpleCheckBox ID="chkUnsignedDrivers" runat="server" />
<asp:Label ID="Label1" runat="server" />
<tr:SimpleCheckBox ID="chkNotJoinedToAzureAd" runat="server" />
<asp:Label ID="Label2" runat="server" />
<tr:SimpleCheckBox ID="chkJoinedToAzureAdButUserNotSignedToAzureAd" runat="server" />
<asp:Label ID="Label4" runat="server" />
<tr:SimpleCheckBox ID="chkNotJoinedToIntune" runat="server" />
<asp:Label ID="Label5" runat="server" />
<tr:SimpleCheckBox ID="chkNotCompliantInIntune" runat="server" />
<asp:Label ID="Label3" runat="server" />
<asp:TextBox ID="txtOsVersionLessThan" runat="server" />
<asp:RegularExpressionValidator ID="valRegexOsVersionLessThan" runat="server" ControlToValidate="txtOsVersionLessThan" ValidationExpression="\d+(\.\d+){0,3}" ErrorMessage="Enter a valid OS version" />
<asp:Label ID="lblWindowsIsNotActivated" runat="server" Text="Windows Is Not Activated" />
<tr:SimpleCheckBox ID="chkWindowsIsNotActivated" runat="server" />
