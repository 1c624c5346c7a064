<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.PaymentProfile" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="StateSelector" Src="~/DesktopModules/ExchangeServer/UserControls/StateSelector.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CreditCard" Src="~/DesktopModules/Ecommerce/UserControls/Payment/CreditCard.ascx" %>
<%@ Register TagPrefix="uc" TagName="BankAccount" Src="~/DesktopModules/Ecommerce/UserControls/Payment/BankAccount.ascx" %>
<%@ Register TagPrefix="uc" TagName="CreditAccount" Src="~/DesktopModules/Ecommerce/UserControls/Payment/CreditAccount.ascx" %>
<asp:Label ID="lblCustomerType" runat="server" Text="Customer Type" />
<tr:BootstrapDropDownList ID="ddlCustomerType" runat="server"><asp:ListItem Value="0" Text="Individual" /><asp:ListItem Value="1" Text="Business" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequiredCustomerType" runat="server" ControlToValidate="ddlCustomerType" ErrorMessage="Select the customer type" />
<asp:Label ID="lblFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:Label ID="lblLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:Label ID="lblCompany" runat="server" Text="Company" />
<asp:TextBox ID="txtCompany" runat="server" />
<asp:Label ID="lblAddress" runat="server" Text="Address" />
<asp:TextBox ID="txtAddress" runat="server" />
<asp:Label ID="lblCity" runat="server" Text="City" />
<asp:TextBox ID="txtCity" runat="server" />
<asp:Label ID="lblState" runat="server" Text="State" />
<uc:StateSelector ID="state" runat="server" />
<asp:Label ID="lblZipCode" runat="server" Text="Zip Code" />
<asp:TextBox ID="txtZipCode" runat="server" />
<asp:RegularExpressionValidator ID="valRegexZipCode" runat="server" ControlToValidate="txtZipCode" ValidationExpression="[A-Za-z0-9][A-Za-z0-9 \-]{1,9}" ErrorMessage="Enter a valid zip code" />
<asp:Label ID="lblCountry" runat="server" Text="Country" />
<tr:CountrySelector ID="country" runat="server" />
<asp:Label ID="lblPhone" runat="server" Text="Phone" />
<asp:TextBox ID="txtPhone" runat="server" />
<asp:Label ID="lblPhoneNumberValidMsg" runat="server" Text="Phone Number Valid Msg" />
<asp:Label ID="lblPhoneNumberNoValidMsg" runat="server" Text="Phone Number No Valid Msg" />
<asp:Label ID="lblFax" runat="server" Text="Fax" />
<asp:TextBox ID="txtFax" runat="server" />
<asp:Label ID="lblFaxValidMsg" runat="server" Text="Fax Valid Msg" />
<asp:Label ID="lblFaxNoValidMsg" runat="server" Text="Fax No Valid Msg" />
<asp:Label ID="lblPaymentType" runat="server" Text="Payment Type" />
<tr:BootstrapDropDownList ID="ddlPaymentType" runat="server" DataTextField="DisplayTitle" DataValueField="ValueField" OnSelectedIndexChanged="ddlPaymentType_SelectedIndexChanged" AutoPostBack="true" />
<asp:RequiredFieldValidator ID="valRequiredPaymentType" runat="server" ControlToValidate="ddlPaymentType" ErrorMessage="Select the payment type" />
<uc:CreditCard ID="creditCard" runat="server" />
<uc:BankAccount ID="bankAccount" runat="server" />
<uc:CreditAccount ID="creditAccount" runat="server" />
