<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.CertificatesView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocumentationTabs" Src="~/DesktopModules/Documentation/Notes/DocumentationTabs.ascx" %>
<%@ Register TagPrefix="uc" TagName="CertificatesViewGrid" Src="~/DesktopModules/Documentation/Certificates/CertificatesViewGrid.ascx" %>
<tr:PageTitleControl ID="certificatesPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:DocumentationTabs ID="tabs" runat="server" SelectedTab="view_certificates" />
<uc:CertificatesViewGrid ID="certificatesViewGrid" runat="server" />
