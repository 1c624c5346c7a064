<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DistributionListActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JournalingSelect" Src="~/DesktopModules/ExchangeServer/UserControls/JournalingSelect.ascx" %>
<%@ Register TagPrefix="uc" TagName="LocationSelector" Src="~/DesktopModules/ExchangeServer/UserControls/LocationSelector.ascx" %>
<tr:BootstrapDropDownList ID="ddlUserActions" runat="server" />
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<asp:UpdatePanel ID="tblActions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="JournalingPanel" runat="server">
<asp:Localize ID="headerJournaling" runat="server" />
<asp:UpdatePanel ID="GeneralUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<uc:JournalingSelect ID="wspJournalingSelect" runat="server" />
<tr:SimpleButton ID="btnJournalingOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnJournalingCancel" runat="server" Text="Cancel" />
</asp:Panel>
<asp:Panel ID="LocationPanel" runat="server">
<asp:Localize ID="headerLocationLabel" runat="server" />
<asp:Literal ID="litLocation" runat="server" Text="Location" />
<uc:LocationSelector ID="locationSelector" runat="server" />
<tr:SimpleButton ID="btnLocationOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnLocationCancel" runat="server" Text="Cancel" />
</asp:Panel>
