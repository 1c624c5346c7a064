<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SettingsCloudAgreementPolicy" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.SkinControls" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="uc" TagName="CynedexCKEditor" Src="~/DesktopModules/SkinControls/CynedexCKEditor.ascx" %>
<tr:CollapsiblePanel ID="secPanelSettingsImages" runat="server" />
<asp:Panel ID="PanelSettingsImages" runat="server" />
<tr:SimpleMessageBox ID="messageBox" runat="server" />
<asp:Label ID="lblSendAcceptanceToAdmin" runat="server" Text="Send Acceptance To Admin" />
<tr:SimpleCheckBox ID="chkSendAcceptanceToAdmin" runat="server" />
<asp:Label ID="lblLimitOfShow" runat="server" Text="Limit Of Show" />
<asp:TextBox ID="txtLimitOfShow" runat="server" />
<asp:RequiredFieldValidator ID="valRequireMaxLength" runat="server" ControlToValidate="txtLimitOfShow" ErrorMessage="Enter the show limit" />
<asp:RangeValidator ID="valRange" runat="server" ControlToValidate="txtLimitOfShow" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Show limit must be a whole number of 0 or more" />
<asp:Label ID="lblLimitOfShowTime" runat="server" Text="Limit Of Show Time" />
<asp:TextBox ID="txtLimitOfShowTime" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txtLimitOfShowTime" ErrorMessage="Enter the show time limit" />
<asp:RangeValidator ID="RangeValidator1" runat="server" ControlToValidate="txtLimitOfShowTime" MinimumValue="0" MaximumValue="2147483647" Type="Integer" ErrorMessage="Show time limit must be a whole number of 0 or more" />
<asp:Label ID="lblLogotype" runat="server" Text="Logotype" />
<asp:FileUpload ID="uploadAgreement" runat="server" />
<tr:SimpleButton ID="uploadAgreementFake" runat="server" Visible="false" />
<asp:Label ID="lblAgreementMessage" runat="server" Text="Agreement Message" />
<uc:CynedexCKEditor ID="ckAgreementMessage" runat="server" />
<asp:Label ID="lblThankYouMessage" runat="server" Text="Thank You Message" />
<uc:CynedexCKEditor ID="ckThankYouMessage" runat="server" />
