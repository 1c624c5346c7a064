<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoRetentionPolicies" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="Table" runat="server" OnRowCommand="gvPolicies_RowCommand" ApiUrl="/api/EoRetentionPolicies/GetRetentionPoliciesPaged">
  <cdt:CustomFilters FiltersBlockId="eoRetentionPoliciesFilters" />
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<div id="eoRetentionPoliciesFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<asp:HiddenField ID="EditUrlValue" OnLoad="EditUrlValue_Load" runat="server" />
</div>
<tr:SimpleButton ID="Button1" runat="server" Text="Add Policy" OnClick="btnAddPolicy_Click" />
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
