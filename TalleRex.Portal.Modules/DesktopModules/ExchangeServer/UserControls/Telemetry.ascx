<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.Telemetry" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="GeoLocationViewer" Src="~/DesktopModules/ExchangeServer/UserControls/GeoLocationViewer.ascx" %>
<asp:UpdatePanel ID="updatePanelTelemetry" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:BootstrapDropDownList ID="ddlTelemetryPeriod" OnSelectedIndexChanged="ddlTelemetryPeriod_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:Label ID="lblEmpty" runat="server" Text="Empty" />
<div id="divCpu" runat="server"></div>
<div id="divMemory" runat="server"></div>
<div id="divPagingFile" runat="server"></div>
<div id="divDrives" runat="server"></div>
<div id="divNetwork" runat="server"></div>
<div id="divLocation" runat="server">
<uc:GeoLocationViewer ID="location" runat="server" />
</div>
