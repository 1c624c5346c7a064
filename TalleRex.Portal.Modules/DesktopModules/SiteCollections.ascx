<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SharePointOnlineSiteCollections" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnCreateSiteCollection" runat="server" Text="Create Site Collection" OnClick="btnCreateSiteCollection_Click" />
<uc:CynedexDataTable ID="gvSiteCollections" runat="server" OnRowCommand="gvSiteCollections_RowCommand" ApiUrl="/api/SharePointOnlineSiteCollections/GetSharePointEnterpriseSiteCollectionPaged">
  <cdt:Column ID="ColumnUrl" DisplayName="URL" />
  <cdt:Column ID="ColumnOwner" DisplayName="Owner" />
  <cdt:Column ID="ColumnDelete" />
</uc:CynedexDataTable>
<asp:Localize ID="locQuota" runat="server" Text="Quota" />
<tr:QuotaViewer ID="siteCollectionsQuota" runat="server" />
