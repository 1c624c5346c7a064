<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.EnterpriseStorageCloudFoldersTotalInfo" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Localize ID="locQuotaFolders" runat="server" Text="Quota Folders" />
<tr:QuotaViewer ID="foldersQuota" runat="server" />
<asp:Localize ID="locQuotaSpace" runat="server" Text="Quota Space" />
<tr:QuotaViewer ID="spaceQuota" runat="server" />
<asp:Localize ID="locQuotaPersonalFolders" runat="server" Text="Quota Personal Folders" />
<tr:QuotaViewer ID="personalFoldersQuota" runat="server" />
<asp:Localize ID="locQuotaPersonalFoldersSpace" runat="server" Text="Quota Personal Folders Space" />
<tr:QuotaViewer ID="personalFoldersSpaceQuota" runat="server" />
<asp:Localize ID="locQuotaAvailableSpace" runat="server" Text="Quota Available Space" />
<tr:QuotaViewer ID="spaceAvailableQuota" runat="server" />
