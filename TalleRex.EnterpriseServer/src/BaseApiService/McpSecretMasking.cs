using ModelContextProtocol;
using ModelContextProtocol.Protocol;
using ModelContextProtocol.Server;
using TalleRex.EnterpriseServer.Base.Common;
using TalleRex.EnterpriseServer.Controllers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization.Metadata;
using System.Threading.Tasks;

namespace TalleRex.EnterpriseServer.BaseApiService
{
    /// <summary>
    /// Masks secrets in everything the MCP endpoint returns, while leaving the internal
    /// DTOs untouched for the rest of the application.
    /// </summary>
    public static class McpSecretMasking
    {
        /// <summary>
        /// Serializer options whose type info has the masking modifier applied.
        /// </summary>
        public static JsonSerializerOptions SerializerOptions => LazyOptions.Value;

        /// <summary>
        /// Filter that masks every tool result before it is returned.
        /// </summary>
        public static McpRequestHandler<CallToolRequestParams, CallToolResult> CallToolFilter(
            McpRequestHandler<CallToolRequestParams, CallToolResult> next) =>
            async (request, cancellationToken) =>
            {
                CallToolResult result = await next(request, cancellationToken);
                // The tool name chooses between free-text and JSON masking; a request without
                // params yields null, and the result is then masked as a DTO.
                return Mask(result, request?.Params?.Name);
            };

        private static JsonSerializerOptions CreateSerializerOptions()
        {
            // Copies the MCP defaults so the masking resolver does not alter the library's shared
            // options instance.
            var options = new JsonSerializerOptions(McpJsonUtilities.DefaultOptions);
            // When the defaults carry no resolver, the reflection-based default is used so the
            // modifier still has type info to wrap.
            IJsonTypeInfoResolver chain = options.TypeInfoResolver ?? new DefaultJsonTypeInfoResolver();
            options.TypeInfoResolver = chain.WithAddedModifier(Modify);
            return options;
        }

        public static void Modify(JsonTypeInfo info)
        {
            // Only object contracts have properties to rewrite; collections and primitives are
            // handled through their containing property.
            if (info.Kind != JsonTypeInfoKind.Object)
                return;
            // Only the application's own types are rewritten, leaving library and framework types
            // serialized as usual.
            if (info.Type.Namespace == null || !info.Type.Namespace.StartsWith("TalleRex", StringComparison.Ordinal))
                return;

            bool maskable = typeof(ISecretMaskable).IsAssignableFrom(info.Type);
            bool presence = typeof(ISecretPresence).IsAssignableFrom(info.Type);

            // May be null; the [name, value] pair branch then only applies MaskPairs without
            // hiding by stored settings.
            Func<string, bool> settingsSecrets = SecretMaskingContractResolver.SettingsStoreSecrets(info.Type);
            var members = info.Properties.Where(p => p.Get != null)
                .Select(p => (Property: p, Name: (p.AttributeProvider as MemberInfo)?.Name ?? p.Name, p.Get))
                .ToList();
            // ToDictionary throws on duplicate names, so a type must not expose two secret-marked
            // members resolving to the same member name.
            var secretValues = members.Where(m => SecretFields.IsSecretField(m.Property.AttributeProvider))
                .ToDictionary(m => m.Name, m => m.Get);
            // "Key"/"Name", "PropertyName" or "SettingName" paired with "Value", "PropertyValue"
            // or "SettingValue" model key/value settings; the value is hidden when the key is secret.
            var pairKey = members.FirstOrDefault(m => m.Name == "Key" || m.Name == "PropertyName" || m.Name == "SettingName" || m.Name == "Name");
            // When no key member exists, pairKey.Name is null and the lookup falls to
            // "SettingValue"; the pair is still ignored because pairKey.Property is null.
            var pairValue = members.FirstOrDefault(m => m.Name == (pairKey.Name == "Key" || pairKey.Name == "Name" ? "Value" : pairKey.Name == "PropertyName" ? "PropertyValue" : "SettingValue"));

            foreach ((JsonPropertyInfo property, string name, Func<object, object> getter) in members)
            {
                Type type = property.PropertyType;

                // Members explicitly marked secret are always written as null, whatever their
                // type, and no further rule runs for them.
                if (secretValues.ContainsKey(name))
                {
                    Replace(property, type, getter, mask: (_, _) => null);
                    continue;
                }

                // "UseExisting…" only says that a value is kept - it is never a value.
                if (type == typeof(bool)
                    && name.StartsWith("UseExisting", StringComparison.Ordinal)
                    && secretValues.TryGetValue(name[11..], out Func<object, object> useCurrent))
                {
                    property.Get = target => getter(target) is true || SecretMaskingContractResolver.IsStored(useCurrent(target));
                    continue;
                }

                // Without a secret sibling, a type that reports stored secrets itself answers for
                // the toggle by its member name.
                if (presence && type == typeof(bool) && name.StartsWith("UseExisting", StringComparison.Ordinal))
                {
                    string toggled = name;
                    property.Get = target => getter(target) is true || ((ISecretPresence)target).IsSecretStored(toggled);
                    continue;
                }

                // Personal members are suppressed like secrets, before any string masking, so no
                // partial mask of them is written.
                if (AiSecretNames.IsPersonalMember(name))
                {
                    Replace(property, type, getter, mask: (_, _) => null);
                    continue;
                }

                if (type == typeof(string))
                {
                    // Only the property paired with the key member gets a key getter; for a
                    // Key/Value pair, Value is fully masked when the Key reads as a secret name,
                    // and every other string gets only free-text masking.
                    Func<object, object> key = pairKey.Property != null && ReferenceEquals(pairValue.Property, property) ? pairKey.Get : null;
                    property.Get = target =>
                    {
                        if (getter(target) is not string value)
                            return null;
                        // The type's own masking runs first; the name and key rules below then
                        // still apply to its output.
                        if (maskable)
                            value = ((ISecretMaskable)target).MaskSecret(name, value);
                        return AiSecretNames.IsSecretMember(name)
                            || (key != null && AiSecretNames.IsSecretKey(key(target) as string))
                            ? SecretMask.Mask(value)
                            : AiSecretNames.MaskText(value);
                    };
                }
                else if (type == typeof(string[]))
                    Replace(property, type, getter, mask: (_, value) => AiSecretNames.MaskStrings(name, (string[])value).ToArray());
                else if (type == typeof(List<string>))
                    Replace(property, type, getter, mask: (_, value) => AiSecretNames.MaskStrings(name, (List<string>)value).ToList());
                else if (type == typeof(Dictionary<string, string>))
                    Replace(property, type, getter, mask: (_, value) => SecretMaskingContractResolver.MaskDictionary<string>((Dictionary<string, string>)value));
                else if (type == typeof(Dictionary<string, object>))
                    Replace(property, type, getter, mask: (_, value) => SecretMaskingContractResolver.MaskDictionary<object>((Dictionary<string, object>)value));
                else if (type == typeof(byte[]) && AiSecretNames.IsSecretMember(name))
                    Replace(property, type, getter, mask: (_, _) => null);
                else if (type == typeof(string[][]))
                    // Settings passed as [name, value] string pairs.
                    Replace(property, type, getter, mask: (_, value) =>
                    {
                        var pairs = (string[][])value;
                        // Pairs whose names are stored secrets are hidden first, then the
                        // remaining pairs are masked.
                        return SecretMaskingContractResolver.MaskPairs(settingsSecrets == null ? pairs : SecretMaskingContractResolver.HidePairs(pairs, settingsSecrets));
                    });
                else if (type == typeof(Uri))
                    Replace(property, type, getter, mask: (_, value) => AiSecretNames.MaskUri((Uri)value));
            }
        }

        /// <summary>
        /// Masks what <paramref name="property"/> values on serialization: a value
        /// type that cannot be null is never written,
        /// every other property is written with the masked value.
        /// </summary>
        private static void Replace(
            JsonPropertyInfo property, Type type, Func<object, object> inner, Func<object, object, object> mask)
        {
            // A non-nullable value type cannot be written as null, so the property is dropped from
            // the output instead of being given a value that would look real.
            if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
            {
                property.ShouldSerialize = (_, _) => false;
                return;
            }

            // A null from the original getter stays null, so the mask delegates only ever see
            // non-null values and can cast them directly.
            property.Get = target => inner(target) is object value
                ? mask(target, value)
                : null;
        }

        /// <summary>
        /// Masks secret values inside a tool result before it leaves the process.
        /// </summary>
        /// <remarks>
        /// Secret classification follows the tool's own return type: a tool that
        /// returns <c>string</c> is a pass-through, so its text content is free
        /// text and gets the free-text masking. Every other tool returns a DTO
        /// whose serialized form must stay valid JSON, so its text content and
        /// structured content are masked as JSON nodes.
        /// </remarks>
        public static CallToolResult Mask(CallToolResult result, string toolName = null)
        {
            if (result is null)
                return null;

            bool freeText = IsTextTool(toolName);

            // Only text blocks are touched; images and other content kinds pass through unchanged.
            foreach (TextContentBlock block in result.Content?.OfType<TextContentBlock>() ?? Enumerable.Empty<TextContentBlock>())
                block.Text = MaskTextBlock(block.Text, freeText);

            // Structured content is always masked as JSON, even for text tools.
            if (result.StructuredContent != null)
                result.StructuredContent = JsonSerializer.SerializeToElement(MaskNode(JsonNode.Parse(result.StructuredContent.Value.GetRawText())));

            return result;
        }

        /// <summary>
        /// Masks one text content block. Blocks that contain free text - a legitimate
        /// string return value - are masked as text only; other blocks are masked
        /// as JSON when they parse as JSON and as text otherwise.
        /// </summary>
        public static string MaskTextBlock(string text, bool freeText)
        {
            if (string.IsNullOrEmpty(text))
                return text;

            if (freeText)
                return AiSecretNames.MaskText(text);

            JsonNode node;
            try
            {
                // Plain text from a DTO tool, such as an error message, fails to parse and falls
                // back to free-text masking.
                node = JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return AiSecretNames.MaskText(text);
            }

            // A serialized DTO must stay valid JSON.
            return node != null
                ? MaskNode(node)?.ToJsonString(SerializerOptions)
                : text;
        }

        /// <summary>
        /// Masks a JSON node in place, keeping its shape: every string inside a secret
        /// member is replaced by the mask, other strings get the free-text masking,
        /// while containers are traversed.
        /// </summary>
        public static JsonNode MaskNode(JsonNode node)
        {
            switch (node)
            {
                case JsonObject obj:
                    // The entries are copied first because assigning obj[key] while enumerating
                    // the object itself would change the collection during enumeration.
                    foreach (KeyValuePair<string, JsonNode> entry in obj.ToList())
                    {
                        // Everything under a secret-named member is masked wholesale, nested
                        // objects and arrays included; elsewhere only strings get free-text
                        // masking.
                        JsonNode masked = AiSecretNames.IsSecretMember(entry.Key)
                            ? MaskAll(entry.Value)
                            : MaskNode(entry.Value);
                        // Reference comparison: a node is written back only when masking produced
                        // a new node.
                        if (masked != entry.Value)
                            obj[entry.Key] = masked;
                    }
                    return obj;

                case JsonArray array:
                    for (int i = 0; i < array.Count; i++)
                    {
                        JsonNode masked = MaskNode(array[i]);
                        if (masked != array[i])
                            array[i] = masked;
                    }
                    return array;

                case JsonValue value:
                    if (value.TryGetValue(out string text))
                    {
                        string masked = AiSecretNames.MaskText(text);
                        // Returning the same node when nothing changed lets the caller skip
                        // reassigning it, which would otherwise detach and reattach the node for
                        // no reason.
                        if (ReferenceEquals(masked, text) || masked == text)
                            return node;

                        return JsonValue.Create(masked);
                    }
                    return node;

                default:
                    return node;
            }
        }

        private static JsonNode MaskAll(JsonNode node)
        {
            switch (node)
            {
                case JsonObject obj:
                    foreach (KeyValuePair<string, JsonNode> entry in obj.ToList())
                    {
                        JsonNode masked = MaskAll(entry.Value);
                        if (masked != entry.Value)
                            obj[entry.Key] = masked;
                    }
                    return obj;

                case JsonArray array:
                    for (int i = 0; i < array.Count; i++)
                    {
                        JsonNode masked = MaskAll(array[i]);
                        if (masked != array[i])
                            array[i] = masked;
                    }
                    return array;

                case JsonValue value:
                    // Non-strings, empty strings and values already masked stay as they are, so
                    // numbers and booleans under a secret member keep their type and a second pass
                    // changes nothing.
                    if (!value.TryGetValue(out string text) || string.IsNullOrEmpty(text) || SecretMask.IsMask(text))
                        return node;
                    return JsonValue.Create("********");

                default:
                    return node;
            }
        }

        /// <summary>
        /// The public tool methods by MCP name: the attribute's name, else the
        /// method's name.
        /// </summary>
        private static readonly Lazy<Dictionary<string, MethodInfo>> Tools = new(() =>
            typeof(esBotServiceController).Assembly.GetTypes()
                .Where(t => t.GetCustomAttribute<McpServerToolTypeAttribute>() != null)
                .SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                .Select(m => (Method: m, Attribute: m.GetCustomAttribute<McpServerToolAttribute>()))
                .Where(m => m.Attribute != null)
                .GroupBy(m => m.Attribute.Name ?? m.Method.Name, StringComparer.Ordinal)
                .ToDictionary(g => g.Key, g => g.First().Method, StringComparer.Ordinal));

        /// <summary>
        /// The tool methods by MCP name.
        /// </summary>
        public static IReadOnlyDictionary<string, MethodInfo> ToolMethods => Tools.Value;

        private static readonly Lazy<JsonSerializerOptions> LazyOptions = new(CreateSerializerOptions);

        /// <summary>
        /// Whether the tool's real return type is a plain string, i.e. its text
        /// content is pass-through free text. <see cref="Task{T}"/> wrappers are
        /// unwrapped; tools that are declared to return Task&lt;Task&lt;string&gt;&gt;
        /// are not supported and masked as a DTO.
        /// </summary>
        private static bool IsTextTool(string toolName)
        {
            // Unknown or missing tool names count as DTO tools, so their text is parsed and masked
            // as JSON when it parses.
            if (toolName == null || !Tools.Value.TryGetValue(toolName, out MethodInfo method))
                return false;

            Type returns = method.ReturnType;
            // Only one Task<> layer is unwrapped, so Task<string> counts as text; other wrappers
            // such as ValueTask<string> fall through to DTO masking.
            if (returns.IsGenericType && returns.GetGenericTypeDefinition() == typeof(Task<>))
                returns = returns.GetGenericArguments()[0];
            return returns == typeof(string);
        }
    }
}
