/*
 * Prepares text for use inside ConnectWise condition strings. Null or empty input becomes an empty
 * string, and control characters are always rejected. Single-quoted values keep quotes and
 * backslashes, with each ' doubled (O'Brien becomes O''Brien). Double-quoted values reject " and \
 * instead of escaping them.
 */
using System;

namespace TalleRex.EnterpriseServer.Code.ConnectWise.Api;

public static class ConnectWiseCondition
{
    public static string SingleQuoted(string value)
    {
        return Check(value, true).Replace("'", "''");
    }

    public static string DoubleQuoted(string value)
    {
        return Check(value);
    }

    private static string Check(string value, bool singleQuoted = false)
    {
        if (string.IsNullOrEmpty(value))
        {
            return string.Empty;
        }

        foreach (char character in value)
        {
            if (char.IsControl(character) || (!singleQuoted && (character is '"' or '\\')))
            {
                throw new ArgumentException(
                    "The value cannot be used in a ConnectWise condition.", nameof(value));
            }
        }

        return value;
    }
}
