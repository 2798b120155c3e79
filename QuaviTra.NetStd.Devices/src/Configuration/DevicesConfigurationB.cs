/*
 * Defines per-model device configurations for EE072, EE074, EE160D2 and the EE21x/EE260 families.
 * Each class overrides DeviceConfigurationBase members: bootloader hardware codes, serial baud
 * rates, default measurand ranges, feature sets, model text, display name and output IDs.
 * Inheritance carries most settings: EE210A, EE210B, EE210C and EE211C sit on the
 * EE212A→EE212B→EE212C chain, while EE210D and EE211D derive from EE212D, which stands apart and
 * repeats the EE212A converters and ranges. Members written with => build a new collection on
 * every read. Members written with { get; } = are built once per instance.
 */
namespace QuaviTra.NetStd.Devices.Configuration
{
    using System.Collections.Generic;
    using System.Linq;

    using Authentication;
    using Common;
    using Communication.Protocol.Commands;
    using Downloader;
    using Features;
    using Measurement;

    /// <summary>
    ///     Implementation of device with id EE072/EE074.
    /// </summary>
    internal class EE072RHT : DeviceConfigurationBase
    {
        /// <inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                                     {
                                                                                         [0xe072] = "EE072/EE074",
                                                                                     };

        /// <inheritdoc />
        public override IReadOnlyCollection<int> ComBaudRates => new[]
                                                                     {
                                                                         9600,
                                                                         19200,
                                                                         38400,
                                                                         57600,
                                                                         76800,
                                                                         115200,
                                                                     };

        /// <inheritdoc />
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                         {
                                             [MVCode.MidT] = new Limit<double>(-70, 200),
                                             [MVCode.Ptp] = new Limit<double>(0, 100),
                                         });

        /// <inheritdoc />
        public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
                                                                      .Append(DeviceFeature.CustomerCalibration,
                                                                              DeviceFeature.FactorySettings,
                                                                              DeviceFeature.ImportExport,
                                                                              DeviceFeature.LiveValues,
                                                                              DeviceFeature.UserText);

        /// <inheritdoc />
        public override string ModelText => "EE072RHT";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // The name is fixed and does not depend on the measurands given, so
            // supportedMeasurands is ignored.
            return AppResources.deviceName_EE072RHT;
        }

        /// <inheritdoc />
        public override WorkingPressure WorkingPressure { get; } = new(700, 1200);
    }

    /// <summary>
    /// EE074 reports the same bootloader hardware code, 0xe072, as EE072RHT, so the two cannot be
    /// told apart by that code alone. EE074 also has fewer baud rates and no Ptp range. It sets
    /// Temperature as its only main measurand and keeps the default device name and working
    /// pressure from the base class.
    /// </summary>
    internal class EE074 : DeviceConfigurationBase
    {
        /// <inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                                     {
                                                                                         [0xe072] = "EE072/EE074",
                                                                                     };

        /// <inheritdoc />
        public override IReadOnlyCollection<int> ComBaudRates => new[]
                                                                     {
                                                                         9600,
                                                                         19200,
                                                                         38400,
                                                                         57600,
                                                                     };

        /// <inheritdoc />
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                         {
                                             [MVCode.MidT] = new Limit<double>(-70, 200),
                                         });

        /// <inheritdoc />
        public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
                                                                      .Append([
                                                                                  DeviceFeature.CustomerCalibration,
                                                                                  DeviceFeature.FactorySettings,
                                                                                  DeviceFeature.ImportExport,
                                                                                  DeviceFeature.LiveValues,
                                                                                  DeviceFeature.UserText,
                                                                              ]);

        /// <inheritdoc />
        public override IReadOnlyCollection<MVClass> MainMeasurands => new[]
                                                                           {
                                                                               MVClass.Temperature,
                                                                           };

        /// <inheritdoc />
        public override string ModelText => "EE074";
    }

    /// <summary>
    ///     Implementation of device with id EE160D2.
    /// </summary>
    internal class EE160D2 : DeviceConfigurationBase
    {
        /// <inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>();

        /// <inheritdoc />
        public override IReadOnlyCollection<int> ComBaudRates => new[]
                                                                     {
                                                                         9600,
                                                                         19200,
                                                                         38400,
                                                                         57600,
                                                                         76800,
                                                                         115200,
                                                                     };

        /// <inheritdoc />
        public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
                                                                      .Append(DeviceFeature.CustomerCalibration,
                                                                              DeviceFeature.FactorySettings,
                                                                              DeviceFeature.ImportExport,
                                                                              DeviceFeature.LiveValues);

        /// <inheritdoc />
        public override string ModelText => "EE160D2";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // The name is fixed and does not depend on the measurands given, so
            // supportedMeasurands is ignored.
            return AppResources.deviceName_EE160D2;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE210A.
    /// </summary>
    internal class EE210A : EE212A
    {
        /// <inheritdoc />
        public override string ModelText => "EE210A";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // EE210A, EE210B and EE210C share one name resource, while EE210D has its own.
            return AppResources.deviceName_EE210;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE210B.
    /// </summary>
    internal class EE210B : EE212B
    {
        /// <inheritdoc />
        public override string ModelText => "EE210B";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // This is the same name resource as EE210A and EE210C, even though the base here is
            // EE212B.
            return AppResources.deviceName_EE210;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE210C.
    /// </summary>
    internal class EE210C : EE212C
    {
        /// <inheritdoc />
        public override string ModelText => "EE210C";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // This is the same name resource as EE210A and EE210B, even though the base here is
            // EE212C.
            return AppResources.deviceName_EE210;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE210D.
    /// </summary>
    internal class EE210D : EE212D
    {
        /// <inheritdoc />
        public override string ModelText => "EE210D";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // EE210D takes its own name resource, unlike the A, B and C variants, matching the way
            // EE212D is kept separate.
            return AppResources.deviceName_EE210D;
        }
    }

    /// <summary>
    /// EE211C inherits EE212C's outputs and display settings. Unlike EE212A, it reports
    /// constant-value output override as always supported, whatever the firmware revision.
    /// </summary>
    internal class EE211C : EE212C
    {
        /// <inheritdoc />
        public override string ModelText => "EE211C";

        /// <inheritdoc />
        public override bool OutputSupportsConstValueOutputOverride { get; } = true;

        /// <inheritdoc />
        public override IReadOnlyDictionary<byte, byte> OutputIsCombinedWith { get; } = new Dictionary<byte, byte>
                                                                                     {
                                                                                         [3] = 1,
                                                                                         [4] = 2
                                                                                     };

        /// <inheritdoc />
        public override IReadOnlyCollection<byte> RequestOutputIds(
            IEnumerable<MVCode> supportedMeasurands)
        {
            // Only outputs 1 to 4 are requested. The comment below rules out A4 and A5 because
            // they currently support only digital output. Outputs 3 and 4 stay in the list and are
            // paired with 1 and 2 through OutputIsCombinedWith.
            return new byte[] { 1, 2, 3, 4 }.ToList();
                // A4 and A5 support currently only digital output, thus not used.
        }

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // The name is fixed and does not depend on the measurands given, so
            // supportedMeasurands is ignored.
            return AppResources.deviceName_EE211;
        }
    }
    
    /// <summary>
    /// EE211D differs from its EE212D base only in its model text and its name. It also limits the
    /// serial port to 9600–57600 baud, while EE212D also offers 76800 and 115200.
    /// </summary>
    internal class EE211D : EE212D
    {
        /// <inheritdoc />
        public override IReadOnlyCollection<int> ComBaudRates => new[]
                                                                     {
                                                                         9600,
                                                                         19200,
                                                                         38400,
                                                                         57600,
                                                                     };

        /// <inheritdoc />
        public override string ModelText => "EE211D";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // The name is fixed and does not depend on the measurands given, so
            // supportedMeasurands is ignored.
            return AppResources.deviceName_EE211D;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE212A.
    /// </summary>
    internal class EE212A : DeviceConfigurationBase
    {
        /// <inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>();

        /// <inheritdoc />
        public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
                                                                  {
                                                                      CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
                                                                                             {
                                                                                                 // Set Frequency Response Alarm limit.
                                                                                                 {
                                                                                                     0x34,
                                                                                                     new CmdSpecialTreatment
                                                                                                     {
                                                                                                         MaxParams = 12,
                                                                                                     }
                                                                                                 },
                                                                                                 {
                                                                                                     0xCF, 
                                                                                                     new CmdSpecialTreatment
                                                                                                     {
                                                                                                         Unsupported = true,
                                                                                                     }
                                                                                                 },
                                                                                             },
                                                                      UseMVCodeInsteadOfEE31Index = true
                                                                  };

        /// <inheritdoc />
        public override BusProtocolType CustomerBusProtocol => BusProtocolType.EE23;

        /// <inheritdoc />
        public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
                                                                      .Append([
                                                                                  DeviceFeature.CustomerCalibration,
                                                                                  DeviceFeature.FactorySettings,
                                                                                  DeviceFeature.ImportExport,
                                                                                  DeviceFeature.LiveValues,
                                                                              ]);


        /// <inheritdoc />
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                         {
                                             [MVCode.MidT] = new Limit<double>(-60,            100),
                                             [MVCode.MidX] = new Limit<double>(0,             20),
                                             [MVCode.Ptp] = new Limit<double>(0,              100),
                                             [MVCode.EE_T_int_2] = new Limit<double>(0,       200),
                                             [MVCode.EE_T_ext_constant] = new Limit<double>(-60, 100),
                                             [MVCode.EE_T_ext_arithmetic] = new Limit<double>(-50, 100),
                                             [MVCode.EE_T_ext_geometric] = new Limit<double>(0, 150),
                                             [MVCode.RH] = new Limit<double>(0,                425),
                                             [MVCode.EE_RH_int_2] = new Limit<double>(0,      400),
                                             [MVCode.EE_RH_ext_arithmetic] = new Limit<double>(-50, 100),
                                             [MVCode.C_ppm_v] = new Limit<double>(0,          100000),
                                             [MVCode.dpPpm] = new Limit<double>(0, 1),
                                             [MVCode.EE_CO2_g_m] = new Limit<double>(0, 100),
                                             [MVCode.EE_CO2_int_2] = new Limit<double>(0, 200000),
                                         });

        /// <inheritdoc />
        public override bool DisplayEnableBackLightSwitch { get; } = false;

        /// <inheritdoc />
        public override bool DisplayEnableBackLightBrightness { get; } = false;

        /// <inheritdoc />
        public override bool DisplayLineDisabling { get; } = false;

        /// <inheritdoc />
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // All EE212A-based models keep this name unless a subclass overrides it. EE212B
            // overrides it with the same resource.
            return AppResources.deviceName_EE212;
        }

        /// <inheritdoc />
        public override string ModelText => "EE212A";

        /// <inheritdoc/>
        public override bool OutputSupportsConstValueOutputOverride =>
            _firmwareRev >= Downloader.DeviceFirmware.VersionFormat.BuildFirmwareVersionCoded(2, 0, 0);

        /// <inheritdoc />
        public override IReadOnlyCollection<byte> RequestOutputIds(
            IEnumerable<MVCode> supportedMeasurands)
        {
            // EE212A and EE212B request only outputs 1 and 2 and do not override
            // OutputIsCombinedWith. EE212C adds outputs 3 and 4 and adds the pairings along with
            // them.
            return new byte[] { 1, 2 };
        }
    }

    /// <summary>
    ///     Implementation of device with id EE212B.
    /// </summary>
    internal class EE212B : EE212A
    {
        /// <inheritdoc />
        public override string ModelText => "EE212B";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // This resolves to the same resource as EE212A. The override restates the name for
            // this subclass and passes it on to EE212C, and EE210B overrides it again.
            return AppResources.deviceName_EE212;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE212C.
    /// </summary>
    internal class EE212C : EE212B
    {
        /// <inheritdoc />
        public override bool DisplayEnableBackLightSwitch { get; } = true;

        /// <inheritdoc />
        public override string ModelText => "EE212C";

        /// <inheritdoc />
        public override IReadOnlyDictionary<byte, byte> OutputIsCombinedWith { get; } = new Dictionary<byte, byte>
                                                                                     {
                                                                                         [3] = 1,
                                                                                         [4] = 2,
                                                                                     };

        /// <inheritdoc />
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
        {
            // Four outputs are requested. 3 and 4 are tied to 1 and 2 through
            // OutputIsCombinedWith, so an entry there and an ID in this list need to change
            // together.
            return new byte[] { 1, 2, 3, 4 }.ToList();
        }
    }

    /// <summary>
    ///     Implementation of device with id EE212D.
    /// </summary>
    internal class EE212D : DeviceConfigurationBase
    {
        /// <inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>();

        /// <inheritdoc />
        public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
                                                                  {
                                                                      CmdSpecialTreatments =
                                                                          new Dictionary<byte, CmdSpecialTreatment>
                                                                          {
                                                                              // Set Frequency Response Alarm limit.
                                                                              {
                                                                                  0x34, new CmdSpecialTreatment
                                                                                        {
                                                                                            MaxParams = 12,
                                                                                        }
                                                                              },
                                                                              {
                                                                                  0xCF,
                                                                                  new CmdSpecialTreatment
                                                                                  {
                                                                                      Unsupported = true,
                                                                                  }
                                                                              },
                                                                          },
                                                                      UseMVCodeInsteadOfEE31Index = true,
                                                                  };

        /// <inheritdoc />
        public override IReadOnlyCollection<int> ComBaudRates =>
            new[] { 9600, 19200, 38400, 57600, 76800, 115200 };

        /// <inheritdoc />
        public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
                                                                      .Append([
                                                                                  DeviceFeature.CustomerCalibration,
                                                                                  DeviceFeature.FactorySettings,
                                                                                  DeviceFeature.ImportExport,
                                                                                  DeviceFeature.LiveValues,
                                                                              ]);

        /// <inheritdoc />
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                         {
                                             [MVCode.MidT] = new Limit<double>(-60,            100),
                                             [MVCode.MidX] = new Limit<double>(0,             20),
                                             [MVCode.Ptp] = new Limit<double>(0,              100),
                                             [MVCode.EE_T_int_2] = new Limit<double>(0,       200),
                                             [MVCode.EE_T_ext_constant] = new Limit<double>(-60, 100),
                                             [MVCode.EE_T_ext_arithmetic] = new Limit<double>(-50, 100),
                                             [MVCode.EE_T_ext_geometric] = new Limit<double>(0, 150),
                                             [MVCode.RH] = new Limit<double>(0,                425),
                                             [MVCode.EE_RH_int_2] = new Limit<double>(0,      400),
                                             [MVCode.EE_RH_ext_arithmetic] = new Limit<double>(-50, 100),
                                             [MVCode.C_ppm_v] = new Limit<double>(0,          100000),
                                             [MVCode.dpPpm] = new Limit<double>(0, 1),
                                             [MVCode.EE_CO2_g_m] = new Limit<double>(0, 100),
                                             [MVCode.EE_CO2_int_2] = new Limit<double>(0, 200000),
                                         });

        /// <inheritdoc />
        public override bool DisplayLineDisabling { get; } = false;

        /// <inheritdoc />
        public override string ModelText => "EE212D";

        /// <inheritdoc/>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            // EE212D does not derive from EE212A, so it repeats the command converters and default
            // ranges rather than inheriting them. A change to one copy needs to be made in the
            // other copy as well.
            return AppResources.deviceName_EE212D;
        }
    }

    /// <summary>
    ///     Implementation of device with id EE260.
    /// </summary>
    internal class EE260 : DeviceConfigurationBase
    {
        /// <inheritdoc />
        public override IDictionary<ushort, string> BootloaderHWCode => new Dictionary<ushort, string>
                                                                            {
                                                                                [0x41D5] = ModelText,
                                                                            };

        /// <inheritdoc />
        public override string ModelText => "EE260";

        /// <inheritdoc />
        public override IReadOnlyCollection<int> ComBaudRates =>
            new[] { 9600, 19200, 38400, 57600, 76800, 115200 };

        /// <inheritdoc />
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
                                         {
                                             [MVCode.MidT] = new Limit<double>(-80, 250),
                                             [MVCode.Ptp] = new Limit<double>(0, 100),
                                             [MVCode.EE_T_int_2] = new Limit<double>(0, 10000),
                                             [MVCode.EE_T_ext_constant] = new Limit<double>(-40, 80),
                                             [MVCode.EE_T_ext_arithmetic] = new Limit<double>(-40, 80),
                                             [MVCode.EE_T_ext_geometric] = new Limit<double>(0, 5000),
                                             [MVCode.RH] = new Limit<double>(0, 10000),
                                             [MVCode.EE_RH_int_2] = new Limit<double>(0, 10000),
                                             [MVCode.EE_RH_ext_arithmetic] = new Limit<double>(-40, 80),
                                             [MVCode.C_ppm_v] = new Limit<double>(0, 100000),
                                             [MVCode.dpPpm] = new Limit<double>(0, 1),
                                             [MVCode.EE_CO2_g_m] = new Limit<double>(0, 100),
                                             [MVCode.EE_CO2_int_2] = new Limit<double>(0, 200000),
                                         });

        /// <inheritdoc />
        public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures
                                                                      .Append(DeviceFeature.CustomerCalibration,
                                                                              DeviceFeature.FactorySettings,
                                                                              DeviceFeature.ImportExport,
                                                                              DeviceFeature.LiveValues,
                                                                              DeviceFeature.UserText);

        /// <inheritdoc />
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
        {
            // EE260 derives directly from DeviceConfigurationBase rather than from EE212A, but it
            // returns the same two output IDs. It ignores supportedMeasurands. It does not
            // override OutputIsCombinedWith, so this class adds no output pairings. Each call
            // returns a new array, so a caller that changes the result does not affect later
            // calls.
            return new byte[] { 1, 2 };
        }

        /// <inheritdoc />
        public override bool CheckRoles(
            DeviceFeature feature,
            HashSet<PCS10Role> roles)
        {
            // Because && short-circuits, roles is only passed to IsElevated when the feature is
            // SensingElement. For SensingElement the result is false unless IsElevated accepts the
            // roles with EEUser as the minimum, and true otherwise. For example, SensingElement
            // with a role set that IsElevated rejects gives false. LiveValues with the same set
            // skips this branch and returns true. This check covers the writable SensingElement
            // data defined below, since every value there sets ReadOnly = false.
            if (feature == DeviceFeature.SensingElement && !roles.IsElevated(minRequired: PCS10Role.EEUser)) 
                return false;

            // Features other than SensingElement are never refused here, even when the role set is
            // empty.
            return true;
        }

        /// <inheritdoc />
        public override IReadOnlyCollection<HeatingMode> HeatingModes { get; } =
            new[]
            {
                new HeatingMode { Mode = HeatingType.Probe, EE31_0xD5_Idx = 30 },
                new HeatingMode { Mode = HeatingType.Sensor, EE31_0xD5_Idx = 33 },
            };

        /// <inheritdoc />
        public override SensingElement SensingElement { get; } = new()
                                                                 {
                                                                     DataGroupConfiguration =
                                                                         new[]
                                                                         {
                                                                             new SensingElementDataGroup()
                                                                             {
                                                                                 // Each group lists its values in display order. A
                                                                                 // non-empty heading opens a new section, and an
                                                                                 // empty heading keeps the value under the previous
                                                                                 // heading. Here C76pF heads the RH block, FKppm
                                                                                 // follows it, and R0Ohm starts the T block.
                                                                                 Type = SensingElementDataGroupType.
                                                                                     SensingElementDataHMC,
                                                                                 Values = new[]
                                                                                 {
                                                                                     new SensingElementData
                                                                                         (
                                                                                          heading: "sensingelement_heading_RH_SensingElementDataHMC")
                                                                                     {
                                                                                         // Every value in every group sets ReadOnly = false,
                                                                                         // so all sensing-element data here can be written.
                                                                                         Type = SensingElementDataType
                                                                                             .C76pF,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                     new SensingElementData
                                                                                         (
                                                                                          heading: "")
                                                                                     {
                                                                                         Type = SensingElementDataType
                                                                                             .FKppm,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                     new SensingElementData
                                                                                         (
                                                                                          heading: "sensingelement_heading_T_SensingElementDataHMC")
                                                                                     {
                                                                                         Type = SensingElementDataType
                                                                                             .R0Ohm,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                     new SensingElementData
                                                                                         (
                                                                                          heading: "")
                                                                                     {
                                                                                         Type = SensingElementDataType
                                                                                             .TKppm,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                     new SensingElementData
                                                                                         (
                                                                                          heading: "")
                                                                                     {
                                                                                         Type = SensingElementDataType
                                                                                             .COffset,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                     new SensingElementData
                                                                                         (
                                                                                          heading: "")
                                                                                     {
                                                                                         Type = SensingElementDataType
                                                                                             .CGain,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                 },
                                                                             },
                                                                             new SensingElementDataGroup()
                                                                             {
                                                                                 Type = SensingElementDataGroupType
                                                                                     .SensingElementDataPt100,
                                                                                 Values = new[]
                                                                                 {
                                                                                     new SensingElementData
                                                                                         (heading: "")
                                                                                     {
                                                                                         // R0Ohm and TKppm appear both in the HMC group and
                                                                                         // in the Pt100 group. Each group carries its own
                                                                                         // pair, so editing one group does not change the
                                                                                         // other.
                                                                                         Type = SensingElementDataType
                                                                                             .R0Ohm,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                     new SensingElementData
                                                                                         (heading: "")
                                                                                     {
                                                                                         Type = SensingElementDataType
                                                                                             .TKppm,
                                                                                         ReadOnly = false,
                                                                                     },
                                                                                 },
                                                                             },
                                                                             new SensingElementDataGroup()
                                                                             {
                                                                                 Type = SensingElementDataGroupType
                                                                                     .ResistanceOffset,
                                                                                 Values = new[]
                                                                                 {
                                                                                     new SensingElementData
                                                                                         (heading: "")
                                                                                     {
                                                                                         // This group holds a single resistance offset value
                                                                                         // with no heading.
                                                                                         Type = SensingElementDataType
                                                                                             .ROffset,
                                                                                         ReadOnly =
                                                                                             false,
                                                                                     },
                                                                                 },
                                                                             },
                                                                         },
                                                                 };

        /// <inheritdoc />
        public override WorkingPressure WorkingPressure { get; } = new(700, 1200);
    }
}
