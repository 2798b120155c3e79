using System.Text;

namespace QuaviTra.Crypto
{
    /// <summary>
    /// Character-wise XOR with a repeated key; applying it twice with the same key gives the text back.
    /// </summary>
    public static class Xor
	{
		public static string EncryptOrDecrypt(string text, string key)
		{
			var result = new StringBuilder(text.Length);
			for (int i = 0; i < text.Length; i++)
			{
				result.Append((char)(text[i] ^ key[i % key.Length]));
			}

			return result.ToString();
		}
	}
}
