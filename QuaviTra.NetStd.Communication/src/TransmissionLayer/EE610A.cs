/*
 * Defines four emulated variants of a transmitter: a base, an autozero subclass, a "BI" subclass
 * and an autozero subclass of that. Each variant replaces only identity values or the EB parameter
 * list. The parameter lists are short, holding range bar state and one range bar limit entry, and
 * the autozero variants add interval and mode entries. The emulated commands for two analog
 * outputs are defined once in the base, and all three subclasses inherit them unchanged.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Described in EE610A transmitter.pdf version 08.08.2023
    /// A/D Transmitter with IrDA and Modbus
    /// </summary>
    internal class EE610A : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters, IEmulationCommands
    {
        public EE610A()
        {
        }

        public ushort BusAddr => 0;

        public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

        /// <summary>
        /// Every read builds a new EmulationFirmwareInfo.
        /// </summary>
        public override EmulationFirmwareInfo Firmware => new EmulationFirmwareInfo(2000000);

        public override bool HasDisplay => true;

        public virtual ushort HWCode => 0x600A;

        public override string ModelText => "EE610A";

        /// <summary>
        /// The list has only two entries. It has no setter, so variants change it by overriding the
        /// property.
        /// </summary>
        public virtual IReadOnlyCollection<IEBParamEmulation> EBParameters { get; }
             = new IEBParamEmulation[]
            {
                        new SetRangeBarStateCmdParams(false),
                        new SetRangeBarLimitsCmdParams(107, 0, 0),
            }; // EE610A has no AutoZero nor Area crew section parameters pg.45

        /// <summary>
        /// The two output entries carry the same arguments as EE600A's two output entries.
        /// </summary>
        public virtual IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; }
            =
            [
                        EmulationCommand.Create
                        (
                                   new SetOutputConfigCmdParams_Analog (1, 0, 0, 0f, 0f, 0f, 20f, MVVariant.Default, true,  21f),
                                   new GetOutputConfigCmdParams                (1)
                        ),
                        EmulationCommand.Create
                        (
                                   new SetOutputConfigCmdParams_Analog (2, 1, 0, 0f, 0f, 0f, 10f, MVVariant.Default, true,  10.5f),
                                   new GetOutputConfigCmdParams                (2)
                        )
            ];
    }

    /// <summary>
    /// described in EE610A transmitter.pdf version 08.08.2023
    /// A/D Transmitter with Autozero, IrDA and Modbus
    /// </summary>
    internal class EE610AAZ : EE610A
    {
        /// <summary>
        /// This override replaces the parent's 0x600A. EE610A_BI_AZ does not override the hardware
        /// code, so it keeps 0x60AB from EE610A_BI.
        /// </summary>
        public override ushort HWCode => 0xE601;
        public override string ModelText => base.ModelText + "-AZ";

        /// <summary>
        /// The list has four entries: autozero interval 10 and autozero mode false, placed ahead of
        /// the parent's two entries in the same order.
        /// </summary>
        public override IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
            new IEBParamEmulation[]
            {
                    new SetAutoZeroIntervalCmdParams(10),
                    new SetAutoZeroModeCmdParams(false),
                    new SetRangeBarStateCmdParams(false),
                    new SetRangeBarLimitsCmdParams(107, 0, 0),
            };
    }

    /// <summary>
    /// Described in EE610A transmitter.pdf version 08.08.2023
    /// A/D Transmitter with IrDA and Modbus
    /// </summary>
    internal class EE610A_BI : EE610A
    {
        public override ushort HWCode => 0x60AB;
        public override string ModelText => "EE610A-BI";
    }

    /// <summary>
    /// described in EE610A transmitter.pdf version 08.08.2023
    /// A/D Transmitter with Autozero, IrDA and Modbus
    /// </summary>
    internal class EE610A_BI_AZ : EE610A_BI
    {
        /// <summary>
        /// This resolves to "EE610A-BI-AZ", because the base is the literal "EE610A-BI".
        /// </summary>
        public override string ModelText => base.ModelText + "-AZ";

        /// <summary>
        /// The four entries are the same as in EE610AAZ.
        /// </summary>
        public override IReadOnlyCollection<IEBParamEmulation> EBParameters { get; } =
        [
            new SetAutoZeroIntervalCmdParams(10),
            new SetAutoZeroModeCmdParams(false),
            new SetRangeBarStateCmdParams(false),
            new SetRangeBarLimitsCmdParams(107, 0, 0),
        ];
    }
}
