namespace TalleRex.EnterpriseServer.Base;

/// <summary>
/// Provides helper extension methods.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Returns the type name unchanged.
    /// </summary>
    /// <param name="type">The type name to map.</param>
    /// <returns>The provided type name.</returns>
    public static string ConvertTypeToCore(this string type)
    {
        // Identity mapping: the input comes back unchanged, and a null input returns null.
        return type;
    }

    /// <summary>
    /// Returns the value associated with the specified key, or the default value if the key is not found.
    /// </summary>
    public static TValue GetValueOrDefault<TKey, TValue>(
        this IDictionary<TKey, TValue> dictionary,
        TKey key)
    {
        // A null dictionary gives default(TValue) instead of throwing. A missing key does the
        // same, e.g. 0 for int or null for a reference type.
        return dictionary is not null && dictionary.TryGetValue(key, out var value)
            ? value
            : default;
    }

    /// <summary>
    /// Returns the value associated with the specified key, or the provided default value if the key is not found.
    /// </summary>
    public static TValue GetValueOrDefault<TKey, TValue>(
        this IDictionary<TKey, TValue> dictionary,
        TKey key,
        TValue defaultValue)
    {
        // Same rule as the overload above, but defaultValue is returned for a null dictionary or a
        // missing key.
        return dictionary is not null && dictionary.TryGetValue(key, out var value)
            ? value
            : defaultValue;
    }
}
