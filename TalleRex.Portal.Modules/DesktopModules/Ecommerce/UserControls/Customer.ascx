<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Customer" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:CheckBox ID="chkEnabled" Text="Enabled" runat="server" OnCheckedChanged="chkEnabled_CheckedChanged" AutoPostBack="true" />
<asp:Panel ID="pnlCustomer" runat="server">
<asp:CheckBox ID="chkAttachExisting" Text="Attach Existing" runat="server" OnCheckedChanged="chkAttachExisting_CheckedChanged" AutoPostBack="true" />
<div id="divAttachExisting" runat="server">
<asp:Label ID="lblExistingId" runat="server" Text="Existing Id" />
<tr:BootstrapDropDownList ID="ddlExistingId" runat="server" DataTextField="Email" DataValueField="CustomerProfileId" />
<asp:RequiredFieldValidator ID="valRequierdExistingId" runat="server" ControlToValidate="ddlExistingId" ErrorMessage="Select an existing customer" />
</div>
<table id="tblDetails" runat="server"><tr><td>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredEmail" runat="server" ControlToValidate="txtEmail" ErrorMessage="Enter the e-mail address" />
<asp:RegularExpressionValidator ID="valRegexEmail" runat="server" ControlToValidate="txtEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid e-mail address" />
<asp:Label ID="lblDescription" runat="server" Text="Description" />
<asp:TextBox ID="txtDescription" runat="server" />
</td></tr></table>
</asp:Panel>
