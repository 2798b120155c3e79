/*
 * Describes a second emulated display model on top of HTS401A_Meldetec, as data only: a display
 * flag, a model name and its own command table. The table matches HTS401A_Bruno's in order and
 * values except in two places. Analog outputs 1 and 2 pass 0 rather than 4 as their sixth
 * argument. Mode-configuration indices 5, 6, 7, 0x84 and 0x94 are paired with get commands instead
 * of a NAK. The class has no raw 0x89 entry and does not implement IEBParameters, so it supplies
 * no display precision settings.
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
/// Derives from HTS401A_Meldetec directly, not from HTS401A_Bruno, so it shares none of Bruno's
/// table. Being internal, it can only be referenced from inside this assembly.
/// </summary>
internal class HTS401A_Caesar : HTS401A_Meldetec
{
    #region Overrides

    /// <summary>
    /// Reports a display, like HTS401A_Bruno, yet this class supplies no display-line precision
    /// parameters.
    /// </summary>
    public override bool HasDisplay => true;

    #endregion

    #region Implementation of IEmulationBase

    /// <summary>
    /// Model name for this emulation; only the suffix distinguishes it from HTS401A_Bruno.
    /// </summary>
    public override string ModelText => "HTS401A-Caesar";

    #endregion

    #region Overrides

    /// <summary>
    /// Most entries pair a set command holding a value with the get command for the same index or
    /// code. LastCommandDoneCmdParams is the exception: it is paired with the single byte 0x00. The
    /// time entries store UInt16 values except index 16, which is set through EE31Value's UInt32
    /// member. MVCode.Temp, MVCode.RelHum and MVCode.Pressure_abs share one fixed calibration date.
    /// The two polynomial entries differ only in their second argument, 10 versus 1, and both set
    /// coefficients [0, 1].
    /// </summary>
    public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
        [
            EmulationCommand.Create(
                new SetOutputConfigCmdParams_Analog(1, 0, 1, -40, 80, 0, 20, null, false),
                new GetOutputConfigCmdParams(1)),
            EmulationCommand.Create(
                new SetOutputConfigCmdParams_Analog(2, 0, 10, 0, 100, 0, 20, null, false),
                new GetOutputConfigCmdParams(2)),
            EmulationCommand.Create(
                new LastCommandDoneCmdParams(), 0x00),
            EmulationCommand.Create(
                new SetModeConfCmdParams(1, new EE31Value { Byte = 0x03 }),
                new GetModeConfCmdParams(1)),
            EmulationCommand.Create(
                new SetModeConfCmdParams(5, EE31Value.Byte0),
                new GetModeConfCmdParams(5)),
            EmulationCommand.Create(
                new SetModeConfCmdParams(6, EE31Value.Byte0),
                new GetModeConfCmdParams(6)),
            EmulationCommand.Create(
                new SetModeConfCmdParams(7, new EE31Value { Byte = 0x63 }),
                new GetModeConfCmdParams(7)),
            EmulationCommand.Create(
                new SetModeConfCmdParams(0x84, EE31Value.Byte0),
                new GetModeConfCmdParams(0x84)),
            EmulationCommand.Create(
                new SetModeConfCmdParams(0x94, EE31Value.Byte0),
                new GetModeConfCmdParams(0x94)),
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
        ];

    #endregion
}
#pragma warning restore CA1064 // Exceptions should be public
