<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Tags.TagSelector" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="TagSelectorField" Src="~/DesktopModules/Documentation/Tags/TagSelectorField.ascx" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:UpdatePanel ID="tagSelectorUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:TagSelectorField ID="tagSelectorField" runat="server" />
