<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.ExportExchangeOnlineMailbox" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblOrganizationId" runat="server" Text="Organization Id" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
<tr:BootstrapDropDownList ID="ddlOrganizationId" OnSelectedIndexChanged="ddlOrganizationId_OnSelectedIndexChanged" AutoPostBack="true" OnDataBinding="ddlOrganizationId_DataBinding" runat="server" />
<asp:Label ID="lblMailboxSmtpAddress" runat="server" Text="Mailbox Smtp Address" />
<asp:TextBox ID="txtMailboxSmtpAddress" runat="server" />
<tr:BootstrapDropDownList ID="ddlMailboxSmtpAddress" runat="server" />
<asp:Label ID="lblStorePath" runat="server" Text="Store Path" />
<asp:TextBox ID="txtStorePath" runat="server" />
<asp:CheckBox ID="cbRemoveScheduleAfterExecution" Text="Remove Schedule After Execution" runat="server" />
