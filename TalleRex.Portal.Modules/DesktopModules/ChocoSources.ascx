<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ChocoSources" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="messageBoxPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="TableChocoSources" runat="server" ApiUrl="/api/ChocoSources/GetChocoSources" OnRowCommand="gvChocoSources_RowCommand">
  <cdt:Column ID="ColumnName" DisplayName="Name" />
  <cdt:Column ID="ColumnUrl" DisplayName="Url" />
  <cdt:Column ID="ColumnStatus" DisplayName="Status" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnAddChocoSource" runat="server" Text="Add Source" OnClick="btnAddChocoSource_Click" />
