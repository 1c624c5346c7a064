<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.ImageUpload" %>
<asp:Repeater ID="repeater" OnItemCommand="repeater_OnItemCommand" runat="server"><ItemTemplate><img src='<%# ResolveUrl((string)Eval("Url")) %>' alt='<%# Eval("Name") %>' style='<%# UseStyle ? "width:" + Eval("Width") + ";height:" + Eval("Height") : "" %>' /><asp:LinkButton ID="lnkRemove" runat="server" CommandName="Remove" CommandArgument='<%# Eval("Id") %>' Visible='<%# !ReadOnly && (int)Eval("Id") >= 0 %>' Text="Remove" CausesValidation="false" /></ItemTemplate></asp:Repeater>
<asp:HiddenField ID="fileId" runat="server" />
<asp:HiddenField ID="thumbnailFileId" runat="server" />
<asp:FileUpload ID="uploadImage" runat="server" />
