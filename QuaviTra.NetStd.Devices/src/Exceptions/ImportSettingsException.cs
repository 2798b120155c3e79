/*
 * Exception that carries only a caller-supplied message, with no inner exception or extra data.
 */
using System;

namespace QuaviTra.NetStd.Devices.Exceptions
{
    public class ImportSettingsException : Exception
    {
        public ImportSettingsException(string message)
            : base(message)
        {

        }
    }
}
