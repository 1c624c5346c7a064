<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Policy.SettingsNotesPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<div id="Settings" runat="server"></div>
<asp:Label ID="lblEnableNotes" runat="server" Text="Enable Notes" />
<tr:SimpleCheckBox ID="chkEnableNotes" runat="server" />
