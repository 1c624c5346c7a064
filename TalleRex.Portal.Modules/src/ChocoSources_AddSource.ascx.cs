/*
 * Adds a package source from the name and URL fields. Once page validation passes, it builds a
 * ChocoSource from the trimmed text and sends it to the enterprise server. It returns to the
 * browse page only when the server result is not negative.
 */
namespace TalleRex.Portal
{
    using TalleRex.Providers.RemoteDesktopServices.Chocolatey;
    using System;
    using System.Web.UI;

    public partial class ChocoSourcesAddSource : TalleRexModuleBase
    {
        #region Event Handlers

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;

            try
            {
                ChocoSource chocoSource = new ChocoSource
                {
                    Name = txtName.Text.Trim(),
                    Url = txtUrl.Text.Trim(),
                };
                var result = ES.Services.RDS.AddChocoSource(chocoSource);

                // A negative result is a server status code: it is shown in the message box and
                // the user stays on the form.
                if (result < 0)
                {
                    messageBox.ShowResultMessage(result);
                    return;
                }
                RedirectToBrowsePage();
            }
            catch (Exception ex)
            {
                this.ShowErrorMessage("CHOCO_SOURCE_NOT_ADDED", ex);
            }
        }

        protected void btnCancel_Click(object sender, EventArgs e)
        {
            RedirectToBrowsePage();
        }

        #endregion
    }
}
