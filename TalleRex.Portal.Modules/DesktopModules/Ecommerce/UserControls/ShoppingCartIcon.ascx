<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon" %>
<asp:LinkButton ID="btnCart" OnClick="btnCart_OnClick" runat="server" Text="Cart" />
<div id="spanCartNumber" runat="server"></div>
