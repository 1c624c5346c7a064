<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.CloudFolders.CloudFoldersDashboard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="Chart" Src="~/DesktopModules/SkinControls/Chart.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="hdnItemId" runat="server" />
<asp:Localize ID="DropDownListLabel" runat="server" />
<tr:BootstrapDropDownList ID="ddlCustomers" runat="server" AutoPostBack="true" OnDataBinding="ddlCustomers_DataBinding" />
<uc:CynedexDataTable ID="CloudFoldersDashboardTable" runat="server">
  <cdt:Column ID="ColumnName" DisplayName="Folder Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnUrl" DisplayName="Url" />
  <cdt:Column ID="ColumnSize" DisplayName="Size" />
  <cdt:Column ID="ColumnMapping" DisplayName="Drive Mapping" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<uc:Chart ID="chartCostByResources" runat="server" ChartDataUrl="api/CloudFoldersChart/" />
<asp:Localize ID="locQuotaFolders" runat="server" Text="Quota Folders" />
<tr:QuotaViewer ID="foldersQuota" runat="server" />
<asp:Localize ID="locQuotaAvailableSpace" runat="server" Text="Quota Available Space" />
<tr:QuotaViewer ID="spaceAvailableQuota" runat="server" />
