<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.JQueryLockScreenMessage" %>
<div id="divUpdatePanelScript" runat="server"></div>
