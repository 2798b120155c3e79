using System;

namespace QuaviTra.NetStd.Crc
{
    /// <summary>
    /// A custom exception class for the Crc library.
    /// </summary>
    public class CrcException : Exception
	{
        /// <summary>
        /// Constructs and initializes a Crc exception instance.
        /// </summary>
        /// <param name="message">
        /// The message that describes the error.
        /// </param>
        public CrcException(string message) : base(message) { }
	}
}
