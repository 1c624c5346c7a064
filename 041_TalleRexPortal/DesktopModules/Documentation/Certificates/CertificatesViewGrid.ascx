<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Certificates.CertificatesViewGrid" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="DocActions" Src="~/DesktopModules/Documentation/DocActions.ascx" %>
<asp:HiddenField ID="hdnReturnViewUrl" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="CertificatesDataTable" OnRowCommand="CertificatesDataTable_OnRowCommand" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
<tr:SimpleButton ID="btnAddCertificate" OnClick="btnAddCertificate_OnClick" runat="server" />
<uc:DocActions ID="actions" runat="server" />
<tr:SimpleCheckBox ID="ShowDeleted" runat="server" />
