<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.PersonalFolderActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:BootstrapDropDownList ID="ddlFolderActions" runat="server" />
<tr:DriveLetterSelector ID="driveLetter" runat="server" />
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
