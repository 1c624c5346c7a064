using System;
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Common;

/// <summary>
/// Random picks from a list (CloudServicePool spreads its calls over the working cloud-folder services this way).
/// </summary>
public static class CollectionRandomExtensions
{
    /// <summary>
    /// One element chosen uniformly at random; an empty list throws, as there is nothing to pick.
    /// </summary>
    public static T Random<T>(this IReadOnlyList<T> list)
    {
        ArgumentNullException.ThrowIfNull(list);
        if (list.Count == 0)
        {
            throw new InvalidOperationException("The list is empty.");
        }

        return list[global::System.Random.Shared.Next(list.Count)];
    }
}
