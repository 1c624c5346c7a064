<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ScheduleTaskControls.CustomersUsersOfficeRestoreView" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Label ID="lblCustomer" runat="server" Text="Customer" />
<asp:TextBox ID="txtCustomerItemId" runat="server" />
<tr:BootstrapDropDownList ID="ddlCustomerItemId" OnDataBinding="ddlCustomerItemId_DataBinding" runat="server" />
