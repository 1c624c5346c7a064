<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.WinAgentSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="tableSettings" OnRowCommand="tableSettings_OnRowCommand" runat="server">
  <cdt:Column ID="ColumnName" DisplayName="Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnType" DisplayName="Type" PropertyName="Type" Sorted="true" />
  <cdt:Column ID="ColumnCommands" DisplayName="" />
</uc:CynedexDataTable>
<tr:SimpleButton ID="btnAddItem" runat="server" Text="Add" OnClick="btnAddItem_Click" />
