using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using TalleRex.EnterpriseServer.Code.Common;
using TalleRex.Templates;

// The param-set mailer CheckInApprovalService.BulkAndOvertimeMails sends its bulk approval mails through. It renders the template as the
// other letters are rendered (TalleRex.Templates.Template over the named values) and sends through IMailHelper.
namespace TalleRex.EnterpriseServer.Base.MailTemplate
{
    /// <summary>One value handed to the template (a text, or a list a template's ad:foreach walks); MustEncodeValue asks for HTML encoding of a text.</summary>
    public record RenderParam(object Value, bool MustEncodeValue = false);

    /// <summary>The template's parameters: the sender's data and the named values added while rendering (a name may repeat).</summary>
    public class ParamSet
    {
        public ParamSet(object sender) => Sender = sender;

        public object Sender { get; }

        public List<KeyValuePair<string, RenderParam[]>> Params { get; } = new();

        public void Add(string name, RenderParam[] values) => Params.Add(new KeyValuePair<string, RenderParam[]>(name, values));

        /// <summary>
        /// The template's items: a name given one value holds that value, a name given several (or added again) the list
        /// of them; a dotted name ("AuthorizerUser.FullName") sets a member of the item before its dot.
        /// </summary>
        public Hashtable ToTemplateItems()
        {
            var items = new Hashtable(StringComparer.OrdinalIgnoreCase);
            foreach (var group in Params.GroupBy(p => p.Key, StringComparer.OrdinalIgnoreCase))
            {
                var values = group.SelectMany(p => p.Value ?? Array.Empty<RenderParam>())
                    .Select(v => v.MustEncodeValue && v.Value is string text ? WebUtility.HtmlEncode(text) : v.Value).ToList();
                var path = group.Key.Split('.');
                var target = items;
                foreach (var name in path.Take(path.Length - 1))
                {
                    if (target[name] is not Hashtable member)
                        target[name] = member = new Hashtable(StringComparer.OrdinalIgnoreCase);
                    target = member;
                }
                target[path[^1]] = values.Count == 1 ? values[0] : values;
            }
            return items;
        }
    }

    /// <summary>A mail template with its parameters, sent to one recipient at a time.</summary>
    public class TemplateMailer
    {
        private readonly IMailHelper mailHelper;
        private Action<ParamSet> render;

        public TemplateMailer(MailTemplateItem template, ParamSet paramSet, IMailHelper mailHelper)
        {
            Template = template;
            ParamSet = paramSet;
            this.mailHelper = mailHelper;
        }

        public MailTemplateItem Template { get; }

        public ParamSet ParamSet { get; }

        /// <summary>Sets the callback that adds the recipient's values before the template is rendered.</summary>
        public TemplateMailer AroundRenderParamSets(Action<ParamSet> render)
        {
            this.render = render;
            return this;
        }

        /// <summary>
        /// Renders the subject and body (the HTML body, else the text one) with the param set's values, the callback's
        /// values for this send and the recipient as User (Email, FullName and FirstName: the name given), and mails
        /// them from the template's sender with its CC and priority. The stored templates have no language copies, so
        /// language selects none.
        /// </summary>
        public void SendTo(string email, string name, string language)
        {
            var paramSet = new ParamSet(ParamSet.Sender);
            paramSet.Params.AddRange(ParamSet.Params);
            render?.Invoke(paramSet);

            var items = paramSet.ToTemplateItems();
            items["User"] = new Hashtable(StringComparer.OrdinalIgnoreCase) { ["Email"] = email, ["FullName"] = name, ["FirstName"] = name };

            var isHtml = !string.IsNullOrEmpty(Template.HtmlBody);
            var subject = new Template(Template.Subject).Evaluate(items);
            var body = new Template(isHtml ? Template.HtmlBody : Template.TextBody).Evaluate(items);
            mailHelper.SendMessage(Template.From, email, Template.CC, subject, body, null, Template.Priority, isHtml, null, Template.AipLabelId);
        }
    }

    public static class MailTemplateMailerExtensions
    {
        public static TemplateMailer CreateMailer(this MailTemplateItem template, ParamSet paramSet, IMailHelper mailHelper) => new(template, paramSet, mailHelper);
    }
}
