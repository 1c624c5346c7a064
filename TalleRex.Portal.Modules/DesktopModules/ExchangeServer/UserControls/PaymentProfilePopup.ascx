<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.PaymentProfilePopup" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PaymentProfile" Src="~/DesktopModules/Ecommerce/UserControls/PaymentProfile.ascx" %>
<tr:SimpleButton ID="updateModal" runat="server" Visible="false" />
<tr:SimpleButton ID="btnEditProfile" runat="server" Text="Edit Profile" />
<tr:SimpleButton ID="btnCreateProfile" runat="server" Text="Create Profile" />
<asp:HiddenField ID="hdPaymentProfileId" runat="server" />
<asp:HiddenField ID="hdMode" runat="server" />
<asp:HiddenField ID="hdProfileUpdateError" runat="server" />
<asp:UpdatePanel ID="panelProfile" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="headerEditPaymentProfile" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:PaymentProfile ID="paymentProfile" runat="server" ValidationGroup="PaymentProfile" />
<tr:SimpleButton ID="btnModalUpdate" runat="server" Text="Update" OnClick="btnModalUpdate_Click" ValidationGroup="PaymentProfile" />
<tr:SimpleButton ID="btnModalCancel" runat="server" Text="Cancel" />
