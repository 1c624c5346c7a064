<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.StateSelector" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:BootstrapDropDownList ID="ddlStates" OnSelectedIndexChanged="ddlStates_OnSelectedIndexChanged" AutoPostBack="true" runat="server" />
<asp:TextBox ID="txtState" runat="server" />
<asp:RequiredFieldValidator ID="valReqState" runat="server" ControlToValidate="txtState" ErrorMessage="Enter the state" />
<asp:RequiredFieldValidator ID="valReqStateDropDown" runat="server" ControlToValidate="ddlStates" ErrorMessage="Select the state" />
