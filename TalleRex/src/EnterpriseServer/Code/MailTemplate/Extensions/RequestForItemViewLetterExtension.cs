/*
 * Builds the model for a letter asking an owner to let a user view items, in two variants: one for
 * tagged items and one for a gallery album. Both read the letter settings with the fixed arguments
 * 1 and 1 rather than from any user passed in. Both take the mail priority from those settings and
 * store the linked item type as its enum name, so they differ only in how the tag text is filled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.CoreEnterpriseServer;
using TalleRex.CoreEnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.CoreEnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.CoreEnterpriseServer.Code.MailTemplate.Models;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
    public static class RequestForItemViewLetterExtension
    {
        public static RequestForItemViewLetter GetModel(UserInfo user, UserInfo owner, UserInfo requestUser, List<TaggedItem> taggedItems, string confirmPageUrl, LinkedItemType linkedItemType, Lazy<IUserController> userController)
        {
            var userSettings = userController.Value.GetUserSettings(1, 1, "RequestForItemViewLetter");
            var priority = MailPriority.Normal;
            // An empty Priority setting keeps Normal; other values are parsed ignoring case, and a
            // name that is not a MailPriority member throws.
            if (!string.IsNullOrEmpty(userSettings["Priority"]))
            {
                priority = (MailPriority) Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
            }
            return new RequestForItemViewLetter
            {
                User = user,
                Owner = owner,
                RequestUser = requestUser,
                TagTypes = string.Join(",", taggedItems.Select(ti => ti.TagType).Distinct()),
                ConfirmPageUrl = confirmPageUrl,
                LinkedItemType = linkedItemType.ToString(),
                Priority = priority,
                Settings = userSettings
            };
        }

        public static RequestForItemViewLetter GetAlbumModel(UserInfo user, UserInfo owner, UserInfo requestUser, GalleryAlbumViewModel album, string confirmPageUrl, LinkedItemType linkedItemType, Lazy<IUserController> userController)
        {
            // Settings are looked up exactly as in GetModel, so both variants get the same
            // priority.
            var userSettings = userController.Value.GetUserSettings(1, 1, "RequestForItemViewLetter");
            var priority = MailPriority.Normal;
            if (!string.IsNullOrEmpty(userSettings["Priority"]))
            {
                priority = (MailPriority) Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
            }
            return new RequestForItemViewLetter
            {
                User = user,
                Owner = owner,
                RequestUser = requestUser,
                TagTypes = "No tags for album",
                ConfirmPageUrl = confirmPageUrl,
                LinkedItemType = linkedItemType.ToString(),
                Priority = priority,
                Settings = userSettings
            };
        }
    }
}
