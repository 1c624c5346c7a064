/*
 * Changes how Newtonsoft.Json reads each property of a serialized object, so that responses hide
 * secret and personal values. Contracts are built once per type and reused. Every wrapped value
 * provider and converter therefore holds delegates that are asked at each write whether the
 * request may see secrets and whether it came through the AI channel. Strict masking covers
 * callers without secrets and relies on the object's own masking interfaces, secret-field
 * attributes and settings-store key tests. AI masking is layered on top of it and applies only
 * while MaskForAi holds. Setters pass straight through and the converters cannot read, so
 * deserialization is unaffected.
 */
using Microsoft.AspNetCore.Http;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Base.System;
using TalleRex.EnterpriseServer.Base.Users;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace TalleRex.EnterpriseServer.BaseApiService
{
	public class SecretMaskingContractResolver : DefaultContractResolver
	{
		/// <summary>
		/// This is evaluated at every GetValue rather than at construction, so one cached resolver
		/// can serve requests with different permissions. A true result switches off both strict
		/// and AI masking.
		/// </summary>
		private readonly Func<bool> _allowSecrets;
		private readonly Func<bool> _aiChannel;

		public static bool IsAiChannel(HttpContext? context)
		{
			// Only the authentication type named by the AI API-key scheme counts; any other
			// identity, or a missing one, gives false.
			return context?.User?.Identity?.AuthenticationType == "AiApiKeyAuthentication";
		}

		public SecretMaskingContractResolver(Func<bool> allowSecrets)
			: this(allowSecrets, null)
		{
		}

		public SecretMaskingContractResolver(Func<bool> allowSecrets, Func<bool>? aiChannel)
		{
			// A null delegate becomes a permanent false: secrets are never allowed and the AI
			// channel is never assumed.
			_allowSecrets = allowSecrets ?? (() => false);
			_aiChannel = aiChannel ?? (() => false);
		}

		public static SecretMaskingContractResolver ForHttp(IHttpContextAccessor accessor)
		{
			// Secrets are allowed only when the request's Items hold the boolean true under the
			// ReturnsSecrets key. A missing entry, any other value or no current HttpContext
			// denies them.
			return new SecretMaskingContractResolver(
				() => accessor.HttpContext?.Items.TryGetValue("TalleRex.ReturnsSecrets", out object? value) == true && value is true,
				() => IsAiChannelCached(accessor.HttpContext));
		}

		// the AI-channel decision computes once per request and caches in
		// HttpContext.Items rather than recomputing on every nested object the
		// masking pass visits
		private const string AiChannelItemKey = "TalleRex.AiChannel";

		/// <summary>
		/// Without a context nothing is cached and the answer is false. A non-bool value stored
		/// under the key is ignored and overwritten with a fresh result.
		/// </summary>
		private static bool IsAiChannelCached(HttpContext? context)
		{
			if (context == null)
				return false;
			if (context.Items.TryGetValue(AiChannelItemKey, out object? cached) && cached is bool known)
				return known;
			bool value = IsAiChannel(context);
			context.Items[AiChannelItemKey] = value;
			return value;
		}

		public bool MaskForAi()
		{
			// AI masking needs both conditions, so an AI-channel request that also carries the
			// ReturnsSecrets permission is served unmasked.
			return _aiChannel() && !_allowSecrets();
		}

		protected override JsonContract CreateContract(Type objectType)
		{
			JsonContract contract = base.CreateContract(objectType);

			// A converter already on the contract is kept as it is, and the AI converters are
			// never stacked on top of it.
			if (contract.Converter != null)
				return contract;

			// Only JToken and Uri types without a built-in converter get an AI converter. Its
			// CanWrite decides at each write whether it takes over.
			if (contract.InternalConverter == null && typeof(JToken).IsAssignableFrom(objectType))
				contract.Converter = new AiJTokenConverter(MaskForAi);
			else if (contract.InternalConverter == null && typeof(Uri).IsAssignableFrom(objectType))
				contract.Converter = new AiUriConverter(MaskForAi);
			return contract;
		}

		protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
		{
			IList<JsonProperty> properties = base.CreateProperties(type, memberSerialization);

			// These checks decide whether the object itself can supply strict masks (for strings
			// and objects) or report stored secrets (for UseExisting flags).
			bool hasStrictSecrets = typeof(ISecretMaskable).IsAssignableFrom(type);
			bool tracksPresence = typeof(ISecretPresence).IsAssignableFrom(type);

			(JsonProperty? keyProperty, JsonProperty? valueProperty) = FindPair(properties);
			// The key providers are captured so the AI masks below can read the sibling key of the
			// same instance at write time and choose the mask by that key.
			IValueProvider? pairKeyProvider = keyProperty?.ValueProvider;
			(JsonProperty? objectKeyProperty, JsonProperty? objectValueProperty) = FindObjectPair(properties);
			IValueProvider? objectPairKeyProvider = objectKeyProperty?.ValueProvider;
			bool hasObjectSecrets = typeof(ISecretObjectMaskable).IsAssignableFrom(type);

			// This is collected before the loop so a UseExisting flag can find its secret field in
			// whatever order the two are declared. It is keyed by the member's own name, not the
			// JSON name.
			Dictionary<string, IValueProvider> alreadyMasked = properties
				.Where(p => p.Readable && p.ValueProvider != null && IsSecretField(p))
				.ToDictionary(p => p.UnderlyingName!, p => p.ValueProvider!);

			foreach (JsonProperty property in properties)
			{
				if (!property.Readable || property.ValueProvider == null)
					continue;

				string name = property.UnderlyingName!;

				// Attribute-classified secret fields take precedence over every rule below. The
				// strict mask turns them into null whenever secrets are not allowed, and with
				// secrets allowed the raw value is returned untouched.
				if (alreadyMasked.ContainsKey(name))
				{
					property.ValueProvider = new MaskingValueProvider(property.ValueProvider, _allowSecrets, (_, _) => null!, MaskForAi, null);
					continue;
				}

				// Example: a false UseExistingToken next to a secret field Token that holds real
				// text reads as true for a caller without secrets. If Token is empty or already
				// masked, the flag reads as false.
				if (property.PropertyType == typeof(bool) &&
				    name.StartsWith("UseExisting", StringComparison.Ordinal) &&
				    alreadyMasked.TryGetValue(name["UseExisting".Length..], out IValueProvider? secretProvider))
				{
					property.ValueProvider = new UseExistingValueProvider(
						property.ValueProvider,
						target => IsStored(secretProvider.GetValue(target)),
						_allowSecrets);
				}
				else if (tracksPresence && property.PropertyType == typeof(bool) &&
				    name.StartsWith("UseExisting", StringComparison.Ordinal))
				{
					property.ValueProvider = new UseExistingValueProvider(
						property.ValueProvider,
						target => ((ISecretPresence)target).IsSecretStored(name),
						_allowSecrets);
				}
				else if (AiSecretNames.IsPersonalMember(name))
				{
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, null, MaskForAi, (_, _) => null!);
				}
				else if (property.PropertyType == typeof(string))
				{
					// The object's own MaskSecret runs first for callers without secrets, and the
					// AI mask then works on its result. A null result skips the AI step.
					Func<object, object, object>? strictMask = null;
					if (hasStrictSecrets)
						strictMask = (target, value) => ((ISecretMaskable)target).MaskSecret(name, (string)value);

					Func<object, bool>? maySecret = null;
					Func<object, object, object> aiMask;
					// The order of choices matters. A member whose own name marks it secret is
					// fully masked even when it is also a pair value; only otherwise does the
					// sibling key decide.
					if (AiSecretNames.IsSecretMember(name))
					{
						aiMask = (_, value) => SecretMask.Mask((string)value!);
					}
					else if (ReferenceEquals(property, valueProperty))
					{
						// pairs show the mask keyed by a secret name; plain keys keep
						// their values readable
						aiMask = (target, value) => AiSecretNames.IsSecretKey(pairKeyProvider!.GetValue(target) as string)
							? SecretMask.Mask((string)value!)
							: AiSecretNames.MaskText((string)value!);
					}
					else
					{
						aiMask = (_, value) => AiSecretNames.MaskText((string)value!);
						// This test is passed as aiNeeds, so MaskText runs only on text that
						// MayHoldSecret flags. Secret members and pair values are masked
						// unconditionally.
						maySecret = value => AiSecretNames.MayHoldSecret(value as string);
					}

					property.ValueProvider = new MaskingValueProvider(property.ValueProvider, _allowSecrets, strictMask, MaskForAi, aiMask, maySecret);
				}
				else if (property.PropertyType == typeof(string[]))
				{
					// Collection members get no strict mask. In AI responses their elements are
					// masked by member name or entry key, and the result is built into a new
					// collection.
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, null, MaskForAi,
						(_, value) => AiSecretNames.MaskStrings(name, (string[])value!).ToArray());
				}
				else if (property.PropertyType == typeof(List<string>))
				{
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, null, MaskForAi,
						(_, value) => AiSecretNames.MaskStrings(name, (List<string>)value!).ToList());
				}
				else if (property.PropertyType == typeof(Dictionary<string, string>))
				{
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, null, MaskForAi,
						(_, value) => MaskDictionary((Dictionary<string, string>)value!));
				}
				else if (property.PropertyType == typeof(Dictionary<string, object>))
				{
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, null, MaskForAi,
						(_, value) => MaskDictionary((Dictionary<string, object>)value!));
				}
				else if (property.PropertyType == typeof(byte[]) && AiSecretNames.IsSecretMember(name))
				{
					// Binary secret members become null in AI responses only. A byte array without
					// a secret member name is written unchanged.
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, null, MaskForAi, (_, _) => null!);
				}
				else if (property.PropertyType == typeof(object))
				{
					// For the AI pass a value counts as secret when its own name is a secret
					// member, or when it is the object value of a pair whose key IsSecretKey
					// accepts, such as a ParameterValue beside such a ParameterName.
					Func<object, object, object>? hasStrictMask = null;
					if (hasObjectSecrets)
						hasStrictMask = (target, value) => ((ISecretObjectMaskable)target).MaskSecretValue(name, value);

					bool isPairValue = ReferenceEquals(property, objectValueProperty);
					bool ownName = AiSecretNames.IsSecretMember(name);
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets, hasStrictMask, MaskForAi,
						(target, value) => MaskObjectForAi(value, ownName ||
							isPairValue && AiSecretNames.IsSecretKey(objectPairKeyProvider?.GetValue(target) as string)));
				}
				else if (property.PropertyType == typeof(string[][]))
				{
					// Only settings-store types get a strict mask, which blanks the values under
					// secret keys. Other string[][] members get only the AI pair mask.
					Func<string, bool>? isSecret = SettingsStoreSecrets(type);
					property.ValueProvider = new MaskingValueProvider(
						property.ValueProvider, _allowSecrets,
						isSecret == null
							? (Func<object, object, object>?)null
							: (target, value) => HidePairs((string[][])value!, isSecret), MaskForAi, (_, value) => MaskPairs((string[][])value!));
				}
			}

			return properties;
		}

		/// <summary>
		/// True when the property is one of the classified secret fields
		/// (<see cref="SecretFields.AttributeTypes"/>).
		/// </summary>
		public static bool IsSecretField(JsonProperty property)
		{
			// One attribute from the configured set, declared or inherited, is enough to classify
			// the member. A property without an attribute provider never counts.
			return property.AttributeProvider != null
				&& SecretFields.AttributeTypes.Any(t => property.AttributeProvider.GetAttributes(t, inherit: true).Any());
		}

		internal static bool IsStored(object? value)
		{
			switch (value)
			{
				// A string equal to the mask counts as not stored, so already-masked text never
				// reports a secret.
				case string text: return !string.IsNullOrEmpty(text) && !SecretMask.IsMask(text);
				case byte[] data: return data.Length > 0;
				default: return value != null;
			}
		}

		/// <summary>
		/// Pairs are tried in this order and the first complete pair wins. For example, a type with
		/// Key, Name and Value strings pairs Key with Value.
		/// </summary>
		private static readonly (string key, string value)[] PairNames = new[]
		{
			("Key", "Value"),
			("Name", "Value"),
			("PropertyName", "PropertyValue"),
			("SettingName", "SettingValue"),
		};

		private static (JsonProperty? key, JsonProperty? value) FindPair(IList<JsonProperty> properties)
		{
			foreach ((string keyName, string valueName) in PairNames)
			{
				// Both halves must be readable string properties. If Value has another type, this
				// pair fails and the search moves on.
				JsonProperty? key = properties.FirstOrDefault(p => p.UnderlyingName == keyName && p.PropertyType == typeof(string) && p.Readable);
				JsonProperty? value = properties.FirstOrDefault(p => p.UnderlyingName == valueName && p.PropertyType == typeof(string) && p.Readable);
				if (key != null && value != null)
					return (key, value);
			}

			return (null, null);
		}

		/// <summary>
		/// This extends the string pairs with names for object-typed values. FindObjectPair needs a
		/// string key and an object value.
		/// </summary>
		private static readonly (string key, string value)[] ObjectPairNames = PairNames.Concat(new[]
		{
			("ParameterName", "ParameterValue"),
			("ParameterId", "ParameterValue"),
			("Caption", "Value"),
		}).ToArray();

		private static (JsonProperty? key, JsonProperty? value) FindObjectPair(IList<JsonProperty> properties)
		{
			foreach ((string keyName, string valueName) in ObjectPairNames)
			{
				JsonProperty? key = properties.FirstOrDefault(p => p.UnderlyingName == keyName && p.PropertyType == typeof(string) && p.Readable);
				JsonProperty? value = properties.FirstOrDefault(p => p.UnderlyingName == valueName && p.PropertyType == typeof(object) && p.Readable);
				if (key != null && value != null)
					return (key, value);
			}

			return (null, null);
		}

		/// <summary>
		/// Secret non-string values become the fixed mask text, which changes their JSON type to
		/// string. Booleans are never masked, and non-secret strings still go through MaskText.
		/// </summary>
		private static object? MaskObjectForAi(object? value, bool secret)
		{
			switch (value)
			{
				case null:
					return null;
				case Newtonsoft.Json.Linq.JToken:
					return secret ? "********" : value;
				case string text:
					return secret ? SecretMask.Mask(text) : AiSecretNames.MaskText(text);
				case bool:
					return value;
				case IConvertible:
					return secret ? "********" : value;
				default:
					return secret ? "********" : value;
			}
		}

		/// <summary>
		/// Returns the key test of the settings store the type derives from, checking UserSettings
		/// first. Null means the type gets no strict pair masking.
		/// </summary>
		internal static Func<string, bool>? SettingsStoreSecrets(Type type)
		{
			if (typeof(UserSettings).IsAssignableFrom(type))
				return UserSettings.IsSecretKey;

			if (typeof(SystemSettings).IsAssignableFrom(type))
				return SystemSettings.IsSecretKey;

			return null;
		}

		/// <summary>
		/// Null pairs and pairs with fewer than two items pass through. For example, {k, v, x} with
		/// isSecret(k) true becomes {k, "", x}, so items after the value are kept.
		/// </summary>
		internal static string[][] HidePairs(string[][] pairs, Func<string, bool> isSecret)
		{
			return pairs
				.Select(pair => pair != null && pair.Length >= 2 && isSecret(pair[0])
					? new[] { pair[0], string.Empty }.Concat(pair.Skip(2)).ToArray()
					: pair)
				.ToArray();
		}

		/// <summary>
		/// Unlike HidePairs, every pair of two or more items is rewritten. Values under secret keys
		/// get the full mask and all others go through MaskText.
		/// </summary>
		internal static string[][] MaskPairs(string[][] pairs)
		{
			return pairs
				.Select(pair => pair != null && pair.Length >= 2
					? new[] { pair[0], AiSecretNames.IsSecretKey(pair[0]) ? SecretMask.Mask(pair[1]) : AiSecretNames.MaskText(pair[1]) }.Concat(pair.Skip(2)).ToArray()
					: pair)
				.ToArray();
		}

		public static Dictionary<string, TValue> MaskDictionary<TValue>(Dictionary<string, TValue> dictionary)
		{
			// The comparer tells dictionaries apart by reference, so two distinct dictionaries
			// with equal contents are both visited.
			return MaskDictionary(dictionary, new HashSet<object>(ReferenceEqualityComparer.Instance));
		}

		// the seen set breaks reference cycles
		private static Dictionary<string, TValue> MaskDictionary<TValue>(Dictionary<string, TValue> dictionary, HashSet<object> seen)
		{
			// Visited dictionaries are never removed from the set. A dictionary reached a second
			// time in the same pass, whether through a cycle or a shared reference, is written as
			// null.
			seen.Add(dictionary);
			// The copy keeps the source's key comparer, so lookups behave the same on the masked
			// result.
			Dictionary<string, TValue> masked = new(dictionary.Count, dictionary.Comparer);
			foreach (KeyValuePair<string, TValue> entry in dictionary)
			{
				object? value = entry.Value;
				// Nested dictionaries of either shape are masked recursively. Any other value goes
				// to MaskEntry together with its own key.
				if (value is Dictionary<string, object> nested)
					value = seen.Contains(nested) ? null : MaskDictionary(nested, seen);
				else if (value is Dictionary<string, string> nestedText)
					value = seen.Contains(nestedText) ? null : MaskDictionary(nestedText, seen);
				else
					value = AiSecretNames.MaskEntry(entry.Key, value);
				// The result is cast back to TValue, so for a string dictionary MaskEntry has to
				// return a string or null.
				masked[entry.Key] = (TValue)value!;
			}
			return masked;
		}

		private sealed class UseExistingValueProvider : IValueProvider
		{
			private readonly IValueProvider _inner;
			private readonly Func<object, bool> _isStored;
			private readonly Func<bool> _allowSecrets;

			public UseExistingValueProvider(IValueProvider inner, Func<object, bool> isStored, Func<bool> allowSecrets)
			{
				_inner = inner;
				_isStored = isStored;
				_allowSecrets = allowSecrets;
			}

			public void SetValue(object target, object? value) => _inner.SetValue(target, value);

			public object? GetValue(object target)
			{
				object? value = _inner.GetValue(target);
				// A true flag is never changed. For a caller without secrets, a false flag is
				// replaced by whether a secret is stored.
				return value is true || _allowSecrets() ? value : _isStored(target);
			}
		}

		/// <summary>
		/// Applies up to two masks in sequence: the strict mask, which permission can bypass
		/// entirely, then the AI mask, which is gated by the optional aiNeeds test and by
		/// MaskForAi.
		/// </summary>
		private sealed class MaskingValueProvider : IValueProvider
		{
			private readonly IValueProvider _inner;
			private readonly Func<bool> _allowSecrets;
			private readonly Func<object, object, object>? _mask;
			private readonly Func<bool> _maskForAi;
			private readonly Func<object, object, object?>? _aiMask;
			private readonly Func<object?, bool>? _aiNeeds;

			public MaskingValueProvider(IValueProvider inner, Func<bool> allowSecrets, Func<object, object, object>? mask, Func<bool> maskForAi, Func<object, object, object?>? aiMask, Func<object?, bool>? aiNeeds = null)
			{
				_inner = inner;
				_allowSecrets = allowSecrets;
				_mask = mask;
				_maskForAi = maskForAi;
				_aiMask = aiMask;
				_aiNeeds = aiNeeds;
			}

			public void SetValue(object target, object? value) => _inner.SetValue(target, value);

			public object? GetValue(object target)
			{
				object? value = _inner.GetValue(target);
				// Null values skip both masks.
				if (value == null)
					return null;
				// When a strict mask exists, allowed secrets return the raw value at once. Without
				// one, the AI step still checks permission through MaskForAi.
				if (_mask != null)
				{
					if (_allowSecrets())
						return value;

					value = _mask(target, value);
				}

				// aiNeeds inspects the value left after strict masking, and the AI mask receives
				// that same value.
				if (_aiMask != null && value != null && (_aiNeeds == null || _aiNeeds(value)) && _maskForAi())
					return _aiMask(target, value);

				return value;
			}
		}

		private sealed class AiUriConverter : JsonConverter
		{
			private readonly Func<bool> _maskForAi;

			public AiUriConverter(Func<bool> maskForAi)
			{
				_maskForAi = maskForAi;
			}

			public override bool CanRead => false;

			/// <summary>
			/// The serializer checks this at each write. When it is false, the Uri is written by
			/// the default handling, unmasked.
			/// </summary>
			public override bool CanWrite => _maskForAi();

			public override bool CanConvert(Type objectType) => typeof(Uri).IsAssignableFrom(objectType);

			public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
			{
				// A null result from MaskUri is written as JSON null.
				writer.WriteValue(AiSecretNames.MaskUri((Uri)value!)?.OriginalString);
			}

			public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		private sealed class AiJTokenConverter : JsonConverter
		{
			private readonly Func<bool> _maskForAi;

			public AiJTokenConverter(Func<bool> maskForAi)
			{
				_maskForAi = maskForAi;
			}

			public override bool CanRead => false;

			public override bool CanWrite => _maskForAi();

			public override bool CanConvert(Type objectType) => typeof(JToken).IsAssignableFrom(objectType);

			public override void WriteJson(JsonWriter writer, object? value, JsonSerializer serializer)
			{
				// Masks a deep copy so the caller's token stays intact. MaskToken runs first with
				// the secret-key test, then every remaining string value goes through MaskUrls,
				// and only changed strings are replaced.
				JToken token = ((JToken)value!).DeepClone();
				SecretMask.MaskToken(token, AiSecretNames.IsSecretKey);
				IEnumerable<JValue?> values = token is JContainer container
					? container.Descendants().OfType<JValue>()
					: new[] { token as JValue };
				foreach (JValue? text in values.Where(v => v != null && v.Type == JTokenType.String).ToList())
				{
					string original = (string)text!.Value!;
					string masked = AiSecretNames.MaskUrls(original);
					if (masked != original)
						text.Value = masked;
				}
				// The serializer's converters are passed on so nested values keep the same custom
				// handling.
				token.WriteTo(writer, serializer.Converters.ToArray());
			}

			public override object? ReadJson(JsonReader reader, Type objectType, object? existingValue, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
