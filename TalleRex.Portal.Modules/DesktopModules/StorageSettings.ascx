<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SharePointOnlineStorageSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Storage Settings" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secStorageLimits" runat="server" />
<asp:Panel ID="StorageLimits" runat="server" />
<asp:Localize ID="locMaxStorage" runat="server" Text="Max Storage" />
<tr:QuotaEditor ID="maxStorageSettingsValue" runat="server" />
<asp:Localize ID="locWarningStorage" runat="server" Text="Warning Storage" />
<tr:QuotaEditor ID="warningValue" runat="server" />
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<tr:SimpleButton ID="btnSaveApply" runat="server" Text="Save and Apply" OnClick="btnSaveApply_Click" />
