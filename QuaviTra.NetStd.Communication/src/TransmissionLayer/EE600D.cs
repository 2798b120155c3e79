/*
 * Defines an emulated digital-output transmitter and its autozero variant. The subclass overrides
 * the hardware code, the model text and the EB parameter list, and it inherits the non-virtual bus
 * address and the fixed firmware info. Both parameter lists are read-only and are built once per
 * instance by property initializers. Each list ends with ten custom Modbus map entries for indices
 * 0 through 9, each with a second argument of 0.
 */
using System.Collections.Generic;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Described in EE600D transmitter.pdf version 07.11.2018
    /// A/D Transmitter with digital (Modbus) output
    /// </summary>
    internal class EE600D : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters
    {
        public EE600D()
        {
        }

        /// <summary>
        /// This property is not virtual, so EE600DAZ reports the same bus address.
        /// </summary>
        public ushort BusAddr => 0x2b;

        public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

        /// <summary>
        /// The property is expression-bodied, so every read constructs a new EmulationFirmwareInfo
        /// instead of returning a stored one.
        /// </summary>
        public override EmulationFirmwareInfo Firmware => new EmulationFirmwareInfo(2000000);

        public override bool HasDisplay => true;

        public virtual ushort HWCode => 0xe600;

        public override string ModelText => "EE600D";

        /// <summary>
        /// The list has twenty entries: the same ten that the analog EE600A list holds, followed by
        /// the ten custom Modbus map entries. There is no setter, so a subclass can change the list
        /// only by overriding the property.
        /// </summary>
        public virtual IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
            new IEBParamEmulation[]
            {
                        new SetAreaCrossSectionCmdParams(0.0001F),
                        new SetFilterLimitCmdParams(0F, 0F),
                        new SetKFactorCmdParams( 0F),
                        new SetMediumDensityCmdParams(1),
                        new SetRangeBarStateCmdParams(false),
                        new SetRangeBarLimitsCmdParams(107, 0, 0),
                        new SetRangeBarLimitsCmdParams(20, 0, 0),
                        new SetRangeBarLimitsCmdParams(27, 0, 0),
                        new SetRangeBarLimitsCmdParams(38, 0, 0),
                        new SetRangeBarLimitsCmdParams(37, 0, 0),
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
            }; // EE600D has no AutoZero parameters pg.35
    }

    /// <summary>
    /// Described in EE600D transmitter.pdf version 07.11.2018
    /// A/D Transmitter with Autozero and digital output
    /// </summary>
    internal class EE600DAZ : EE600D
    {
        /// <summary>
        /// This override replaces the parent's 0xe600.
        /// </summary>
        public override ushort HWCode => 0xE601;

        /// <summary>
        /// This resolves to "EE600D-AZ".
        /// </summary>
        public override string ModelText => base.ModelText + "-AZ";

        /// <summary>
        /// The list has twenty-two entries: the parent's twenty, with autozero interval 10 and
        /// autozero mode false inserted after the area cross section. The parent's initializer
        /// still builds its own list, but that list is not returned once this override exists.
        /// </summary>
        public override IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
            new IEBParamEmulation[]
            {
                        new SetAreaCrossSectionCmdParams(0.0001F),
                        new SetAutoZeroIntervalCmdParams(10),
                        new SetAutoZeroModeCmdParams(false),
                        new SetFilterLimitCmdParams(0F, 0F),
                        new SetKFactorCmdParams( 0F),
                        new SetMediumDensityCmdParams(1),
                        new SetRangeBarStateCmdParams(false),
                        new SetRangeBarLimitsCmdParams(107, 0, 0),
                        new SetRangeBarLimitsCmdParams(20, 0, 0),
                        new SetRangeBarLimitsCmdParams(27, 0, 0),
                        new SetRangeBarLimitsCmdParams(38, 0, 0),
                        new SetRangeBarLimitsCmdParams(37, 0, 0),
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
