/*
 * Builds the password reminder letter model from the user, the restore code, the geolocation data
 * for the request IP and the user's owner, who is placed in the model as the reseller.
 */
using System;
using TalleRex.Base.Defer;
using TalleRex.EnterpriseServer.Base.MailTemplate.Models;
using TalleRex.EnterpriseServer.Base.Servers;
using TalleRex.EnterpriseServer.Base.Users;
using TalleRex.EnterpriseServer.Code.Servers;
using TalleRex.EnterpriseServer.Code.Users;

namespace TalleRex.EnterpriseServer.Code.MailTemplate.Extensions
{
	public static class PasswordReminderLetterExtension
	{
		public static PasswordReminderLetter GetModel(UserInfoInternal user, string restoreCode, IUserController userController, Defer<IServerController> serverController, string ip)
		{
			if (userController is null) throw new ArgumentNullException(nameof(userController));
			if (user is null) throw new ArgumentNullException(nameof(user));
			// An empty restore code is rejected like a null one, and both raise
			// ArgumentNullException.
			if (string.IsNullOrEmpty(restoreCode)) throw new ArgumentNullException(nameof(restoreCode));

			// The geolocation and owner lookups run only after all three argument checks have
			// passed.
			var ipGeolocationData = serverController.Value.GetIPGelocationDataForMailTemplate(ip);
			var resellerUser = userController.GetUser(user.OwnerId);
			return new PasswordReminderLetter
			{
				Email = true,
				User = user,
				RestoreCode = restoreCode,
				Location = ipGeolocationData,
				Reseller = resellerUser
			};
		}
	}
}
