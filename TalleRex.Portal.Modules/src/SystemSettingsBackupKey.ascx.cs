/*
 * Gives administrators four actions on the system master key through the enterprise server. They
 * can back it up to a file under a password, restore it with a password, restore it from a file
 * using a decryption password and a recovery password, or change the recovery password. Each
 * handler passes the raw text of its inputs to one service call; on failure it shows an error with
 * the exception and returns early, so the success message appears only when the call did not
 * throw. A last button redirects away through EditUrl with an empty key.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using TalleRex.EnterpriseServer;
using TalleRex.Portal.UserControls;

namespace TalleRex.Portal
{
    public class SystemSettingsBackupKey : TalleRexModuleBase
    {
        protected CollapsiblePanel BackupKey;
        protected Panel BackupKeyPanel;
        protected Localize lblBackupNote;
        protected Localize lblBackupFileName;
        protected TextBox txtBackupFileName;
        protected Localize lblBackupPassword;
        protected PasswordControl txtBackupPassword;
        protected Button btnBackup;
        protected CollapsiblePanel RestoreKey;
        protected Panel RestoreKeyPanel;
        protected Localize lblRestore;
        protected Label lblRestoreWithPasswordNote;
        protected Localize lblRestoreWithPassword;
        protected PasswordControl txtRestoreWithPassword;
        protected Button btnRestoreWithPassword;
        protected Label lblRestoreKeyNote;
        protected Localize lblRestoreKeyFileName;
        protected TextBox txtRestoreKeyFileName;
        protected Localize lblRestoreKeyDecryptionPassword;
        protected PasswordControl txtRestoreKeyDecryptionPassword;
        protected Localize lblRestoreKeyRecoveryPassword;
        protected PasswordControl txtRestoreKeyRecoveryPassword;
        protected Button btnRestoreKey;
        protected CollapsiblePanel ResetPassword;
        protected Panel ResetPasswordPanel;
        protected Localize lblResetPasswordNote;
        protected Localize lblResetPasswordOld;
        protected PasswordControl txtResetPasswordOld;
        protected Localize lblResetPasswordNew;
        protected PasswordControl txtResetPasswordNew;
        protected Button btnReset;
        protected Button btnBackToSettings;

        public SystemSettingsBackupKey()
        {
        }

        #region Events

        protected void btnBackup_OnClick(object sender, EventArgs e)
        {
            try
            {
                // The file name and password are sent exactly as typed, with no checks made here.
                ES.Services.System.BackupMasterKey(txtBackupFileName.Text, txtBackupPassword.Text);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("BACKUP_ENCRYPTION_KEY", ex);
                return;
            }

            ShowSuccessMessage("BACKUP_ENCRYPTION_KEY");
        }

        protected void btnRestoreWithPassword_OnClick(object sender, EventArgs e)
        {
            try
            {
                // This restore needs only the password.
                ES.Services.System.RestoreMasterKeyWithPassword(txtRestoreWithPassword.Text);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("RESTORE_ENCRYPTION_KEY", ex);
                return;
            }

            ShowSuccessMessage("RESTORE_ENCRYPTION_KEY");
        }

        protected void btnRestoreKey_OnClick(object sender, EventArgs e)
        {
            try
            {
                // Restoring from a file takes the file name plus both a decryption password and a
                // recovery password.
                ES.Services.System.RestoreMasterKey(txtRestoreKeyFileName.Text, txtRestoreKeyDecryptionPassword.Text,
                    txtRestoreKeyRecoveryPassword.Text);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("RESTORE_ENCRYPTION_KEY", ex);
                return;
            }

            ShowSuccessMessage("RESTORE_ENCRYPTION_KEY");
        }

        protected void btnReset_OnClick(object sender, EventArgs e)
        {
            try
            {
                // The old recovery password comes first, then the new one.
                ES.Services.System.ResetRecoveryPassword(txtResetPasswordOld.Text, txtResetPasswordNew.Text);
            }
            catch (Exception ex)
            {
                ShowErrorMessage("RESET_ENCRYPTION_KEY", ex);
                return;
            }

            ShowSuccessMessage("RESET_ENCRYPTION_KEY");
        }

        protected void btnBackToSettings_OnClick(object sender, EventArgs e)
        {
            // EditUrl with an empty key builds the URL this button returns to.
            Response.Redirect(EditUrl(""));
        }

        #endregion
    }
}
