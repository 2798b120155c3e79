using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
	/// <para>Class for implementing Depot bus commands that interact with serial devices via the E²</para>
    /// <para>Command name: <c>GetArcParameterCmd</c></para>
    /// <para>ExtCategory: 1</para>
    /// <para>ExtId: 65537</para>
    /// <para>Supportet Device(s):</para>
    /// <para>	- 08PL-HF (3.08.02.00)</para>
    /// </summary>
    public class GetArcParameterCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Class 8, category 1, id 65537, parameter 0, as a read command with no payload.
        /// </summary>
        public GetArcParameterCmdParams() : base(8, 1, 65537, 0)
        {
        }
    }

	/// <summary>
	/// <para>Class for implementing Depot bus commands that interact with serial devices via the E²</para>
	/// <para>Command name: <c>GetArcParameterCmd</c></para>
	/// <para>ExtCategory: 1</para>
	/// <para>ExtId: 65537</para>
	/// <para>Supportet Device(s):</para>
	/// <para>	- 08PL-HF (3.08.02.00)</para>
	/// </summary>
	public class GetArcParameterCmdResult : EECmdResultBase
    {
        /// <summary>
        /// Gets the 'BakeOutTemperature' result value of command <c>'GetArcParameter'</c>.
        /// </summary>
        public float BakeOutTemperature { get; private set; }

        /// <summary>
        /// Gets the result value in [s] with 1s resolution.
        /// </summary>
        public uint BakeOutHoldTime { get; private set; }

        /// <summary>
        /// Gets the 'Interval' result value of command <c>'GetArcParameter'</c>.
        /// </summary>
        public uint Interval { get; private set; }

        /// <summary>
        /// Gets the result value in [s] with 1s resolution.
        /// </summary>
        public uint FreezeTime { get; private set; }

        /// <summary>
        /// Byte 0 is skipped and four 4-byte values follow at offsets 1, 5, 9 and 13, so 1 + 16 =
        /// 17 bytes are needed.
        /// </summary>
        internal override int? CheckMinDataLength => 17;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // The byte order of each value depends on reverseByteOrder.
            BakeOutTemperature = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
            BakeOutHoldTime = ByteConverter.ToUInt32(Data, 5, reverseByteOrder);
            Interval = ByteConverter.ToUInt32(Data, 9, reverseByteOrder);
            FreezeTime = ByteConverter.ToUInt32(Data, 13, reverseByteOrder);
        }
    }




}
