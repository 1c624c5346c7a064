<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.ImageUpload" %>
<asp:Repeater ID="repeater" OnItemCommand="repeater_OnItemCommand" runat="server" />
<asp:HiddenField ID="fileId" runat="server" />
<asp:HiddenField ID="thumbnailFileId" runat="server" />
<asp:FileUpload ID="uploadImage" runat="server" />
