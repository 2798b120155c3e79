/*
 * Defines emulated variants of one transmitter family as a small class tree. Each class supplies
 * fixed identity values (hardware code, model code, model text), a default list of EB parameter
 * objects and, where present, a list of emulated command pairs. Each subclass replaces only the
 * members that differ from its parent. Property initializers build the lists once per instance,
 * and nothing changes them afterwards except the ZL autozero variant, whose constructor copies the
 * inherited list and appends to it. Model texts are either literals or the parent's text with
 * "-AZ" appended.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Communication.Protocol.Commands.Emulation;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Described in EE600A transmitter.pdf version 19.07.2023
    /// A/D Transmitter with analog output
    /// </summary>
    internal class EE600A : EmulationDeviceBase, IEmulationDeviceDefinition, IEBParameters, IEmulationCommands
    {
        /// <summary>
        /// The constructor is empty, so all state comes from property initializers. These run
        /// before any derived constructor body, such as the one in EE600AZLAZ.
        /// </summary>
        public EE600A()
        {
        }

        /// <summary>
        /// This property is not virtual, so every subclass in this file reports the same bus
        /// address.
        /// </summary>
        public ushort BusAddr => 0;

        public override BusProtocolType BusProtocol => BusProtocolType.Modbus;

        public override bool HasDisplay => true;

        /// <summary>
        /// The hardware code is virtual so that variants can replace it; subclasses that do not
        /// override it inherit the nearest parent's value.
        /// </summary>
        public virtual ushort HWCode => 0x600A;


        public override string ModelText => "EE600A";

        /// <summary>
        /// The protected setter lets a subclass constructor replace the list after this initializer
        /// has run, as EE600AZLAZ does. The ten entries cover area cross section, filter limit, K
        /// factor, medium density and range bar state. They end with five range bar limit entries
        /// that differ only in their first argument and have 0 for the other two.
        /// </summary>
        public virtual IReadOnlyCollection<IEBParamEmulation> EBParameters { get; protected set; } =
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
            }; // EE600A has no AutoZero parameters pg.45

        /// <summary>
        /// Each entry hands EmulationCommand.Create a set-command parameter object together with a
        /// get command that has the same first argument. Output 2 differs from output 1 in its
        /// second argument and in its seventh and last values (10 and 10.5 instead of 20 and 21).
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
    /// Described in EE600A transmitter.pdf version 19.07.2023
    /// A/D Transmitter with Autozero circuit and analog output.
    /// </summary>
    internal class EE600AAZ : EE600A
    {
        /// <summary>
        /// This override replaces the parent's 0x600A, so this variant reports 0xE601.
        /// </summary>
        public override ushort HWCode => 0xE601;
        /// <summary>
        /// This resolves to "EE600A-AZ", because the base text is the literal "EE600A".
        /// </summary>
        public override string ModelText => base.ModelText + "-AZ";

        /// <summary>
        /// Overriding the property gives this class its own backing list, so the parent's ten-entry
        /// list is still built but no longer returned. This list has twelve entries, with autozero
        /// interval 10 and autozero mode false inserted right after the area cross section.
        /// </summary>
        public override IReadOnlyCollection<IEBParamEmulation> EBParameters { get; protected set; } = new IEBParamEmulation[]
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
        };
    }

    /// <summary>
    /// Describsed in EE600A-ZL transmitter.pdf version 09.09.2019
    /// A/D Transmitter with Autozero circuit digital (IrDA) and analog output
    /// </summary>
    internal class EE600AZL : EE600A, IEmulationCommands
    {

        public override ushort HWCode => 0x60A2;
        /// <summary>
        /// The text is a literal rather than the base text plus a suffix, and EE600AZLAZ in turn
        /// replaces it with a literal of its own.
        /// </summary>
        public override string ModelText => "EE600A-ZL";

        /// <summary>
        /// This variant overrides the base class's model code, and EE600AZLAZ overrides it again
        /// with 0x6040.
        /// </summary>
        public override ushort ModelCode => 0x6030;

        /// <summary>
        /// This list replaces the parent's command list entirely, so EE600A's two analog output
        /// entries do not apply here. Output 1 is configured with 4 instead of 0 as its sixth
        /// argument. A read of output 2 is answered with Invalid_Parameter instead of a
        /// configuration.
        /// </summary>
        public override IReadOnlyCollection<EmulationCommand> EmulatedCommands { get; }
            =
            [
                EmulationCommand.Create
                (
                           new SetDisplayDetailsCmdParams (null, null, 80, DisplayOrientation.Normal),
                           new GetDisplayDetailsCmdParams()
                ),
                EmulationCommand.Create
                (
                           new SetModeConfCmdParams(modeIdx:7, value:EE31Value.Byte0),
                           new GetModeConfCmdParams(modeIdx:7)
                ),
                EmulationCommand.Create
                (
                           new SetOutputConfigCmdParams_Analog (1, 0, 0, 0f, 0f, 4f, 20f, MVVariant.Default, true, 21f),
                           new GetOutputConfigCmdParams(1)
                ),
                EmulationCommand.Create
                (
                            new GetOutputConfigCmdParams (2),
                            EE31NAKError.Invalid_Parameter
                ),
            ];
    }

    /// <summary>
    /// Describsed in EE600A-ZL transmitter.pdf version 09.09.2019
    /// A/D Transmitter with Autozero circuit digital (IrDA) and analog output
    /// </summary>
    internal class EE600AZLAZ : EE600AZL
    {
        /// <summary>
        /// When this body runs, EE600A's initializer has already run, and EE600AZL does not
        /// override EBParameters. At this point the property therefore still holds EE600A's
        /// ten-entry list.
        /// </summary>
        public EE600AZLAZ()
        {
            // The ten inherited entries are copied into a new list, and two autozero entries are
            // appended through EE600A's protected setter. That gives twelve entries with the
            // autozero ones last. The interval here is 90, where the other autozero variants use
            // 10.
            EBParameters = new List<IEBParamEmulation>(EBParameters) {
                    new SetAutoZeroIntervalCmdParams(90),
                    new SetAutoZeroModeCmdParams(false),
            };
        }

        public override string ModelText => "EE600A-ZL-AZ";

        public override ushort ModelCode => 0x6040;
    }

    /// <summary>
    /// Described in EE600A transmitter.pdf version 19.07.2023
    /// A/D Transmitter with analog output
    /// </summary>
    internal class EE600A_BI : EE600A
    {
        /// <summary>
        /// EE600A_BI_AZ does not override this hardware code, so it also reports 0x60AB.
        /// </summary>
        public override ushort HWCode => 0x60AB;
        public override string ModelText => "EE600A-BI";
    }

    /// <summary>
    /// Described in EE600A transmitter.pdf version 19.07.2023
    /// A/D Transmitter with Autozero circuit and analog output
    /// </summary>
    internal class EE600A_BI_AZ : EE600A_BI
    {
        /// <summary>
        /// This resolves to "EE600A-BI-AZ", because the base is EE600A_BI's literal "EE600A-BI".
        /// </summary>
        public override string ModelText => base.ModelText + "-AZ";

        /// <summary>
        /// The twelve entries are the same as in EE600AAZ. Unlike EE600AAZ, this class keeps its
        /// parent's hardware code.
        /// </summary>
        public override IReadOnlyCollection<IEBParamEmulation> EBParameters { get; protected set; } =
        [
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
        ];
    }
}
