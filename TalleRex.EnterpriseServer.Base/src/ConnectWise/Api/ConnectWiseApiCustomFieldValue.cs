/*
 * Holds one custom field's id, caption and value, and masks that value when the field's caption
 * reads as a credential. MaskSecretValue is called with a property name and that property's value
 * and returns either the value unchanged or a fixed mask string. CaptionReadsAsCredential makes
 * the caption check by testing the caption both as written and with punctuation and spaces
 * removed.
 */
using TalleRex.EnterpriseServer.Base.Common;

namespace TalleRex.EnterpriseServer.Base.ConnectWise.Api
{
    public class ConnectWiseApiCustomFieldValue : ISecretObjectMaskable
    {
        /// <summary>
        /// Custom field id
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Custom field name
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// Custom field value
        /// </summary>
        public object Value { get; set; }

        /// <summary>
        /// Only the Value property is ever masked; any other property name, or a null value, passes
        /// through untouched. A non-null Value whose caption reads as a credential is replaced by
        /// eight asterisks, so the original value does not appear in the result.
        /// </summary>
        public object MaskSecretValue(string propertyName, object value)
        {
            if (propertyName != nameof(Value) || value is null)
                return value;

            if (!CaptionReadsAsCredential(Caption))
                return value;

            return "********";
        }

        /// <summary>
        /// A null or empty caption is never treated as a credential. Otherwise the caption is
        /// tested as written, then again with every character that is not a letter or digit
        /// removed. For example, "API-Key" is tested as "API-Key" and then as "APIKey", so
        /// separators do not affect the match.
        /// </summary>
        private static bool CaptionReadsAsCredential(string caption)
        {
            if (string.IsNullOrEmpty(caption))
                return false;

            var stripped = new global::System.Text.StringBuilder(caption.Length);
            foreach (var c in caption)
            {
                if (char.IsLetterOrDigit(c))
                    stripped.Append(c);
            }

            return AiSecretNames.IsSecretKey(caption) || AiSecretNames.IsSecretKey(stripped.ToString());
        }
    }
}
