<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.EoContacts" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="EoContactsTable" runat="server" OnRowCommand="gvContacts_RowCommand" ApiUrl="/api/EoContacts/GetContactsPaged">
  <cdt:CustomFilters FiltersBlockId="eoContactsFilters" />
  <cdt:Column ID="ColumnDisplayName" DisplayName="Display Name" />
  <cdt:Column ID="ColumnPrimaryEmailAddress" DisplayName="E-mail Address" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<div id="eoContactsFilters">
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<asp:HiddenField ID="EditUrlValue" OnLoad="EditUrlValue_Load" runat="server" />
</div>
<tr:SimpleButton ID="btnCreateContact" runat="server" Text="Create Contact" OnClick="btnCreateContact_Click" />
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
