using System;

namespace TalleRex.Portal
{
    /// <summary>
    /// The template the editor opens: UserAccountMailTemplateSettings links its "edit" control with the template's
    /// name as SettingsName; the placeholders the HTML editor offers are those of the model class of that name
    /// (TalleRex.EnterpriseServer.Base.MailTemplate.Models, e.g. AccountSelfCreatedLetter), none when no model
    /// has the name.
    /// </summary>
    public partial class MailTemplateEditor
    {
        protected string SettingsName => Request["SettingsName"];

        protected Type EmailTemplateType => string.IsNullOrEmpty(SettingsName)
            ? null
            : typeof(TalleRex.EnterpriseServer.Base.MailTemplate.Models.StatementModel).Assembly
                .GetType("TalleRex.EnterpriseServer.Base.MailTemplate.Models." + SettingsName);
    }
}
