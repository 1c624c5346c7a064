<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.DevicesMissingUpdatesReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<asp:TextBox ID="txtEmail" runat="server" />
<asp:Label ID="lblOrganizationId" runat="server" Text="Organization Id" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
<tr:BootstrapDropDownList ID="ddlOrganizationId" OnDataBinding="ddlOrganizationId_DataBinding" runat="server" />
