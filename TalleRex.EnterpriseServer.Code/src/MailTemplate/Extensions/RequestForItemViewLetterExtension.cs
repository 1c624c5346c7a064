/*
 * Builds the model for a letter asking for view access, either to tagged items or to a gallery
 * album. Both methods read the "RequestForItemViewLetter" settings for one fixed pair of arguments
 * and derive the mail priority the same way. Both copy the participants, confirmation page URL and
 * item type into the model. Only the tagged-item variant fills in the requester's location, IP,
 * access reason and the password flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using TalleRex.EnterpriseServer.Base.Documentation.Gallery.Models;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.Documentation.TaggedItems;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class RequestForItemViewLetterExtension
	{
		public static RequestForItemViewLetter GetModel(UserInfo user, UserInfo owner,
			UserInfo requestUser, List<TaggedItem> taggedItems, string confirmPageUrl,
			LinkedItemType linkedItemType, string itemName, Defer<IUserController> userController, IPGeolocationData location, string reasonForAccess)
		{
			// Settings are always read for the fixed arguments 1, 1, so the recipient, owner and
			// requester do not affect template settings or priority.
			var userSettings = userController.Value.GetUserSettings(1, 1, "RequestForItemViewLetter");
			MailPriority priority = MailPriority.Normal;
			if (!String.IsNullOrEmpty(userSettings["Priority"]))
			{
				priority = (MailPriority)Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
			}

			return new RequestForItemViewLetter
			{
				User = user,
				Owner = owner,
				RequestUser = requestUser,
				TagTypes = String.Join(",", taggedItems.Select(ti => ti.TagType).Distinct().ToList()),
				ConfirmPageUrl = confirmPageUrl,
				LinkedItemType = linkedItemType.ToString(),
				ItemName = itemName,
				Priority = priority,
				Settings = userSettings,
				IP = location?.Ip ?? string.Empty,
				Location = location,
				IsPasswordItem = linkedItemType == LinkedItemType.Password,
				ReasonForAccess = reasonForAccess
			};
		}



		/// <summary>
		/// Unlike GetModel, this variant sets TagTypes to a fixed text and leaves IP, Location,
		/// ReasonForAccess and IsPasswordItem at their defaults.
		/// </summary>
		public static RequestForItemViewLetter GetAlbumModel(UserInfo user, UserInfo owner, UserInfo requestUser,
			GalleryAlbumViewModel album, string confirmPageUrl, LinkedItemType linkedItemType, 
			string itemName, Defer<IUserController> userController)
		{
			var userSettings = userController.Value.GetUserSettings(1, 1, "RequestForItemViewLetter");
			MailPriority priority = MailPriority.Normal;
			if (!String.IsNullOrEmpty(userSettings["Priority"]))
			{
				priority = (MailPriority)Enum.Parse(typeof(MailPriority), userSettings["Priority"], true);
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
				Settings = userSettings,
				ItemName = itemName
			};
		}
	}
}
