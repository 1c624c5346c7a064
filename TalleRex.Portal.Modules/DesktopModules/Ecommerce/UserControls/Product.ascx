<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.UserControls.Product" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<%@ Register TagPrefix="uc" TagName="ImageUpload" Src="~/DesktopModules/UserControls/ImageUpload.ascx" %>
<%@ Register TagPrefix="uc" TagName="AddonPrices" Src="~/DesktopModules/Ecommerce/UserControls/AddonPrices.ascx" %>
<asp:UpdatePanel ID="updPanelProduct" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleCheckBox ID="chkEnabled" runat="server" OnCheckedChanged="chkEnabled_CheckedChanged" AutoPostBack="true" />
<asp:Panel ID="pnlProduct" runat="server">
<asp:Label ID="lblName" runat="server" Text="Name" />
<asp:TextBox ID="txtName" runat="server" />
<asp:RequiredFieldValidator ID="valRequiredName" runat="server" ControlToValidate="txtName" ErrorMessage="Enter the name" />
<asp:Label ID="lblDescription" runat="server" Text="Description" />
<uc:CynedexCKEditor ID="ckeDetails" runat="server" />
<asp:Label ID="lblProductInfo" runat="server" Text="Product Info" />
<uc:CynedexCKEditor ID="ckeFeatures" runat="server" />
<asp:Label ID="lblPopular" runat="server" Text="Popular" />
<tr:SimpleCheckBox ID="chbPopular" runat="server" />
<asp:Label ID="lblImageUrl" runat="server" Text="Image Url" />
<uc:ImageUpload ID="imageUpload" runat="server" />
<tr:SimpleButton ID="imageUpload1" runat="server" Visible="false" />
<asp:Label ID="lblCost" runat="server" Text="Cost" />
<asp:TextBox ID="txtCost" runat="server" />
<asp:RegularExpressionValidator ID="valRegexCost" runat="server" ControlToValidate="txtCost" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid cost" />
<asp:Label ID="lblSetupFee" runat="server" Text="Setup Fee" />
<asp:TextBox ID="txtSetupFee" runat="server" />
<asp:RegularExpressionValidator ID="valRegexSetupFee" runat="server" ControlToValidate="txtSetupFee" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid setup fee" />
<table><tr id="rowDomainTransferFee" runat="server"><td>
<asp:Label ID="lblDomainTransferFee" runat="server" Text="Domain Transfer Fee" />
</td><td>
<asp:TextBox ID="txtDomainTransferFee" runat="server" />
<asp:RegularExpressionValidator ID="valRegexDomainTransferFee" runat="server" ControlToValidate="txtDomainTransferFee" ValidationExpression="\d+(\.\d{1,2})?" ErrorMessage="Enter a valid domain transfer fee" />
</td></tr></table>
<asp:Label ID="lblCategory" runat="server" Text="Category" />
<tr:BootstrapDropDownList ID="ddlCategory" runat="server" DataTextField="Name" DataValueField="Id" />
<asp:Label ID="lblTaxJarCategory" runat="server" Text="Tax Jar Category" />
<tr:BootstrapDropDownList ID="ddlTaxJarCategory" runat="server" DataTextField="Name" DataValueField="ProductTaxCode" />
<asp:Label ID="lblTaxJarCategorySetup" runat="server" Text="Tax Jar Category Setup" />
<tr:BootstrapDropDownList ID="ddlTaxJarCategorySetup" runat="server" DataTextField="Name" DataValueField="ProductTaxCode" />
<table><tr id="rowAddonPlans" runat="server"><td>
<asp:Label ID="lblPlans" runat="server" Text="Plans" />
</td><td>
<uc:AddonPrices ID="addonPrices" runat="server" />
</td></tr></table>
<asp:Label ID="lblPrices" runat="server" Text="Prices" />
<asp:HiddenField ID="hdnProductPrices" runat="server" />
<asp:HiddenField ID="hdnProductPricesReadonly" runat="server" />
<asp:HiddenField ID="hdnIsAddon" runat="server" />
<asp:HiddenField ID="hdnSelectedPlans" runat="server" />
<asp:HiddenField ID="hdnIsDomain" runat="server" />
</asp:Panel>
