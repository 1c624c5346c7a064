<%@ Control Language="C#" AutoEventWireup="true" Inherits="TalleRex.Portal.SystemSettingsBackupKey" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal" Assembly="TalleRex.Portal.Modules" %>
<%@ Register TagPrefix="tr" Namespace="TalleRex.Portal.UserControls" Assembly="TalleRex.Portal.Modules" %>
<tr:CollapsiblePanel ID="BackupKey" runat="server" />
<asp:Panel ID="BackupKeyPanel" runat="server" />
<asp:Localize ID="lblBackupNote" runat="server" Text="Backup Note" />
<asp:Localize ID="lblBackupFileName" runat="server" Text="Backup File Name" />
<asp:TextBox ID="txtBackupFileName" runat="server" />
<asp:Localize ID="lblBackupPassword" runat="server" Text="Backup Password" />
<tr:PasswordControl ID="txtBackupPassword" runat="server" />
<asp:Button ID="btnBackup" OnClick="btnBackup_OnClick" runat="server" Text="Backup" />
<tr:CollapsiblePanel ID="RestoreKey" runat="server" />
<asp:Panel ID="RestoreKeyPanel" runat="server" />
<asp:Localize ID="lblRestore" runat="server" Text="Restore" />
<asp:Label ID="lblRestoreWithPasswordNote" runat="server" Text="Restore With Password Note" />
<asp:Localize ID="lblRestoreWithPassword" runat="server" Text="Restore With Password" />
<tr:PasswordControl ID="txtRestoreWithPassword" runat="server" />
<asp:Button ID="btnRestoreWithPassword" OnClick="btnRestoreWithPassword_OnClick" runat="server" Text="Restore with Password" />
<asp:Label ID="lblRestoreKeyNote" runat="server" Text="Restore Key Note" />
<asp:Localize ID="lblRestoreKeyFileName" runat="server" Text="Restore Key File Name" />
<asp:TextBox ID="txtRestoreKeyFileName" runat="server" />
<asp:Localize ID="lblRestoreKeyDecryptionPassword" runat="server" Text="Restore Key Decryption Password" />
<tr:PasswordControl ID="txtRestoreKeyDecryptionPassword" runat="server" />
<asp:Localize ID="lblRestoreKeyRecoveryPassword" runat="server" Text="Restore Key Recovery Password" />
<tr:PasswordControl ID="txtRestoreKeyRecoveryPassword" runat="server" />
<asp:Button ID="btnRestoreKey" OnClick="btnRestoreKey_OnClick" runat="server" Text="Restore Key" />
<tr:CollapsiblePanel ID="ResetPassword" runat="server" />
<asp:Panel ID="ResetPasswordPanel" runat="server" />
<asp:Localize ID="lblResetPasswordNote" runat="server" Text="Reset Password Note" />
<asp:Localize ID="lblResetPasswordOld" runat="server" Text="Reset Password Old" />
<tr:PasswordControl ID="txtResetPasswordOld" runat="server" />
<asp:Localize ID="lblResetPasswordNew" runat="server" Text="Reset Password New" />
<tr:PasswordControl ID="txtResetPasswordNew" runat="server" />
<asp:Button ID="btnReset" OnClick="btnReset_OnClick" runat="server" Text="Reset" />
<asp:Button ID="btnBackToSettings" OnClick="btnBackToSettings_OnClick" runat="server" Text="Back to Settings" />
