<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.EmailSignatureManagement" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<div id="divContent" runat="server"></div>
<div id="divTitle" runat="server"></div>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Email Signature Management" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="colSignatureSettings" runat="server" />
<asp:Panel ID="panelSignatureSettings" runat="server" />
<div id="SignatureSettingsTable" runat="server"></div>
<asp:Label ID="lblDefaultSignature" runat="server" Text="Default Signature" />
<tr:BootstrapDropDownList ID="ddlDefaultSignature" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveExitClick="buttonPanel_SaveExitClick" OnSaveClick="buttonPanel_SaveClick" runat="server" />
<tr:CollapsiblePanel ID="colSignatures" runat="server" />
<asp:Panel ID="panelSignatures" runat="server" />
<asp:Repeater ID="rptSignatures" runat="server"><ItemTemplate><div><asp:HyperLink ID="lnkEditSignature" runat="server" NavigateUrl='<%# GetEmailSignatureEditUrl(Eval("ID").ToString()) %>' Text='<%# Eval("Name") %>' /></div></ItemTemplate></asp:Repeater>
<tr:SimpleButton ID="btnAddSignature" runat="server" Text="Add Signature" OnClick="btnAddSignature_Click" />
