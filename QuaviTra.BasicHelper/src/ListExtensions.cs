using System.Collections.Generic;

namespace QuaviTra.NetStd.HelperFX
{
    /// <summary>
    /// Collection extensions.
    /// </summary>
    public static class ListExtensions
	{
		/// <summary>
		/// Adds the item unless the list holds it already; true if it was added.
		/// </summary>
		public static bool AddIfNotContains<T>(this IList<T> list, T item)
		{
			if (list.Contains(item))
			{
				return false;
			}

			list.Add(item);
			return true;
		}
	}
}
