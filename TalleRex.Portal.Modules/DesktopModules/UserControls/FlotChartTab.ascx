<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.FlotChartTab" %>
<%@ Register TagPrefix="uc" TagName="FlotChart" Src="~/DesktopModules/UserControls/FlotChart.ascx" %>
<ul class="nav nav-tabs">
<asp:Repeater ID="rptTabs" runat="server"><ItemTemplate><li class='<%# (bool)Eval("Active") ? "active" : "" %>'><a href='#<%# Eval("TabId") %>'><%# Eval("TabName") %></a></li></ItemTemplate></asp:Repeater>
</ul>
<asp:Repeater ID="rptContent" OnItemDataBound="rptContent_OnItemDataBound" runat="server"><ItemTemplate><div id='<%# Eval("TabId") %>'><uc:FlotChart ID="chart" runat="server" /></div></ItemTemplate></asp:Repeater>
