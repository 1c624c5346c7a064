<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Ecommerce.PaymentProfiles_Edit" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="ShoppingCartIcon" Src="~/DesktopModules/Ecommerce/UserControls/ShoppingCartIcon.ascx" %>
<%@ Register TagPrefix="uc" TagName="PaymentProfileTab" Src="~/DesktopModules/Ecommerce/UserControls/PaymentProfileTab.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls.Bootstrap" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PaymentProfile" Src="~/DesktopModules/Ecommerce/UserControls/PaymentProfile.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:ShoppingCartIcon ID="ShoppingCartIcon" runat="server" />
<uc:PaymentProfileTab ID="paymentProfileTab" runat="server" SelectedTab="payment_profiles_edit" />
<tr:SmartAdminMenu ID="menu" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<uc:PaymentProfile ID="profile" runat="server" />
<tr:ItemButtonPanel ID="buttonPanel" runat="server" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" OnCancelClick="btnCancel_Click" />
