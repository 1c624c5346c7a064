<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.LocationEditIPAddress" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:PageTitleControl ID="locationEditExternalIPAddressPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:ValidationSummary ID="validatorsSummary" runat="server" />
<div id="ExternalRow" runat="server"></div>
<asp:Localize ID="lblExternalIP" runat="server" Text="External IP" />
<tr:EditIPAddressControl ID="externalIP" runat="server" />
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
<tr:SimpleButton ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
