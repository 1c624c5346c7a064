<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Lync.SkypeGroups" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="ScypeGroupsTable" runat="server" OnRowCommand="gv_RowCommand" ApiUrl="/api/SkypeGroups/GetRgsAgentGroups">
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnDescription" DisplayName="Description" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
