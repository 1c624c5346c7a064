<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.UserDetail" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="RemoteAdUserSelectorField" Src="~/DesktopModules/ExchangeServer/UserControls/RemoteAdUserSelectorField.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls.Locations" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CalendarJQueryUi" Src="~/DesktopModules/CalendarJQueryUi.ascx" %>
<%@ Register TagPrefix="cp" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<cp:CollapsiblePanel ID="secRemoteAd" runat="server" />
<asp:Panel ID="RemoteAdPanel" runat="server">
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<div id="rowCreateInRemoteAd" runat="server">
<asp:Label ID="lblCreateInRemoteAd" runat="server" Text="Create In Remote Ad" />
<tr:SimpleCheckBox ID="chkCreateInRemoteAd" OnCheckedChanged="chkCreateInRemoteAd_OnCheckedChanged" AutoPostBack="true" runat="server" />
</div>
<div id="rowRemoteAdDevice" runat="server">
<asp:Label ID="lblRemoteAdDevice" runat="server" Text="Remote Ad Device" />
<tr:BootstrapDropDownList ID="ddlRemoteAdDevices" runat="server" DataTextField="Name" DataValueField="ID" />
</div>
<div id="rowRemoteAdAccount" runat="server">
<asp:Label ID="locRemoteAd" runat="server" Text="Remote Ad" />
<uc:RemoteAdUserSelectorField ID="RemoteAdSelector" OnApply="RemoteAdSelector_OnApply" runat="server" />
</div>
</asp:Panel>
<cp:CollapsiblePanel ID="colDefaultDeviceProfile" runat="server" />
<asp:Panel ID="pnlDefaultDeviceProfile" runat="server" />
<asp:Label ID="lblDefaultDeviceProfile" runat="server" Text="Default Device Profile" />
<tr:BootstrapDropDownList ID="ddlDefaultDeviceProfile" runat="server" DataTextField="Name" DataValueField="Id" />
<cp:CollapsiblePanel ID="secLocation" runat="server" />
<asp:Panel ID="LocationPanel" runat="server">
<asp:Label ID="locLocation" runat="server" Text="Location" />
<uc:LocationSelector ID="locationSelector" runat="server" OnChanged="LocationFilter_SelectedIndexChanged" />
</asp:Panel>
<cp:CollapsiblePanel ID="secAddressInfo" runat="server" />
<asp:Panel ID="AddressInfo" runat="server" />
<asp:HiddenField ID="hfLocationExcludeFromManagerRequirement" runat="server" />
<tr:LocationAddress ID="locationAddress" runat="server" />
<cp:CollapsiblePanel ID="secServiceLevels" runat="server" />
<asp:Panel ID="ServiceLevels" runat="server">
<asp:Label ID="locServiceLevel" runat="server" Text="Service Level" />
<tr:BootstrapDropDownList ID="ddlServiceLevels" runat="server" />
<asp:CustomValidator ID="reqServiceLevels" runat="server" ErrorMessage="Select a service level" />
<asp:Label ID="locVIPUser" runat="server" Text="VIPUser" />
<tr:SimpleCheckBox ID="chkVIP" runat="server" />
</asp:Panel>
<cp:CollapsiblePanel ID="secCompanyInfo" runat="server" />
<asp:Panel ID="CompanyInfo" runat="server" />
<asp:Label ID="locJobTitle" runat="server" Text="Job Title" />
<asp:TextBox ID="txtJobTitle" runat="server" />
<asp:Label ID="locCompany" runat="server" Text="Company" />
<asp:TextBox ID="txtCompany" runat="server" />
<asp:Label ID="locDepartment" runat="server" Text="Department" />
<asp:TextBox ID="txtDepartment" runat="server" />
<asp:Label ID="locOffice" runat="server" Text="Office" />
<asp:TextBox ID="txtOffice" runat="server" />
<asp:Label ID="locManager" runat="server" Text="Manager" />
<tr:UserSelector ID="manager" runat="server" />
<asp:CustomValidator ID="cvRequiredManager" runat="server" ErrorMessage="Select a manager" />
<asp:Label ID="lblBirthDate" runat="server" Text="Birth Date" />
<uc:CalendarJQueryUi ID="birthDate" runat="server" />
<asp:Label ID="lblHireDate" runat="server" Text="Hire Date" />
<uc:CalendarJQueryUi ID="hireDate" runat="server" />
<cp:CollapsiblePanel ID="secContactInfo" runat="server" />
<asp:Panel ID="ContactInfo" runat="server" />
<asp:Label ID="locHomePhone" runat="server" Text="Home Phone" />
<asp:TextBox ID="txtHomePhone" runat="server" />
<asp:Label ID="locPager" runat="server" Text="Pager" />
<asp:TextBox ID="txtPager" runat="server" />
<asp:Label ID="locWebPage" runat="server" Text="Web Page" />
<asp:TextBox ID="txtWebPage" runat="server" />
