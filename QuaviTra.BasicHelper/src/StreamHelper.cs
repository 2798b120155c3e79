using System.IO;

namespace QuaviTra
{
    /// <summary>
    /// Stream helpers.
    /// </summary>
    public static class StreamHelper
	{
		/// <summary>
		/// Reads the whole stream as text.
		/// </summary>
		public static string ReadToEnd(Stream stream)
		{
			using (var reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}
	}
}
