<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.Chosen" %>
<asp:ListBox ID="ddlListBox" runat="server" />
