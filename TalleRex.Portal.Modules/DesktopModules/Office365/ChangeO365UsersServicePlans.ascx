<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.ChangeO365UsersServicePlans" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Change Office 365 Users Service Plans" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Repeater ID="repUsers" OnItemDataBound="repUsers_OnItemDataBound" runat="server"><ItemTemplate><asp:Repeater ID="repLicenses" OnItemDataBound="repLicenses_OnItemDataBound" runat="server"><ItemTemplate><asp:HiddenField ID="hidOfferId" runat="server" Value='<%# Eval("OfferId") %>' /><asp:HiddenField ID="hdnSkuId" runat="server" Value='<%# Eval("SkuId") %>' /><%# Eval("Name") %><asp:Repeater ID="repServicePlans" runat="server"><ItemTemplate><asp:HiddenField ID="hdnServicePlanIdNew" runat="server" Value='<%# Eval("ServicePlanId") %>' /><asp:HiddenField ID="hdnServicePlanNameNew" runat="server" Value='<%# Eval("ServicePlanName") %>' /><asp:CheckBox ID="chkServicePlan" runat="server" Checked='<%# Eval("IsInUse") %>' Visible="false" /><asp:CheckBox ID="chkServicePlanNew" runat="server" Checked='<%# Eval("IsInUse") %>' Text='<%# Eval("ServicePlanName") %>' /></ItemTemplate></asp:Repeater></ItemTemplate></asp:Repeater><%# Eval("Account.DisplayName") %><asp:HiddenField ID="hdAccountId" runat="server" Value='<%# Eval("Account.AccountId") %>' /><asp:PlaceHolder ID="repUsers" runat="server" /></ItemTemplate></asp:Repeater>
<tr:SimpleButton ID="btChangeLicenses" OnClick="btChangeLicenses_OnClick" runat="server" Text="Change Licenses" />
<tr:SimpleButton ID="btChangeLicensesAndExit" OnClick="btChangeLicensesAndExit_OnClick" runat="server" Text="Change Licenses and Exit" />
<tr:SimpleButton ID="btCancelPending" OnClick="btCancelPending_OnClick" runat="server" Text="Cancel Pending Change" />
<tr:SimpleButton ID="btCancelChangingLicenses" OnClick="btCancelChangingLicenses_OnClick" runat="server" Text="Cancel" />
