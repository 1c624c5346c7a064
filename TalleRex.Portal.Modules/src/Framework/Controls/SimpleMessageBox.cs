using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using TalleRex.Providers.Common;

namespace TalleRex.Portal.UserControls
{
    /// <summary>
    /// The message area of a module: one Bootstrap alert (success, warning or error) with the text of the
    /// message key (shared resources "Success.KEY", "Warning.KEY", "Error.KEY", else the key as given) and,
    /// for errors, the exception's message as details.
    /// </summary>
    public class SimpleMessageBox : UserControl, IMessageBoxControl
    {
        private readonly Literal _output = new Literal { Mode = LiteralMode.PassThrough };

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            Controls.Add(_output);
        }

        public void RenderMessage(MessageBoxType messageType, string message)
        {
            RenderMessage(messageType, message, null, null);
        }

        public void RenderMessage(MessageBoxType messageType, string message, string description, Exception ex = null, params string[] additionalParameters)
        {
            if (additionalParameters != null && additionalParameters.Length > 0 && message != null)
            {
                try { message = string.Format(message, additionalParameters.Cast<object>().ToArray()); }
                catch (FormatException) { }
            }
            var css = messageType == MessageBoxType.Error ? "alert-danger" : messageType == MessageBoxType.Warning ? "alert-warning" : "alert-success";
            var details = description ?? ex?.Message;
            if (!Controls.Contains(_output)) Controls.Add(_output);
            _output.Text = "<div class=\"alert " + css + "\">" + HttpUtility.HtmlEncode(message)
                + (string.IsNullOrEmpty(details) ? "" : "<br/><small>" + HttpUtility.HtmlEncode(details) + "</small>") + "</div>";
            Visible = true;
        }

        public void HideMessage()
        {
            _output.Text = "";
        }

        private static string Localize(string kind, string messageKey)
        {
            if (messageKey == null) return null;
            return PortalUtils.GetSharedLocalizedString("TalleRex", kind + "." + messageKey) ?? messageKey;
        }

        /// <summary>The arguments fill the {0}, {1} ... of the message.</summary>
        public void ShowSuccessMessage(string messageKey, params object[] additionalParameters)
        {
            RenderMessage(MessageBoxType.Information, Localize("Success", messageKey), null, null, ToStrings(additionalParameters));
        }

        public void ShowWarningMessage(string messageKey, params object[] additionalParameters)
        {
            RenderMessage(MessageBoxType.Warning, Localize("Warning", messageKey), null, null, ToStrings(additionalParameters));
        }

        private static string[] ToStrings(object[] values)
        {
            return values?.Select(v => Convert.ToString(v)).ToArray();
        }

        public void ShowWarningMessage(string messageKey, Exception ex)
        {
            RenderMessage(MessageBoxType.Warning, Localize("Warning", messageKey), null, ex);
        }

        /// <summary>The error codes of a result, one a line, as the details.</summary>
        public void ShowWarningMessage(string messageKey, IEnumerable<string> errorCodes)
        {
            RenderMessage(MessageBoxType.Warning, Localize("Warning", messageKey), errorCodes == null ? null : string.Join(Environment.NewLine, errorCodes.Select(c => Localize("Error", c))), null);
        }

        public void ShowErrorMessage(string messageKey, params object[] additionalParameters)
        {
            RenderMessage(MessageBoxType.Error, Localize("Error", messageKey), null, null, ToStrings(additionalParameters));
        }

        public void ShowErrorMessage(string messageKey, Exception ex, params string[] additionalParameters)
        {
            RenderMessage(MessageBoxType.Error, Localize("Error", messageKey), null, ex, additionalParameters);
        }

        /// <summary>
        /// An error of the enterprise server's answer shows the server's own message (its exception message)
        /// instead of the transport's.
        /// </summary>
        public void ShowErrorMessageWithExtractingFromServerException(string messageKey, Exception ex)
        {
            string details = ex?.Message;
            if (ex is TalleRex.Base.BaseProxy.Exceptions.GeneralServiceException serverException && !string.IsNullOrEmpty(serverException.ExceptionMessage))
                details = serverException.ExceptionMessage;
            RenderMessage(MessageBoxType.Error, Localize("Error", messageKey), details, null);
        }

        /// <summary>Negative codes are errors, others success; the code is the message key.</summary>
        public void ShowResultMessage(int resultCode)
        {
            if (resultCode < 0)
                ShowErrorMessage(resultCode.ToString());
            else
                ShowSuccessMessage(resultCode.ToString());
        }

        public void ShowResultMessage(ResultObject result)
        {
            ShowMessage(result, null, null);
        }

        public void ShowMessage(ResultObject result, string successKey)
        {
            ShowMessage(result, successKey, null);
        }

        /// <summary>
        /// A failed result shows its first error code as the message ("Error.messageKey" where it has none) and
        /// the rest as details; a successful one shows "Success.messageKey". sourceName names the caller's area.
        /// </summary>
        public void ShowMessage(ResultObject result, string messageKey, string sourceName)
        {
            if (result == null)
            {
                ShowErrorMessage(messageKey);
                return;
            }
            if (result.IsSuccess)
            {
                if (messageKey != null) ShowSuccessMessage(messageKey);
                return;
            }
            var codes = result.ErrorCodes ?? new List<string>();
            var first = codes.FirstOrDefault() ?? messageKey;
            RenderMessage(MessageBoxType.Error, Localize("Error", first), codes.Count > 1 ? string.Join(Environment.NewLine, codes.Skip(1).Select(c => Localize("Error", c))) : null, null);
        }
    }
}
