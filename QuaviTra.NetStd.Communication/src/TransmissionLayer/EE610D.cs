/*
 * Defines an emulated Modbus transmitter and its autozero variant. The subclass overrides the
 * hardware code, the model text and the EB parameter list, and it inherits the non-virtual bus
 * address and the fixed firmware info. Both lists contain range bar state, one range bar limit
 * entry and ten custom Modbus map entries for indices 0 through 9, each with a second argument of
 * 0. The autozero list puts its interval and mode entries in front.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// described in EE610D transmitter.pdf version 20.02.2023
    /// A/D Transmitter with Modbus RTU
    /// </summary>
    internal class EE610D : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters
    {
        public EE610D()
        {
        }

        /// <summary>
        /// This property is not virtual, so both classes report this address.
        /// </summary>
        public ushort BusAddr => 0x2c;

        public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

        /// <summary>
        /// Every read builds a new EmulationFirmwareInfo.
        /// </summary>
        public override EmulationFirmwareInfo Firmware => new EmulationFirmwareInfo(2000000);

        public override bool HasDisplay => true;

        /// <summary>
        /// This is the same value as EE600D's hardware code, and EE610DAZ overrides it with 0xE601.
        /// </summary>
        public virtual ushort HWCode => 0xe600;
        public override string ModelText => "EE610D";

        /// <summary>
        /// The list has twelve entries. It is read-only, so the subclass replaces it by overriding
        /// the property.
        /// </summary>
        public virtual IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
            new IEBParamEmulation[]
            {
                        new SetRangeBarStateCmdParams(false),
                        new SetRangeBarLimitsCmdParams(107, 0, 0),
                        new SetCustomModbusMapCmdParams (0, 0),
                        new SetCustomModbusMapCmdParams (1, 0),
                        new SetCustomModbusMapCmdParams (2, 0),
                        new SetCustomModbusMapCmdParams (3, 0),
                        new SetCustomModbusMapCmdParams (4, 0),
                        new SetCustomModbusMapCmdParams (5, 0),
                        new SetCustomModbusMapCmdParams (6, 0),
                        new SetCustomModbusMapCmdParams (7, 0),
                        new SetCustomModbusMapCmdParams (8, 0),
                        new SetCustomModbusMapCmdParams (9, 0),
            }; // has no Autozero nor Area cross section parameters pg.9
    }

    /// <summary>
    /// described in EE610D transmitter.pdf version 20.02.2023
    /// A/D Transmitter with Modbus RTU and Autozero
    /// </summary>
    internal class EE610DAZ : EE610D
    {
        public override ushort HWCode => 0xE601;

        /// <summary>
        /// This resolves to "EE610D-AZ".
        /// </summary>
        public override string ModelText => base.ModelText + "-AZ";

        /// <summary>
        /// The list has fourteen entries: autozero interval 10 and autozero mode false, followed by
        /// the parent's twelve in the same order.
        /// </summary>
        public override IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
            new IEBParamEmulation[]
            {
                        new SetAutoZeroIntervalCmdParams(10),
                        new SetAutoZeroModeCmdParams(false),
                        new SetRangeBarStateCmdParams(false),
                        new SetRangeBarLimitsCmdParams(107, 0, 0),
                        new SetCustomModbusMapCmdParams (0, 0),
                        new SetCustomModbusMapCmdParams (1, 0),
                        new SetCustomModbusMapCmdParams (2, 0),
                        new SetCustomModbusMapCmdParams (3, 0),
                        new SetCustomModbusMapCmdParams (4, 0),
                        new SetCustomModbusMapCmdParams (5, 0),
                        new SetCustomModbusMapCmdParams (6, 0),
                        new SetCustomModbusMapCmdParams (7, 0),
                        new SetCustomModbusMapCmdParams (8, 0),
                        new SetCustomModbusMapCmdParams (9, 0),
            };
    }
}
