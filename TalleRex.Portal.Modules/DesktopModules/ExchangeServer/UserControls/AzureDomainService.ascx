<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.AzureDomainService" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:HiddenField ID="hdSelectedLocation" runat="server" />
<asp:HiddenField ID="hdSelectedVirtualNetwork" runat="server" />
<asp:HiddenField ID="hdSelectedSubnet" runat="server" />
<asp:HiddenField ID="hdNetworkAddressSpace" runat="server" />
<asp:HiddenField ID="hdDomainServicesSubnetAddressRange" runat="server" />
<asp:HiddenField ID="hdWorkloadsSubnetAddressRange" runat="server" />
<div id="divDomainServiceControls" runat="server">
<asp:Label ID="lblResourceGroup" runat="server" Text="Resource Group" />
<asp:DropDownList ID="dlResourceGroup" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblResourceGroupName" runat="server" Text="Resource Group Name" />
<asp:TextBox ID="txtResourceGroupName" runat="server" />
<asp:Label ID="lblManagedDomain" runat="server" Text="Managed Domain" />
<asp:DropDownList ID="dlManagedDomain" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Label ID="lblLocation" runat="server" Text="Location" />
<asp:DropDownList ID="dlAzureLocation" runat="server" DataTextField="Text" DataValueField="Value" />
<div id="fgVirtualNetwork" runat="server">
<asp:Label ID="lblVirtualNetwork" runat="server" Text="Virtual Network" />
<tr:CollapsiblePanel ID="colVirtualNetwork" runat="server" />
</div>
<asp:Panel ID="panelVirtualNetwork" runat="server">
<asp:Label ID="lblVirtualNetworkName" runat="server" Text="Virtual Network Name" />
<asp:TextBox ID="txtVirtualNetworkName" runat="server" />
<asp:Label ID="lblVirtualNetworkAddressSpace" runat="server" Text="Virtual Network Address Space" />
<asp:TextBox ID="txtVirtualNetworkAddressSpace" runat="server" />
<asp:Label ID="lblDomainServiceSubnet" runat="server" Text="Domain Service Subnet" />
<asp:Label ID="lblDomainServiceSubnetName" runat="server" Text="Domain Service Subnet Name" />
<asp:TextBox ID="txtDomainServiceSubnetName" runat="server" />
<asp:Label ID="lblDomainServiceSubnetAddressRange" runat="server" Text="Domain Service Subnet Address Range" />
<asp:TextBox ID="txtDomainServiceSubnetAddressRange" runat="server" />
<asp:RequiredFieldValidator ID="validatorDomainServiceSubnetAddressRange" runat="server" ControlToValidate="txtDomainServiceSubnetAddressRange" ErrorMessage="Enter the domain service subnet address range" />
<asp:Label ID="lblWorkloadSubnetAddressRange" runat="server" Text="Workload Subnet Address Range" />
<asp:TextBox ID="txtWorkloadSubnetAddressRange" runat="server" />
<asp:RequiredFieldValidator ID="validatorWorkloadSubnetAddressRange" runat="server" ControlToValidate="txtWorkloadSubnetAddressRange" ErrorMessage="Enter the workload subnet address range" />
</asp:Panel>
<div id="rowRemoveVirtualNetworkAndResourceGroup" runat="server">
<asp:Label ID="lblRemoveVirtualNetworkAndResourceGroup" runat="server" Text="Remove Virtual Network And Resource Group" />
<tr:SimpleCheckBox ID="chkRemoveVirtualNetworkAndResourceGroup" runat="server" />
</div>
<tr:SimpleButton ID="btCreateDomainService" OnClick="btCreateDomainService_OnClick" runat="server" Text="Create Domain Service" />
<tr:SimpleButton ID="btRemoveDomainService" OnClick="btRemoveDomainService_OnClick" runat="server" Text="Remove Domain Service" />
</div>
<div id="divDomainServicePending" runat="server">
<tr:SimpleButton ID="btCancelDomainServicePending" OnClick="btCancelDomainServicePending_OnClick" runat="server" Text="Cancel Creation" />
</div>
<div id="divDomainServiceRemovePending" runat="server">
<tr:SimpleButton ID="btCancelDomainServiceRemovePending" OnClick="btCancelDomainServiceRemovePending_OnClick" runat="server" Text="Cancel Removal" />
</div>
