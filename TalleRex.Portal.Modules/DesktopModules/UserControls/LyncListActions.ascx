<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.UserControls.LyncListActions" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<tr:BootstrapDropDownList ID="ddlUserActions" runat="server" />
<tr:SimpleButton ID="btnApply" runat="server" Text="Apply" OnClick="btnApply_Click" />
<asp:UpdatePanel ID="tblActions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="DeleteLyncUsersPanel" runat="server" />
<asp:Localize ID="headerDelete" runat="server" />
<asp:Localize ID="bodyDelete" runat="server" />
<tr:SimpleButton ID="btnDeleteOk" runat="server" Text="OK" OnClick="btnModalOk_Click" />
<tr:SimpleButton ID="btnDeleteCancel" runat="server" Text="Cancel" OnClick="btnModalCancel_OnClick" CausesValidation="false" />
