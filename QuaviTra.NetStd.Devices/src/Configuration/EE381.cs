/*
 * Describes one device model whose measurands include temperature, humidity and derived moisture
 * values, by overriding DeviceConfigurationBase. Fixed values such as model text, bus protocol,
 * feature set and default measurand ranges come from expression-bodied properties. The other parts
 * (analog output fallback, command converters, self-adjustments, sensing element data, water
 * content parameters and working pressure) are built once in the constructor and exposed through
 * getter-only properties. The converter table maps EE31 indices to measurand codes, and the
 * self-adjustment table ties the humidity and temperature classes to read and write commands and
 * memory addresses.
 */
namespace QuaviTra.NetStd.Devices.Configuration;

using System.Collections.Generic;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Authentication;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.Outputs;

internal class EE381 : DeviceConfigurationBase
{
    /// <summary>
    /// This and the other getter-only auto-properties of the class can only be assigned in the
    /// constructor, so each holds one object for the lifetime of the instance.
    /// </summary>
    public override IAnalogOutputFallback AnalogOutputFallback { get; }

    /// <summary>
    /// Reuses the shared _noBootloader dictionary from the base class, whereas the EE600A family
    /// lists one hardware code per model.
    /// </summary>
    public override IDictionary<ushort, string> BootloaderHWCode => DeviceConfigurationBase._noBootloader;

    public override IEECmdConverters CmdConverters { get; }

    public override BusProtocolType CustomerBusProtocol => BusProtocolType.AsciiLight485;

    /// <summary>
    /// The expression runs again on every read, extending the base default features with one- and
    /// two-point customer calibration, factory settings, import/export and live values.
    /// </summary>
    public override HashSet<DeviceFeature> DefaultFeatures => base.DefaultFeatures.Append(
        DeviceFeature.CustomerCalibrationOnePoint,
        DeviceFeature.CustomerCalibrationTwoPoints,
        DeviceFeature.FactorySettings,
        DeviceFeature.ImportExport,
        DeviceFeature.LiveValues
    );

    /// <summary>
    /// A new range dictionary goes through MVCodeRangeFactory.Build on every read. AdjustedRH is
    /// bounded 0 to 1 while RH and RHCustomer use 0 to 100, and the two raw-value codes get the
    /// widest bounds, 100000 and 200000.
    /// </summary>
    public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges =>
        MVCodeRangeFactory.Build(new Dictionary<MVCode, Limit<double>>
        {
            { MVCode.Temperature, new Limit<double>(-80, 250) },                // temperature
            { MVCode.RH, new Limit<double>(0, 100) },                           // humidity
            { MVCode.Dewpoint, new Limit<double>(0, 10000) },                   // dewpoint
            { MVCode.TDDewpoint, new Limit<double>(-80, 200) },                 // TD/Tdf
            { MVCode.WaterActivity, new Limit<double>(-80, 200) },              // water activity
            { MVCode.MixingRatio, new Limit<double>(0, 5000) },                 // mixing ratio
            { MVCode.HumidityAbs, new Limit<double>(0, 10000) },                // absolute humidity
            { MVCode.DensityDewpoint, new Limit<double>(0, 10000) },            // density dewpoint
            { MVCode.Enthalpie, new Limit<double>(-80, 200) },                  // enthalpy
            { MVCode.RawSensorValueCode, new Limit<double>(0, 100000) },        // raw value code
            { MVCode.AdjustedRH, new Limit<double>(0, 1) },                     // adjusted rh
            { MVCode.RHCustomer, new Limit<double>(0, 100) },                   // customer humidity
            { MVCode.RawSensorValue, new Limit<double>(0, 200000) }             // raw value
        });

    public override bool EnableAnalogOutputModeSelection => true;

    /// <summary>
    /// A fresh array is returned on each read, so changing it has no effect on later reads;
    /// LimitOutputMVCodes below is a four-code subset of these seven.
    /// </summary>
    public override IReadOnlyCollection<MVCode> LimitMeasurands => new[]
    {
        MVCode.Temperature,
        MVCode.TemperatureUS,
        MVCode.RH,
        MVCode.Dewpoint,
        MVCode.FrostPoint,
        MVCode.AdjustedRH,
        MVCode.RawSensorValueCode
    };

    /// <summary>
    /// Of the seven limit measurands, RH, Dewpoint and FrostPoint are not listed here.
    /// </summary>
    public override IReadOnlyCollection<MVCode> LimitOutputMVCodes => new[]
    {
        MVCode.Temperature,
        MVCode.TemperatureUS,
        MVCode.AdjustedRH,
        MVCode.RawSensorValueCode
    };

    /// <summary>
    /// The model text differs from the name returned by GetCustomDeviceName, so the two have to be
    /// kept in step by hand.
    /// </summary>
    public override string ModelText => "3810";

    public override SelfAdjustments SelfAdjustments { get; }

    public override SensingElement SensingElement { get; }

    /// <summary>
    /// Both sharing flags are true, so analog output mode and unit system are treated as shared
    /// settings.
    /// </summary>
    public override bool ShareAnalogOutputMode => true;

    public override bool ShareAnalogOutputUnitSystem => true;

    public override WaterContentParamsAB WaterContentParams { get; }

    public override WorkingPressure WorkingPressure { get; }

    /// <summary>
    /// Every feature other than SensingElement is allowed without looking at roles, thanks to
    /// short-circuit evaluation; only for SensingElement does the result depend on roles.IsElevated
    /// with PCS10Role.EEUser.
    /// </summary>
    public override bool CheckRoles(DeviceFeature feature, HashSet<PCS10Role> roles)
    {
        return feature != DeviceFeature.SensingElement || roles.IsElevated(PCS10Role.EEUser);
    }

    /// <summary>
    /// Returns the same fixed name whatever measurands are passed; the argument is not read.
    /// </summary>
    public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands) => "EE381";

    /// <summary>
    /// Requests the first and second live value regardless of the supported measurands.
    /// </summary>
    public override IReadOnlyCollection<byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
    {
        return new[] { LiveValue.FirstLiveValue, LiveValue.SecondLiveValue };
    }

    public EE381()
    {
        // The jumper warning for an analog output mode change is looked up by this resource key.
        AnalogOutputFallback = new AnalogOutputFallback2
        {
            ModeChangeJumperWarningTextResourceKey = "analogOutput_JumperWarning_EE371"
        };

        // ReadAdjustOutput is flagged unsupported, ReadCalibDataAddressingStringSpa is flagged
        // unsupported with a 12-parameter cap, and ReadOutput is capped at 12 parameters;
        // ReadOutput is also the only command given a translation table.
        CmdConverters = new EECmdConverters
        {
            UseMVCodeInsteadOfEE31Index = false,
            CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
            {
                { (byte)ClientServerCmd.ReadAdjustOutput, new CmdSpecialTreatment { Unsupported = true } },
                { (byte)ClientServerCmd.ReadCalibDataAddressingStringSpa, new CmdSpecialTreatment { Unsupported = true, MaxParams = 12 } },
                { (byte)ClientServerCmd.ReadOutput, new CmdSpecialTreatment { MaxParams = 12 } },
            },
            CfgMVCodeTranslations = new Dictionary<byte, IList<MVCodeTranslationData>>
            {
                {
                    (byte)ClientServerCmd.ReadOutput, // 103
                    new List<MVCodeTranslationData>
                    {
                        new MVCodeTranslationData
                        {
                            // Each entry pairs an EE31 index with an MVCode and an MVCodeUS code.
                            // Indices run 0 to 8 and then jump to 13 and 14, so 9 to 12 have no
                            // entry. RH, AdjustedRH and RawSensorValueCode use the same code in
                            // both fields.
                            EE31Index = 0,
                            MVCode = MVCode.Temperature,
                            MVCodeUS = MVCode.TemperatureUS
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
                            MVCode = MVCode.Dewpoint,
                            MVCodeUS = MVCode.FrostPoint
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 3,
                            MVCode = MVCode.TDDewpoint,
                            MVCodeUS = MVCode.TDFrostpoint
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 4,
                            MVCode = MVCode.WaterActivity,
                            MVCodeUS = MVCode.WaterActivityUS
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 5,
                            MVCode = MVCode.MixingRatio,
                            MVCodeUS = MVCode.MixingRatioUS
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 6,
                            MVCode = MVCode.HumidityAbs,
                            MVCodeUS = MVCode.HumidityAbsUS
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 7,
                            MVCode = MVCode.DensityDewpoint,
                            MVCodeUS = MVCode.DensityFrostpoint
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 8,
                            MVCode = MVCode.Enthalpie,
                            MVCodeUS = MVCode.EnthalpieUS
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 13,
                            MVCode = MVCode.AdjustedRH,
                            MVCodeUS = MVCode.AdjustedRH
                        },
                        new MVCodeTranslationData
                        {
                            EE31Index = 14,
                            MVCode = MVCode.RawSensorValueCode,
                            MVCodeUS = MVCode.RawSensorValueCode
                        }
                    }
                }
            }
        };

        // Both adjustments read through command 107 and differ in write command and addresses. In
        // each, the gain address sits 4 below the offset address (176/180 for humidity, 184/188
        // for temperature), and the date addresses are 248 and 228. Both enable the command-63
        // reset and the global reset, and share the Calibration_Failure message resource.
        SelfAdjustments = new SelfAdjustments
        {
            Adjustments = new Dictionary<MVClass, ISelfAdjustment>
            {
                {
                    MVClass.Humidity, new SelfAdjustment
                    {
                        CmdWrite = CmdReadWrite.CalibrationHMC, // CmdWriteEE310Adjust
                        MVCode = MVCode.RH,
                        CmdRead = 107,
                        AddressOffset = 180,
                        AddressGain = 176,
                        AddressDate = 248,
                        SupportsCmd63Reset = true,
                        UseGlobalReset = true,
                        FailureMessageResource = "Calibration_Failure"
                    }
                },
                {
                    MVClass.Temperature, new SelfAdjustment
                    {
                        CmdWrite = 88, // CmdWriteEE310TempAdjust
                        MVCode = MVCode.Temperature,
                        CmdRead = 107,
                        AddressOffset = 188,
                        AddressGain = 184,
                        AddressDate = 228,
                        SupportsCmd63Reset = true,
                        UseGlobalReset = true,
                        FailureMessageResource = "Calibration_Failure"
                    }
                }
            }
        };

        // Two groups of two values each, an HMC group under an RH heading and a Pt100 group under
        // a T heading; every value is writable and both groups hide their label.
        SensingElement = new SensingElement
        {
            // HC2A-S3
            DataGroupConfiguration = new[]
            {
                new SensingElementDataGroup
                {
                    Type = SensingElementDataGroupType.SensingElementDataHMC, HideLabel = true,
                    Values = new[]
                    {
                        new SensingElementData("sensingelement_heading_RH_SensingElementData")
                        {
                            Type = SensingElementDataType.C76pF,
                            ReadOnly = false,
                        },
                        new SensingElementData("")
                        {
                            Type = SensingElementDataType.FKppm,
                            ReadOnly = false,
                        }
                    }
                },
                new SensingElementDataGroup
                {
                    Type = SensingElementDataGroupType.SensingElementDataPt100, HideLabel = true,
                    Values = new[]
                    {
                        new SensingElementData("sensingelement_heading_T_SensingElementData")
                        {
                            // R0Ohm and TKppm follow the same two-value writable layout as the
                            // C76pF/FKppm pair above.
                            Type = SensingElementDataType.R0Ohm,
                            ReadOnly = false,
                        },
                        new SensingElementData("")
                        {
                            Type = SensingElementDataType.TKppm,
                            ReadOnly = false,
                        }
                    }
                }
            }
        };

        WaterContentParams = new WaterContentParamsAB();
        // Working pressure is constrained to 0 through 400000.
        WorkingPressure = new WorkingPressure(0, 400000);
    }
}
