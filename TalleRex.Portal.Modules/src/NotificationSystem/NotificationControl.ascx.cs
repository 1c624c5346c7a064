/*
 * Collects notices from a fixed set of notification providers and shows them behind a single icon.
 * On the first load of a page, each provider's Get is called, null results are dropped, and the
 * remaining notices are joined into the icon's data-content attribute. The highest-ranked type
 * among them is added to the icon's class. NotificationResult is the value the providers return: a
 * localized text, a link and a type, rendered as an anchor.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using TalleRex.Portal.NotificationSystem.Notifications;

namespace TalleRex.Portal.NotificationSystem
{
    public partial class NotificationControl : System.Web.UI.UserControl
    {
        /// <summary>
        /// The order of this list is the order in which providers run and the starting order for
        /// the sort. OrderByDescending is stable, so notices with equal types keep this order.
        /// </summary>
        readonly List<INotification> _notifications = new List<INotification>
        {
            new LicenseNotification(), 
            new PasswordExpiredNotification(),
            new UpdateNotification(),
            new MigrationNotification(),
            new SqlEncryptionNotification()
        };

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Nothing is recomputed on a postback, so the icon keeps whatever state it had
                // from the earlier render.
                if (IsPostBack)
                    return;

                // Sorting by the numeric Type value puts the largest first, so First() supplies
                // the CSS class for the whole group.
                var results = _notifications.Select(n => n.Get()).Where(n => n != null).OrderByDescending(n => (int)n.Type).ToArray();
                if (results.Any())
                    ShowNotification(results.Select(n => n.GetHtml).ToArray(), results.First().Type);
                else
                    NotificationIcon.Visible = false;
            }
            catch (Exception ex)
            {
                // If any provider throws, the exception message replaces all notices and is shown
                // as an Error.
                ShowNotification(new[] { ex.Message }, NotificationType.Error);
            }
        }

        private void ShowNotification(string[] texts, NotificationType maxType)
        {
            NotificationIcon.Visible = true;
            NotificationIcon.Attributes["data-content"] = string.Join("<hr/>", texts);
            // This appends rather than replaces, so the markup's existing classes remain and the
            // type name, such as "Warning", is added after them.
            NotificationIcon.Attributes["class"] += " " + maxType;
        }
    }

    public class NotificationResult
    {
        public static NotificationResult Info(string locKey, string url, params string[] formatArgs)
        {
            return Create(locKey, url, NotificationType.Info, formatArgs);
        }

        public static NotificationResult Success(string locKey, string url, params string[] formatArgs)
        {
            return Create(locKey, url, NotificationType.Success, formatArgs);
        }

        public static NotificationResult Warning(string locKey, string url, params string[] formatArgs)
        {
            return Create(locKey, url, NotificationType.Warning, formatArgs);
        }

        public static NotificationResult Error(string locKey, string url, params string[] formatArgs)
        {
            return Create(locKey, url, NotificationType.Error, formatArgs);
        }

        /// <summary>
        /// The text is looked up in the shared "TalleRex" resources. string.Format runs only when
        /// arguments are given, so a text containing braces but passed no arguments is shown as is.
        /// </summary>
        private static NotificationResult Create(string locKey, string url, NotificationType type, params string[] formatArgs)
        {
            var text = PortalUtils.GetSharedLocalizedString("TalleRex", locKey);
            if (formatArgs != null && formatArgs.Length > 0)
                text = string.Format(text, formatArgs);

            return new NotificationResult
            {
                Text = text,
                Url = url,
                Type = type
            };
        }

        public string Text { get; set; }

        public string Url { get; set; }

        public NotificationType Type { get; set; }

        public string GetHtml
        {
            get
            {
                // Url and Text are placed into the anchor exactly as they are stored.
                return "<a href='" + Url + "'>" + Text + "</a>";
            }
        }
    }
}
