<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.AllLocations.AllLocationsIPAddressesAllocate" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:PageTitleControl ID="locationAllocateExternalIPAddressPageTitle" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:ValidationSummary ID="validatorsSummary" runat="server" />
<div id="ErrorMessagesList" runat="server" visible="false">
<div id="EmptyAddressesMessage" runat="server" visible="false">
<asp:Localize ID="locNotEnoughAddresses" runat="server" Text="Not Enough Addresses" />
</div>
</div>
<asp:UpdatePanel ID="AddressesTable" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:IPAddressesDropDownList ID="ipAddressesSelector" runat="server" />
<asp:Localize ID="lblLocation" runat="server" Text="Location" />
<tr:BootstrapDropDownList ID="ddlLocation" runat="server" DataTextField="LocationName" DataValueField="Id" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
