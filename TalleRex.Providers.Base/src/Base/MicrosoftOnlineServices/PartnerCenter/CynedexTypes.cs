/*
 * Plain data holders for partner customer, billing, invoice and subscription records, plus an
 * exception that carries only a message. It also has a read-only Json.NET converter that turns
 * whatever JSON token sits under a string-typed property into a string, so nested JSON can be kept
 * as raw text.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TalleRex.Providers.Base.MicrosoftOnlineServices.PartnerCenter
{
	public class CustomerPendingForDelete
	{
		public Guid TenantId { get; set; }
		public string Name { get; set; }
		public DateTime StartDeleteTime { get; set; }
	}

	/// <summary>
	/// Only takes part in reading. Any token type is flattened to text instead of failing when a
	/// string property receives an object, array, number or boolean.
	/// </summary>
	public class JsonTextJsonConverter : JsonConverter
	{
		/// <summary>
		/// Applies only to properties declared as string. Other target types are left to the
		/// serializer's normal handling.
		/// </summary>
		public override bool CanConvert(Type objectType)
		{
			return objectType == typeof(string);
		}

		/// <summary>
		/// With CanWrite false, the serializer writes strings itself and never calls WriteJson.
		/// </summary>
		public override bool CanWrite => false;

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
		{
			// Reads the whole current token, including any nested object or array, so the reader
			// ends up past it.
			var token = JToken.ReadFrom(reader);

			switch (token.Type)
			{
				case JTokenType.None:
				case JTokenType.Null:
				case JTokenType.Undefined:
					// A missing or JSON null value gives a null string, not an empty one.
					return null;
				case JTokenType.String:
					// A JSON string is returned without its quotes.
					return token.Value<string>();
				case JTokenType.Object:
				case JTokenType.Array:
					// Objects and arrays come back as compact JSON text. For example, { "a" : [1,
					// 2] } becomes {"a":[1,2]}.
					return token.ToString(Formatting.None);
				default:
					// Numbers and other scalars use the token's own text form, so 42 becomes "42".
					return token.ToString();
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
		{
			throw new NotSupportedException();
		}
	}

	public class CynedexPartnerException : Exception
	{
		public CynedexPartnerException(string errorMessage) : base(errorMessage)
		{
		}
	}

	public class PartnerBillingProfile
	{
		public string CompanyName { get; set; }
		public string Country { get; set; }
		public string BillingCurrency { get; set; }
	}

	public class PartnerInvoice
	{
		public string Id { get; set; }
		public DateTimeOffset InvoiceDate { get; set; }
		public string CurrencyCode { get; set; }
		public decimal TotalAmount { get; set; }
		public decimal PaidAmount { get; set; }
		public DateTimeOffset BillingPeriodStartDate { get; set; }
		public DateTimeOffset BillingPeriodEndDate { get; set; }
		public string PdfDownloadLink { get; set; }
		public PartnerInvoiceItem[] Items { get; set; }
	}

	public class PartnerSubscription
	{
		public string Id { get; set; }
		public string OfferId { get; set; }
		public string OfferName { get; set; }
		public string FriendlyName { get; set; }
		public int Quantity { get; set; }
		public string UnitType { get; set; }
		public DateTime CreationDate { get; set; }
		public DateTime EffectiveStartDate { get; set; }
		public DateTime CommitmentEndDate { get; set; }
		public SubscriptionStatus Status { get; set; }
		public string StatusStr { get; set; }
		public bool AutoRenewEnabled { get; set; }
		public BillingType BillingType { get; set; }
		public string OrderId { get; set; }
		public System.Collections.Generic.List<string> SecurityEmails { get; set; }
	}
}
