<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.EditEmailSignature" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<div id="divTitle" runat="server"></div>
<asp:Image ID="Image" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Edit Email Signature" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="hfEmailSignatureId" runat="server" />
<asp:Label ID="lblSignatureName" runat="server" Text="Signature Name" />
<asp:TextBox ID="txtSignatureName" runat="server" />
<asp:RequiredFieldValidator ID="valRequireSignatureName" runat="server" ControlToValidate="txtSignatureName" ErrorMessage="Enter the signature name" />
<asp:Label ID="lblHtmlBody" runat="server" Text="Html Body" />
<uc:CynedexCKEditor ID="txtHtmlBody" runat="server" />
<asp:Label ID="lblTextBody" runat="server" Text="Text Body" />
<asp:TextBox ID="txtTextBody" runat="server" />
<tr:CollapsiblePanel ID="colAvailableTemplates" runat="server" />
<asp:Panel ID="panelAvailableTempaltes" runat="server" />
<tr:SimpleButton ID="btnSaveChanges" runat="server" Text="Save Changes" OnClick="btnSaveChanges_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
