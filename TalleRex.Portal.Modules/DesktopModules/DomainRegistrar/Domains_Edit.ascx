<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.Domains_Edit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="Contact" Src="~/DesktopModules/DomainRegistrar/UserControls/Contact.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<input type="hidden" id="hdnNameServersDialogIsShown" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblNameServers" runat="server" Text="Name Servers" />
<asp:Label ID="lblNameServersVal" runat="server" Text="Name Servers Val" />
<asp:LinkButton ID="btnEditNameServers" runat="server" />
<asp:Label ID="lblAuthCode" runat="server" Text="Auth Code" />
<asp:Label ID="lblAuthCodeVal" runat="server" Text="Auth Code Val" Visible="false" />
<asp:LinkButton ID="btnShowAuthCode" OnClick="btnShowAuthCode_OnClick" runat="server" Text="Show auth code" CausesValidation="false" />
<asp:Localize ID="locEditNameServers" runat="server" Text="Edit Name Servers" />
<tr:EditDomainsList ID="nameServers" runat="server" />
<tr:SimpleButton ID="btnSaveNameServers" runat="server" Text="Save Name Servers" OnClick="btnSaveNameServers_Click" CausesValidation="false" />
<tr:CollapsiblePanel ID="secRegistrantContact" runat="server" />
<asp:Panel ID="pnlRegistrantContact" runat="server" />
<uc:Contact ID="contactRegistrantContact" runat="server" />
<tr:CollapsiblePanel ID="secAdminContact" runat="server" />
<asp:Panel ID="pnlAdminContact" runat="server" />
<uc:Contact ID="contactAdminContact" runat="server" />
<tr:CollapsiblePanel ID="secTechContact" runat="server" />
<asp:Panel ID="pnlTechContact" runat="server" />
<uc:Contact ID="contactTech" runat="server" />
<tr:CollapsiblePanel ID="secBillingContact" runat="server" />
<asp:Panel ID="pnlBillingContact" runat="server" />
<uc:Contact ID="contactBilling" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" runat="server" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" OnCancelClick="btnCancel_Click" />
