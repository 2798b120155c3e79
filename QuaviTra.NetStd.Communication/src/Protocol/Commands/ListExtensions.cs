using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    internal static class ListExtensions
    {
        /// <summary>
        /// Appends the items to the list (IList has no AddRange of its own).
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> items)
        {
            foreach (var item in items)
                list.Add(item);
        }
    }
}
