<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.SubscriptionTab" %>
<asp:Repeater ID="dlTabs" runat="server" />
