<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoJournalingRules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:UpdatePanel ID="MainUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnAddRule" runat="server" Text="Add Rule" OnClick="btnAddRule_Click" />
<uc:CynedexDataTable ID="gvRules" runat="server" OnRowCommand="gvRules_RowCommand" ApiUrl="/api/EoJournalingRules/GetJournalingRulesPaged">
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnJournalEmailAddress" DisplayName="Journal E-mail Address" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
