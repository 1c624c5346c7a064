using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace TalleRex.EnterpriseServer.Base.Common
{
    /// <summary>
    ///     Masking for secrets stored as opaque JSON blobs (provider settings & credentials).
    ///     EnterpriseServer.Base shows them as '********' and, on the way back, restores the stored value for any
    ///     unchanged '********' received — so a portal edit cannot wipe the secrets. A new secret must NOT be exactly
    ///     the 8-char mask, otherwise it would be resolved instead of being saved.
    /// </summary>
    public static class SecretMask
    {
        /// <summary>
        /// Any incoming string equal to this is read as keep-existing, so a real secret cannot have
        /// this exact value.
        /// </summary>
        public const string Value = "********";

        public const string VaultPlaceholder = "**********";

        /// <summary>
        ///     A value is exactly the mask. Detection only, NOT a masking function: a real secret equal to the mask
        ///     cannot be told apart from it and is treated as keep-existing.
        /// </summary>
        public static bool IsMask(string value) => value == Value;

        /// <summary>
        /// Null and empty pass through unchanged, so an unset secret still reads as unset.
        /// </summary>
        public static string Mask(string value) => string.IsNullOrEmpty(value) ? value : Value;

        /// <summary>
        ///     Restores the stored value when the client sent the placeholder back unchanged.
        /// </summary>
        public static string Resolve(string incoming, string stored) => IsMask(incoming) ? stored : incoming;

        /// <summary>
        /// Key-name heuristic, case-insensitive; e.g. "AdminPassword", "ApiKey" and "EventHub"
        /// match, and "storage" must match exactly.
        /// </summary>
        public static bool IsSecretName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            var lower = name.ToLowerInvariant();

            return lower.Contains("pass") || lower.Contains("secret") || lower.Contains("apikey") ||
                   lower.Contains("token") || lower.Contains("connectionstring") || lower.Contains("primarykey") ||
                   lower.EndsWith("hub", StringComparison.Ordinal) || lower == "storage";
        }

        /// <summary>
        ///     Masks every secret VALUE inside a JSON setting string (recursively, by key name), so it can be sent to
        ///     the portal. Non-empty secrets become <see cref="Value" /> — EMPTY secrets are left empty (an unset secret
        ///     must read back as empty); if the JSON can't be parsed the whole thing is masked.
        /// </summary>
        public static string MaskJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return json;
            }

            JToken token;
            try
            {
                token = JToken.Parse(json);
            }
            catch (Exception)
            {
                // Text that is not JSON cannot be searched by key, so the whole string is masked.
                return Mask(json);
            }

            MaskToken(token, IsSecretName);

            return token.ToString(Newtonsoft.Json.Formatting.None);
        }

        /// <summary>
        ///     Removes every secret VALUE from a JSON setting string (recursively, by key name), replacing it with null.
        ///     Null and boolean values are left as they are; a string that isn't JSON yields null.
        /// </summary>
        public static string StripJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return json;
            }

            JToken token;
            try
            {
                token = JToken.Parse(json);
            }
            catch (Exception)
            {
                // Text that is not JSON yields null, so none of it is passed on.
                return null;
            }

            StripToken(token);

            return token.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static void StripToken(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    foreach (var property in obj.Properties())
                    {
                        // A secret key holding an object or array is nulled whole and not searched
                        // further.
                        if (IsSecretName(property.Name) &&
                            property.Value.Type != JTokenType.Null &&
                            property.Value.Type != JTokenType.Boolean)
                        {
                            property.Value = JValue.CreateNull();
                        }
                        else
                        {
                            StripToken(property.Value);
                        }
                    }

                    break;

                case JArray arr:
                    foreach (var item in arr)
                    {
                        StripToken(item);
                    }

                    break;
            }
        }

        /// <summary>
        ///     Variant of <see cref="MaskJson(string)" />: masks only the leaf values under keys <paramref name="isSecret" />
        ///     flags, and returns the original string untouched when nothing was masked. With <paramref name="maskNonJson" />
        ///     a NON-JSON string gets the whole <see cref="Value" /> mask; otherwise it is returned as it is.
        /// </summary>
        public static string MaskJson(string json, Func<string, bool> isSecret, bool maskNonJson)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return json;
            }

            JToken token;
            try
            {
                token = JToken.Parse(json);
            }
            catch (Exception)
            {
                return maskNonJson ? Mask(json) : json;
            }

            // Nothing masked: hand the original string back untouched, keeping its layout.
            return MaskToken(token, isSecret)
                ? token.ToString(Newtonsoft.Json.Formatting.None)
                : json;
        }

        /// <summary>
        ///     Masks the leaf values under a property whose NAME is flagged secret, wherever they sit below it.
        /// </summary>
        private static bool MaskLeaves(JProperty property)
        {
            var changed = false;
            var container = property.Value as JContainer;
            // A scalar property masks its own value; a container masks every leaf below it.
            var leaves = container != null ? container.Descendants().OfType<JValue>().ToArray() : new[] { (JValue) property.Value };

            foreach (var leaf in leaves)
            {
                // Null and boolean values are left as they are.
                if (leaf.Type == JTokenType.Null || leaf.Type == JTokenType.Boolean)
                {
                    continue;
                }

                // Empty or already-masked strings are left as they are.
                if (leaf.Type == JTokenType.String && (string.IsNullOrEmpty((string) leaf) || IsMask((string) leaf)))
                {
                    continue;
                }

                // Numbers are masked too, becoming the mask string.
                leaf.Replace(new JValue(Value));
                changed = true;
            }

            return changed;
        }

        public static bool MaskToken(JToken token, Func<string, bool> isSecret)
        {
            var changed = false;

            switch (token)
            {
                case JObject obj:
                    // Replacing leaves inside the secret subtree leaves this property list
                    // unchanged during the loop.
                    foreach (var property in obj.Properties())
                    {
                        if (isSecret(property.Name))
                        {
                            changed |= MaskLeaves(property);
                        }
                        else
                        {
                            changed |= MaskToken(property.Value, isSecret);
                        }
                    }

                    break;

                case JArray arr:
                    foreach (var item in arr)
                    {
                        changed |= MaskToken(item, isSecret);
                    }

                    break;
            }

            return changed;
        }

        /// <summary>
        ///     Reverse step: where the incoming JSON holds '********' for a secret, copy the stored (current) value back in.
        ///     Matched structurally against the stored JSON; a placeholder with no stored string to restore becomes empty.
        ///     An incoming value that isn't JSON is resolved as a whole.
        /// </summary>
        public static string ResolveJson(string incomingJson, string storedJson)
        {
            // Quick exit: with no mask text anywhere, nothing needs resolving or parsing.
            if (string.IsNullOrWhiteSpace(incomingJson) || !incomingJson.Contains(Value))
            {
                return incomingJson;
            }

            JToken incoming;
            try
            {
                incoming = JToken.Parse(incomingJson);
            }
            catch (Exception)
            {
                // Non-JSON input is matched as a whole against the stored text.
                return Resolve(incomingJson, storedJson);
            }

            JToken stored = null;
            if (!string.IsNullOrWhiteSpace(storedJson))
            {
                try
                {
                    stored = JToken.Parse(storedJson);
                }
                catch (Exception)
                {
                    // Unreadable stored JSON resolves as if absent, so every mask becomes an empty
                    // string.
                    stored = null;
                }
            }

            ResolveToken(incoming, stored);

            return incoming.ToString(Newtonsoft.Json.Formatting.None);
        }

        private static void ResolveToken(JToken incoming, JToken stored)
        {
            switch (incoming)
            {
                case JObject obj:
                    var storedObj = stored as JObject;
                    foreach (var property in obj.Properties())
                    {
                        if (property.Value.Type == JTokenType.String && IsMask(property.Value.Value<string>()))
                        {
                            // Keep the stored value — or, when there is none to keep, drop the placeholder.
                            var storedChild = storedObj?[property.Name];
                            // Only a stored string or number is copied back; a missing, null or other
                            // stored value leaves an empty string, so the mask is never saved.
                            property.Value = Restored(storedChild);
                        }
                        else
                        {
                            ResolveToken(property.Value, storedObj?[property.Name]);
                        }
                    }

                    break;

                case JArray arr:
                    var storedArr = stored as JArray;
                    for (var i = 0; i < arr.Count; i++)
                    {
                        // Arrays are matched by index; items past the stored length have nothing
                        // to restore.
                        var storedItem = storedArr != null && i < storedArr.Count ? storedArr[i] : null;
                        if (arr[i].Type == JTokenType.String && IsMask(arr[i].Value<string>()))
                        {
                            arr[i] = Restored(storedItem);
                        }
                        else
                        {
                            ResolveToken(arr[i], storedItem);
                        }
                    }

                    break;
            }
        }

        /// <summary>A copy of a stored string or number, or an empty string for anything else.</summary>
        private static JToken Restored(JToken stored) =>
            stored != null && (stored.Type == JTokenType.String || stored.Type == JTokenType.Integer ||
                               stored.Type == JTokenType.Float)
                ? stored.DeepClone()
                : JValue.CreateString(string.Empty);
    }
}
