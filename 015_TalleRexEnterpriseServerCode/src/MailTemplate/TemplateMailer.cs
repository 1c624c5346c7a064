using System;
using System.Collections.Generic;

// The param-set mailer CheckInApprovalService.3 sends its bulk approval mails through (s16chk2). This generation holds no
// renderer that fills a template from param sets (its mails go through IPackageController.EvaluateTemplate over a
// TemplateHashtable and IMailHelper.SendMessage), so the mailer collects what its callers hand it and SendTo refuses.
namespace TalleRex.EnterpriseServer.Base.MailTemplate
{
    /// <summary>One value handed to the template; MustEncodeValue asks for HTML encoding.</summary>
    public record RenderParam(string Value, bool MustEncodeValue = false);

    /// <summary>The template's parameters: the sender's data and the named values added while rendering (a name may repeat).</summary>
    public class ParamSet
    {
        public ParamSet(object sender) => Sender = sender;

        public object Sender { get; }

        public List<KeyValuePair<string, RenderParam[]>> Params { get; } = new();

        public void Add(string name, RenderParam[] values) => Params.Add(new KeyValuePair<string, RenderParam[]>(name, values));
    }

    /// <summary>A mail template with its parameters, sent to one recipient at a time.</summary>
    public class TemplateMailer
    {
        private Action<ParamSet> render;

        public TemplateMailer(MailTemplateItem template, ParamSet paramSet)
        {
            Template = template;
            ParamSet = paramSet;
        }

        public MailTemplateItem Template { get; }

        public ParamSet ParamSet { get; }

        /// <summary>Sets the callback that adds the recipient's values before the template is rendered.</summary>
        public TemplateMailer AroundRenderParamSets(Action<ParamSet> render)
        {
            this.render = render;
            return this;
        }

        /// <summary>Refused: no renderer of a template from param sets exists in this generation.</summary>
        public void SendTo(string email, string name, string language) =>
            throw new NotSupportedException($"{Template?.Name}: no renderer of mail templates from param sets exists in this generation; the mail to {email} was not sent.");
    }

    public static class MailTemplateMailerExtensions
    {
        public static TemplateMailer CreateMailer(this MailTemplateItem template, ParamSet paramSet) => new(template, paramSet);
    }
}
