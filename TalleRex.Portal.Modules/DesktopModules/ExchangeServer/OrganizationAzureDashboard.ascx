<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationAzureDashboard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="Chosen" Src="~/DesktopModules/SkinControls/Chosen.ascx" %>
<%@ Register TagPrefix="uc" TagName="Chart" Src="~/DesktopModules/SkinControls/Chart.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Organization Azure Dashboard" />
<asp:Literal ID="litOrganizationName" runat="server" Text="Organization Name" />
<tr:BootstrapDropDownList ID="ddlPeriods" OnSelectedIndexChanged="ddlPeriods_OnSelectedIndexChanged" AutoPostBack="true" OnDataBinding="ddlPeriods_DataBinding" runat="server" />
<uc:Chosen ID="chResourceGroups" runat="server" />
<tr:SimpleButton ID="btnSetGroups" OnClick="btnSetGroups_OnClick" runat="server" Text="Set Groups" />
<a id="anchorAzurePortal" runat="server">Azure Portal</a>
<a id="anchorConsumptionReport" runat="server">Consumption Report</a>
<tr:SimpleButton ID="btnDownloadReport" OnClick="btnDownloadReport_OnClick" runat="server" Text="Download Report" />
<asp:Localize ID="locCostByResourcesTitle" runat="server" Text="Cost By Resources" />
<uc:Chart ID="chartCostByResources" runat="server" ChartDataUrl="api/AzureCostByResourcesChart/" />
<div id="chartPerResourcesTitle" runat="server"></div>
<asp:Localize ID="locPerDaysPerResources" runat="server" Text="Per Days Per Resources" />
<uc:Chart ID="chartPerDaysPerResources" runat="server" ChartDataUrl="api/PerDaysChart/ByResources" />
<asp:Localize ID="locBurnRateTitle" runat="server" Text="Burn Rate" />
<uc:Chart ID="chartBurnRate" runat="server" ChartDataUrl="api/AzureBurnRateChart/" />
