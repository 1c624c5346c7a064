<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.UserControls.Domain" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="StateSelector" Src="~/DesktopModules/ExchangeServer/UserControls/StateSelector.ascx" %>
<tr:CollapsiblePanel ID="secShopper" runat="server" />
<asp:Panel ID="pnlShopper" runat="server">
<tr:PasswordControlTable ID="password" runat="server" />
</asp:Panel>
<tr:CollapsiblePanel ID="secContact" runat="server" />
<asp:Panel ID="pnlContact" runat="server" />
<asp:Label ID="lblFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:RequiredFieldValidator ID="valReqFirstName" runat="server" ControlToValidate="txtFirstName" ErrorMessage="Enter the first name" />
<asp:Label ID="lblLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:RequiredFieldValidator ID="valReqLastName" runat="server" ControlToValidate="txtLastName" ErrorMessage="Enter the last name" />
<asp:Label ID="lblMiddleName" runat="server" Text="Middle Name" />
<asp:TextBox ID="txtMiddleName" runat="server" />
<asp:Label ID="lblOrganization" runat="server" Text="Organization" />
<asp:TextBox ID="txtOrganization" runat="server" />
<asp:Label ID="lblJobTitle" runat="server" Text="Job Title" />
<asp:TextBox ID="txtJobTitle" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<tr:EmailControl ID="txtEmail" runat="server" />
<asp:Label ID="lblCountry" runat="server" Text="Country" />
<tr:CountrySelector ID="country" runat="server" />
<asp:Label ID="lblState" runat="server" Text="State" />
<uc:StateSelector ID="stateSelector" runat="server" />
<asp:Label ID="lblZip" runat="server" Text="Zip" />
<asp:TextBox ID="txtPostalCode" runat="server" />
<asp:RequiredFieldValidator ID="valReqPostalCode" runat="server" ControlToValidate="txtPostalCode" ErrorMessage="Enter the postal code" />
<asp:RegularExpressionValidator ID="valRegexPostalCode" runat="server" ControlToValidate="txtPostalCode" ValidationExpression="[A-Za-z0-9][A-Za-z0-9 \-]{1,9}" ErrorMessage="Enter a valid postal code" />
<asp:Label ID="lblCity" runat="server" Text="City" />
<asp:TextBox ID="txtCity" runat="server" />
<asp:RequiredFieldValidator ID="valReqCity" runat="server" ControlToValidate="txtCity" ErrorMessage="Enter the city" />
<asp:Label ID="lblAddress1" runat="server" Text="Address1" />
<asp:TextBox ID="txtAddress1" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAddress1" runat="server" ControlToValidate="txtAddress1" ErrorMessage="Enter the address" />
<asp:Label ID="lblAddress2" runat="server" Text="Address2" />
<asp:TextBox ID="txtAddress2" runat="server" />
<asp:Label ID="lblPhone" runat="server" Text="Phone" />
<asp:TextBox ID="txtPhoneCountryCode" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredPhoneCountryCode" runat="server" ControlToValidate="txtPhoneCountryCode" ErrorMessage="Enter the phone country code" />
<asp:RegularExpressionValidator ID="valRegexPhoneCountryCode" runat="server" ControlToValidate="txtPhoneCountryCode" ValidationExpression="\d{1,3}" ErrorMessage="Enter a valid phone country code" />
<asp:TextBox ID="txtPhone" runat="server" />
<asp:RequiredFieldValidator ID="valReqPhone" runat="server" ControlToValidate="txtPhone" ErrorMessage="Enter the phone number" />
<asp:RegularExpressionValidator ID="valRegexPhone" runat="server" ControlToValidate="txtPhone" ValidationExpression="\d+" ErrorMessage="Enter a valid phone number" />
<asp:Label ID="lblFax" runat="server" Text="Fax" />
<asp:TextBox ID="txtFaxCountryCode" runat="server" />
<asp:RegularExpressionValidator ID="valRegexFaxCountryCode" runat="server" ControlToValidate="txtFaxCountryCode" ValidationExpression="\d{1,3}" ErrorMessage="Enter a valid fax country code" />
<asp:TextBox ID="txtFax" runat="server" />
<asp:RequiredFieldValidator ID="valFaxRequired" runat="server" ControlToValidate="txtFax" ErrorMessage="Enter the fax number" />
<asp:RegularExpressionValidator ID="valRegexFax" runat="server" ControlToValidate="txtFax" ValidationExpression="\d+" ErrorMessage="Enter a valid fax number" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server">
<asp:Label ID="lblDomain" runat="server" Text="Domain" />
<asp:TextBox ID="txtDomain" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredDomain" runat="server" ControlToValidate="txtDomain" ErrorMessage="Enter the domain" />
<asp:Label ID="lblAutoRenew" runat="server" Text="Auto Renew" />
<asp:CheckBox ID="chkAutoRenew" Text="Auto Renew" runat="server" />
<asp:Label ID="lblPrivate" runat="server" Text="Private" />
<asp:CheckBox ID="chkPrivate" Text="Private" runat="server" />
<asp:Label ID="lblPeriod" runat="server" Text="Period" />
<asp:DropDownList ID="ddlPeriod" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredPeriod" runat="server" ControlToValidate="ddlPeriod" ErrorMessage="Select the period" />
<table><tr id="rowEnableLocalDns" runat="server"><td>
<asp:Label ID="lblEnableDns" runat="server" Text="Enable Dns" />
</td><td>
<asp:CheckBox ID="chkEnableDns" Text="Enable DNS" runat="server" />
</td></tr></table>
</asp:Panel>
<tr:CollapsiblePanel ID="secRoGeneral" runat="server" />
<asp:Panel ID="pnlRoGeneral" runat="server">
<asp:Label ID="lblRoDomainId" runat="server" Text="Ro Domain Id" />
<asp:Label ID="lblRoDomainIdValue" runat="server" Text="Ro Domain Id Value" />
<asp:Label ID="lblRoDomainName" runat="server" Text="Ro Domain Name" />
<asp:Label ID="lblRoDomainNameValue" runat="server" Text="Ro Domain Name Value" />
<asp:Label ID="lblRoStatus" runat="server" Text="Ro Status" />
<asp:Label ID="lblRoStatusValue" runat="server" Text="Ro Status Value" />
<asp:Label ID="lblRoActive" runat="server" Text="Ro Active" />
<asp:CheckBox ID="chkRoActive" Text="Active" runat="server" />
<asp:Label ID="lblRoPrivate" runat="server" Text="Ro Private" />
<asp:CheckBox ID="chkRoPrivate" Text="Private" runat="server" />
<asp:Label ID="lblRoLocked" runat="server" Text="Ro Locked" />
<asp:CheckBox ID="chkRoLocked" Text="Locked" runat="server" />
<asp:Label ID="lblRoRenewable" runat="server" Text="Ro Renewable" />
<asp:CheckBox ID="chkRoRenewable" Text="Renewable" runat="server" />
<asp:Label ID="lblRoAutoRenew" runat="server" Text="Ro Auto Renew" />
<asp:CheckBox ID="chkRoAutoRenew" Text="Auto Renew" runat="server" />
<asp:Label ID="lblRoRenewDeadline" runat="server" Text="Ro Renew Deadline" />
<asp:Label ID="lblRoRenewDeadlineValue" runat="server" Text="Ro Renew Deadline Value" />
<asp:Label ID="lblRoExpirationDate" runat="server" Text="Ro Expiration Date" />
<asp:Label ID="lblRoExpirationDateValue" runat="server" Text="Ro Expiration Date Value" />
<asp:Label ID="lblRoExpirationProtected" runat="server" Text="Ro Expiration Protected" />
<asp:CheckBox ID="chkRoExpirationProtected" Text="Expiration Protected" runat="server" />
<asp:Label ID="lblRoHoldRegistrar" runat="server" Text="Ro Hold Registrar" />
<asp:CheckBox ID="chkRoHoldRegistrar" Text="Hold Registrar" runat="server" />
<asp:Label ID="lblRoTransferProtected" runat="server" Text="Ro Transfer Protected" />
<asp:CheckBox ID="chkRoTransferProtected" Text="Transfer Protected" runat="server" />
<asp:Label ID="lblRoCreatedAt" runat="server" Text="Ro Created At" />
<asp:Label ID="lblRoCreatedAtValue" runat="server" Text="Ro Created At Value" />
<asp:Label ID="lblRoAuthCode" runat="server" Text="Ro Auth Code" />
<asp:Label ID="lblRoAuthCodeValue" runat="server" Text="Ro Auth Code Value" />
<asp:Label ID="lblRoNameServers" runat="server" Text="Ro Name Servers" />
<asp:Label ID="lblRoNameServersValue" runat="server" Text="Ro Name Servers Value" />
</asp:Panel>
