<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SelfCreateUserAccount" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="JQueryLockScreenMessage" Src="~/DesktopModules/UserControls/JQueryLockScreenMessage.ascx" %>
<%@ Register TagPrefix="uc" TagName="Recaptcha" Src="~/DesktopModules/Recaptcha.ascx" %>
<tr:EnableAsyncTasksSupport ID="asyncTasks" runat="server" />
<uc:JQueryLockScreenMessage ID="lockScreenMessage" runat="server" />
<asp:ValidationSummary ID="summary" runat="server" />
<asp:BulletedList ID="blLog" runat="server" />
<asp:Panel ID="UserCreateUserAccountPanel" runat="server" />
<asp:Label ID="lblUsername1" runat="server" Text="Username1" />
<asp:TextBox ID="txtUsername" runat="server" />
<asp:RequiredFieldValidator ID="valRequireUsername" runat="server" ControlToValidate="txtUsername" ErrorMessage="Enter the username" />
<asp:RegularExpressionValidator ID="valCorrectMinLength" runat="server" ControlToValidate="txtUsername" ValidationExpression=".{3,}" ErrorMessage="The username is too short" />
<asp:RegularExpressionValidator ID="valCorrectUsernameSpace" runat="server" ControlToValidate="txtUsername" ValidationExpression="\S+" ErrorMessage="The username must not contain spaces" />
<asp:RegularExpressionValidator ID="valCorrectUsername" runat="server" ControlToValidate="txtUsername" ValidationExpression="[\w.@\-]+" ErrorMessage="Enter a valid username" />
<div id="divImageUpload" runat="server"></div>
<tr:ImageUploadSimple ID="imageUpload" runat="server" />
<asp:Label ID="lblFirstName" runat="server" Text="First Name" />
<asp:TextBox ID="txtFirstName" runat="server" />
<asp:RequiredFieldValidator ID="firstNameValidator" runat="server" ControlToValidate="txtFirstName" ErrorMessage="Enter the first name" />
<asp:Label ID="lblLastName" runat="server" Text="Last Name" />
<asp:TextBox ID="txtLastName" runat="server" />
<asp:RequiredFieldValidator ID="lastNameValidator" runat="server" ControlToValidate="txtLastName" ErrorMessage="Enter the last name" />
<div id="divAccountNumber" runat="server"></div>
<asp:Label ID="lblSubscriberNumber" runat="server" Text="Subscriber Number" />
<asp:TextBox ID="txtSubscriberNumber" runat="server" />
<asp:Label ID="lblCompanyName" runat="server" Text="Company Name" />
<asp:TextBox ID="txtCompanyName" runat="server" />
<asp:Label ID="lblEmail" runat="server" Text="Email" />
<tr:EmailControl ID="txtEmail" runat="server" />
<asp:Label ID="lblSecondaryEmail" runat="server" Text="Secondary Email" />
<tr:EmailControl ID="txtSecondaryEmail" runat="server" />
<div id="divMailFormat" runat="server"></div>
<asp:Label ID="lblMailFormat" runat="server" Text="Mail Format" />
<tr:BootstrapDropDownList ID="ddlMailFormat" runat="server"><asp:ListItem Value="Text">Text</asp:ListItem><asp:ListItem Value="HTML">HTML</asp:ListItem></tr:BootstrapDropDownList>
<div id="divRole" runat="server"></div>
<asp:Label ID="lblRole" runat="server" Text="Role" />
<tr:BootstrapDropDownList ID="role" runat="server"><asp:ListItem Value="User">User</asp:ListItem></tr:BootstrapDropDownList>
<div id="rowStatus" runat="server"></div>
<asp:Label ID="lblStatus" runat="server" Text="Status" />
<tr:BootstrapDropDownList ID="status" runat="server"><asp:ListItem Value="4">Pending</asp:ListItem></tr:BootstrapDropDownList>
<div id="divSendWelcomeLetter" runat="server"></div>
<tr:SimpleCheckBox ID="chkAccountLetter" runat="server" />
<asp:Label ID="lblProvider" runat="server" Text="Provider" />
<tr:BootstrapDropDownList ID="ddlProviders" runat="server" />
<asp:Panel ID="pnlContact" runat="server" />
<tr:ContactDetails ID="contact" runat="server" />
<uc:Recaptcha ID="inputRecaptcha" runat="server" />
<tr:SimpleButton ID="btnCreate" runat="server" Text="Create" OnClick="btnCreate_Click" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
