using QuaviTra.DataTypeConverter;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
	/// <para>Class for implementing Depot bus commands that interact with serial devices via the E²</para>
    /// <para>Command name: <c>GetAreaCrossSectionCmd</c></para>
    /// <para>ExtCategory: 5</para>
    /// <para>ExtId: 512</para>
    /// <para>Supportet Device(s):</para>
    /// <para>	- 08PL-HF (3.08.02.00)</para>
    /// </summary>
    public class GetAreaCrossSectionCmdParams : EECmd0xEBParamBase
    {
        /// <summary>
        /// Class 0, category 5, id 512; a read command.
        /// </summary>
        public GetAreaCrossSectionCmdParams() : base(0, 5, 512, 0)
        {
        }
    }

	/// <summary>
	/// <para>Class for implementing Depot bus commands that interact with serial devices via the E²</para>
	/// <para>Command name: <c>GetAreaCrossSectionCmd</c></para>
	/// <para>ExtCategory: 5</para>
	/// <para>ExtId: 512</para>
	/// <para>Supportet Device(s):</para>
	/// <para>	- 08PL-HF (3.08.02.00)</para>
	/// </summary>
	public class GetAreaCrossSectionCmdResult : EECmdResultBase
    {
        /// <summary>
        /// Gets the 'AreaCrossSection' result value of command <c>'GetAreaCrossSection'</c> mapped to <c>'AreaCrossSection'</c>.
        /// </summary>
        public float AreaCrossSection { get; private set; }

        /// <summary>
        /// Byte 0 is skipped; one 4-byte float follows at offset 1, so 5 bytes are needed.
        /// </summary>
        internal override int? CheckMinDataLength => 5;

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            AreaCrossSection = ByteConverter.ToFloat(Data, 1, reverseByteOrder);
        }
    }
}
