<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeTransportRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="transportRulesDataTable" runat="server" OnRowCommand="transportRulesDataTable_RowCommand" ApiUrl="/api/ExchangeTransportRules/GetExchangeTransportRules">
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="cbSelectedTransportRuleIds" />
  <cdt:Column ID="ColumnEnabled" DisplayName="Enabled" PropertyName="Enabled" Sorted="true" />
  <cdt:Column ID="ColumnName" DisplayName="Name" PropertyName="Name" Sorted="true" />
  <cdt:Column ID="ColumnPriority" DisplayName="Priority" PropertyName="Priority" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnDelete" DisplayName="" />
</uc:CynedexDataTable>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<tr:QuotaViewer ID="rulesQuota" runat="server" />
