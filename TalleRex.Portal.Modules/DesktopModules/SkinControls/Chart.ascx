<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.Chart" %>
<div id="chartTitle" runat="server"></div>
<asp:Label ID="lblExternalText" runat="server" />
<div id="chartIsEmpty" runat="server"></div>
<div id="warningMessage" runat="server"></div>
<div id="loading" runat="server"></div>
<div id="divLegend" runat="server"><div id="chartLegend" runat="server"></div></div>
<div id="divChart" runat="server"><canvas id="chart" runat="server"></canvas></div>
