/*
 * Declares three letter models on StatementModel, for an item view request, its approval and a
 * peer invitation. Most properties carry StatementAttribute with a PropertyName string, a few are
 * marked IgnoreStatement, and one has no attribute. None has behaviour, so a letter holds only
 * what the sender fills in.
 */
using TalleRex.Providers.WinAgent;
using TalleRex.Templates.Attributes;
using System.ComponentModel.DataAnnotations;
using System.Net.Mail;
using TalleRex.EnterpriseServer.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Models
{
    /// <summary>
    /// The PropertyName strings don't follow one casing rule. "ItemViewLink" and "IsApproved" start
    /// upper case, while "user", "approvedUser", "comment" and "itemName" start lower case, so each
    /// is written out exactly as it stands.
    /// </summary>
    public class ApprovedRequestForItemViewLetter : StatementModel
    {
        [StatementAttribute(PropertyName = "user")]
        public UserInfo User { get; set; }

        [StatementAttribute(PropertyName = "approvedUser")]
        public UserInfo ApprovedUser { get; set; }

        [StatementAttribute(PropertyName = "ItemViewLink")]
        public string ItemViewLink { get; set; }

        [StatementAttribute(PropertyName = "comment")]
        public string Comment { get; set; }

        [StatementAttribute(PropertyName = "IsApproved")]
        public bool IsApproved { get; set; }

        [StatementAttribute(PropertyName = "itemName")]
        public string ItemName { get; set; }
    }

    public class PeerInvitationLetter : StatementModel
    {
        /// <summary>
        /// Settings, Priority and Owner are marked IgnoreStatement, User is named "user", and
        /// InviteUrl has no attribute at all.
        /// </summary>
        [IgnoreStatement]
        public UserSettings Settings { get; set; }

        [IgnoreStatement]
        public MailPriority Priority { get; set; }

        [StatementAttribute(PropertyName = "user")]
        public UserInfo User { get; set; }

        [IgnoreStatement]
        public UserInfo Owner { get; set; }

        public string InviteUrl { get; set; }
    }

    public class RequestForItemViewLetter : StatementModel
    {
        [StatementAttribute(PropertyName = "user")]
        public UserInfo User { get; set; }

        [StatementAttribute(PropertyName = "requestUser")]
        public UserInfo RequestUser { get; set; }

        [StatementAttribute(PropertyName = "tagTypes")]
        public string TagTypes { get; set; }

        [StatementAttribute(PropertyName = "linkedItemType")]
        public string LinkedItemType { get; set; }

        [StatementAttribute(PropertyName = "owner")]
        public UserInfo Owner { get; set; }

        [StatementAttribute(PropertyName = "confirmPageUrl")]
        public string ConfirmPageUrl { get; set; }

        [StatementAttribute(PropertyName = "itemName")]
        public string ItemName { get; set; }
    }
}
