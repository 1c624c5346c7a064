/*
 * Turns an Exchange Online failure that says an address matches multiple entries into a localized
 * business error. TryTranslate pulls the address out of the exception chain with ExtractEmail. It
 * looks the address up in the local database through TryLookup and LookupCore, then builds either
 * the found error, which names the account and its type, or the not-found error. It returns false
 * only when there is no exception or no such address, so a failed lookup still yields a
 * translation.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Code.Data;
using TalleRex.EnterpriseServer.Code.Data.Entity;
using TalleRex.Providers.Base.Common;
using TalleRex.Providers.Base.HostedSolution;

namespace TalleRex.EnterpriseServer.Code.ExchangeOnline.ErrorHandling
{
	public class ExchangeOnlineErrorTranslator : IExchangeOnlineErrorTranslator
	{
		/// <summary>
		/// Matches the Exchange Online error that reports an address matching multiple entries
		/// and captures that address.
		/// </summary>
		private static readonly Regex MatchesMultipleEntriesRegex = new Regex(
			@"object:\s*'(?<email>[^']+)'\s+matches\s+multiple\s+entries",
			RegexOptions.IgnoreCase | RegexOptions.Compiled);

		/// <summary>
		/// These are the codes of the two outcomes. Each serves as the localization key for the
		/// message format and, written as invariant text, as the Code of the error.
		/// </summary>
		private const int AmbiguousRecipientFoundCode = -5301;
		private const int AmbiguousRecipientNotFoundCode = -5302;

		private readonly IDbContextFactory _dbContextFactory;

		public ExchangeOnlineErrorTranslator(IDbContextFactory dbContextFactory)
		{
			_dbContextFactory = dbContextFactory;
		}

		public bool TryTranslate(Exception exception, out BusinessErrorException translated)
		{
			translated = null;

			if (exception == null)
			{
				return false;
			}

			string email = ExtractEmail(exception);

			if (string.IsNullOrWhiteSpace(email))
			{
				return false;
			}

			ExchangeAccountEmailLookup hit = TryLookup(email);

			// A null hit covers both an address with no matching account and a lookup that threw.
			translated = hit != null ? BuildFound(email, hit) : BuildNotFound(email);

			return true;
		}

		/// <summary>
		/// Walks the exception chain for the ambiguous-address token: it may be in an inner
		/// exception or in the errors of a business error exception.
		/// </summary>
		private static string ExtractEmail(Exception exception)
		{
			// Levels are checked from the outermost exception inward, and the first match wins. At
			// each level the message is checked before the listed errors. The captured address is
			// the text between the quotes after object:, and the case and spacing of the
			// surrounding words are ignored.
			for (Exception current = exception; current != null; current = current.InnerException)
			{
				Match match = MatchesMultipleEntriesRegex.Match(current.Message);

				if (match.Success)
				{
					return match.Groups["email"].Value;
				}

				if (current is BusinessErrorException parsed && parsed.Errors != null)
				{
					foreach (BusinessError error in parsed.Errors)
					{
						Match errorMatch = MatchesMultipleEntriesRegex.Match(error?.Message ?? string.Empty);

						if (errorMatch.Success)
						{
							return errorMatch.Groups["email"].Value;
						}
					}
				}
			}

			return null;
		}

		private ExchangeAccountEmailLookup TryLookup(string email)
		{
			try
			{
				using var db = _dbContextFactory.Create();

				// Any exception from creating the context or running the query is swallowed and
				// treated as no match, so a database failure still leads to the not-found error.
				return db.OpenCryptoKey(d => LookupCore(d, email));
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Looks the address up by the hash of the account's primary address first, then in the
		/// account email address list, decrypting the display name in the projection.
		/// </summary>
		internal static ExchangeAccountEmailLookup LookupCore(EnterpriseServerContext db, string email)
		{
			// The address is trimmed and lower-cased with the invariant culture, so case
			// differences in the Exchange message do not change the hash.
			string normalized = email.Trim().ToLowerInvariant();
			// The hash is SHA-512 over the UTF-16 little-endian bytes of the normalized address.
			// Stored PrimaryEmailAddressHash values match only if they were made the same way.
			byte[] hash = SHA512.HashData(Encoding.Unicode.GetBytes(normalized));

			ExchangeAccountEmailLookup hit = db.ExchangeAccounts
				.AsNoTracking()
				.Where(a => a.PrimaryEmailAddressHash == hash)
				.Select(a => new ExchangeAccountEmailLookup
				{
					AccountId = a.AccountID,
					ItemId = a.ItemID,
					AccountType = (ExchangeAccountType)a.AccountType,
					DisplayName = EnterpriseServerContext.CYNEDEXDecryptString(a.DisplayName),
				})
				.FirstOrDefault();

			if (hit != null)
			{
				return hit;
			}

			// This query is the fallback for addresses that are not an account's primary one, and
			// it compares the normalized text to the stored address as is. When several rows match
			// in either query, the first row returned is used.
			return db.ExchangeAccountEmailAddresses
				.AsNoTracking()
				.Where(ea => ea.EmailAddress == normalized)
				.Select(ea => new ExchangeAccountEmailLookup
				{
					AccountId = ea.Account.AccountID,
					ItemId = ea.Account.ItemID,
					AccountType = (ExchangeAccountType)ea.Account.AccountType,
					DisplayName = EnterpriseServerContext.CYNEDEXDecryptString(ea.Account.DisplayName),
				})
				.FirstOrDefault();
		}

		internal static BusinessErrorException BuildFound(string email, ExchangeAccountEmailLookup hit)
		{
			string accountType = DescribeAccountType(hit.AccountType);
			string format = BusinessErrorCodes.Localize(AmbiguousRecipientFoundCode);

			// The localized format takes the address as {0}, the display name as {1} and the
			// account type text as {2}.
			string message = string.Format(CultureInfo.CurrentCulture, format, email, hit.DisplayName, accountType);

			return new BusinessErrorException(new[]
			{
				new BusinessError()
				{
					Code = AmbiguousRecipientFoundCode.ToString(CultureInfo.InvariantCulture),
					Message = message,
				}
			});
		}

		internal static BusinessErrorException BuildNotFound(string email)
		{
			string format = BusinessErrorCodes.Localize(AmbiguousRecipientNotFoundCode);

			// Only the address is supplied, as {0}.
			string message = string.Format(CultureInfo.CurrentCulture, format, email);

			return new BusinessErrorException(new[]
			{
				new BusinessError()
				{
					Code = AmbiguousRecipientNotFoundCode.ToString(CultureInfo.InvariantCulture),
					Message = message,
				}
			});
		}

		/// <summary>
		/// Human-readable name of the account type: the description attribute
		/// of the ExchangeAccountType value, falling back to the value name
		/// when there is none.
		/// </summary>
		private static string DescribeAccountType(ExchangeAccountType type)
		{
			// An undefined numeric value prints as a number, so no field is found and that number
			// text is returned below.
			FieldInfo field = typeof(ExchangeAccountType).GetField(type.ToString());
			string description = field?.GetCustomAttribute<DescriptionAttribute>()?.Description;

			if (!string.IsNullOrEmpty(description))
			{
				return description;
			}

			return type.ToString();
		}
	}
}
