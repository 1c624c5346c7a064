<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.UserControls.TransportRuleManageProperties" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="PropertiesUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblProperties" runat="server" Text="Properties" />
<tr:BootstrapDropDownList ID="ddlProperties" runat="server" DataTextField="Name" DataValueField="Value" />
<table><tr id="customPropertyRow" runat="server" visible="false"><td>
<asp:Label ID="lblCustomProperty" runat="server" Text="Custom Property" />
</td><td>
<asp:TextBox ID="txtCustomProperty" runat="server" />
</td></tr></table>
<asp:Label ID="lblPropertyValue" runat="server" Text="Property Value" />
<asp:TextBox ID="txtPropertyValue" runat="server" />
<asp:RequiredFieldValidator ID="valPropertyValue" runat="server" ControlToValidate="txtPropertyValue" ErrorMessage="Enter the property value" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<asp:Panel ID="panelProperties" runat="server" />
<asp:GridView ID="gvProperties" runat="server" DataKeyNames="Id" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Name"><ItemTemplate><asp:Literal ID="litName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Value"><ItemTemplate><asp:Literal ID="litValue" runat="server" Text='<%# Eval("Value") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
