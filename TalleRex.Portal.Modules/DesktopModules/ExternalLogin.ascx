<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExternalLogin" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="secExternalLogin" runat="server" />
<asp:Panel ID="pnlExternalLogin" runat="server">
<asp:UpdatePanel ID="updExternalLogin" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="MessageBox" runat="server" />
<div id="rowMicrosoft" runat="server">
<asp:Label ID="lblMicrosoft" runat="server" Text="Microsoft" />
<asp:Label ID="lblMicrosoftIdentity" runat="server" Text="Microsoft Identity" />
<tr:SimpleButton ID="btnMicrosoft" runat="server" Text="Enable" OnClick="btnMicrosoft_Click" />
</div>
<div id="rowRequireExternalLogin" runat="server"></div>
<asp:Label ID="lblReqExternalLogin" runat="server" Text="Req External Login" />
<tr:SimpleCheckBox ID="chkRequireExternalLogin" runat="server" />
</asp:Panel>
