<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Confirmation.ConfirmationPage" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Localize ID="titlePage" runat="server" />
<asp:Literal ID="titleSeparator" runat="server" />
<asp:Literal ID="titleDisplayName" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:HiddenField ID="itemId" runat="server" />
<asp:HiddenField ID="requestUserId" runat="server" />
<asp:Label ID="lblAccessRequestUser" runat="server" Text="Access Request User" />
<asp:Label ID="lblAccessRequestUserName" runat="server" Text="Access Request User Name" />
<asp:Label ID="lblLinkedItemTypeLabel" runat="server" Text="Linked Item Type Label" />
<asp:Label ID="lblLinkedItemTypeText" runat="server" Text="Linked Item Type Text" />
<asp:Label ID="lblTagTypes" runat="server" Text="Tag Types" />
<asp:Label ID="lblTags" runat="server" Text="Tags" />
<asp:Label ID="lblItemOwner" runat="server" Text="Item Owner" />
<asp:Label ID="lblItemOwnerName" runat="server" Text="Item Owner Name" />
<asp:Label ID="lblItemValueLabel" runat="server" Text="Item Value Label" />
<asp:Label ID="lblItemValue" runat="server" Text="Item Value" />
<asp:Label ID="lblAvailableHours" runat="server" Text="Available Hours" />
<asp:HiddenField ID="SelectedHours" runat="server" />
<tr:BootstrapDropDownList ID="ddlAvailableHours" runat="server" OnDataBinding="ddlAvailableHours_OnDataBinding" />
<asp:Label ID="lblComment" runat="server" Text="Comment" />
<asp:TextBox ID="txtComment" runat="server" />
<tr:SimpleButton ID="btnApprove" runat="server" Text="Approve" OnClick="btnApprove_OnClick" />
<tr:SimpleButton ID="btnDecline" runat="server" Text="Decline" OnClick="btnDecline_OnClick" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_OnClick" />
