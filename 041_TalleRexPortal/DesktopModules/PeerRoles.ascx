<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.PeerRoles" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:HiddenField ID="YesSelectedID" runat="server" />
<asp:HiddenField ID="NonSelectedID" runat="server" />
<uc:CynedexDataTable ID="TablePeerRoles" runat="server" />
<asp:Localize ID="Localize1" runat="server" />
<tr:SimpleButton ID="btnAddItem" runat="server" OnClick="btnAddItem_Click" />
<asp:Button ID="btnSetInheritance" runat="server" OnClick="btnSetInheritance_Click" />
