<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineComboBoxEditableTable" %>
<%@ Register TagPrefix="uc" TagName="ExchangeOnlineModelComboBox" Src="~/DesktopModules/ExchangeOnline/UserControls/ExchangeOnlineModelComboBox.ascx" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:Panel ID="MainPanel" runat="server" />
<uc:ExchangeOnlineModelComboBox ID="ComboBox" runat="server" />
<tr:SimpleButton ID="AddEmailButton" runat="server" Text="Add" OnClick="AddValueById" />
<asp:Repeater ID="Rep" runat="server"><ItemTemplate><div><%# Eval("Text") %> <tr:SimpleButton ID="RemoveButton" runat="server" Text='<%# Eval("RemoveButtonName") ?? "Remove" %>' CommandArgument='<%# Eval("Id") %>' OnClick="RemoveValueById" /></div></ItemTemplate></asp:Repeater>
