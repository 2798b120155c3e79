using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;

namespace QuaviTra.NetStd.Communication.TransmissionLayer.UDP
{
    /// <summary>
    /// Class implementing the discovery UDP frame. Provides support for easy creation, modification and analysis.
    /// </summary>
    public class UDPFrameDiscovery
    {
        /// <summary>
        /// Private constructur for Create() methods to use
        /// </summary>
        private UDPFrameDiscovery() { }

        /// <summary>
        /// Gets the size of this UDPFrame implementation in bytes (due to internal fixed field size and length this is static for this type).
        /// </summary>
        /// <value>
        /// The size in bytes.
        /// </value>
        public static int Size => UDPFrameHeader.Size + 74;

        /// <summary>
        /// Gets raw content of the UDPFrame.
        /// </summary>
        public byte[] Content { get; private set; } = new byte[Size];

        /// <summary>
        /// Gets or sets the header of the UDPFrame.
        /// </summary>
        public UDPFrameHeader Header
        {
            // The getter builds a new header from a copy, so changing the returned header does not
            // alter this frame; assign it back to apply changes.
            get => UDPFrameHeader.Create(Content.Take(UDPFrameHeader.Size).ToArray());
            set => Array.Copy(value.Content, Content, UDPFrameHeader.Size);
        }

        /// <summary>
        /// Gets or sets the status of the device.
        /// </summary>
        public byte Status
        {
            get => Content[UDPFrameHeader.Size];
            set => Content[UDPFrameHeader.Size] = value;
        }

        /// <summary>
        /// Gets reserved field.
        /// </summary>
        public byte Reserved1 => Content[UDPFrameHeader.Size + 1];

        /// <summary>
        /// Gets or sets the name of the station.
        /// </summary>
        public string StationName
        {
            // Padding NULs and spaces are trimmed, so a name that really ends in spaces loses them
            // when read.
            get => Encoding.ASCII.GetString(Content, UDPFrameHeader.Size + 2, 24).TrimEnd('\0', ' ');
            // Names are padded or cut to exactly 24 bytes, e.g. a 30-character host name keeps its
            // first 24 characters. Non-ASCII characters turn into '?'.
            set => Array.Copy(Encoding.ASCII.GetBytes(value.PadRight(24).Substring(0, 24)), 0, Content, UDPFrameHeader.Size + 2, 24);
        }

        /// <summary>
        /// Gets or sets the identifier of the machine.
        /// </summary>
        /// <value>
        /// The identifier of the machine.
        /// </value>
        public Guid Machine
        {
            get => new Guid(Content.Skip(UDPFrameHeader.Size + 26).Take(16).ToArray());
            set => Array.Copy(value.ToByteArray(), 0, Content, UDPFrameHeader.Size + 26, 16);
        }

        /// <summary>
        /// Gets or sets the local IP address of the device.
        /// </summary>
        public IPAddress IP
        {
            get => new IPAddress(Content.Skip(UDPFrameHeader.Size + 42).Take(4).Reverse().ToArray());
            set => Array.Copy(value.GetAddressBytes().Reverse().ToArray(), 0, Content, UDPFrameHeader.Size + 42, 4);
        }

        /// <summary>
        /// Gets or sets the MAC address of the device.
        /// </summary>
        public PhysicalAddress MAC
        {
            // The 6 MAC bytes are stored in reverse order, like the IP.
            get => new PhysicalAddress(Content.Skip(UDPFrameHeader.Size + 46).Take(6).Reverse().ToArray());
            set => Array.Copy(value.GetAddressBytes().Reverse().ToArray(), 0, Content, UDPFrameHeader.Size + 46, 6);
        }

        /// <summary>
        /// Gets or sets the current system time (UTC) of the device (given in milliseconds since 01.01.1970 00:00:00).
        /// </summary>
        public ulong LocalMs
        {
            // Multi-byte numbers use BitConverter, so their byte order follows the host's
            // endianness.
            get => BitConverter.ToUInt64(Content, UDPFrameHeader.Size + 52);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, UDPFrameHeader.Size + 52, 8);
        }

        /// <summary>
        /// Gets or sets the uptime of the device (in seconds).
        /// </summary>
        public uint UpTimeSecs
        {
            get => BitConverter.ToUInt32(Content, UDPFrameHeader.Size + 60);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, UDPFrameHeader.Size + 60, 4);
        }

        /// <summary>
        /// Gets or sets the year (since 2000) of the current devices system time.
        /// </summary>
        public byte LocalYear
        {
            // One byte of years since 2000 wraps after 2255.
            get => Content[UDPFrameHeader.Size + 64];
            set => Content[UDPFrameHeader.Size + 64] = value;
        }

        /// <summary>
        /// Gets or sets the month of the current devices system time.
        /// </summary>
        public byte LocalMonth
        {
            get => Content[UDPFrameHeader.Size + 65];
            set => Content[UDPFrameHeader.Size + 65] = value;
        }

        /// <summary>
        /// Gets or sets the day of the current devices system time.
        /// </summary>
        public byte LocalDay
        {
            get => Content[UDPFrameHeader.Size + 66];
            set => Content[UDPFrameHeader.Size + 66] = value;
        }

        /// <summary>
        /// Gets or sets the hour of the current devices system time.
        /// </summary>
        public byte LocalHour
        {
            get => Content[UDPFrameHeader.Size + 67];
            set => Content[UDPFrameHeader.Size + 67] = value;
        }

        /// <summary>
        /// Gets or sets the minute of the current devices system time.
        /// </summary>
        public byte LocalMin
        {
            get => Content[UDPFrameHeader.Size + 68];
            set => Content[UDPFrameHeader.Size + 68] = value;
        }

        /// <summary>
        /// Gets or sets the second of the current devices system time.
        /// </summary>
        public byte LocalSec
        {
            get => Content[UDPFrameHeader.Size + 69];
            set => Content[UDPFrameHeader.Size + 69] = value;
        }

        /// <summary>
        /// Gets or sets time delta between UTC time and local time in seconds.
        /// </summary>
        public int LocalUTCOffset
        {
            get => BitConverter.ToInt32(Content, UDPFrameHeader.Size + 70);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, UDPFrameHeader.Size + 70, 4);
        }

        /// <summary>
        /// Creates a new instance of this object.
        /// </summary>
        /// <param name="local">The local adapter for communication with the device.</param>
        /// <param name="machineUUID">The unique identifier of the machine (if <c>null</c> a new GUID will be generated).</param>
        /// <returns>
        /// A new instance of this object with valid field values.
        /// </returns>
        /// <remarks>
        /// Sets the following fields to specific values when using this method: Header -> new header with the size of the data part; StationName -> local hostname; Machine -> current or new GUID; IP -> local address; LocalMs -> current system time; UpTimeSecs -> process uptime; LocalYear -> current year; LocalMonth -> current month; LocalDay -> current day; LocalHour -> current hour; LocalMin -> current minute; LocalSec -> current second; LocalUTCOffset -> system timezone offset in seconds
        /// </remarks>
        public static UDPFrameDiscovery Create(IPAddress local, Guid? machineUUID = null)
        {
            var currTime = DateTime.Now;

            // Fields sit at fixed offsets after the header, so the order of these initialisers
            // does not matter.
            var frame = new UDPFrameDiscovery()
            {
                Header = UDPFrameHeader.Create((UDPFunc)1, Convert.ToUInt16(Size - UDPFrameHeader.Size)),
                StationName = Dns.GetHostName(),
                Machine = machineUUID ?? Guid.NewGuid(),
                IP = local,
                LocalMs = (ulong)(currTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds,
                UpTimeSecs = (uint)(currTime - Process.GetCurrentProcess().StartTime).TotalSeconds,
                LocalYear = (byte)(currTime.Year - 2000),
                LocalMonth = (byte)currTime.Month,
                LocalDay = (byte)currTime.Day,
                LocalHour = (byte)currTime.Hour,
                LocalMin = (byte)currTime.Minute,
                LocalSec = (byte)currTime.Second,
                LocalUTCOffset = (int)TimeZoneInfo.Local.GetUtcOffset(currTime).TotalSeconds
            };

            return frame;
        }

        /// <summary>
        /// Creates a new instance of this object based a raw content array.
        /// </summary>
        /// <param name="content">The raw content.</param>
        /// <returns>A new instance of this object with the specified raw content.</returns>
        public static UDPFrameDiscovery Create(byte[] content)
        {
            if (content?.Length != Size)
            {
                throw new ArgumentException($"Invalid content length: {content?.Length}", nameof(content));
            }

            // The array is used as the backing store itself, so later changes to it by the caller
            // show up in the frame.
            return new UDPFrameDiscovery { Content = content };
        }
    } // class
} // namespace
