<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon" %>
<asp:LinkButton ID="btnCart" runat="server" />
<div id="spanCartNumber" runat="server"></div>
