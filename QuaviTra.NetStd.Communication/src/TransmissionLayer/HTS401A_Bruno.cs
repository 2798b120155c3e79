/*
 * Describes one emulated device model purely as data. It inherits HTS401A_Meldetec, reports that
 * it has a display and a model name, and supplies its own table of emulated commands. Each table
 * entry pairs a set command holding a value with a response: the matching get command, a single
 * byte, or a NAK error. Four display-line precision entries are exposed separately through
 * IEBParameters, outside the command table.
 */
using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer;

#pragma warning disable CA1064 // Exceptions should be public
/// <summary>
/// Emulates a variant with a display that takes the configuration defaults of HTS401A_Meldetec's
/// family but answers some mode commands with a NAK instead of a value. It also implements
/// IEBParameters to supply display precision settings.
/// </summary>
internal class HTS401A_Bruno : HTS401A_Meldetec, IEBParameters
{
    #region Overrides

    /// <summary>
    /// Returns true without consulting the base class. The display-line precision entries in
    /// EBParameters belong with this flag.
    /// </summary>
    public override bool HasDisplay => true;

    #endregion

    #region Implementation of IEmulationBase

    /// <summary>
    /// Model name for this emulation. It differs from HTS401A_Caesar's only in the suffix.
    /// </summary>
    public override string ModelText => "HTS401A-Bruno";

    #endregion

    #region Implementation of IEBParameters

    public IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
        [
            new SetDisplayLinePrecisionCmdParams(1, 1),
            new SetDisplayLinePrecisionCmdParams(2, 1),
            new SetDisplayLinePrecisionCmdParams(3, 1),
            new SetDisplayLinePrecisionCmdParams(4, 1),
        ];

    /// <summary>
    /// This override returns only the entries listed here, in this order; nothing from the base
    /// class table is merged in. Mode-configuration indices 5, 6, 7, 0x84 and 0x94 get
    /// EE31NAKError.Command_Unsupported instead of a get command, and the raw command byte 0x89
    /// gets the same NAK. HTS401A_Caesar instead pairs those five modes with get commands and has
    /// no 0x89 entry. Analog outputs 1 and 2 pass 4 as their sixth argument, where HTS401A_Caesar
    /// passes 0.
    /// </summary>
    public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
        [
            EmulationCommand.Create(
                new SetOutputConfigCmdParams_Analog(1, 0, 1, -40, 80, 4, 20, null, false),
                new GetOutputConfigCmdParams(1)),
            EmulationCommand.Create(
                new SetOutputConfigCmdParams_Analog(2, 0, 10, 0, 100, 4, 20, null, false),
                new GetOutputConfigCmdParams(2)),
            EmulationCommand.Create(
                new LastCommandDoneCmdParams(), 0x00),
            EmulationCommand.Create(
                new SetModeConfCmdParams(1, new EE31Value { Byte = 0x03 }),
                new GetModeConfCmdParams(1)),
            EmulationCommand.Create(
                new SetModeConfCmdParams(5, EE31Value.Byte0),
                EE31NAKError.Command_Unsupported),
            EmulationCommand.Create(
                new SetModeConfCmdParams(6, EE31Value.Byte0),
                EE31NAKError.Command_Unsupported),
            EmulationCommand.Create(
                new SetModeConfCmdParams(7, new EE31Value { Byte = 0x63 }),
                EE31NAKError.Command_Unsupported),
            EmulationCommand.Create(
                new SetModeConfCmdParams(0x84, EE31Value.Byte0),
                EE31NAKError.Command_Unsupported),
            EmulationCommand.Create(
                new SetModeConfCmdParams(0x94, EE31Value.Byte0),
                EE31NAKError.Command_Unsupported),
            EmulationCommand.Create(
                new SetTimeConfCmdParams(10, new EE31Value { UInt16 = 1200 }),
                new GetTimeConfCmdParams(10)),
            EmulationCommand.Create(
                new SetTimeConfCmdParams(11, new EE31Value { UInt16 = 1200 }),
                new GetTimeConfCmdParams(11)),
            EmulationCommand.Create(
                new SetTimeConfCmdParams(14, new EE31Value { UInt16 = 180 }),
                new GetTimeConfCmdParams(14)),
            EmulationCommand.Create(
                new SetTimeConfCmdParams(15, new EE31Value { UInt16 = 180 }),
                new GetTimeConfCmdParams(15)),
            EmulationCommand.Create(
                new SetTimeConfCmdParams(16, new EE31Value { UInt32 = 86400 }),
                new GetTimeConfCmdParams(16)),
            EmulationCommand.Create(
                new SetTimeConfCmdParams(24, new EE31Value { UInt16 = 180 }),
                new GetTimeConfCmdParams(24)),
            EmulationCommand.Create(
                new SetCalibrationDateCmdParams(MVCode.Temp, new DateTime(2000, 1, 1)),
                new GetCalibrationDateCmdParams(MVCode.Temp)),
            EmulationCommand.Create(
                new SetCalibrationDateCmdParams(MVCode.RelHum, new DateTime(2000, 1, 1)),
                new GetCalibrationDateCmdParams(MVCode.RelHum)),
            EmulationCommand.Create(
                new SetCalibrationDateCmdParams(MVCode.Pressure_abs, new DateTime(2000, 1, 1)),
                new GetCalibrationDateCmdParams(MVCode.Pressure_abs)),
            EmulationCommand.Create(
                new SetPolyCoefficientsCmdParams(1, 10, 2, 1, [0f, 1f]),
                new GetPolyCoefficientsCmdParams(1, 10, 2)),
            EmulationCommand.Create(
                new SetPolyCoefficientsCmdParams(1, 1, 2, 1, [0f, 1f]),
                new GetPolyCoefficientsCmdParams(1, 1, 2)),
            EmulationCommand.Create(
                [0x89], EE31NAKError.Command_Unsupported),
        ];

    #endregion
}
#pragma warning restore CA1064 // Exceptions should be public
