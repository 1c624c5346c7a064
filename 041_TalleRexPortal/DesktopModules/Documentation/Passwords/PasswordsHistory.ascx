<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Passwords.PasswordsHistory" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="PasswordsLogTabs" Src="~/DesktopModules/Documentation/Passwords/PasswordsLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:PasswordsLogTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="PasswordsHistoryDataTable" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<asp:Label ID="lblPassword" runat="server" Text="Password" />
<asp:TextBox ID="txtPassword" runat="server" />
