<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Payment.CreditCard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCardNumber" runat="server" Text="Card Number" />
<asp:TextBox ID="txtCardNumber" runat="server" />
<asp:RegularExpressionValidator ID="valCardNumber" runat="server" ControlToValidate="txtCardNumber" ValidationExpression=".*" />
<asp:RequiredFieldValidator ID="valRequiredCardNumber" runat="server" ControlToValidate="txtCardNumber" />
<asp:Label ID="lblCVV" runat="server" Text="CVV" />
<asp:TextBox ID="txtCVV" runat="server" />
<asp:RegularExpressionValidator ID="valCVV" runat="server" ControlToValidate="txtCVV" ValidationExpression=".*" />
<asp:Label ID="lblExpirationDate" runat="server" Text="Expiration Date" />
<tr:BootstrapDropDownList ID="ddlExpirationDate_Month" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredExpirationDate_Month" runat="server" ControlToValidate="txtCardNumber" />
<tr:BootstrapDropDownList ID="ddlExpirationDate_Year" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredExpirationDate_Year" runat="server" ControlToValidate="txtCardNumber" />
