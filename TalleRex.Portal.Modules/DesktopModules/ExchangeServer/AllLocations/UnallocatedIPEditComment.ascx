<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.AllLocations.UnallocatedIPEditComment" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:PageTitleControl ID="locTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Localize ID="lblExternalIP" runat="server" Text="External IP" />
<asp:Label ID="txtExternalIP" runat="server" />
<asp:Localize ID="lblComments" runat="server" Text="Comments" />
<asp:TextBox ID="txtComments" runat="server" />
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnClose" runat="server" Text="Close" OnClick="btnClose_Click" />
