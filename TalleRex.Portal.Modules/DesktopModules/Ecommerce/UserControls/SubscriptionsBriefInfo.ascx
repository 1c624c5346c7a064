<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.SubscriptionsBriefInfo" %>
<asp:Label ID="lblBalance" runat="server" Text="Balance" />
<asp:Label ID="lblAmountPastDue" runat="server" Text="Amount Past Due" />
<asp:Label ID="lblOpenInvoices" runat="server" Text="Open Invoices" />
<asp:Label ID="lblNextBillingDate" runat="server" Text="Next Billing Date" />
<asp:Label ID="lblNextBillingAmount" runat="server" Text="Next Billing Amount" />
