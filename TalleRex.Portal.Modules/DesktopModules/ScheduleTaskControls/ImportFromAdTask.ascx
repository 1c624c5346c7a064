<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.ImportFromAdTask" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<asp:Label ID="lblOrganizationId" runat="server" Text="Organization Id" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
<tr:BootstrapDropDownList ID="ddlOrganizationId" OnSelectedIndexChanged="ddlOrganizationId_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<table><tr id="LocationRow" runat="server"><td>
<asp:TextBox ID="txtLocationId" runat="server" />
<asp:Label ID="lblLocationId" runat="server" Text="Location Id" />
</td><td>
<uc:LocationSelector ID="locationSelector" runat="server" />
</td></tr></table>
