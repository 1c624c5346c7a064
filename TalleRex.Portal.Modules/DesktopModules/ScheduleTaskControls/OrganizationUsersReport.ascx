<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.OrganizationUsersReport" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblMail" runat="server" Text="Mail" />
<asp:TextBox ID="txtMail" runat="server" />
<asp:Label ID="lblOrganizationId" runat="server" Text="Organization Id" />
<asp:TextBox ID="txtOrganizationId" runat="server" />
<tr:BootstrapDropDownList ID="ddlOrganizationId" OnDataBinding="ddlOrganizationId_DataBinding" runat="server" />
<tr:SimpleCheckBox ID="cbRemoveScheduleAfterExecution" runat="server" />
