using System;
using TalleRex.Portal.Code;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    /// <summary>
    /// Base for edit pages: Save reports success, and save-and-exit leaves only when it does.
    /// </summary>
    public abstract class ExchangeOnlineModuleBase: TalleRexModuleBase
    {
        protected abstract bool Save();

        /// <summary>
        /// Defaults to the mailboxes page; subclasses point it at their own listing.
        /// </summary>
        public virtual string RedirectUrl
        {
            get
            {
                var helper = new ExchangeOnlineHelper(this);
                return helper.GetMailboxesPageUrl();
            }
        }

        public virtual void ButtonSave_Click(object sender, EventArgs e)
        {
            Save();
        }

        public virtual void ButtonSaveExit_Click(object sender, EventArgs e)
        {
            // On failure the user stays on the page so errors can be shown.
            if (Save())
                Response.Redirect(RedirectUrl);
        }
    }
}
