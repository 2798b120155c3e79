/*
 * Describes an emulated EE31 slave device as a fixed reply table. The table seeds analog output
 * configuration for outputs 1 and 2, six mode configuration indices, six time configuration
 * indices, calibration entries for three measurands and two polynomial coefficient sets. The
 * last-command-done query answers with a single zero byte. A raw two-byte command is refused with
 * an unsupported-command NAK. Time index 16 is the only time value written as UInt32; the others
 * use UInt16. The table property is virtual, so a derived model can replace the whole table.
 */
namespace QuaviTra.NetStd.Communication.TransmissionLayer;

using System;
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// EE31 model that answers configuration, timing, calibration and polynomial commands from the
/// preset table below.
/// </summary>
internal class HTS401A_Meldetec : EmulationDeviceBase, IEmulationDeviceDefinition, IEmulationCommands
{
    /// <summary>
    /// Bus address zero must not be shared with any other model, or the address lookup throws.
    /// </summary>
    public ushort BusAddr => 0;

    /// <summary>
    /// Selects the EE31 slave protocol. This matches the table, whose entries are built only from
    /// EE31 command parameters, raw bytes or an EE31 NAK error.
    /// </summary>
    public override BusProtocolType BusProtocol => BusProtocolType.EE31Slave;

    /// <summary>
    /// The hardware code is fixed at 0x401 and is not virtual, so a subclass cannot replace it by
    /// overriding. MOP301, by contrast, marks both its address and its hardware code virtual.
    /// </summary>
    public ushort HWCode => 0x401;

    /// <summary>
    /// Overrides the base class model text with a string that differs from the class name by its
    /// hyphen. The text is used exactly as it stands.
    /// </summary>
    public override string ModelText => "HTS401A-Meldetec";

    /// <summary>
    /// Each entry pairs a set command, giving the preset value, with the get command that reads it
    /// back.
    /// </summary>
    public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; } =
    [
        EmulationCommand.Create(
            new SetOutputConfigCmdParams_Analog(
                outputNr: 1,
                analogMode: 1,
                mvCodeOrIndex: 1,
                mvRangeMin: -40,
                mvRangeMax: 80,
                analogRangeMin: 0,
                analogRangeMax: 10,
                mvVariant: null,
                errorIndicationEnabled: false,
                errorIndication: 0),
            new GetOutputConfigCmdParams(1)),

        EmulationCommand.Create(
            new SetOutputConfigCmdParams_Analog(
                2, 1, 10, 0, 100, 0, 10, null, false, 0),
            new GetOutputConfigCmdParams(2)),

        EmulationCommand.Create(
            new LastCommandDoneCmdParams(),
            new byte[] { 0x0 }),

        EmulationCommand.Create(
            new SetModeConfCmdParams(1, new EE31Value { Byte = 0x3 }),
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
            new SetCalibrationDateCmdParams(MVCode.CO2, new DateTime(2000, 1, 1)),
            new GetCalibrationDateCmdParams(MVCode.CO2)),

        EmulationCommand.Create(
            new SetCalibrationDateCmdParams(MVCode.T, new DateTime(2000, 1, 1)),
            new GetCalibrationDateCmdParams(MVCode.T)),

        EmulationCommand.Create(
            new SetCalibrationDateCmdParams(MVCode.Status, new DateTime(2000, 1, 1)),
            new GetCalibrationDateCmdParams(MVCode.Status)),

        EmulationCommand.Create(
            new SetPolyCoefficientsCmdParams(1, 10, 2, 1, new float[] {0, 1}),
            new GetPolyCoefficientsCmdParams(1, 10, 2)),

        EmulationCommand.Create(
            new SetPolyCoefficientsCmdParams(1, 1, 2, 1, new float[] { 0, 1 }),
                new GetPolyCoefficientsCmdParams(1, 1, 2)),

        EmulationCommand.Create(
            new byte[] { (byte)'M', (byte)'N' },
            EE31NAKError.Command_Unsupported)
    ];
}
