<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.GeoLocationViewer" %>
<div id="map" runat="server"></div>
