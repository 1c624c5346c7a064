<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.FlotChartTab" %>
<%@ Register TagPrefix="uc" TagName="FlotChart" Src="~/DesktopModules/UserControls/FlotChart.ascx" %>
<asp:Repeater ID="rptTabs" runat="server" />
<asp:Repeater ID="rptContent" OnItemDataBound="rptContent_OnItemDataBound" runat="server"><ItemTemplate><uc:FlotChart ID="chart" runat="server" /></ItemTemplate></asp:Repeater>
