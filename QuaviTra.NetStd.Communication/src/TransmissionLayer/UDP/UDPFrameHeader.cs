using System;
using System.Text;

namespace QuaviTra.NetStd.Communication.TransmissionLayer.UDP
{
    /// <summary>
    /// Class implementing the general UDP frame header. Provides support for easy creation, modification and analysis. 
    /// </summary>
    public class UDPFrameHeader
    {
        /// <summary>
        /// Private constructur for Create() methods to use
        /// </summary>
        private UDPFrameHeader() { }

        /// <summary>
        /// Gets the size of this UDPFrame implementation in bytes (due to internal fixed field size and length this is static for this type).
        /// </summary>
        /// <value>
        /// The size in bytes.
        /// </value>
        public static int Size => 26;

        /// <summary>
        /// Gets raw content of the UDPFrame.
        /// </summary>
        public byte[] Content { get; private set; } = new byte[Size];

        /// <summary>
        /// Gets or sets the application prefix (= device type) of the UDPFrame.
        /// </summary>
        public string AppPrefix
        {
            get => Encoding.ASCII.GetString(Content, 0, 4);
            set => Array.Copy(Encoding.ASCII.GetBytes(value.PadRight(4).Substring(0, 4)), 0, Content, 0, 4);
        }

        /// <summary>
        /// Gets or sets the type of the client.
        /// </summary>
        public UDPClient ClientType
        {
            get => (UDPClient)Content[4];
            set => Content[4] = (byte)value;
        }

        /// <summary>
        /// Gets reserved bytes.
        /// </summary>
        public byte Reserved1 => Content[5];

        /// <summary>
        /// Gets or sets the major version number of the device firmware.
        /// </summary>
        public ushort VerMajor
        {
            get => BitConverter.ToUInt16(Content, 6);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, 6, 2);
        }

        /// <summary>
        /// Gets or sets the minor version number of the device firmware.
        /// </summary>
        public ushort VerMinor
        {
            get => BitConverter.ToUInt16(Content, 8);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, 8, 2);
        }

        /// <summary>
        /// Gets or sets the patch version number of the device firmware.
        /// </summary>
        public ushort VerPatch
        {
            get => BitConverter.ToUInt16(Content, 10);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, 10, 2);
        }

        /// <summary>
        /// Gets or sets the build version number of the device firmware.
        /// </summary>
        public ushort VerBuild
        {
            get => BitConverter.ToUInt16(Content, 12);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, 12, 2);
        }

        /// <summary>
        /// Gets reserved bytes.
        /// </summary>
        public byte Reserved2 => Content[14];

        /// <summary>
        /// Gets reserved bytes.
        /// </summary>
        public byte Reserved3 => Content[15];

        /// <summary>
        /// Gets or sets the function.
        /// </summary>
        public UDPFunc Function
        {
            get => (UDPFunc)Content[16];
            set => Content[16] = (byte)value;
        }

        /// <summary>
        /// Gets reserved byte.
        /// </summary>
        public byte Reserved4 => Content[17];

        /// <summary>
        /// Gets or sets the result code.
        /// </summary>
        public byte ResultCode
        {
            get => Content[18];
            set => Content[18] = value;
        }

        /// <summary>
        /// Gets reserved byte.
        /// </summary>
        public byte Reserved5 => Content[19];

        /// <summary>
        /// Gets or sets the size of the data part the UDPFrame.
        /// </summary>
        public ushort DataSize
        {
            get => BitConverter.ToUInt16(Content, 20);
            set => Array.Copy(BitConverter.GetBytes(value), 0, Content, 20, 2);
        }

        /// <summary>
        /// Gets or sets the application prefix (= device type) (again) of the UDPFrame.
        /// </summary>
        public string AppPrefix2
        {
            get => Encoding.ASCII.GetString(Content, 22, 4);
            set => Array.Copy(Encoding.ASCII.GetBytes(value.PadRight(4).Substring(0, 4)), 0, Content, 22, 4);
        }

        /// <summary>
        /// Creates a new instance of this object.
        /// </summary>
        /// <param name="func">The function to execute.</param>
        /// <param name="dataSize">The size of the data part.</param>
        /// <returns>
        /// A new instance of this object with valid field values.
        /// </returns>
        /// <remarks>
        /// Sets these fields to specific values when using this method: AppPrefix -> "eEnT", ClientType -> PCSW, Version -> new value, AppPrefix2 -> "EeNt"
        /// </remarks>
        public static UDPFrameHeader Create(UDPFunc func, ushort dataSize)
        {
            // Assemblies without a version fall back to 1.0.0.0.
            var appVersion = typeof(UDPFrameHeader).Assembly.GetName().Version ?? new Version(1,0,0,0);

            // Each version part is cut to a byte before widening to ushort, so parts above 255
            // wrap, e.g. 300 becomes 44. An unset build or revision (-1) becomes 255.
            var header = new UDPFrameHeader()
            {
                AppPrefix = "eEnT",
                ClientType = UDPClient.PCSW,
                VerMajor = (byte)appVersion.Major,
                VerMinor = (byte)appVersion.Minor,
                VerBuild = (byte)appVersion.Build,
                VerPatch = (byte)appVersion.Revision,
                Function = func,
                DataSize = dataSize,
                AppPrefix2 = "EeNt"
            };

            return header;
        }

        /// <summary>
        /// Creates a new instance of this object based a raw content array.
        /// </summary>
        /// <param name="content">The raw content.</param>
        /// <returns>A new instance of this object with the specified raw content.</returns>
        public static UDPFrameHeader Create(byte[] content)
        {
            // Only an exact 26-byte array is accepted; callers must slice the header off a longer
            // datagram first.
            if (content?.Length != Size)
            {
                throw new ArgumentException($"Invalid content length: {content?.Length}", nameof(content));
            }

            return new UDPFrameHeader { Content = content };
        }
    } // class
} // namespace
