/*
 * Builds the model for a letter reporting the outcome of a request to view an item, reading the
 * mail priority from the first user's letter settings. The user argument must not be null, since
 * its UserId is read at once.
 */
using System;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;
using TalleRex.Base.Defer;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public class ApprovedRequestForItemViewLetterExtension
    {
        public static ApprovedRequestForItemViewLetter GetModel(UserInfo user, UserInfo approvedUser, string itemViewLink, string comment, bool isApproved, string itemName, Defer<IUserController> userController)
        {
            var settings = userController.Value.GetUserSettings(user.UserId, "ApprovedRequestForItemViewLetter");

            MailPriority priority = global::System.Net.Mail.MailPriority.Normal;
            // An empty or missing setting keeps Normal.
            if (!String.IsNullOrEmpty(settings["Priority"]))
            {
                // Parsing ignores case, so "high" gives MailPriority.High. A numeric string such
                // as "2" also parses, and text naming no member throws ArgumentException.
                priority = (MailPriority)Enum.Parse(typeof(MailPriority), settings["Priority"], true);
            }

            return new ApprovedRequestForItemViewLetter
            {
                User = user,
                ApprovedUser = approvedUser,
                ItemViewLink = itemViewLink,
                Comment = comment,
                Priority = priority,
                Settings = settings,
                IsApproved = isApproved,
                ItemName = itemName
            };
        }
    }
}
