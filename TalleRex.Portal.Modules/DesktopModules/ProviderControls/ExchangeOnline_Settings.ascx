<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ProviderControls.ExchangeOnline_Settings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<asp:Localize ID="locPartnerUsername" runat="server" Text="Partner Username" />
<asp:TextBox ID="txtPartnerUsername" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtPartnerUsername" ErrorMessage="Enter the partner username" />
<asp:Localize ID="locPartnerPassword" runat="server" Text="Partner Password" />
<tr:PasswordControl ID="txtPartnerPassword" runat="server" />
<asp:RequiredFieldValidator ID="reqPartnerPassword" runat="server" ControlToValidate="txtPartnerPassword$txtPassword" ErrorMessage="Enter the partner password" />
<asp:CheckBox ID="chkPartnerPasswordUseExisting" Text="Use Existing Partner Password" OnCheckedChanged="chkPartnerPasswordUseExisting_OnCheckedChanged" AutoPostBack="true" runat="server" />
