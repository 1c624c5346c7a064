<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.StorageVolumeImport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="updateModal" runat="server" />
<tr:SimpleButton ID="btnImport" runat="server" />
<asp:HiddenField ID="hdUpdateError" runat="server" />
<asp:Localize ID="headerImportVolumes" runat="server" />
<asp:Localize ID="locService" runat="server" Text="Service" />
<tr:BootstrapDropDownList ID="ddlStorageService" OnSelectedIndexChanged="ddlStorageService_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:GridView ID="gvVolumes" runat="server" />
<tr:SimpleButton ID="btnModalImport" runat="server" OnClick="btnModalImport_Click" />
<tr:SimpleButton ID="btnModalCancel" runat="server" />
