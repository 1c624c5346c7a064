/*
 * Builds the model for the letter that answers a request to view an item. It reads the letter
 * settings of the user who receives the letter, not of the approving user, and derives the mail
 * priority from them.
 */
using System;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class ApprovedRequestForItemViewLetterExtension
    {
        public static ApprovedRequestForItemViewLetter GetModel(UserInfo user, UserInfo approvedUser,string itemViewLink, string comment, bool isApproved, Lazy<IUserController> userController)
        {
            var userSettings = userController.Value.GetUserSettings(user.UserId, "ApprovedRequestForItemViewLetter");
            var priority = MailPriority.Normal;
            // An empty Priority setting keeps Normal. Otherwise the name is parsed ignoring case,
            // so "high" becomes MailPriority.High; a name that is not a MailPriority member makes
            // Enum.Parse throw.
            if (!string.IsNullOrEmpty(userSettings["Priority"]))
            {
                priority = (MailPriority) Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
            }
            return new ApprovedRequestForItemViewLetter
            {
                User = user,
                ApprovedUser = approvedUser,
                ItemViewLink = itemViewLink,
                Comment = comment,
                Priority = priority,
                Settings = userSettings,
                IsApproved = isApproved
            };
        }
    }
}
