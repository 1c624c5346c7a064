<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.VPS2016.UserControls.VmActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:BootstrapDropDownList ID="ddlVmActions" runat="server" />
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
