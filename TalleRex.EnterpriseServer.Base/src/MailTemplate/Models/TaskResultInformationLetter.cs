/*
 * Adds a failure flag, error text and info messages to UsersLogInfoLetter, along with a helper
 * that counts info messages per action name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalleRex.Templates.Attributes;

namespace TalleRex.EnterpriseServer.Base.MailTemplate.Models
{
    public class TaskResultInformationLetter : UsersLogInfoLetter
    {
        public bool IsFail { get; set; }
        public string ErrorMessage { get; set; }
        /// <summary>
        /// ErrorMessage must be set before this property is read. Only "\n" is replaced with a
        /// &lt;br&gt; tag.
        /// </summary>
        public string ErrorMessageHtml => ErrorMessage.Replace("\n", "<br>");
        public List<string> InfoMessages { get; set; }
        public string[] ActionsQuantity { get; set; }

        /// <summary>
        /// Splits each message on '|' and counts the text found in column actionNameColumn,
        /// counting messages with too few columns under an empty name. For example, with column 1,
        /// "a|Create", "b|Create" and "c" give "Create: 2" and ": 1".
        /// </summary>
        public static string[] GetActionsQuantity(List<string> infoMessages, int actionNameColumn)
        {
            var actions = infoMessages
                .Select(message => message.Split('|').Length > actionNameColumn
                    ? message.Split('|')[actionNameColumn]
                    : "")
                .ToList();


            var uniqueActions = new Dictionary<string, int>();
            foreach (var action in actions)
                if (uniqueActions.ContainsKey(action))
                    uniqueActions[action]++;
                else
                    uniqueActions.Add(action, 1);

            return uniqueActions
                .Select(action => $"{action.Key}: {action.Value}").ToArray();
        }
    }
}
