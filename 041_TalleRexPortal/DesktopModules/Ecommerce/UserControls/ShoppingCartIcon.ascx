<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.ShoppingCartIcon" %>
<asp:LinkButton ID="btnCart" OnClick="btnCart_OnClick" runat="server" />
<div id="spanCartNumber" runat="server"></div>
