/*
 * Describes one emulated Modbus device as plain data exposed through the interfaces it implements.
 * Fixed identification members give the bus address, protocol, hardware code, model text and
 * display flag. EBParameters lists default parameter records. These are pipe cross-section and
 * diameter of 1.0, the range bar off, zero range-bar limits for nine indices, ten empty custom
 * Modbus map slots, PID values 1, 2, 3 and the display config on. EmulatedCommands lists 13
 * set/get pairs: seven media, three mode configurations, display details, and factory limits for
 * temperature and relative humidity. ParameterStorage and LastBulkReadIndex are the only settable
 * members. No member here reads another.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;
using QuaviTra.NetStd.Communication.TransmissionLayer;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Emulation.DeviceDefinitions
{
    /// <summary>
    /// Emulated Modbus device with a display, default parameter values, stored parameters and
    /// answers to the commands listed below.
    /// </summary>
    internal class AVS701 : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationParameterStorage, IEBParameters, IEmulationCommands
    {
        /// <summary>
        /// Has no setter, so the bus address is fixed at 47 for every instance, unlike
        /// ParameterStorage, which callers can replace.
        /// </summary>
        public ushort BusAddr { get { return 47; } }
        /// <summary>
        /// Overrides the base to report Modbus. EmulatedCommands and EBParameters do not depend on
        /// this value in this class.
        /// </summary>
        public override BusProtocolType BusProtocol { get { return BusProtocolType.Modbus; } }
        /// <summary>
        /// Matches the display details and display config entries below.
        /// </summary>
        public override bool HasDisplay => true;
        /// <summary>
        /// Returned as a constant with no setter, like the other identification members, so it
        /// cannot be changed per instance.
        /// </summary>
        public ushort HWCode { get { return 42753; } }
        /// <summary>
        /// Overrides the base model text with a fixed string.
        /// </summary>
        public override string ModelText { get { return "AVS701"; } }

        /// <summary>
        /// Default parameter values reported by the emulated device.
        /// </summary>
        public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; }
            =
            [
                new SetPipeCrossSectionCmdParams(1.0f),
                new SetPipeDiameterCmdParams(1.0f),
                new SetRangeBarStateCmdParams(false),
                new SetRangeBarLimitsCmdParams(1, 0, 0),
                new SetRangeBarLimitsCmdParams(20, 0, 0),
                new SetRangeBarLimitsCmdParams(22, 0, 0),
                new SetRangeBarLimitsCmdParams(27, 0, 0),
                new SetRangeBarLimitsCmdParams(83, 0, 0),
                new SetRangeBarLimitsCmdParams(80, 0, 0),
                new SetRangeBarLimitsCmdParams(95, 0, 0),
                new SetRangeBarLimitsCmdParams(100, 0, 0),
                new SetRangeBarLimitsCmdParams(10, 0, 0),
                new SetCustomModbusMapCmdParams(0, 0),
                new SetCustomModbusMapCmdParams(1, 0),
                new SetCustomModbusMapCmdParams(2, 0),
                new SetCustomModbusMapCmdParams(3, 0),
                new SetCustomModbusMapCmdParams(4, 0),
                new SetCustomModbusMapCmdParams(5, 0),
                new SetCustomModbusMapCmdParams(6, 0),
                new SetCustomModbusMapCmdParams(7, 0),
                new SetCustomModbusMapCmdParams(8, 0),
                new SetCustomModbusMapCmdParams(9, 0),
                new SetHeaterPIDRegulationParameterCmdParams(1, 2, 3),
                new SetDisplayConfigCmdParams(true),
            ];

        /// <summary>
        /// Starts at 0 on each new instance and is only stored here. Nothing in this class reads or
        /// advances it.
        /// </summary>
        public int LastBulkReadIndex { get; set; } = 0;

        /// <summary>
        /// Each entry pairs a set command holding the default value with the get command that reads
        /// it.
        /// </summary>
        public IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
        [
            EmulationCommand.Create(new SetMediumParameters(0, SetMediumParameters.EmulationDefaultAir), new GetMediumParameters(0)),
            EmulationCommand.Create(new SetMediumParameters(1,SetMediumParameters.EmulationDefaultN2), new GetMediumParameters(1)),

            EmulationCommand.Create(new SetMediumParameters(2, SetMediumParameters.EmulationTestDummy), new GetMediumParameters(2)),
            EmulationCommand.Create(new SetMediumParameters(3, SetMediumParameters.EmulationTestDummy), new GetMediumParameters(3)),
            EmulationCommand.Create(new SetMediumParameters(4, SetMediumParameters.EmulationTestDummy), new GetMediumParameters(4)),

            EmulationCommand.Create(new SetMediumParameters(5, SetMediumParameters.EmulationEmpty), new GetMediumParameters(5)),
            EmulationCommand.Create(new SetMediumParameters(6, SetMediumParameters.EmulationEmpty), new GetMediumParameters(6)),

            EmulationCommand.Create(new SetModeConfCmdParams(2, EE31Value.Byte0), new GetModeConfCmdParams(2)),
            EmulationCommand.Create(new SetModeConfCmdParams(3, EE31Value.Byte0), new GetModeConfCmdParams(3)),
            EmulationCommand.Create(new SetModeConfCmdParams(4, new EE31Value { Byte = 4 }), new GetModeConfCmdParams(4)),

            EmulationCommand.Create(new SetDisplayDetailsCmdParams(null, 100, 80, DisplayOrientation.Normal), new GetDisplayDetailsCmdParams()),
            EmulationCommand.Create(new SetFactoryLimitsCmdParams(0, MVCode.Temp, 0, 40), new GetFactoryLimitsCmdParams(0, MVCode.Temp)),
            EmulationCommand.Create(new SetFactoryLimitsCmdParams(0, MVCode.RelH, 0, 40), new GetFactoryLimitsCmdParams(0, MVCode.RelH)),
        ];

        /// <summary>
        /// Starts empty and can be replaced as a whole.
        /// </summary>
        public IDictionary<int, byte[]> ParameterStorage { get; set; } = new Dictionary<int, byte[]>();
    }
}
