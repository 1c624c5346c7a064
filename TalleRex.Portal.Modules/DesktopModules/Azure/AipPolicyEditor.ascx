<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.Azure.AipPolicyEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<asp:UpdatePanel ID="AipPropertiesPanel" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Localize ID="lblAipFolder" runat="server" Text="Aip Folder" />
<asp:TextBox ID="txtAipFolder" runat="server" />
<asp:Localize ID="locLabel1" runat="server" Text="Label1" />
<tr:SimpleCheckBox ID="chkUseLabel1" runat="server" OnCheckedChanged="chkAipLabel1_OnCheckedChanged" AutoPostBack="true" />
<div id="divLabel1" runat="server">
<asp:TextBox ID="txtLabelId1" runat="server" />
<asp:TextBox ID="txtLabelName1" runat="server" />
</div>
<asp:Localize ID="locLabel2" runat="server" Text="Label2" />
<tr:SimpleCheckBox ID="chkUseLabel2" runat="server" OnCheckedChanged="chkAipLabel2_OnCheckedChanged" AutoPostBack="true" />
<div id="divLabel2" runat="server">
<asp:TextBox ID="txtLabelId2" runat="server" />
<asp:TextBox ID="txtLabelName2" runat="server" />
</div>
<asp:Localize ID="locLabel3" runat="server" Text="Label3" />
<tr:SimpleCheckBox ID="chkUseLabel3" runat="server" OnCheckedChanged="chkAipLabel3_OnCheckedChanged" AutoPostBack="true" />
<div id="divLabel3" runat="server">
<asp:TextBox ID="txtLabelId3" runat="server" />
<asp:TextBox ID="txtLabelName3" runat="server" />
</div>
<asp:Label ID="locMsolService" runat="server" Text="Msol Service" />
<tr:BootstrapDropDownList ID="ddlMsolServices" runat="server" />
