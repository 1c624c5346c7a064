<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.DomainRegistrar.Domains_Renew" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<asp:Label ID="lblCaption" runat="server" Text="Caption" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:CollapsiblePanel ID="secGeneral" runat="server" />
<asp:Panel ID="pnlGeneral" runat="server" />
<asp:Label ID="lblPeriod" runat="server" Text="Period" />
<asp:DropDownList ID="ddlPeriod" runat="server" DataTextField="Text" DataValueField="Value" />
<asp:Button ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<asp:Button ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
