<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.InviteUser" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleButton ID="btnInvite" OnClick="btnInvite_OnClick" runat="server" Text="Invite" />
<tr:SimpleButton ID="bntReject" runat="server" Text="Reject" OnClick="btnReject_OnClick" />
<asp:TextBox ID="txtRejectionReason" runat="server" />
<asp:CustomValidator ID="valRejectReason" runat="server" ErrorMessage="Enter the reason for the rejection" />
