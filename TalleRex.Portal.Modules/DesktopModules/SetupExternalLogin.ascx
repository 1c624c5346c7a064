<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SetupExternalLogin" %>
<asp:Panel ID="Panel" runat="server" />
<a id="lnkSingInWithMicrosoft" runat="server" onserverclick="lnkSingInWithMicrosoft_OnClick">Sign in with Microsoft</a>
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
