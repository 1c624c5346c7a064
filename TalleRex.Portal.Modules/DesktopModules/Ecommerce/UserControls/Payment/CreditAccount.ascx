<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Payment.CreditAccount" %>
<asp:Label ID="lblCreditAccountName" runat="server" Text="Credit Account Name" />
<asp:TextBox ID="txtCreditAccountName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredCreditAccountName" runat="server" ControlToValidate="txtCreditAccountName" ErrorMessage="Enter the credit account name" />
<div id="rowBalance" runat="server">
<asp:Label ID="lblBalance" runat="server" Text="Balance" />
<asp:Label ID="lblBalanceValue" runat="server" Text="Balance Value" />
</div>
