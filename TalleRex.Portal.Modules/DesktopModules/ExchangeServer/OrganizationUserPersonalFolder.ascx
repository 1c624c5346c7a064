<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.ExchangeServer.OrganizationUserPersonalFolder" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.ExchangeServer.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<asp:Image ID="Image1" runat="server" />
<asp:Localize ID="locTitle" runat="server" Text="User Personal Folder" />
<asp:Literal ID="litDisplayName" runat="server" Text="Display Name" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<tr:UserTabs ID="UserTabsId" runat="server" />
<asp:HiddenField ID="hdFolderId" runat="server" />
<asp:Panel ID="personalFolderCreation" runat="server">
<asp:Localize ID="locPersonalFolder" runat="server" Text="Personal Folder" />
<asp:RadioButton ID="rbtnNoChange" Text="No Change" runat="server" OnCheckedChanged="rbtnNoChange_CheckedChanged" AutoPostBack="true" GroupName="PersonalFolder" Checked="true" />
<asp:RadioButton ID="rbtnCreateNew" Text="Create New" runat="server" OnCheckedChanged="rbtnCreateNew_CheckedChanged" AutoPostBack="true" GroupName="PersonalFolder" />
<asp:RadioButton ID="rbtnUseExisten" Text="Use Existing" runat="server" OnCheckedChanged="rbtnUseExisten_CheckedChanged" AutoPostBack="true" GroupName="PersonalFolder" />
<asp:Panel ID="panelCreatePersonalFolder" runat="server">
<asp:Localize ID="locCreateFolderSize" runat="server" Text="Create Folder Size" />
<asp:TextBox ID="txtCreateFolderSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireCreateFolderSize" runat="server" ControlToValidate="txtCreateFolderSize" ErrorMessage="Enter the folder size" />
<asp:RangeValidator ID="rangeCreateFolderSize" runat="server" ControlToValidate="txtCreateFolderSize" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Folder size must be a whole number of 0 or more" />
<asp:Localize ID="locCreateDriveLetter" runat="server" Text="Create Drive Letter" />
<tr:DriveLetterSelector ID="createDriveLetter" runat="server" />
<asp:Localize ID="locCreateQuotaType" runat="server" Text="Create Quota Type" />
<asp:RadioButton ID="rbtnCreateQuotaSoft" Text="Soft Quota" runat="server" GroupName="CreateQuotaType" />
<asp:RadioButton ID="rbtnCreateQuotaHard" Text="Hard Quota" runat="server" GroupName="CreateQuotaType" Checked="true" />
</asp:Panel>
<asp:Panel ID="panelUseExistingPersonalFolder" runat="server">
<asp:Label ID="Label1" runat="server" />
<tr:BootstrapDropDownList ID="ddlSharedFolders" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ddlSharedFolders" ErrorMessage="Select a shared folder" />
</asp:Panel>
</asp:Panel>
<asp:Panel ID="panelFolderGeneralSettings" runat="server">
<asp:Localize ID="locFolderSize" runat="server" Text="Folder Size" />
<asp:TextBox ID="txtFolderSize" runat="server" />
<asp:RequiredFieldValidator ID="valRequireFolderSize" runat="server" ControlToValidate="txtFolderSize" ErrorMessage="Enter the folder size" />
<asp:RangeValidator ID="rangeFolderSize" runat="server" ControlToValidate="txtFolderSize" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Folder size must be a whole number of 0 or more" />
<asp:Localize ID="locLimitPercent" runat="server" Text="Limit Percent" />
<asp:TextBox ID="txtLimitPercent" runat="server" />
<asp:RangeValidator ID="valLimitPercent" runat="server" ControlToValidate="txtLimitPercent" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Limit percentage must be a whole number of 0 or more" />
<asp:Localize ID="locAdministratorEmail" runat="server" Text="Administrator Email" />
<asp:TextBox ID="txtAdministratorEmail" runat="server" />
<asp:RegularExpressionValidator ID="validateEmail" runat="server" ControlToValidate="txtAdministratorEmail" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="Enter a valid administrator e-mail address" />
<asp:Localize ID="locQuotaType" runat="server" Text="Quota Type" />
<asp:RadioButton ID="rbtnQuotaSoft" Text="Soft Quota" runat="server" GroupName="QuotaType" />
<asp:RadioButton ID="rbtnQuotaHard" Text="Hard Quota" runat="server" GroupName="QuotaType" Checked="true" />
<asp:Localize ID="locOfficeWebAppEditing" runat="server" Text="Office Web App Editing" />
<tr:SimpleCheckBox ID="cbOfficeWebAppEditing" runat="server" />
<asp:Localize ID="locDriveLetter" runat="server" Text="Drive Letter" />
<tr:DriveLetterSelector ID="driveLetter" runat="server" />
</asp:Panel>
<asp:Localize ID="locFolderUrl" runat="server" Text="Folder Url" />
<asp:Label ID="lblFolderUrl" runat="server" Text="Folder Url" />
<div id="uncPathRow" runat="server">
<asp:Localize ID="locUncPath" runat="server" Text="Unc Path" />
<asp:Label ID="lblUncPath" runat="server" Text="Unc Path" />
</div>
<div id="abeRow" runat="server" visible="false">
<asp:Localize ID="locABE" runat="server" Text="ABE" />
<tr:SimpleCheckBox ID="chkAbe" runat="server" />
</div>
<div id="edaRow" runat="server" visible="false">
<asp:Localize ID="locEda" runat="server" Text="Eda" />
<tr:SimpleCheckBox ID="chkEda" runat="server" />
</div>
<div id="DivMakeShared" runat="server"></div>
<asp:Localize ID="lblDivMakeShared" runat="server" Text="Div Make Shared" />
<tr:SimpleButton ID="btnMakeShared" runat="server" Text="Make Shared" OnClick="btnMakeShared_Click" />
<tr:ItemButtonPanel ID="buttonPanel" OnSaveClick="btnSave_Click" OnSaveExitClick="btnSaveExit_Click" runat="server" />
<tr:SimpleButton ID="btnRemovePersonalFolder" runat="server" Text="Remove Personal Folder" />
<asp:ValidationSummary ID="valSummary" runat="server" />
<asp:UpdatePanel ID="tblActions" runat="server" UpdateMode="Conditional"><ContentTemplate></ContentTemplate></asp:UpdatePanel>
<asp:Panel ID="FolerRemovingPanel" runat="server" />
<asp:Localize ID="headerFolerRemoving" runat="server" />
<asp:Localize ID="locDelete" runat="server" Text="Delete" />
<tr:SimpleCheckBox ID="cbDelete" runat="server" />
<tr:SimpleButton ID="btnDeleteOk" runat="server" Text="OK" OnClick="btnRemoveExit_Click" />
<tr:SimpleButton ID="btnDeleteCancel" runat="server" Text="Cancel" />
