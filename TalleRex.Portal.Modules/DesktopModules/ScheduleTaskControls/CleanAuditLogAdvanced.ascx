<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.CleanAuditLogAdvanced" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblSeverity" runat="server" Text="Severity" />
<tr:SimpleCheckBox ID="chbInformation" runat="server" />
<tr:SimpleCheckBox ID="chbWarning" runat="server" />
<tr:SimpleCheckBox ID="chbError" runat="server" />
<asp:Label ID="lblNumberOfDays" runat="server" Text="Number Of Days" />
<asp:TextBox ID="txtNumberOfDays" runat="server" />
<div id="SourceRow" runat="server"></div>
<asp:Label ID="lblSourceName" runat="server" Text="Source Name" />
<asp:TextBox ID="txtSourceName" runat="server" />
<tr:BootstrapDropDownList ID="ddlSourceName" runat="server" OnSelectedIndexChanged="ddlSourceName_SelectedIndexChanged" AutoPostBack="true" />
<asp:Label ID="lblTaskName" runat="server" Text="Task Name" />
<asp:TextBox ID="txtTaskName" runat="server" />
<tr:BootstrapDropDownList ID="ddlTaskName" runat="server" OnSelectedIndexChanged="ddlTaskName_SelectedIndexChanged" AutoPostBack="true" />
<asp:Label ID="lblItemName" runat="server" Text="Item Name" />
<asp:TextBox ID="txtItemName" runat="server" />
<tr:BootstrapDropDownList ID="ddlItemName" runat="server" />
