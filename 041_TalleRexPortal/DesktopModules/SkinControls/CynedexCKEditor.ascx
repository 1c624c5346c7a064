<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.CynedexCKEditor" %>
<div id="PanelHeader" runat="server"></div>
<asp:TextBox ID="txtNotes" runat="server" TextMode="MultiLine" CssClass="ckeditor" />
