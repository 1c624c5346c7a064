<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Documentation.Passwords.PasswordsLog" %>
<%@ Register TagPrefix="uc" TagName="PasswordsLogTabs" Src="~/DesktopModules/Documentation/Passwords/PasswordsLogTabs.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexDataTable" Src="~/DesktopModules/SkinControls/CynedexDataTable.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<uc:PasswordsLogTabs ID="tabs" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<uc:CynedexDataTable ID="PasswordsLogDataTable" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="Title" />
<tr:BootstrapDropDownList ID="FilterColumn" runat="server" />
