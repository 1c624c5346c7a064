<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SelfCreateUserThankYou" %>
<asp:Panel ID="UserCreateUserAccountPanel" runat="server"><%= ThankYou %></asp:Panel>
