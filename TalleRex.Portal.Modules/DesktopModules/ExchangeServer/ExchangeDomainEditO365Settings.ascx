<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.ExchangeDomainEditO365Settings" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Domain Office 365 Settings" />
<asp:Literal ID="litDomainName" runat="server" Text="Domain Name" />
<asp:UpdatePanel ID="updatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<tr:SimpleMessageBox ID="wspMessageBox" runat="server" />
<div id="o365Panel" runat="server"></div>
<asp:Localize ID="O365Section" runat="server" />
<asp:Localize ID="locMosDomainType" runat="server" Text="Mos Domain Type" />
<tr:BootstrapDropDownList ID="ddlMosDomainTypes" OnSelectedIndexChanged="ddlMosDomainTypes_Changed" AutoPostBack="true" runat="server" />
<table><tr id="verifyStatusBlock" runat="server" visible="false"><td>
<asp:Localize ID="locVerifyStatus" runat="server" Text="Verify Status" />
</td><td>
<asp:Label ID="lblVerifyStatus" runat="server" Text="Verify Status" />
</td></tr></table>
<div id="o365DomainVerification" runat="server" visible="false">
<asp:Localize ID="loco365DomainVerification" runat="server" Text="o365Domain Verification" />
<asp:Localize ID="locAddTxt" runat="server" Text="Add Txt" />
<asp:Localize ID="locNote" runat="server" Text="Note" />
<asp:Localize ID="locTxtName" runat="server" Text="Txt Name" />
<asp:Localize ID="locTxtValue" runat="server" Text="Txt Value" />
<asp:Localize ID="locTtl" runat="server" Text="Ttl" />
<asp:Label ID="lblTxtValue" runat="server" Text="Txt Value" />
<asp:Label ID="lblTtl" runat="server" Text="Ttl" />
<asp:Localize ID="locCantAdd" runat="server" Text="Cant Add" />
</div>
<div id="o365DomainVerificationNotLoaded" runat="server" visible="false">
<asp:Localize ID="Localize1" runat="server" />
<asp:Localize ID="locDomainVerificationPleaseWait" runat="server" Text="Domain Verification Please Wait" />
</div>
<asp:Timer ID="verifyTimer" runat="server" OnTick="verifyTimer_Tick" />
<asp:Button ID="btnApplyO365Settings" OnClick="btnApplyO365Settings_OnClick" runat="server" Text="Apply Office 365 Settings" />
<asp:Button ID="btnVerifyO365Domain" OnClick="btnVerifyO365Domain_OnClick" runat="server" Text="Verify Office 365 Domain" />
<asp:Button ID="btnDelete" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
