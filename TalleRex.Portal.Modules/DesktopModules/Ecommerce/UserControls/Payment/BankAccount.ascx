<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Payment.BankAccount" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblAccountName" runat="server" Text="Account Name" />
<asp:TextBox ID="txtAccountName" runat="server" />
<asp:Label ID="lblAccountType" runat="server" Text="Account Type" />
<tr:BootstrapDropDownList ID="ddlAccountType" runat="server"><asp:ListItem Value="0" Text="Checking" /><asp:ListItem Value="1" Text="Savings" /><asp:ListItem Value="2" Text="Business Checking" /></tr:BootstrapDropDownList>
<asp:RequiredFieldValidator ID="valRequiredAccountType" runat="server" ControlToValidate="ddlAccountType" ErrorMessage="Select the account type" />
<asp:Label ID="lblBankName" runat="server" Text="Bank Name" />
<asp:TextBox ID="txtBankName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredBankName" runat="server" ControlToValidate="txtBankName" ErrorMessage="Enter the bank name" />
<asp:Label ID="lblRouningNumber" runat="server" Text="Rouning Number" />
<asp:TextBox ID="txtRoutingNumber" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredRoutingNumber" runat="server" ControlToValidate="txtRoutingNumber" ErrorMessage="Enter the routing number" />
<asp:Label ID="lblAccountNumber" runat="server" Text="Account Number" />
<asp:TextBox ID="txtAccountNumber" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAccountNumber" runat="server" ControlToValidate="txtAccountNumber" ErrorMessage="Enter the account number" />
