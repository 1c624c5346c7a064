/*
 * An Identity user manager keyed by int that registers the three token providers listed under
 * their own ProviderName values. It also exposes the current user and password held by the store.
 */
using Microsoft.AspNet.Identity;
using TalleRex.EnterpriseServer;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor;
using TalleRex.WebPortal.Code.NetIdentity.TwoFactor.Providers;
using System.Collections.Generic;

namespace TalleRex.WebPortal.Code.NetIdentity
{
	public sealed class UserManagerCynedex : UserManager<UserInfo, int>
	{
		public UserManagerCynedex(IUserStore<UserInfo, int> store) : base(store)
		{
			var providers = new List<ICynedexTokenProvider>
			{
				new GoogleAuthenticatorTokenProvider(),
				new EmailTokenProvider(),
				new SmsTokenProvider()
			};
			
			providers.ForEach(p => RegisterTwoFactorProvider(p.ProviderName, p));
		}

		public UserInfo CurrentUser
		{
			// Both properties cast Store to UserStoreCynedex, so a manager built on any other
			// store throws on access.
			get => ((UserStoreCynedex)this.Store).CurrentUser;
			set => ((UserStoreCynedex)this.Store).CurrentUser = value;
		}

		public string CurrentPassword
		{
			get => ((UserStoreCynedex)this.Store).CurrentPassword;
			set => ((UserStoreCynedex)this.Store).CurrentPassword = value;
		}
	}
}
