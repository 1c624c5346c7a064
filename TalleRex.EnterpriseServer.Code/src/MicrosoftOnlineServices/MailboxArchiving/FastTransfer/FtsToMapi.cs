/*
 * Turns a decoded fast-transfer message tree into an Aspose MapiMessage, copying properties onto
 * the new message, its recipients and its attachments, and recursing for embedded messages. Each
 * property passes through Copy, which drops skipped ids, re-encodes the value with Encode, and
 * writes untagged properties by id, while named ones get a fresh id registered in the message's
 * named-property map. One ConversionStats instance gathers counts and problem tags over every
 * Convert call on the converter, nested ones included.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Email.Mapi;

namespace TalleRex.EnterpriseServer.Code.MicrosoftOnlineServices.MailboxArchiving.FastTransfer;

/// <summary>
/// Builds an Aspose <see cref="MapiMessage"/> from a decoded <see cref="FtsMessage"/>.
/// </summary>
public sealed class FtsToMapi
{
    /// <summary>
    /// Property ids that are never copied from the source onto the new message, recipient or attachment.
    /// </summary>
    static readonly HashSet<ushort> StoreAssigned =
        [0x0FFF, 0x0FF9, 0x0FFE, 0x0FF4, 0x0FF7, 0x0FF8, 0x0FFA, 0x0FFB, 0x0FFC, 0x0FFD,
            0x0E08, 0x0E1B, 0x0E20, 0x0E21, 0x3701];

    /// <summary>
    /// Recipient tags that belong to the <c>MapiRecipient</c> object itself: email, display name and
    /// address type ride along in <c>Recipients.Add</c>, recipient type is an argument.
    /// </summary>
    static readonly HashSet<ushort> RecipientSkip =
    [
        .. StoreAssigned,
        0x3001, 0x3002, 0x3003, 0x0C15
    ];

    /// <summary>
    /// Embedded attachments call back into Convert, so Stats.Messages also counts nested messages.
    /// </summary>
    public MapiMessage Convert(FtsMessage source)
    {
        var msg = new MapiMessage();

        foreach (var p in source.Properties)
            Copy(msg, msg, p, StoreAssigned);

        foreach (var r in source.Recipients)
            AddRecipient(msg, r);

        foreach (var a in source.Attachments)
            AddAttachment(msg, a);

        Stats.Messages++;
        return msg;
    }

    void AddRecipient(MapiMessage message, FtsRecipient recipient)
    {
        // The type comes from 0x0C15 when it holds an int, else 1; only the low four bits are
        // passed, so 0x10000002 becomes 2.
        var type = recipient.Properties.FirstOrDefault(p => p is { Named: null, Id: 0x0C15 })?.Value as int? ?? 1; // MAPI_TO
        // An address in 0x39FE wins and forces SMTP; otherwise 0x3003 and 0x3002 are used, falling
        // back to an empty address and SMTP.
        var email = Str(recipient, 0x39FE) ?? Str(recipient, 0x3003) ?? "";
        var addrType = Str(recipient, 0x39FE) != null ? "SMTP" : Str(recipient, 0x3002) ?? "SMTP";

        message.Recipients.Add(email, Str(recipient, 0x3001) ?? email, addrType, (MapiRecipientType)(type & 0xF));

        // The recipient just added is taken as the last entry; RecipientSkip keeps the loop from
        // rewriting fields Add already set.
        var target = message.Recipients[message.Recipients.Count - 1];
        foreach (var p in recipient.Properties)
            Copy(message, target, p, RecipientSkip);
        Stats.Recipients++;
    }

    void AddAttachment(MapiMessage message, FtsAttachment attachment)
    {
        // The name falls back through 0x3707, 0x3704 and 0x3001, then the literal "attachment".
        var name = Att(attachment, 0x3707) as string
            ?? Att(attachment, 0x3704) as string
            ?? Att(attachment, 0x3001) as string
            ?? "attachment";

        if (attachment.EmbeddedMessage is { } embedded)
        {
            message.Attachments.Add(name, Convert(embedded));
            Stats.EmbeddedMessages++;
        }
        else
        {
            // 0x3701 is in StoreAssigned, so the body is set only here and skipped by the loop
            // below; a missing body gives an empty attachment.
            var data = Att(attachment, 0x3701) as byte[] ?? [];
            message.Attachments.Add(name, data);
        }

        var target = message.Attachments[message.Attachments.Count - 1];
        foreach (var p in attachment.Properties)
            Copy(message, target, p, StoreAssigned);
        Stats.Attachments++;
    }

    void Copy(MapiMessageItemBase owner, MapiPropertyContainer target, FtsProperty p,
        HashSet<ushort> skip)
    {
        // The skip set only applies to untagged properties; named ones are copied whatever their
        // id.
        if (p.Named == null && skip.Contains(p.Id))
        {
            Stats.Skipped++;
            return;
        }

        var (handledType, raw, values) = Encode(p);
        // A type of 0 means Encode found no supported form; the tag is recorded once and the
        // property dropped.
        if (handledType == 0)
        {
            Stats.Unsupported.Add($"0x{p.Tag:X8}");
            return;
        }

        try
        {
            if (p.Named == null)
            {
                // The tag holds the id in the upper 16 bits and the type below, e.g. id 0x0037
                // with type 0x1F gives 0x0037001F.
                var id = ((long)p.Id << 16) | handledType;
                target.SetProperty(values != null ? new MapiProperty(id, values) : new MapiProperty(id, raw!));
                Stats.Properties++;
                return;
            }

            // The map belongs to owner, the message being built, even when target is one of its
            // recipients or attachments.
            var map = owner.NamedPropertyMapping;
            var newId = map.GetNextAvailablePropertyId((MapiPropertyType)handledType);
            var property = values != null ? new MapiProperty(newId, values) : new MapiProperty(newId, raw!);
            target.SetProperty(property);
            // The stored property is read back by id so the mapping refers to the instance the
            // target holds.
            var assigned = target.Properties[newId];

            if (p.Named.Name != null)
                map.AddNamedPropertyMapping(assigned, p.Named.Name, p.Named.PropertySet);
            else
                map.AddNamedPropertyMapping(assigned, p.Named.Dispid!.Value, p.Named.PropertySet);
            Stats.NamedProperties++;
        }
        catch (Exception e)
        {
            // A failure is logged with its tag and name, and conversion goes on with the next
            // property.
            Stats.Failed.Add($"0x{p.Tag:X8} {p.Named}: {e.GetType().Name}: {e.Message}");
        }
    }

    /// <summary>
    /// Re-encodes a property value into the form <see cref="MapiProperty"/> expects: strings are
    /// written as Unicode, multi-valued properties are passed as value lists.
    /// </summary>
    private static (ushort Type, byte[]? Raw, IList<object>? Values) Encode(FtsProperty p)
    {
        var type = p.Type;
        var multi = (type & 0x1000) != 0;
        var baseType = (ushort)(type & ~0x1000);
        // Bit 0x1000 marks multi-valued; strings are base types 0x1E, 0x1F or any with 0x8000 set.
        var isString = (baseType & 0x8000) != 0 || baseType is 0x1E or 0x1F;

        if (multi)
        {
            var items = (object[])p.Value!;
            // String lists become 0x101F, null items turning into empty strings.
            if (isString)
                return (0x101F, null, [.. items.Select(i => (object)(i as string ?? ""))]);

            // 0xFB and 0x102 lists become 0x1102, null items turning into empty arrays.
            if (baseType is 0xFB or 0x102)
                return (0x1102, null, [.. items.Select(i => (object)(i as byte[] ?? []))]);

            // These types keep their type plus the multi flag; null items are dropped, so the list
            // can be shorter than the source.
            if (baseType is 0x2 or 0x3 or 0x5 or 0x14 or 0x40 or 0x48)
                return ((ushort)(baseType | 0x1000), null, [.. items.Where(i => i is not null).Cast<object>()]);

            return (0, null, null);
        }

        // Single strings, 8-bit ones too, are written as UTF-16 under 0x1F; a non-string value
        // becomes an empty string.
        if (isString)
            return (0x1F, global::System.Text.Encoding.Unicode.GetBytes(p.Value as string ?? ""), null);

        // Otherwise the original byte body is reused unchanged under its base type.
        if (p.Raw != null)
            return (baseType, p.Raw, null);

        // Fallbacks for a property hydrated without a byte body: binary-like values are taken as they are.
        if (baseType is 0x0D or 0xFB or 0x102)
            return (baseType == 0x0D ? (ushort)0x102 : baseType, p.Value as byte[] ?? [], null);

        // Any other type without a byte body is unsupported.
        return (0, null, null);
    }

    /// <summary>
    /// Nothing resets these counters between Convert calls on the same instance.
    /// </summary>
    public ConversionStats Stats { get; } = new();

    /// <summary>
    /// Finds the first untagged property with the id; a missing or non-string value gives null.
    /// </summary>
    private static string? Str(FtsRecipient recipient, ushort id) => recipient.Properties.FirstOrDefault(p => p is { Named: null } && p.Id == id)?.Value as string;

    private static object? Att(FtsAttachment attachment, ushort id) => attachment.Properties.FirstOrDefault(p => p is { Named: null } && p.Id == id)?.Value;
}

public sealed class ConversionStats
{
    public int Messages, Recipients, Attachments, EmbeddedMessages, Properties, NamedProperties, Skipped;
    public HashSet<string> Unsupported { get; } = [];
    public List<string> Failed { get; } = [];
}
