<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Office365.ChangeO365UsersLicenses" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Repeater ID="repUsers" runat="server" />
<tr:SimpleButton ID="btChangeLicenses" runat="server" />
<tr:SimpleButton ID="btChangeLicensesAndExit" runat="server" />
<tr:SimpleButton ID="btCancelPending" runat="server" />
<tr:SimpleButton ID="btCancelChangingLicenses" runat="server" />
