<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.TwoFactorAuth" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="secTwoFactor" runat="server" />
<asp:Panel ID="panTwoFactor" runat="server">
<asp:UpdatePanel ID="updTwoFactor" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="MessageBox" runat="server" />
<asp:Label ID="lblProvider" runat="server" Text="Provider" />
<tr:BootstrapDropDownList ID="ddlProviders" OnSelectedIndexChanged="ddlProviders_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<tr:SimpleButton ID="btnEnableToken" runat="server" Text="Enable Token" OnClick="btnEnableToken_Click" />
<tr:SimpleButton ID="btnDisableToken" runat="server" Text="Disable Token" OnClick="btnDisableToken_Click" />
<asp:Literal ID="litGoogleAuthImage" runat="server" Text="Google Auth Image" />
<asp:HiddenField ID="hdnUserId" runat="server" />
</asp:Panel>
