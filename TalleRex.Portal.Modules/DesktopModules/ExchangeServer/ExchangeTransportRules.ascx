<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeTransportRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="transportRulesDataTable" runat="server" OnRowCommand="transportRulesDataTable_RowCommand" ApiUrl="/api/ExchangeTransportRules/GetExchangeTransportRules">
  <cdt:Actions ID="ActionAddTransportRule"><Content><tr:SimpleButton ID="btnAddTransportRule" runat="server" Text="Add Transport Rule" OnClick="btnAddTransportRule_Click" OnLoad="btnAddTransportRule_Load" /></Content></cdt:Actions>
  <cdt:Actions ID="ActionMoveTransportRule"><Content><tr:SimpleButton ID="btnMoveUpTransportRule" runat="server" Text="Move Up" OnClick="btnMoveUpTransportRule_Click" /> <tr:SimpleButton ID="btnMoveDownTransportRule" runat="server" Text="Move Down" OnClick="btnMoveDownTransportRule_Click" /></Content></cdt:Actions>
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="cbSelectedTransportRuleIds" />
  <cdt:Column ID="ColumnEnabled" DisplayName="Enabled" PropertyName="Enabled" Sorted="true" />
  <cdt:Column ID="ColumnName" DisplayName="Name" PropertyName="Name" Sorted="true" />
  <cdt:Column ID="ColumnPriority" DisplayName="Priority" PropertyName="Priority" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnDelete" DisplayName="" />
</uc:CynedexDataTable>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<tr:QuotaViewer ID="rulesQuota" runat="server" />
