<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SkinControls.CynedexCKEditor" %>
<div id="PanelHeader" runat="server"></div>
<%-- The statements of the template model (Json) for MscpCKEditorStatements.js and CynedexCKEditorConfiguration.js. --%>
<div class="ckeditor-statements" data-editor="<%= txtNotes.ClientID %>" data-statements="<%= HttpUtility.HtmlAttributeEncode(Json) %>"></div>
<asp:TextBox ID="txtNotes" runat="server" TextMode="MultiLine" CssClass="ckeditor" />
