<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.SendDeviceCommand" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCommand" runat="server" Text="Command" />
<tr:BootstrapDropDownList ID="ddlCommand" runat="server" />
<asp:Label ID="lblDevicesCount" runat="server" Text="Devices Count" />
<asp:TextBox ID="txtDevicesCount" runat="server" />
<asp:RegularExpressionValidator ID="valInt" runat="server" ControlToValidate="txtDevicesCount" ValidationExpression="\d+" ErrorMessage="Enter a valid number of devices" />
