/*
 * Mail model that holds a user, an organization and informational messages, plus an HTML view of
 * those messages in which marked entries show in red.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.Providers.Base.HostedSolution;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class InfoMessagesLetter : StatementModel
    {
        public static string RedInfoMessagePrefix => "[[[RED_INFO_MESSAGE]]]";

        public UserInfo User { get; set; }

        [ForeachStatement(Variable = "InfoMessage")]
        public ICollection<string> InfoMessages { get; set; } = new List<string>();

        /// <summary>
        /// Built anew on each read. A message that starts with the prefix loses it and is wrapped
        /// in a red span, while other messages pass unchanged, so "[[[RED_INFO_MESSAGE]]]Disk full"
        /// becomes a red "Disk full". A null entry or a null list throws.
        /// </summary>
        [ForeachStatement(Variable = "InfoMessageExt")]
        public ICollection<string> InfoMessagesExt => InfoMessages
            .Select(m => m.StartsWith(RedInfoMessagePrefix)
                ? $"<span style=\"color: red;\">{m.Substring(RedInfoMessagePrefix.Length)}</span>"
                : m).ToList();

        public int ErrorMessagesCount { get; set; }

        public Organization Organization { get; set; }

        /// <summary>
        /// Null when Organization is null.
        /// </summary>
        public string OrganizationName => Organization?.Name;
    }
}
