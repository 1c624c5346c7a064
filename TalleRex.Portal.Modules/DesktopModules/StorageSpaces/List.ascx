<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.StorageVolumeList" %>
<%@ Register TagPrefix="cdt" Namespace="TalleRex.Portal.SkinControls.CynedexDataTableElements" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="StorageVolumeImport" Src="~/DesktopModules/ExchangeServer/UserControls/StorageVolumeImport.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:UpdatePanel ID="messageBoxPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="TableStorageVolumeList" OnRowCommand="gvStorageSpaces_RowCommand" runat="server" ApiUrl="/api/StorageVolumeList/GetStorageVolumePaged">
  <cdt:Column ID="ColumnName" DisplayName="Name" PropertyName="Name" Sorted="true" IsDefaultSortColumn="true" />
  <cdt:Column ID="ColumnTotalSize" DisplayName="Total Size" />
  <cdt:Column ID="ColumnUsedSize" DisplayName="Used Size" />
  <cdt:Column ID="ColumnActuallyUsedSize" DisplayName="Actually Used Size" />
</uc:CynedexDataTable>
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnAddStoragSpace" runat="server" Text="Add Storage Space" OnClick="btnAddStoragSpace_Click" />
<uc:StorageVolumeImport ID="VolumeImport" OnImportFinished="VolumeImport_OnImportFinished" runat="server" />
