/*
 * Describes the EE371 dew-point profile: ranges, limit channels and features as expression-bodied
 * properties rebuilt on each read, and command conversion, self-adjustment, sensing-element and
 * working-pressure objects built once in the constructor. Analog output mode and unit system are
 * marked shared and mode selection is enabled, and the output fallback carries a jumper warning
 * for mode changes. Self-adjustment covers the Celsius frost point only, and role checks gate only
 * the sensing-element feature.
 */
using System.Collections.Generic;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE371 dew-point measurement profile.</summary>
    internal class EE371 : DeviceConfigurationBase
    {
        #region Properties (Public)
        /// <summary>
        /// Set once in the constructor and returned on every read, with no firmware condition
        /// attached.
        /// </summary>
        public override IAnalogOutputFallback AnalogOutputFallback { get; }

        /// <summary>
        /// A default AutoAdjustment2 instance created in the constructor and shared by every read.
        /// </summary>
        public override AutoAdjustment2 AutoAdjustment2 { get; }

        /// <summary>
        /// Reuses the base class member _noBootloader instead of listing hardware codes.
        /// </summary>
        public override IDictionary<ushort, string> BootloaderHWCode => DeviceConfigurationBase._noBootloader;

        public override IEECmdConverters CmdConverters { get; }

        /// <summary>
        /// Supplied as a raw numeric cast rather than a named enum member.
        /// </summary>
        public override BusProtocolType CustomerBusProtocol => (BusProtocolType)0xB1;

        /// <summary>
        /// Adds five features to the base set, including one- and two-point customer calibration;
        /// evaluated again on each read.
        /// </summary>
        public override HashSet<DeviceFeature> DefaultFeatures =>
            base.DefaultFeatures.Append(new[]
            {
                DeviceFeature.CustomerCalibrationOnePoint,
                DeviceFeature.CustomerCalibrationTwoPoints,
                DeviceFeature.FactorySettings,
                DeviceFeature.ImportExport,
                DeviceFeature.LiveValues
            });

        /// <summary>
        /// Default ranges passed through MVCodeRangeFactory.Build on each read. Frost point spans
        /// -100 to 200 for FrostpointT_C and its dt variant but -80 to 200 for FrostpointT_F; the
        /// other entries match the EE364 table.
        /// </summary>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
            MVCodeRangeFactory.Build(
                new Dictionary<MVCode, Limit<double>>
                {
                    { MVCode.T, new Limit<double>(-80, 250) },
                    { MVCode.RH, new Limit<double>(0, 100) },
                    { MVCode.CO2, new Limit<double>(0, 10000) },
                    { MVCode.FrostpointT_C, new Limit<double>(-100, 200) },
                    { MVCode.FrostpointT_F, new Limit<double>(-80, 200) },
                    { MVCode.PressureP, new Limit<double>(0, 5000) },
                    { MVCode.ActualCO2Concentation_3_Level, new Limit<double>(0, 10000) },
                    { MVCode.ActualCO2Concentation_4_Level, new Limit<double>(0, 10000) },
                    { MVCode.FrostpointT_C_dt, new Limit<double>(-100, 200) },
                    { MVCode.Analogue_Output_1, new Limit<double>(0, 100000) },
                    { MVCode.GEE2Percentage, new Limit<double>(0, 1) },
                    { MVCode.VoltageInPercentage, new Limit<double>(0, 100) },
                    { MVCode.WorkingPressure, new Limit<double>(0, 200000) }
                });

        /// <summary>
        /// Fixed to true, as are ShareAnalogOutputMode and ShareAnalogOutputUnitSystem below, so
        /// these settings hold for every EE371.
        /// </summary>
        public override bool EnableAnalogOutputModeSelection => true;

        /// <summary>
        /// Ten codes. All seven LimitOutputMVCodes appear here too, plus RH, CO2 and CO2_US; unlike
        /// EE364, nothing links the two lists, so an addition to one is not carried to the other.
        /// </summary>
        public override IReadOnlyCollection<MVCode> LimitMeasurands =>
            new[]
            {
                MVCode.FrostpointT_C,
                MVCode.FrostpointT_C_US,
                MVCode.FrostpointT_C_dt,
                MVCode.FrostpointT_C_dt_US,
                MVCode.WorkingPressure,
                MVCode.T,
                MVCode.T_US,
                MVCode.RH,
                MVCode.CO2,
                MVCode.CO2_US
            };

        /// <summary>
        /// Seven codes that may drive a limit output: temperature, both Celsius frost point codes
        /// and working pressure, with US forms where they exist.
        /// </summary>
        public override IReadOnlyCollection<MVCode> LimitOutputMVCodes =>
             new[]
             {
                 MVCode.T,
                 MVCode.T_US,
                 MVCode.FrostpointT_C,
                 MVCode.FrostpointT_C_US,
                 MVCode.FrostpointT_C_dt,
                 MVCode.FrostpointT_C_dt_US,
                 MVCode.WorkingPressure
             };

        /// <summary>
        /// A fixed literal, not derived from the class name.
        /// </summary>
        public override string ModelText => "3710";

        public override SelfAdjustments SelfAdjustments { get; }

        public override SensingElement SensingElement { get; }

        public override bool ShareAnalogOutputMode => true;

        public override bool ShareAnalogOutputUnitSystem => true;

        public override WorkingPressure WorkingPressure { get; }
        #endregion


        #region Methods (Public)
        /// <summary>
        /// Any feature other than SensingElement passes without reading roles; SensingElement
        /// requires roles.IsElevated to report true for EEUser.
        /// </summary>
        public override bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
        {
            return feature != DeviceFeature.SensingElement ||
                   roles.IsElevated(PCS10Role.EEUser);
        }

        /// <summary>
        /// nameof gives the literal class name, so renaming the class changes the reported device
        /// name.
        /// </summary>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            return nameof(EE371);
        }

        /// <summary>
        /// Returns a new list of output ids 1 and 2 on each call.
        /// </summary>
        public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
        {
            return new List<byte>
            {
                1,
                2
            };
        }
        #endregion
        

        /// <summary>
        /// Creates each get-only configuration object once; later reads of those properties return
        /// these same instances.
        /// </summary>
        public EE371()
        {
            // The fallback holds the resource key name for the jumper warning, not its text;
            // nameof makes the build fail if that resource member is renamed or removed.
            AnalogOutputFallback = new AnalogOutputFallback2
            {
                ModeChangeJumperWarningTextResourceKey = nameof(
                    AppResources.analogOutput_JumperWarning_EE371)
            };

            AutoAdjustment2 = new AutoAdjustment2();

            // Same command setup as EE364: commands 51 and 52 unsupported, 52 and 103 capped at
            // twelve parameters, and matching by EE31Index because UseMVCodeInsteadOfEE31Index is
            // false.
            CmdConverters = new EECmdConverters
            {
                UseMVCodeInsteadOfEE31Index = false,
                CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
                {
                    {
                        51, new CmdSpecialTreatment
                        {
                            Unsupported = true
                        }
                    },
                    {
                        52, new CmdSpecialTreatment
                        {
                            Unsupported = true,
                            MaxParams = 12
                        }
                    },
                    {
                        103, new CmdSpecialTreatment
                        {
                            MaxParams = 12
                        }
                    }
                },
                CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>
                {
                    {
                        103, new List<MVCodeTranslationData>
                        {
                            new MVCodeTranslationData
                            {
                                // Twelve translations at indices 0 to 8, 13, 14 and 17, matching
                                // the command-103 MaxParams of twelve; RH, GEE2Percentage,
                                // Analogue_Output_1 and WorkingPressure keep one code for both
                                // unit systems.
                                EE31Index = 0,
                                MVCode = MVCode.T,
                                MVCodeUS = MVCode.T_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 1,
                                MVCode = MVCode.RH,
                                MVCodeUS = MVCode.RH
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 2,
                                MVCode = MVCode.CO2,
                                MVCodeUS = MVCode.CO2_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 3,
                                MVCode = MVCode.FrostpointT_C,
                                MVCodeUS = MVCode.FrostpointT_C_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 4,
                                MVCode = MVCode.FrostpointT_F,
                                MVCodeUS = MVCode.FrostpointT_F_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 5,
                                MVCode = MVCode.PressureP,
                                MVCodeUS = MVCode.PressureP_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 6,
                                MVCode = MVCode.ActualCO2Concentation_3_Level,
                                MVCodeUS = MVCode.ActualCO2Concentation_3_Level_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 7,
                                MVCode = MVCode.ActualCO2Concentation_4_Level,
                                MVCodeUS = MVCode.ActualCO2Concentation_4_Level_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 8,
                                MVCode = MVCode.FrostpointT_C_dt,
                                MVCodeUS = MVCode.FrostpointT_C_dt_US
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 13,
                                MVCode = MVCode.GEE2Percentage,
                                MVCodeUS = MVCode.GEE2Percentage
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 14,
                                MVCode = MVCode.Analogue_Output_1,
                                MVCodeUS = MVCode.Analogue_Output_1
                            },
                            new MVCodeTranslationData
                            {
                                EE31Index = 17,
                                MVCode = MVCode.WorkingPressure,
                                MVCodeUS = MVCode.WorkingPressure
                            }
                        }
                    }
                }
            };

            // Only the FrostpointT_C class is adjustable, written with the CalibrationTDewPoint
            // command and read back with 107. The offset address 437 sits four above the gain
            // address 433, and failures report the dew-point message instead of the general
            // calibration failure.
            SelfAdjustments = new SelfAdjustments
            {
                Adjustments = new Dictionary<MVClass, ISelfAdjustment>
                {
                    {
                        MVClass.FrostpointT_C, new SelfAdjustment
                        {
                            CmdWrite = CmdReadWrite.CalibrationTDewPoint,
                            MVCode = MVCode.FrostpointT_C,
                            CmdRead = 107,
                            AddressOffset = 437,
                            AddressGain = 433,
                            AddressDate = 475,
                            SupportsCmd63Reset = true,
                            UseGlobalReset = true,
                            FailureMessageResource = nameof(AppResources.Calibration_Failure_DewPoint)
                        }
                    }
                }
            };

            // Same layout as EE364: an HMC group and a Pt100 group, each with two values and its
            // label hidden.
            SensingElement = new SensingElement
            {
                DataGroupConfiguration = new[]
                {
                    new SensingElementDataGroup
                    {
                        // Only the first value in each group names a heading, given as a resource
                        // key name through nameof.
                        Type = SensingElementDataGroupType.SensingElementDataHMC,
                        HideLabel = true,
                        Values = new[]
                        {
                            new SensingElementData(nameof(
                                AppResources.sensingelement_heading_RH_SensingElementData), SensingElementDataType.C76pF, false),
                            new SensingElementData(string.Empty, SensingElementDataType.FKppm, false),
                        },
                    },
                    new SensingElementDataGroup
                    {
                        Type = SensingElementDataGroupType.SensingElementDataPt100,
                        HideLabel = true,
                        Values = new[]
                        {
                            new SensingElementData(nameof(
                                AppResources.sensingelement_heading_T_SensingElementData), SensingElementDataType.R0Ohm, false),
                            new SensingElementData(string.Empty, SensingElementDataType.TKppm, false),
                        },
                    },

                },
            };

            // Working pressure bounds of 0 to 400000, set independently of the WorkingPressure
            // entry in DefaultMVCodeRanges.
            WorkingPressure = new WorkingPressure(0.00F, 400000.00F);
        }
    }
}
