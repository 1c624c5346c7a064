/*
 * Mail model for a relationship check: a failure flag, error text, a result, parsed check rows
 * looped as 'Item', and action counts looped as 'Action'. Both lists start empty.
 */
using System;
using System.Collections.Generic;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
#pragma warning disable 1591
    public class GdapAdminRelationshipsCheckingLetter : StatementModel
    {
        public bool IsFail { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// Replaces each \n with &lt;br&gt; and yields an empty string when ErrorMessage is null;
        /// \r characters are kept.
        /// </summary>
        public string ErrorMessageHtml => ErrorMessage?.Replace("\n", "<br>") ?? "";
        public string Result { get; set; }

        [ForeachStatement(Variable = "Item")]
        public List<GdapCheckItem> CheckItems { get; set; } = new();

        [ForeachStatement(Variable = "Action")]
        public List<GdapActionSummary> ActionsQuantity { get; set; } = new();
    }

    public class GdapCheckItem
    {
        public string Customer { get; set; }
        public string Relationship { get; set; }
        public string Comment { get; set; }
        public string Date { get; set; }
        public string Ticket { get; set; }

        /// <summary>
        /// Splits on '|', skips the first part and fills missing parts with empty strings. "x|Acme|
        /// R1 |ok" gives Customer Acme, Relationship R1 and Comment ok, with Date and Ticket empty.
        /// Parts after the sixth are ignored, and a null message throws.
        /// </summary>
        public static GdapCheckItem Parse(string message)
        {
            var parts = message.Split('|');
            return new GdapCheckItem
            {
                Customer = parts.Length > 1 ? parts[1].Trim() : "",
                Relationship = parts.Length > 2 ? parts[2].Trim() : "",
                Comment = parts.Length > 3 ? parts[3].Trim() : "",
                Date = parts.Length > 4 ? parts[4].Trim() : "",
                Ticket = parts.Length > 5 ? parts[5].Trim() : ""
            };
        }
    }

    public class GdapActionSummary
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }
}
#pragma warning restore 1591
