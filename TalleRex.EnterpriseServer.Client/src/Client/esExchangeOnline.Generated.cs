/*
 * Exposes server operations on Exchange Online items, mailboxes and mailbox rules as client calls,
 * each an HTTP POST to a route under esExchangeOnline whose address comes from
 * EnviromentHelper.GetUri. Most operations come in pairs: the blocking form wraps the post in
 * AsyncHelpers.RunSync, and the Async form awaits it, with both sending the same payload to the
 * same route. Every method checks IsSuccess on the response and throws the exception produced by
 * GetException when it is false. Otherwise, value-returning methods hand back response.Data
 * exactly as received. Each call builds its own request object, so the calls need no particular
 * order.
 */
using System;


namespace TalleRex.EnterpriseServer.Client
{
	/// <summary>
	/// Proxy class that provides esExchangeOnline functionality.
	/// </summary>
	public partial class esExchangeOnline : TalleRex.Base.BaseProxy.Base.ServiceProxy
	{

		/// <summary>
		/// Sets the journal email state for many identities in one post. The array is sent as
		/// given, so a null or empty identities array is not caught here and goes to the server
		/// unchanged.
		/// </summary>
		public async System.Threading.Tasks.Task SetDailyJournalEmailForMultipleUsersAsync(System.Int32 itemId, System.String[] identities, System.Boolean enabled, TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
		{
			// The anonymous object's property names become the field names of the payload.
			// Renaming one changes what the route receives even though the C# call still compiles.
			var request = new
			{
				itemId = itemId,
				identities = identities,
				enabled = enabled,
				frequency = frequency,
			};
			// Uses the non-generic SendPostRequestAsync, so no response data is read and success
			// or failure is all this method learns.
			var response = await this.SendPostRequestAsync(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/SetDailyJournalEmailForMultipleUsers"),
				data: request);
			// A failed response is never returned to the caller. GetException supplies the
			// exception that is thrown, so callers see errors only as exceptions.
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Blocking twin of EnableArchiveForMultipleMailboxesAsync that posts the same three fields
		/// to the same route, so a payload change must be made in both methods.
		/// </summary>
		public void EnableArchiveForMultipleMailboxes(System.Int32 itemId, System.Int32[] accountIds, System.Boolean enableAutoExpandingArchive)
		{
			// RunSync hands back the response of the awaited post, so this thread waits for the
			// whole round trip. The request object is built inline in the lambda instead of in a
			// local.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/EnableArchiveForMultipleMailboxes"),
				data: new
				{
					itemId = itemId,
					accountIds = accountIds,
					enableAutoExpandingArchive = enableAutoExpandingArchive,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Posts one enableAutoExpandingArchive flag together with the whole accountIds array, so
		/// per-mailbox settings cannot be expressed in a single call.
		/// </summary>
		public async System.Threading.Tasks.Task EnableArchiveForMultipleMailboxesAsync(System.Int32 itemId, System.Int32[] accountIds, System.Boolean enableAutoExpandingArchive)
		{
			var request = new
			{
				itemId = itemId,
				accountIds = accountIds,
				enableAutoExpandingArchive = enableAutoExpandingArchive,
			};
			var response = await this.SendPostRequestAsync(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/EnableArchiveForMultipleMailboxes"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Returns the Int32 that the server places in response.Data. Its meaning is set on the
		/// server side and is passed through without interpretation.
		/// </summary>
		public System.Int32 EnableDailyJournalEmail(System.Int32 itemId, System.String identity, TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
		{
			// The first type argument fixes the type of response.Data, so changing this method's
			// return type means changing it here as well.
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/EnableDailyJournalEmail"),
				data: new
				{
					itemId = itemId,
					identity = identity,
					frequency = frequency,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			// Data is read only after the success check, so a failed call throws instead of
			// returning a default value such as 0.
			return response.Data;
		}

		/// <summary>
		/// Async counterpart of EnableDailyJournalEmail with the identical payload of itemId,
		/// identity and frequency.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> EnableDailyJournalEmailAsync(System.Int32 itemId, System.String identity, TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReportFrequencyEnum frequency)
		{
			var request = new
			{
				itemId = itemId,
				identity = identity,
				frequency = frequency,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/EnableDailyJournalEmail"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Unlike EnableDailyJournalEmail, this method takes no frequency, so only itemId and
		/// identity are posted.
		/// </summary>
		public System.Int32 DisableDailyJournalEmail(System.Int32 itemId, System.String identity)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/DisableDailyJournalEmail"),
				data: new
				{
					itemId = itemId,
					identity = identity,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Same payload and route as DisableDailyJournalEmail, awaited instead of run through
		/// RunSync.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> DisableDailyJournalEmailAsync(System.Int32 itemId, System.String identity)
		{
			var request = new
			{
				itemId = itemId,
				identity = identity,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/DisableDailyJournalEmail"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// dbCheckOnly defaults to false and is always included in the body. Omitting it therefore
		/// posts false rather than leaving the field out.
		/// </summary>
		public System.Boolean IsDailyJournalEmailEnabled(System.Int32 itemId, System.String identity, System.Boolean dbCheckOnly = false)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Boolean, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/IsDailyJournalEmailEnabled"),
				data: new
				{
					itemId = itemId,
					identity = identity,
					dbCheckOnly = dbCheckOnly,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// The same default of false applies here, so both forms send identical payloads for
		/// identical arguments.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Boolean> IsDailyJournalEmailEnabledAsync(System.Int32 itemId, System.String identity, System.Boolean dbCheckOnly = false)
		{
			var request = new
			{
				itemId = itemId,
				identity = identity,
				dbCheckOnly = dbCheckOnly,
			};
			var response = await this.SendPostRequestAsync<System.Boolean, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/IsDailyJournalEmailEnabled"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Returns the report object from response.Data as given. There is no null check, so
		/// whatever Data holds on a successful response reaches the caller.
		/// </summary>
		public TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReport GetRecipientProtectionReport(System.Int32 itemId, System.String identity)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReport, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetRecipientProtectionReport"),
				data: new
				{
					itemId = itemId,
					identity = identity,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of GetRecipientProtectionReport, posting itemId and identity to the same
		/// route.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReport> GetRecipientProtectionReportAsync(System.Int32 itemId, System.String identity)
		{
			var request = new
			{
				itemId = itemId,
				identity = identity,
			};
			var response = await this.SendPostRequestAsync<TalleRex.Providers.Base.EmailSecurity.EmailSecurityRecipientProtectionReport, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetRecipientProtectionReport"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Unlike most calls here, the data argument is the bare accountId value rather than an
		/// object with named fields. For example, accountId 42 is passed as 42 itself, not as an
		/// object with an accountId property of 42.
		/// </summary>
		public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[] GetExchangeOnlineMailboxAssociatedRules(System.Int32 accountId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[], object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxAssociatedRules"),
				data: accountId));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// request is just the int copied from accountId. Wrapping it in an anonymous object would
		/// make this form send a different shape from the blocking one.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[]> GetExchangeOnlineMailboxAssociatedRulesAsync(System.Int32 accountId)
		{
			var request = accountId;
			var response = await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleInstance[], object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxAssociatedRules"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// rules is posted whole as the array of association models, with no client-side check, so
		/// a null or empty array is sent as is.
		/// </summary>
		public System.Int32 AssociateExchangeOnlineMailboxRules(System.Int32 accountId, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel[] rules)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/AssociateExchangeOnlineMailboxRules"),
				data: new
				{
					accountId = accountId,
					rules = rules,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of AssociateExchangeOnlineMailboxRules with the same accountId and rules
		/// payload.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> AssociateExchangeOnlineMailboxRulesAsync(System.Int32 accountId, TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineAssociateMailboxRuleModel[] rules)
		{
			var request = new
			{
				accountId = accountId,
				rules = rules,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/AssociateExchangeOnlineMailboxRules"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Dissociation takes rules as strings, not the model objects that
		/// AssociateExchangeOnlineMailboxRules sends, so the two payloads differ in shape under the
		/// same field name.
		/// </summary>
		public System.Int32 DissociateExchangeOnlineMailboxRules(System.Int32 accountId, System.String[] rules)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/DissociateExchangeOnlineMailboxRules"),
				data: new
				{
					accountId = accountId,
					rules = rules,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of DissociateExchangeOnlineMailboxRules, sending the string array under
		/// rules.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> DissociateExchangeOnlineMailboxRulesAsync(System.Int32 accountId, System.String[] rules)
		{
			var request = new
			{
				accountId = accountId,
				rules = rules,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/DissociateExchangeOnlineMailboxRules"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// itemId is nullable and is posted even when null, alongside isGlobalRule. Nothing here
		/// ties a null itemId to a particular value of isGlobalRule.
		/// </summary>
		public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRule(System.Nullable<System.Int32> itemId, System.Int32 mailboxRuleId, System.Boolean isGlobalRule)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxRule"),
				data: new
				{
					itemId = itemId,
					mailboxRuleId = mailboxRuleId,
					isGlobalRule = isGlobalRule,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of GetExchangeOnlineMailboxRule; a null itemId passes through to the body
		/// unchanged.
		/// </summary>
		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRuleAsync(System.Nullable<System.Int32> itemId, System.Int32 mailboxRuleId, System.Boolean isGlobalRule)
		{
			var request = new
			{
				itemId = itemId,
				mailboxRuleId = mailboxRuleId,
				isGlobalRule = isGlobalRule,
			};
			var response = await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxRule"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// The full ExchangeOnlineMailboxRule object travels in the body under mailboxRule, next to
		/// the accountId.
		/// </summary>
		public System.Int32 CreateExchangeOnlineMailboxRuleInstance(TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, System.Int32 accountId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/CreateExchangeOnlineMailboxRuleInstance"),
				data: new
				{
					mailboxRule = mailboxRule,
					accountId = accountId,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of CreateExchangeOnlineMailboxRuleInstance with the same two fields.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> CreateExchangeOnlineMailboxRuleInstanceAsync(TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, System.Int32 accountId)
		{
			var request = new
			{
				mailboxRule = mailboxRule,
				accountId = accountId,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/CreateExchangeOnlineMailboxRuleInstance"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Sends the same payload as CreateExchangeOnlineMailboxRuleInstance plus identity, posted
		/// to its own update route.
		/// </summary>
		public System.Int32 UpdateExchangeOnlineMailboxRuleInstance(TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, System.Int32 accountId, System.String identity)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/UpdateExchangeOnlineMailboxRuleInstance"),
				data: new
				{
					mailboxRule = mailboxRule,
					accountId = accountId,
					identity = identity,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of UpdateExchangeOnlineMailboxRuleInstance; all three fields must stay in
		/// step with the blocking form.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> UpdateExchangeOnlineMailboxRuleInstanceAsync(TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule mailboxRule, System.Int32 accountId, System.String identity)
		{
			var request = new
			{
				mailboxRule = mailboxRule,
				accountId = accountId,
				identity = identity,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/UpdateExchangeOnlineMailboxRuleInstance"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Reads an instance by accountId and identity and returns the same
		/// ExchangeOnlineMailboxRule type that the create and update calls send.
		/// </summary>
		public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule GetExchangeOnlineMailboxRuleInstance(System.Int32 accountId, System.String identity)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxRuleInstance"),
				data: new
				{
					accountId = accountId,
					identity = identity,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule> GetExchangeOnlineMailboxRuleInstanceAsync(System.Int32 accountId, System.String identity)
		{
			var request = new
			{
				accountId = accountId,
				identity = identity,
			};
			var response = await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRule, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMailboxRuleInstance"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// moveUp selects the direction in a single boolean. The Int32 result is passed through
		/// from response.Data as received.
		/// </summary>
		public System.Int32 MoveExchangeOnlineMailboxRule(System.Int32 accountId, System.String identity, System.Boolean moveUp)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/MoveExchangeOnlineMailboxRule"),
				data: new
				{
					accountId = accountId,
					identity = identity,
					moveUp = moveUp,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Awaited form of MoveExchangeOnlineMailboxRule with the same accountId, identity and
		/// moveUp payload.
		/// </summary>
		public async System.Threading.Tasks.Task<System.Int32> MoveExchangeOnlineMailboxRuleAsync(System.Int32 accountId, System.String identity, System.Boolean moveUp)
		{
			var request = new
			{
				accountId = accountId,
				identity = identity,
				moveUp = moveUp,
			};
			var response = await this.SendPostRequestAsync<System.Int32, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/MoveExchangeOnlineMailboxRule"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Like GetExchangeOnlineMailboxAssociatedRules, this posts itemId as a bare value rather
		/// than as a named field.
		/// </summary>
		public TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[] GetExchangeOnlineMessageClassification(System.Int32 itemId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[], object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMessageClassification"),
				data: itemId));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async System.Threading.Tasks.Task<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[]> GetExchangeOnlineMessageClassificationAsync(System.Int32 itemId)
		{
			// The bare int is kept as the request here so that both forms send the same shape.
			var request = itemId;
			var response = await this.SendPostRequestAsync<TalleRex.Providers.Base.ExchangeOnlineServices.ExchangeOnlineMailboxRuleMessageClassification[], object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetExchangeOnlineMessageClassification"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Read half of a pair with SetIsMailboxRuleAutomatic, addressing a rule by the same itemId
		/// and mailboxRuleId.
		/// </summary>
		public System.Boolean GetIsMailboxRuleAutomatic(System.Int32 itemId, System.Int32 mailboxRuleId)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync<System.Boolean, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetIsMailboxRuleAutomatic"),
				data: new
				{
					itemId = itemId,
					mailboxRuleId = mailboxRuleId,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		public async System.Threading.Tasks.Task<System.Boolean> GetIsMailboxRuleAutomaticAsync(System.Int32 itemId, System.Int32 mailboxRuleId)
		{
			var request = new
			{
				itemId = itemId,
				mailboxRuleId = mailboxRuleId,
			};
			var response = await this.SendPostRequestAsync<System.Boolean, object>(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/GetIsMailboxRuleAutomatic"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
			return response.Data;
		}

		/// <summary>
		/// Uses the non-generic post, so only the success flag is checked and nothing is returned.
		/// The boolean goes out under the field name value.
		/// </summary>
		public void SetIsMailboxRuleAutomatic(System.Int32 itemId, System.Int32 mailboxRuleId, System.Boolean value)
		{
			var response = TalleRex.Base.BaseProxy.Helpers.AsyncHelpers.RunSync(async () => await this.SendPostRequestAsync(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/SetIsMailboxRuleAutomatic"),
				data: new
				{
					itemId = itemId,
					mailboxRuleId = mailboxRuleId,
					value = value,
				}));
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
		}

		/// <summary>
		/// Awaited form of SetIsMailboxRuleAutomatic, sending the same three fields.
		/// </summary>
		public async System.Threading.Tasks.Task SetIsMailboxRuleAutomaticAsync(System.Int32 itemId, System.Int32 mailboxRuleId, System.Boolean value)
		{
			var request = new
			{
				itemId = itemId,
				mailboxRuleId = mailboxRuleId,
				value = value,
			};
			// Because the post is awaited, the returned Task faults with the GetException
			// exception when the response reports failure.
			var response = await this.SendPostRequestAsync(
				uri: this.EnviromentHelper.GetUri("esExchangeOnline/SetIsMailboxRuleAutomatic"),
				data: request);
			if (response.IsSuccess is false)
			{
				throw response.GetException();
			}
		}

	}
}
