<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.CertificatesHistory" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CertificatesLogTabs" Src="~/DesktopModules/Documentation/Certificates/CertificatesLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:CertificatesLogTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="CertificatesHistoryDataTable" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<asp:Label ID="lblCertificate" runat="server" Text="Certificate" />
<asp:TextBox ID="txtCertificate" runat="server" />
