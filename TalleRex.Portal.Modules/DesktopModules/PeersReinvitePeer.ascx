<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeersReinvitePeer" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="btnReInvite" OnClick="btnReInvite_OnClick" runat="server" Text="Reinvite" />
