<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeersEditPeerLocations" %>
<%@ Register TagPrefix="uc" TagName="PeerEditTabs" Src="~/DesktopModules/UserControls/PeerEditTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:BulletedList ID="blLog" runat="server" />
<asp:Panel ID="pnlEdit" runat="server" />
<uc:PeerEditTabs ID="tabs" runat="server" SelectedTab="edit_peer_locations" />
<tr:SimpleCheckBox ID="chkAllLocations" runat="server" />
<asp:Label ID="lblAddLocation" runat="server" Text="Add Location" />
<table id="pnlAdd" runat="server"></table>
<asp:Localize ID="lblLocation" runat="server" Text="Location" />
<asp:HiddenField ID="hdnLocations" runat="server" />
<asp:Localize ID="locTotal" runat="server" Text="Total" />
<asp:Label ID="lblTotal" runat="server" Text="Total" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" OnCancelClick="btnCancel_Click" runat="server" />
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<asp:Button ID="btnSaveExit" runat="server" Text="Save and Exit" OnClick="btnSaveExit_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" CausesValidation="false" OnClick="btnCancel_Click" />
