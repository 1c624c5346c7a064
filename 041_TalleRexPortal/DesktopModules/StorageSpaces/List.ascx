<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.StorageSpaces.StorageVolumeList" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="StorageVolumeImport" Src="~/DesktopModules/ExchangeServer/UserControls/StorageVolumeImport.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:UpdatePanel ID="messageBoxPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="TableStorageVolumeList" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnAddStoragSpace" runat="server" OnClick="btnAddStoragSpace_Click" />
<uc:StorageVolumeImport ID="VolumeImport" OnImportFinished="VolumeImport_OnImportFinished" runat="server" />
