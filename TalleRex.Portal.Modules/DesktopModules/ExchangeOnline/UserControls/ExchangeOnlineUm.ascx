<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineUm" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:ScriptManagerProxy ID="scriptManagerProxy" runat="server" />
<asp:Panel ID="MainPanel" runat="server" />
<asp:Label ID="ModelLabelText" runat="server" />
<tr:BootstrapDropDownList ID="ddlUmPolicies" runat="server" OnSelectedIndexChanged="ModelList_SelectedIndexChanged" AutoPostBack="true" />
<div id="rowExtensionNumber" runat="server">
<asp:Label ID="lblExtensionNumber" runat="server" Text="Extension Number" />
<asp:TextBox ID="txtExtensionNumber" runat="server" />
<asp:RequiredFieldValidator ID="valExtensionNumber" runat="server" ControlToValidate="txtExtensionNumber" ErrorMessage="Enter the extension number" />
<asp:RegularExpressionValidator ID="valRegExtensionNumber" runat="server" ControlToValidate="txtExtensionNumber" ValidationExpression="\d+" ErrorMessage="Enter a valid extension number" />
</div>
<div id="rowResourceIdentifier" runat="server">
<asp:Label ID="lblResourceIdentifier" runat="server" Text="Resource Identifier" />
<asp:TextBox ID="txtResourceIdentifier" runat="server" />
<asp:RequiredFieldValidator ID="valReqResourceIdentifier" runat="server" ControlToValidate="txtResourceIdentifier" ErrorMessage="Enter the resource identifier" />
<asp:RegularExpressionValidator ID="valRegResourceIdentifier" runat="server" ControlToValidate="txtResourceIdentifier" ValidationExpression="\+\d{1,15}" ErrorMessage="Enter a valid resource identifier" />
</div>
