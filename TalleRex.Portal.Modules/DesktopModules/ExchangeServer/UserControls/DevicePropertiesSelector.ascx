<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.DevicePropertiesSelector" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls.Bootstrap" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="tblDeviceProperties" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<div id="ddl" runat="server"></div>
<tr:SmartAdminMenu ID="BootstrapMenu1" runat="server" />
<input type="hidden" id="uiError" runat="server" />
<input type="hidden" id="hdMenuSelectedValue" runat="server" />
<asp:Button ID="btnRefresh" runat="server" Text="Refresh" />
