/*
 * Provides shared save handlers for Exchange Online module controls. Both handlers go through the
 * overridable Save. RedirectUrl, which defaults to the mailboxes page from ExchangeOnlineHelper,
 * is where save-and-exit sends the user.
 */
using System;
using TalleRex.Portal.Code;
using TalleRex.WebPortal;

namespace TalleRex.Portal.ExchangeOnline.UserControls.Tools
{
    public abstract class ExchangeOnlineModuleBase: TalleRexModuleBase
    {
        // Read-only pages (the mailbox usage tab) have nothing to save: save-and-exit just leaves.
        protected virtual bool Save() => true;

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

        /// <summary>
        /// Redirects only when Save returns true, so a failed save keeps the user on the page.
        /// </summary>
        public virtual void ButtonSaveExit_Click(object sender, EventArgs e)
        {
            if (Save())
                Response.Redirect(RedirectUrl);
        }
    }
}
