<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.PaymentProfileTab" %>
<asp:Repeater ID="dlTabs" runat="server" />
