<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.LocationAddIPAddress" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:PageTitleControl ID="locationAddExternalIPAddressPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:ValidationSummary ID="validatorsSummary" runat="server" />
<asp:CustomValidator ID="consistentAddresses" runat="server" OnServerValidate="CheckIPAddresses" ErrorMessage="The start and end addresses and the subnet mask must be of one IP version" />
<asp:Localize ID="lblExternalIP" runat="server" Text="External IP" />
<tr:EditIPAddressControl ID="startIP" runat="server" />
<asp:Localize ID="locTo" runat="server" Text="To" />
<tr:EditIPAddressControl ID="endIP" runat="server" />
<div id="InternalAddressRow" runat="server"></div>
<asp:Localize ID="lblInternalIP" runat="server" Text="Internal IP" />
<tr:EditIPAddressControl ID="internalIP" runat="server" />
<div id="SubnetRow" runat="server"></div>
<asp:Localize ID="locSubnetMask" runat="server" Text="Subnet Mask" />
<tr:EditIPAddressControl ID="subnetMask" runat="server" />
<div id="GatewayRow" runat="server"></div>
<asp:Localize ID="locDefaultGateway" runat="server" Text="Default Gateway" />
<tr:EditIPAddressControl ID="defaultGateway" runat="server" />
<asp:Localize ID="lblComments" runat="server" Text="Comments" />
<asp:TextBox ID="txtComments" runat="server" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
