using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using TalleRex.Providers.Common;
using TalleRex.WebPortal;

namespace TalleRex.Portal
{
    /// <summary>
    /// Base of the controls Default.aspx loads for pid/mid/ctl. Messages go to the message box of the module
    /// (the first IMessageBoxControl in it, else the page's); keys are looked up in the shared resources as
    /// "Error.KEY", "Success.KEY" or "Warning.KEY", and shown as given where no resource holds them.
    /// </summary>
    public partial class TalleRexModuleBase : TalleRexControlBase
    {
        public override TalleRexModuleBase HostModule => this;

        protected IMessageBoxControl MessageBox => FindMessageBox(this) ?? (Page == null ? null : FindMessageBox(Page));

        private static IMessageBoxControl FindMessageBox(Control root)
        {
            foreach (Control child in root.Controls)
            {
                if (child is IMessageBoxControl box) return box;
                var found = FindMessageBox(child);
                if (found != null) return found;
            }
            return null;
        }

        public void ShowSuccessMessage(string messageKey)
        {
            MessageBox?.RenderMessage(MessageBoxType.Information, GetMessage("Success", messageKey), null, null);
        }

        /// <summary>A success message of the given resource source; the parameters fill its placeholders.</summary>
        public void ShowSuccessMessage(string sourceName, string messageKey, params string[] additionalParameters)
        {
            MessageBox?.RenderMessage(MessageBoxType.Information, GetMessage("Success", messageKey), null, null, additionalParameters);
        }

        public void ShowWarningMessage(string messageKey)
        {
            MessageBox?.RenderMessage(MessageBoxType.Warning, GetMessage("Warning", messageKey), null, null);
        }

        public void ShowErrorMessage(string messageKey, params string[] additionalParameters)
        {
            ShowErrorMessage(messageKey, null, additionalParameters);
        }

        public void ShowErrorMessage(string messageKey, Exception ex, params string[] additionalParameters)
        {
            MessageBox?.RenderMessage(MessageBoxType.Error, GetMessage("Error", messageKey), null, ex, additionalParameters);
        }

        /// <summary>A negative code is an error ("Error.CODE"); zero or more is success.</summary>
        public void ShowResultMessage(int resultCode)
        {
            if (resultCode < 0)
                ShowErrorMessage(resultCode.ToString());
            else
                ShowSuccessMessage(resultCode.ToString());
        }

        public void ShowResultMessage(ResultObject result)
        {
            if (result.IsSuccess)
                ShowSuccessMessage("SUCCESS");
            else
                ShowErrorMessage(result.ErrorCodes?.FirstOrDefault() ?? "GENERAL");
        }

        private string GetMessage(string kind, string messageKey)
        {
            return GetSharedLocalizedString(kind + "." + messageKey) ?? messageKey;
        }
    }

    /// <summary>Base of the controls placed inside a module; HostModule is the module around it.</summary>
    public class TalleRexControlBase : PortalControlBase
    {
        /// <summary>The portal's own address without the trailing slash ("" at the site's root, "/p" under /p): the start of its /api/ links.</summary>
        public string BaseUrl => (HttpRuntime.AppDomainAppVirtualPath ?? "").TrimEnd('/');

        public virtual TalleRexModuleBase HostModule
        {
            get
            {
                for (var parent = Parent; parent != null; parent = parent.Parent)
                    if (parent is TalleRexModuleBase module) return module;
                return null;
            }
        }

        /// <summary>
        /// Titles the module that hosts this editor: the page's "lblModuleTitle" label (as MailTemplateEditor finds
        /// it) shows the shared "ModuleTitle.KEY" text.
        /// </summary>
        protected void ModuleTitleName(string moduleKey)
        {
            var label = Page == null ? null : Utils.FindControlRecursive(Page, "lblModuleTitle") as System.Web.UI.WebControls.Label;
            if (label != null)
                label.Text = DefaultPage.GetLocalizedModuleTitle(moduleKey);
        }
    }
}
