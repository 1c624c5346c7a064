<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.EnterpriseStoragePersonalFolders" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PersonalFolderActions" Src="~/DesktopModules/ExchangeServer/UserControls/PersonalFolderActions.ascx" %>
<%@ Register TagPrefix="uc" TagName="EnterpriseStorageCloudFoldersTotalInfo" Src="~/DesktopModules/ExchangeServer/EnterpriseStorageCloudFoldersTotalInfo.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="hdnGridState" runat="server" />
<asp:HiddenField ID="hdnItemId" runat="server" />
<asp:HiddenField ID="DefalutPageData" runat="server" />
<uc:CynedexDataTable ID="EnterpriseStorageFoldersTable" runat="server" ApiUrl="/api/EnterpriseStoragePersonalFolders/GetPersonalFoldersPaged">
  <cdt:Column ID="ColumnSelect" Checked="true" CheckedPropertyName="chkSelectedFolderIds" />
  <cdt:Column ID="ColumnFolderName" DisplayName="Folder Name" />
  <cdt:Column ID="ColumnQuota" DisplayName="Quota" />
  <cdt:Column ID="ColumnUsedSpace" DisplayName="Used Space" />
  <cdt:Column ID="ColumnUrl" DisplayName="URL" />
  <cdt:Column ID="ColumnDriveMapping" DisplayName="Drive Mapping" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<uc:PersonalFolderActions ID="personalFolderActions" runat="server" OnActionFinished="PersonalFolderActions_OnActionFinished" />
<uc:EnterpriseStorageCloudFoldersTotalInfo ID="enterpriseStorageCloudFoldersTotalInfo" runat="server" />
