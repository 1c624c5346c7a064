<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.DevicesMap" %>
<%@ Register TagPrefix="uc" TagName="GeoLocationViewer" Src="~/DesktopModules/ExchangeServer/UserControls/GeoLocationViewer.ascx" %>
<uc:GeoLocationViewer ID="geolocation" runat="server" />
