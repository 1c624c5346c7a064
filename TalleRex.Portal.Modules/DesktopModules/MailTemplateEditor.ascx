<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.MailTemplateEditor" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<tr:SimpleCheckBox ID="chkEnableLetter" runat="server" />
<div id="divResellerEnable" runat="server">
<tr:SimpleCheckBox ID="chkResellerEnable" runat="server" />
</div>
<asp:Label ID="lblFrom" runat="server" Text="From" />
<asp:TextBox ID="txtFrom" runat="server" />
<div id="divTo" runat="server">
<asp:Label ID="lblTo" runat="server" Text="To" />
<asp:TextBox ID="txtTo" runat="server" />
</div>
<asp:Label ID="lblCC" runat="server" Text="CC" />
<asp:TextBox ID="txtCC" runat="server" />
<asp:Label ID="lblSubject" runat="server" Text="Subject" />
<asp:TextBox ID="txtSubject" runat="server" />
<asp:Label ID="lblPriority" runat="server" Text="Priority" />
<tr:BootstrapDropDownList ID="ddlPriority" runat="server"><asp:ListItem Value="Low">Low</asp:ListItem><asp:ListItem Value="Normal">Normal</asp:ListItem><asp:ListItem Value="High">High</asp:ListItem></tr:BootstrapDropDownList>
<div id="divAipLabels" runat="server">
<asp:Label ID="lblAipLabel" runat="server" Text="Aip Label" />
<tr:BootstrapDropDownList ID="ddlAipLabel" runat="server" DataTextField="Text" DataValueField="Value" />
</div>
<div id="divNoitificationDays" runat="server">
<asp:Label ID="lblNotificationDays" runat="server" Text="Notification Days" />
<asp:TextBox ID="txtNoitificationDays" runat="server" />
</div>
<tr:SimpleButton ID="btnResetToDefault" runat="server" Text="Reset to Default" OnClick="btnResetToDefault_Click" />
<asp:Label ID="lblHtmlBody" runat="server" Text="Html Body" />
<uc:CynedexCKEditor ID="ckEditor" runat="server" />
<asp:Label ID="lblTextBody" runat="server" Text="Text Body" />
<asp:TextBox ID="txtTextBody" runat="server" />
<div id="divLblSmsBody" runat="server">
<asp:Label ID="lblSmsBody" runat="server" Text="Sms Body" />
</div>
<div id="divSmsBody" runat="server">
<asp:TextBox ID="txtSmsBody" runat="server" />
</div>
<tr:SimpleButton ID="btnSave" runat="server" Text="Save" OnClick="btnSave_Click" />
<tr:SimpleButton ID="btnCancel" runat="server" Text="Cancel" OnClick="btnCancel_Click" />
