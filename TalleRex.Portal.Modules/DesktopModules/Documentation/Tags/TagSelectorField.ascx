<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Tags.TagSelectorField" %>
<asp:UpdatePanel ID="TagItemModelsUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:ListBox ID="ddlTagItemModels" runat="server" OnSelectedIndexChanged="ddlTagItemModels_SelectedIndexChanged" AutoPostBack="true" />
