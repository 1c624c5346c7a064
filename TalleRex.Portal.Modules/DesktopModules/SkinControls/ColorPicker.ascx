<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.ColorPicker" %>
<input type="text" id="colorSelector" runat="server" />
