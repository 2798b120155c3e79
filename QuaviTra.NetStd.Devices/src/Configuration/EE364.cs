/*
 * Describes the EE364 to the device layer: fixed tables of measurand ranges, limit channels, baud
 * rates and features, plus command conversion, self-adjustment and sensing-element settings built
 * once in the constructor. Expression-bodied properties rebuild their collections on every read,
 * while get-only properties return the objects the constructor created. The analog output fallback
 * is the one value that depends on device state, switching on the firmware revision held by the
 * base class. Role checks gate only the sensing-element feature.
 */
using System;
using System.Collections.Generic;
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE364 device configuration with a firmware-dependent analog output fallback.</summary>
    internal class EE364 : DeviceConfigurationBase
    {
        /// <summary>
        /// Created once in the constructor and handed out by AnalogOutputFallback only while the
        /// firmware is older than 2.0.0, so every qualifying read returns this same instance.
        /// </summary>
        private readonly IAnalogOutputFallback _analogOutputFallback;

        #region Properties (Public)
        /// <summary>
        /// Compares the firmware revision inherited from the base class against the coded form of
        /// version 2.0.0 built by VersionFormat. Example: a revision coded from 1.9.0 sorts below
        /// the threshold and gets the fallback, while 2.0.0 itself or anything newer gets null.
        /// </summary>
        public override IAnalogOutputFallback AnalogOutputFallback => 
            _firmwareRev < VersionFormat.BuildFirmwareVersionCoded(2, 0, 0) ? _analogOutputFallback : null;

        /// <summary>
        /// Assigned once in the constructor with one range per output mode, current and voltage; a
        /// mode absent from the dictionary has no entry to look up.
        /// </summary>
        public override IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; }

        /// <summary>
        /// Maps the bootloader hardware code to the display text of the models it covers; a new
        /// dictionary is built on every read, so changes a caller makes to it are not kept.
        /// </summary>
        public override IDictionary<ushort, string> BootloaderHWCode => 
            new Dictionary<ushort, string>
            {
                { 0xBEEF, "EE354/EE364" }
            };

        public override IEECmdConverters CmdConverters { get; }

        /// <summary>
        /// A new array of the five supported serial rates is returned on each read, ordered from
        /// slowest to fastest.
        /// </summary>
        public override IReadOnlyCollection<int> ComBaudRates => new[]
        {
            9600,
            19200,
            38400,
            57600,
            76800
        };

        /// <summary>
        /// Supplied as a raw numeric cast rather than a named enum member, and passed through
        /// unchanged.
        /// </summary>
        public override BusProtocolType CustomerBusProtocol => (BusProtocolType)0xB5;

        /// <summary>
        /// Extends whatever the base class reports with five features, among them one- and
        /// two-point customer calibration; the expression runs again on every read.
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
        /// Per-measurand default ranges passed through MVCodeRangeFactory.Build on each read. Both
        /// frost point units share -40 to 80 here, and GEE2Percentage is limited to 0 to 1 while
        /// VoltageInPercentage runs 0 to 100.
        /// </summary>
        public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges => 
            MVCodeRangeFactory.Build(
                new Dictionary<MVCode, Limit<double>>
                {
                    { MVCode.T, new Limit<double>(-80, 250) },
                    { MVCode.RH, new Limit<double>(0, 100) },
                    { MVCode.CO2, new Limit<double>(0, 10000) },
                    { MVCode.FrostpointT_C, new Limit<double>(-40, 80) },
                    { MVCode.FrostpointT_F, new Limit<double>(-40, 80) },
                    { MVCode.PressureP, new Limit<double>(0, 5000) },
                    { MVCode.ActualCO2Concentation_3_Level, new Limit<double>(0, 10000) },
                    { MVCode.ActualCO2Concentation_4_Level, new Limit<double>(0, 10000) },
                    { MVCode.FrostpointT_C_dt, new Limit<double>(-40, 80) },
                    { MVCode.Analogue_Output_1, new Limit<double>(0, 100000) },
                    { MVCode.GEE2Percentage, new Limit<double>(0, 1) },
                    { MVCode.VoltageInPercentage, new Limit<double>(0, 100) },
                    { MVCode.WorkingPressure, new Limit<double>(0, 200000) }
                });
            

        /// <summary>
        /// Starts from a copy of LimitOutputMVCodes and adds RH through the collection initializer,
        /// so it holds one more code than that list: T, T_US, GEE2Percentage, Analogue_Output_1 and
        /// RH, five in all. Edits to LimitOutputMVCodes carry over here.
        /// </summary>
        public override IReadOnlyCollection<MVCode> LimitMeasurands  => new List<MVCode>(LimitOutputMVCodes)
            {
                MVCode.RH
            };

        /// <summary>
        /// The four codes that may drive a limit output; LimitMeasurands builds on this list.
        /// </summary>
        public override IReadOnlyCollection<MVCode> LimitOutputMVCodes => new[]
        {
            MVCode.T,
            MVCode.T_US,
            MVCode.GEE2Percentage,
            MVCode.Analogue_Output_1
        };

        /// <summary>
        /// A fixed literal, not derived from the class name.
        /// </summary>
        public override string ModelText => "3640";

        public override SelfAdjustments SelfAdjustments { get; }

        public override SensingElement SensingElement { get; }

        public override WaterContentParamsAB WaterContentParams { get; }

        public override WorkingPressure WorkingPressure { get; }
        #endregion


        #region Methods (Public)
        /// <summary>
        /// Short-circuit check: any feature other than SensingElement passes at once without
        /// touching roles; SensingElement is allowed only when roles.IsElevated reports true for
        /// EEUser.
        /// </summary>
        public override bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
        {
            return feature != DeviceFeature.SensingElement || 
                   roles.IsElevated(PCS10Role.EEUser);
        }

        /// <summary>
        /// nameof returns the literal class name, so renaming the class changes the name reported
        /// for the device.
        /// </summary>
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            return nameof(EE364);
        }

        /// <summary>
        /// Combines the Check and Warn flags so both apply, and supplies the range warning text
        /// from the application resources.
        /// </summary>
        public override void GetOutputMeasurementRangeCheck(bool probeDiscovery, out CheckOutputMeasurementRangeMode mode, out string warningText)
        {
            mode = CheckOutputMeasurementRangeMode.Check | CheckOutputMeasurementRangeMode.Warn;
            warningText = AppResources.analogOutput_RangeWarning;
        }

        /// <summary>
        /// A fresh list holding output ids 1 and 2 on each call.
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
        /// Assigns each get-only configuration object exactly once; later reads of those properties
        /// return these same instances.
        /// </summary>
        public EE364()
        {
            // Kept in a private field rather than a get-only property because the public property
            // filters it by firmware revision.
            _analogOutputFallback = new AnalogOutputFallback2();

            // Current outputs span 4 to 20 and voltage outputs 0 to 10, each as a float range.
            AnalogOutLimit = new Dictionary<AnalogOutputMode, Limit<float>>
            {
                { AnalogOutputMode.Current, new Limit<float>(4, 20) },
                { AnalogOutputMode.Voltage, new Limit<float>(0, 10) }
            };

            // Commands 51 and 52 are flagged unsupported, and 52 and 103 are capped at twelve
            // parameters. UseMVCodeInsteadOfEE31Index is false, so measurands are matched by the
            // EE31Index values in the command-103 table below, which holds twelve entries, the
            // same count as its MaxParams.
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
                                // Indices run 0 to 8, then 13, 14 and 17; the numbers in between
                                // have no entry. Each entry pairs a metric code with a US code,
                                // and RH, GEE2Percentage, Analogue_Output_1 and WorkingPressure
                                // use the same code for both.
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

            // Self-adjustment is defined for the RH and T classes only. Both read back with
            // command 107 and support the command-63 and global resets; RH writes with the named
            // CalibrationHMC command while T writes with raw command 88. In each pair the offset
            // address sits four above the gain address, 180 over 176 and 188 over 184.
            SelfAdjustments = new SelfAdjustments
            {
                Adjustments = new Dictionary<MVClass, ISelfAdjustment>
                {
                    { 
                        MVClass.RH, new SelfAdjustment
                        {
                            CmdWrite = CmdReadWrite.CalibrationHMC,
                            MVCode = MVCode.RH,
                            CmdRead = 107,
                            AddressOffset = 180,
                            AddressGain = 176,
                            AddressDate = 0xF8,
                            SupportsCmd63Reset = true,
                            UseGlobalReset = true,
                            FailureMessageResource = nameof(AppResources.Calibration_Failure)
                        }
                    },
                    { 
                        MVClass.T, new SelfAdjustment
                        {
                            CmdWrite = 88,
                            MVCode = MVCode.T,
                            CmdRead = 107,
                            AddressOffset = 188,
                            AddressGain = 184,
                            AddressDate = 0xE4,
                            SupportsCmd63Reset = true,
                            UseGlobalReset = true,
                            FailureMessageResource = nameof(AppResources.Calibration_Failure)
                        }
                    }
                }
            };
                        
            // Two data groups, one for the HMC humidity element and one for the Pt100 temperature
            // element, each with two values and its label hidden.
            SensingElement = new SensingElement
            {
                DataGroupConfiguration = new[]
                {
                    new SensingElementDataGroup
                    {
                        // The first value of each group carries its heading as a resource key name
                        // produced by nameof, not as display text.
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

            // Default water-content parameters, with no values set by this class.
            WaterContentParams = new WaterContentParamsAB();
            
            // Working pressure bounds of 0 to 400000, set independently of the WorkingPressure
            // entry in DefaultMVCodeRanges.
            WorkingPressure = new WorkingPressure(0.00F, 400000.00F);
        }
    }
}
