<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Recaptcha" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="panRecaptcha" runat="server" />
<tr:SimpleMessageBox ID="MessageBox" runat="server" />
<div id="divRecaptcha" runat="server"></div>
