<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineModelComboBox" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="ModelLabelText" runat="server" />
<tr:BootstrapDropDownList ID="ModelList" runat="server" />
