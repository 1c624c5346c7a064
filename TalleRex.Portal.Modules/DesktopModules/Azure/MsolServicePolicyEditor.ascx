<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.MsolServicePolicyEditor" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:UpdatePanel ID="MsolServicePropertiesPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="locDefaultDomain" runat="server" Text="Default Domain" />
<asp:TextBox ID="txtDefaultDomain" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="txtDefaultDomain" ErrorMessage="Enter the default domain" />
<asp:Localize ID="locPartnerUsername" runat="server" Text="Partner Username" />
<asp:TextBox ID="txtPartnerUsername" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txtPartnerUsername" ErrorMessage="Enter the partner username" />
<asp:Localize ID="locPasswordExpirationTime" runat="server" Text="Password Expiration Time" />
<asp:Label ID="lblPasswordExpirationTime" runat="server" Text="Password Expiration Time" />
<asp:Label ID="locAzureCurrency" runat="server" Text="Azure Currency" />
<asp:TextBox ID="txtAzureCurrency" runat="server" />
<asp:Label ID="locAzureRegion" runat="server" Text="Azure Region" />
<asp:TextBox ID="txtAzureRegion" runat="server" />
<tr:BootstrapDropDownList ID="ddlMsolServices" OnSelectedIndexChanged="ddlMsolServices_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<tr:SimpleButton ID="btnTestMsolService" OnClick="btnTestMsolService_OnClick" runat="server" Text="Test Connection" />
<div id="divError" runat="server">
<asp:Literal ID="litErrorMessage" runat="server" Text="Error Message" />
</div>
<div id="divSuccess" runat="server">
<asp:Literal ID="litSuccesssMessage" runat="server" Text="Successs Message" />
</div>
<asp:Panel ID="pnlDeleteMsolServiceSettings" runat="server" />
<tr:SimpleButton ID="btnDeleteMsolServicesSettings" OnClick="btnDeleteMsolServicesSettings_OnClick" runat="server" Text="Delete Settings" />
