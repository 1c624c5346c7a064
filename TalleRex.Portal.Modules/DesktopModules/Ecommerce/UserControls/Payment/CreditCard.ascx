<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Payment.CreditCard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCardNumber" runat="server" Text="Card Number" />
<asp:TextBox ID="txtCardNumber" runat="server" />
<asp:RegularExpressionValidator ID="valCardNumber" runat="server" ControlToValidate="txtCardNumber" ValidationExpression="\d{12,19}" ErrorMessage="Enter a valid card number" />
<asp:RequiredFieldValidator ID="valRequiredCardNumber" runat="server" ControlToValidate="txtCardNumber" ErrorMessage="Enter the card number" />
<asp:Label ID="lblCVV" runat="server" Text="CVV" />
<asp:TextBox ID="txtCVV" runat="server" />
<asp:RegularExpressionValidator ID="valCVV" runat="server" ControlToValidate="txtCVV" ValidationExpression="\d{3,4}" ErrorMessage="Enter a valid CVV" />
<asp:Label ID="lblExpirationDate" runat="server" Text="Expiration Date" />
<tr:BootstrapDropDownList ID="ddlExpirationDate_Month" runat="server"><asp:ListItem Value="" Text="" /><asp:ListItem Value="1" Text="01" /><asp:ListItem Value="2" Text="02" /><asp:ListItem Value="3" Text="03" /><asp:ListItem Value="4" Text="04" /><asp:ListItem Value="5" Text="05" /><asp:ListItem Value="6" Text="06" /><asp:ListItem Value="7" Text="07" /><asp:ListItem Value="8" Text="08" /><asp:ListItem Value="9" Text="09" /><asp:ListItem Value="10" Text="10" /><asp:ListItem Value="11" Text="11" /><asp:ListItem Value="12" Text="12" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequiredExpirationDate_Month" runat="server" ControlToValidate="ddlExpirationDate_Month" ErrorMessage="Select the expiration month" />
<tr:BootstrapDropDownList ID="ddlExpirationDate_Year" runat="server"><asp:ListItem Value="" Text="" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequiredExpirationDate_Year" runat="server" ControlToValidate="ddlExpirationDate_Year" ErrorMessage="Select the expiration year" />
