<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.Domains_Add" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<div id="rowDomain" runat="server">
<asp:Label ID="lblDomain" runat="server" Text="Domain" />
<asp:TextBox ID="txtDomain" runat="server" />
<tr:BootstrapDropDownList ID="ddlTopLevelDomain" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:RequiredFieldValidator ID="valRequiredTopLevelDomain" runat="server" ControlToValidate="ddlTopLevelDomain" ErrorMessage="Select the top-level domain" />
<asp:RequiredFieldValidator ID="valRequiredDomain" runat="server" ControlToValidate="txtDomain" ErrorMessage="Enter the domain" />
</div>
<div id="rowExistingDomain" runat="server">
<asp:Label ID="lblExistingDomain" runat="server" Text="Existing Domain" />
<asp:Label ID="lblExistingDomainValue" runat="server" Text="Existing Domain Value" />
</div>
<div id="rowAuthCode" runat="server">
<asp:Label ID="lblAuthCode" runat="server" Text="Auth Code" />
<asp:TextBox ID="txtAuthCode" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredAuthCode" runat="server" ControlToValidate="txtAuthCode" ErrorMessage="Enter the authorization code" />
</div>
<div id="Div1" runat="server"></div>
<tr:SimpleButton ID="btnCheck" OnClick="btnCheck_OnClick" runat="server" Text="Check" />
<div id="divAavailable" runat="server">
<div id="spanDomainName" runat="server"></div>
<div id="spanPrice" runat="server"></div>
<asp:CheckBox ID="chkPrivate" Text="Private" runat="server" />
<tr:SimpleButton ID="btnAddToCart" runat="server" Text="Add to Cart" OnClick="btnAddToCart_Click" />
</div>
<div id="divSuggestions" runat="server">
<asp:Repeater ID="repeaterSuggestions" OnItemCommand="repeaterSuggestions_OnItemCommand" runat="server"><ItemTemplate><div><%# Eval("Domain") %> <%# Eval("Price", "{0:C}") %> <asp:CheckBox ID="chkSuggestionPrivate" Text="Private" runat="server" /> <asp:LinkButton ID="btnSuggestionAddToCart" runat="server" Text="Add to Cart" CommandName="AddToCart" CommandArgument='<%# Eval("Domain") %>' /></div></ItemTemplate></asp:Repeater>
</div>
<tr:SimpleButton ID="btnGoToCart" runat="server" Text="Go to Cart" OnClick="btnGoToCart_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
