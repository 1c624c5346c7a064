<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Lync.SkypeWorkflows" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="SkypeWorkflowsTable" runat="server" OnRowCommand="gv_RowCommand" ApiUrl="/api/SkypeWorkflows/GetRgsWorkflows">
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnPrimaryUri" DisplayName="Primary URI" />
  <cdt:Column ID="ColumnDisplayNumber" DisplayName="Display Number" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
