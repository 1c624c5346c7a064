<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.SmartAdminLeft" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls.Bootstrap" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HyperLink ID="lnkEditUserDetails" runat="server"><span id="editUserDetails" runat="server"></span></asp:HyperLink>
<asp:Image ID="imgUser" runat="server" />
<tr:SmartAdminMenu ID="topMenu" runat="server" />
