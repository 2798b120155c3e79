using System.Windows;
using System.Windows.Media;

namespace QuaviTra.DeviceConfigurator.WpfClient.Extensions
{
    /// <summary>
    /// Walks the visual tree of a WPF element.
    /// </summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Gets the nearest parent of type <typeparamref name="T"/>, or null.
        /// </summary>
        public static T? FindAncestor<T>(this DependencyObject dependencyObject)
            where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(dependencyObject);
            while (parent != null && parent is not T)
            {
                parent = VisualTreeHelper.GetParent(parent);
            }

            return parent as T;
        }
    }
}
