<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.CertificatesLog" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CertificatesLogTabs" Src="~/DesktopModules/Documentation/Certificates/CertificatesLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:CertificatesLogTabs ID="tabs" runat="server" SelectedTab="linked_item_log" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="CertificatesLogDataTable" runat="server">
  <cdt:Column ID="ColumnUserName" DisplayName="User" PropertyName="U.UserName" Sorted="true" />
  <cdt:Column ID="ColumnCreatedDate" DisplayName="Date" PropertyName="N.CreatedDate" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnComment" DisplayName="Comment" />
</uc:CynedexDataTable>
<asp:Localize ID="locTitle" runat="server" Text="Certificates Log" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
