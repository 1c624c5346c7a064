<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.DashboardReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="Chosen" Src="~/DesktopModules/SkinControls/Chosen.ascx" %>
<%@ Register TagPrefix="uc" TagName="Chart" Src="~/DesktopModules/SkinControls/Chart.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:BootstrapDropDownList ID="ddlPeriods" runat="server" AutoPostBack="true" OnDataBinding="ddlPeriods_DataBinding" OnSelectedIndexChanged="ddlPeriods_OnSelectedIndexChanged" />
<tr:BootstrapDropDownList ID="ddlCustomers" runat="server" AutoPostBack="true" OnDataBinding="ddlCustomers_DataBinding" OnSelectedIndexChanged="ddlCustomers_OnSelectedIndexChanged" />
<uc:Chosen ID="chResourceGroups" runat="server" />
<tr:SimpleButton ID="btnSetGroups" runat="server" Text="Set Groups" OnClick="btnSetGroups_OnClick" />
<a id="anchorConsumptionReport" runat="server">Consumption Report</a>
<tr:SimpleButton ID="btnDownloadReport" runat="server" Text="Download Report" OnClick="btnDownloadReport_OnClick" />
<asp:Localize ID="locCostByResourcesTitle" runat="server" Text="Cost By Resources" />
<asp:Localize ID="locBurnRateTitle" runat="server" Text="Burn Rate" />
<asp:Localize ID="Localize2" runat="server" />
<uc:Chart ID="chartCostByResources" runat="server" />
<div id="chartPerOrgsTitle" runat="server">
<asp:Localize ID="locPerDaysPerOrgs" runat="server" Text="Per Days Per Orgs" />
</div>
<uc:Chart ID="chartPerDaysPerOrgs" runat="server" ChartDataUrl="api/PerDaysChart/ByOrganizations" />
<div id="chartPerResourcesTitle" runat="server">
<asp:Localize ID="locPerDaysPerResources" runat="server" Text="Per Days Per Resources" />
</div>
<uc:Chart ID="chartPerDaysPerResources" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<uc:Chart ID="chartBurnRate" runat="server" ChartDataUrl="api/AzureBurnRateTotalChart/" />
