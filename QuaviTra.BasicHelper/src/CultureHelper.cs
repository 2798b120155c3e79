/*
 * Exposes the invariant culture as a static property for culture-independent formatting.
 */
using System.Globalization;

namespace QuaviTra.BasicHelper
{
    /// <summary>
    /// Culture shortcuts.
    /// </summary>
    public static class CultureHelper
	{
		public static CultureInfo InvariantCulture => CultureInfo.InvariantCulture;
	}
}
