<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeOnline.UserControls.ExchangeOnlineTransportRuleSensitiveInfo" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="SIParameterUpdatePanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Label ID="lblDataClassification" runat="server" Text="Data Classification" />
<tr:BootstrapDropDownList ID="ddlDataClassification" runat="server" DataTextField="Name" DataValueField="Identity" />
<asp:Label ID="lblMinCount" runat="server" Text="Min Count" />
<asp:TextBox ID="txtMinCount" runat="server" />
<asp:RangeValidator ID="valMinCount" runat="server" ControlToValidate="txtMinCount" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Min count must be a whole number of 0 or more" />
<asp:Label ID="lblMaxCount" runat="server" Text="Max Count" />
<asp:TextBox ID="txtMaxCount" runat="server" />
<asp:RangeValidator ID="ravMaxCount" runat="server" ControlToValidate="txtMaxCount" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Max count must be a whole number of 0 or more" />
<asp:Label ID="lblMinConfidence" runat="server" Text="Min Confidence" />
<asp:TextBox ID="txtMinConfidence" runat="server" />
<asp:RangeValidator ID="ravMinConfidence" runat="server" ControlToValidate="txtMinConfidence" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Min confidence must be a whole number of 0 or more" />
<asp:Label ID="lblMaxConfidence" runat="server" Text="Max Confidence" />
<asp:TextBox ID="txtMaxConfidence" runat="server" />
<asp:RangeValidator ID="ravMaxConfidence" runat="server" ControlToValidate="txtMaxConfidence" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Max confidence must be a whole number of 0 or more" />
<tr:SimpleButton ID="btnAdd" runat="server" Text="Add" OnClick="btnAdd_Click" />
<asp:Panel ID="panelSensitiveInfoParameters" runat="server" />
<asp:GridView ID="gvSensitiveInfoParameters" runat="server" DataKeyNames="Identity" AutoGenerateColumns="false">
  <Columns>
    <asp:TemplateField><ItemTemplate><asp:CheckBox ID="chkSelect" Text="Select" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Name"><ItemTemplate><asp:Literal ID="litSiName" runat="server" Text='<%# Eval("Name") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Min Count"><ItemTemplate><asp:Literal ID="litSiMinCount" runat="server" Text='<%# Eval("MinCount") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Max Count"><ItemTemplate><asp:Literal ID="litSiMaxCount" runat="server" Text='<%# Eval("MaxCount") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Min Confidence"><ItemTemplate><asp:Literal ID="litSiMinConfidence" runat="server" Text='<%# Eval("MinConfidence") %>' /></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="Max Confidence"><ItemTemplate><asp:Literal ID="litSiMaxConfidence" runat="server" Text='<%# Eval("MaxConfidence") %>' /></ItemTemplate></asp:TemplateField>
  </Columns>
</asp:GridView>
<tr:SimpleButton ID="btnDelete" runat="server" Text="Delete" OnClick="btnDelete_Click" />
