/*
 * Holds the values for a letter that asks an item owner to approve a view request. Statement
 * attributes name six template values: the two users, the owner, the tag and item type strings,
 * and the confirmation URL. Settings and Priority are tagged IgnoreStatement.
 */
using System.Net.Mail;
using TalleRex.CoreTemplates.Attributes;
using TalleRex.CoreEnterpriseServer.MailTemplate.Models;

namespace TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models
{
    public class RequestForItemViewLetter : StatementModel
    {
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [Statement(PropertyName = "user")]
        public UserInfo User { get; set; }

        [Statement(PropertyName = "requestUser")]
        public UserInfo RequestUser { get; set; }

        /// <summary>
        /// TagTypes and LinkedItemType are plain strings, so any joining or formatting happens
        /// before they are set.
        /// </summary>
        [Statement(PropertyName = "tagTypes")]
        public string TagTypes { get; set; }

        [Statement(PropertyName = "linkedItemType")]
        public string LinkedItemType { get; set; }

        [Statement(PropertyName = "owner")]
        public UserInfo Owner { get; set; }

        [Statement(PropertyName = "confirmPageUrl")]
        public string ConfirmPageUrl { get; set; }
    }
}
