<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Bot.BotSettings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:UserTitle ID="UserTitle" runat="server" />
<tr:UserTabs ID="UserTabsId" runat="server" />
<asp:Label ID="lblEnableBot" runat="server" Text="Enable Bot" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveExitClick="btnSaveExit_Click" OnSaveClick="btnSave_Click" runat="server" />
<tr:SimpleCheckBox ID="chkBotAdmin" runat="server" />
