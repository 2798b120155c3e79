namespace QuaviTra.NetStd.Devices;

/// <summary>
/// Copies collections of cloneable items.
/// </summary>
internal static class DeepCloneExtension
{
    /// <summary>
    /// Returns a new collection holding a clone of every item.
    /// </summary>
    public static IReadOnlyCollection<T> DeepClone<T>(this IEnumerable<T> source) where T : ICloneable
    {
        return source.Select(x => (T)x.Clone()).ToList();
    }
}
