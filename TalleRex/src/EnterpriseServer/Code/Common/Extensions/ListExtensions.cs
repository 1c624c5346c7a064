/*
 * Adds an item to a list only when the condition is true; on false the list is left unchanged.
 */
using System.Collections.Generic;

namespace TalleRex.EnterpriseServer.Code.Common.Extensions
{
    public static class ListExtensions
    {
        public static void AddIfTrue<T>(this List<T> list, T item, bool condition)
        {
            if (condition)
            {
                list.Add(item);
            }
        }
    }
}
