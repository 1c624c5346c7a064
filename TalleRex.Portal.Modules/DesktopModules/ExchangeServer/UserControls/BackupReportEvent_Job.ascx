<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.BackupReportEvent_Job" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<asp:TextBox ID="txtJobName" runat="server" />
<asp:TextBox ID="txtCreationTime" runat="server" />
<asp:TextBox ID="txtEndTime" runat="server" />
<asp:TextBox ID="txtResult" runat="server" />
<asp:TextBox ID="txtProgress" runat="server" />
<asp:TextBox ID="txtReason" runat="server" />
<asp:LinkButton ID="lnkDownloadLog" runat="server" Text="Download Log" OnClick="lnkDownloadLog_OnClick" />
<asp:TextBox ID="txtFilePath" runat="server" />
<asp:TextBox ID="txtDataSize" runat="server" />
<asp:TextBox ID="txtBackupSize" runat="server" />
<asp:TextBox ID="txtDedupRatio" runat="server" />
<asp:TextBox ID="txtCompressRatio" runat="server" />
<asp:TextBox ID="txtBackupCreationTime" runat="server" />
<uc:CynedexDataTable ID="tableRestorePoints" runat="server" ApiUrl="DataTableHandler.ashx?callMethod=BackupReport.Events.Job.GetRestorePointsDataSource">
  <cdt:Column ID="ColumnObjectName" DisplayName="Object" PropertyName="ObjectName" Sorted="true" />
  <cdt:Column ID="ColumnDate" DisplayName="Date" PropertyName="Date" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnType" DisplayName="Type" PropertyName="Type" Sorted="true" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" PropertyName="Status" Sorted="true" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
