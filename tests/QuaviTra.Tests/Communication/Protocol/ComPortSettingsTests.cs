/*
 * Checks that ComPortSettings.FromString reads the comma form and the compact form of baud rate,
 * data bits, parity and stop bits alike, and that it rejects malformed text with
 * ArgumentException.
 */
using System.IO.Ports;
using QuaviTra.NetStd.Communication;

namespace QuaviTra.Tests.Communication.Protocol
{
    public class ComPortSettingsTests
    {
        [Theory]
        [InlineData("19200,7,E,2")]
        [InlineData("19200 7E2")]
        public void FromString_ReadsEachForm(string text)
        {
            var settings = ComPortSettings.FromString(text);

            Assert.Equal(19200, settings.Baudrate);
            Assert.Equal(7, settings.Databits);
            Assert.Equal(Parity.Even, settings.Parity);
            Assert.Equal(StopBits.Two, settings.Stopbits);
        }

        [Theory]
        [InlineData("9600,8,X,1")]
        [InlineData("9600 8N")]
        [InlineData("fast 8N1")]
        public void FromString_RejectsBadString(string text)
        {
            // The rejected cases are an unknown parity letter, a missing stop-bit digit and a baud
            // rate that is not a number.
            Assert.Throws<ArgumentException>(() => ComPortSettings.FromString(text));
        }
    }
}
