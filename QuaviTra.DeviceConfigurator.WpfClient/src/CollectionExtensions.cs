namespace QuaviTra.DeviceConfigurator.WpfClient
{
    /// <summary>
    /// Adds and removes several items of a collection, e.g. an ObservableCollection bound to a view.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        public static void RemoveRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items.ToList())
            {
                collection.Remove(item);
            }
        }
    }
}
