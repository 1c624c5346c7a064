<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.EnterpriseStorageDashboard" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="Chart" Src="~/DesktopModules/SkinControls/Chart.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Enterprise Storage Dashboard" />
<asp:Literal ID="litOrganizationName" runat="server" Text="Organization Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="hdnItemId" runat="server" />
<uc:CynedexDataTable ID="CloudFoldersDashboardTable" runat="server" ApiUrl="/api/CloudFoldersDashboard/GetCloudFoldersDashboardPaged">
  <cdt:Column ID="ColumnFolderName" DisplayName="Folder Name" />
  <cdt:Column ID="ColumnFolderUrl" DisplayName="Folder URL" />
  <cdt:Column ID="ColumnFolderSize" DisplayName="Total Size" />
  <cdt:Column ID="ColumnFolderMapping" DisplayName="Drive Mapping" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<uc:Chart ID="chartCostByResources" runat="server" ChartDataUrl="api/CloudFoldersChart/" />
<asp:Localize ID="locQuotaFolders" runat="server" Text="Quota Folders" />
<tr:QuotaViewer ID="foldersQuota" runat="server" />
<asp:Localize ID="locQuotaAvailableSpace" runat="server" Text="Quota Available Space" />
<tr:QuotaViewer ID="spaceAvailableQuota" runat="server" />
