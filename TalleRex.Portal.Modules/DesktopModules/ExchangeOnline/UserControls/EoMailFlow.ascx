<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.EoMailFlow" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountSelector" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountSelector.ascx" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineAccountList" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineAccountList.ascx" %>
<%@ Register TagPrefix="cp" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<cp:CollapsiblePanel ID="secForwarding" runat="server" />
<asp:Panel ID="Forwarding" runat="server" />
<asp:UpdatePanel ID="ForwardingUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleCheckBox ID="chkEnabledForwarding" runat="server" OnCheckedChanged="chkEnabledForwarding_CheckedChanged" AutoPostBack="true" />
<asp:Panel ID="forwardingAddressPanel" runat="server" />
<div id="ForwardSettingsPanel" runat="server"></div>
<asp:Localize ID="locForwardTo" runat="server" Text="Forward To" />
<uc:ExchangeOnlineAccountSelector ID="forwardingAddresses" runat="server" />
<tr:SimpleCheckBox ID="chkDoNotDeleteOnForward" runat="server" />
<cp:CollapsiblePanel ID="secAcceptMessagesFrom" runat="server" />
<asp:Panel ID="AcceptMessagesFrom" runat="server" />
<asp:RadioButtonList ID="rblAcceptMessages" runat="server" OnSelectedIndexChanged="rblAcceptMessages_SelectedIndexChanged" AutoPostBack="true" />
<uc:ExchangeOnlineAccountList ID="acceptAccounts" runat="server" />
<tr:SimpleCheckBox ID="chkSendersAuthenticated" runat="server" />
<cp:CollapsiblePanel ID="secRejectMessagesFrom" runat="server" />
<asp:Panel ID="RejectMessagesFrom" runat="server" />
<asp:RadioButtonList ID="rblRejectMessages" runat="server" OnSelectedIndexChanged="rblRejectMessages_SelectedIndexChanged" AutoPostBack="true" />
<uc:ExchangeOnlineAccountList ID="rejectAccounts" runat="server" />
