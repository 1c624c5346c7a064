<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.ChangeO365UsersLicenses" %>
<%@ Register TagPrefix="uc" TagName="ChangeLicenseLine" Src="~/DesktopModules/Office365/ChangeLicenseLine.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Change Office 365 Users Licenses" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Repeater ID="repUsers" runat="server" OnItemDataBound="repUsers_OnItemDataBound"><ItemTemplate>
<asp:Literal ID="litUserName" runat="server" Text='<%# Eval("Account.DisplayName") %>' /><asp:HiddenField ID="hdAccountId" runat="server" Value='<%# Eval("Account.AccountId") %>' />
<asp:Repeater ID="repLicenses" runat="server" OnItemDataBound="repLicenses_OnItemDataBound"><ItemTemplate><uc:ChangeLicenseLine ID="ctrlChangeLicenseLine" runat="server" OnLicenseAdded="ctrlChangeLicenseLine_OnLicenseAdded" OnDeleteNewLicenseClick="ctrlChangeLicenseLine_OnDeleteNewLicenseClick" /></ItemTemplate></asp:Repeater>
</ItemTemplate></asp:Repeater>
<tr:SimpleButton ID="btChangeLicenses" runat="server" Text="Change Licenses" OnClick="btChangeLicenses_OnClick" />
<tr:SimpleButton ID="btChangeLicensesAndExit" runat="server" Text="Change Licenses and Exit" OnClick="btChangeLicensesAndExit_OnClick" />
<tr:SimpleButton ID="btCancelPending" runat="server" Text="Cancel Pending Change" OnClick="btCancelPending_OnClick" />
<tr:SimpleButton ID="btCancelChangingLicenses" runat="server" Text="Cancel" OnClick="btCancelChangingLicenses_OnClick" />
