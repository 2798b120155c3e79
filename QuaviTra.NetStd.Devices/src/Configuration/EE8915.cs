/*
 * Configures another device model through DeviceConfigurationBase overrides, fixed to Modbus for
 * customer communication and reporting no bootloader. Its main logic is
 * LimitMeasurementValuesForCalibration, which filters measurement values according to which
 * customer calibration feature is requested. The command converter setup switches lookups from
 * EE31 indices to measurand codes and caps parameters for one command.
 */
#region using ...
using System;
using System.Collections.Generic;
using System.Linq;
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

#endregion

namespace QuaviTra.NetStd.Devices.Configuration;

internal class EE8915 : DeviceConfigurationBase
{
    #region Public implements

    public override IReadOnlyDictionary<MVCode, Limit<double>> DefaultMVCodeRanges => MVCodeRangeFactory.Build(
         new Dictionary<MVCode, Limit<double>>
         {
            [MVCode.OUTPUT_SCALE_PARAM_U32_1] = new Limit<double>(0, 10000),
            [MVCode.OUTPUT_SCALE_PARAM_U32_2] = new Limit<double>(0, 10000),
            [MVCode.TEMPERATURE] = new Limit<double>(-50, 100),
            [MVCode.HUMIDITY] = new Limit<double>(0, 100)
         }
    );

    /// <summary>
    /// The customer bus protocol is fixed rather than selectable.
    /// </summary>
    public override BusProtocolType CustomerBusProtocol => BusProtocolType.Modbus;

    public override HashSet<DeviceFeature> DefaultFeatures
        => base.DefaultFeatures.Append(
                DeviceFeature.CustomerCalibration,
                DeviceFeature.FactorySettings,
                DeviceFeature.ImportExport,
                DeviceFeature.LiveValues,
                DeviceFeature.UserText);

    /// <summary>
    /// Returns the shared _noBootloader value instead of listing hardware codes.
    /// </summary>
    public override IDictionary<ushort, string> BootloaderHWCode => _noBootloader;

    /// <summary>
    /// Five measurands, two outputs plus CO2 and VOC codes, are reported as limit measurands.
    /// </summary>
    public override IReadOnlyCollection<MVCode> LimitMeasurands => new[]
    {
        MVCode.OUTPUT_SCALE_PARAM_U32_1,
        MVCode.OUTPUT_SCALE_PARAM_U32_2,
        MVCode.CO2CONCENTRATION,
        MVCode.VOC_SIGNAL,
        MVCode.BASELINE_VOC_RESISTANCE,
    };

    public override IReadOnlyCollection<MVCode> LimitOutputMVCodes => new[]
    {
        MVCode.OUTPUT_SCALE_PARAM_U32_1,
        MVCode.OUTPUT_SCALE_PARAM_U32_2
    };

    public override string ModelText => "EE8915";

    /// <summary>
    /// Offset-only calibration keeps the two output scale parameters and any VOC-class measurand.
    /// Two-point calibration keeps just the two outputs, and every other feature yields an empty
    /// array. Values without a DataPoint are always dropped, and input order is kept. Example:
    /// values for OUTPUT_SCALE_PARAM_U32_1 and TEMPERATURE under two-point calibration leave only
    /// the first.
    /// </summary>
    public override IReadOnlyCollection<IMeasurementValue> LimitMeasurementValuesForCalibration(DeviceFeature calibrationFeature, IReadOnlyCollection<IMeasurementValue> unlimited)
    {
        IReadOnlyCollection<IMeasurementValue> result;
        switch (calibrationFeature)
        {
            case DeviceFeature.CustomerCalibrationOffsetOnly:
            {
                var values = new List<IMeasurementValue>();
                values.AddRange(unlimited.Where(mv => mv.DataPoint != null && (mv.DataPoint.Measurand == MVCode.OUTPUT_SCALE_PARAM_U32_1 || mv.DataPoint.Measurand == MVCode.OUTPUT_SCALE_PARAM_U32_2 || mv.DataPoint.Measurand.GetClass() == MVClass.VOC)));
                result = values;
                break;
            }
            case DeviceFeature.CustomerCalibrationTwoPoints:
            {
                var values = new List<IMeasurementValue>();
                values.AddRange(unlimited.Where(mv => mv.DataPoint != null && (mv.DataPoint.Measurand == MVCode.OUTPUT_SCALE_PARAM_U32_1 || mv.DataPoint.Measurand == MVCode.OUTPUT_SCALE_PARAM_U32_2)));
                result = values;
                break;
            }
            default:
            {
                result = Array.Empty<IMeasurementValue>();
                break;
            }
        }
        return result;
    }

    public override IReadOnlyCollection<Byte> RequestOutputIds(IEnumerable<MVCode> supportedMeasurands)
    {
        return new List<Byte>() { 0x01, 0x02 };
    }

    /// <summary>
    /// Command 52 is capped at 12 parameters, and measurand codes replace EE31 indices for this
    /// model.
    /// </summary>
    public override IEECmdConverters CmdConverters { get; } = new EECmdConverters
    {
        UseMVCodeInsteadOfEE31Index = true,
        CmdSpecialTreatments = new Dictionary<byte, CmdSpecialTreatment>
        {
            { 52, new CmdSpecialTreatment { MaxParams = 12 } },
        },
    };

    #region EE31(0xD5) Firmware R.2.6.0

    /// <summary>
    /// Pressure compensation is addressed through 0xD5 index 4.
    /// </summary>
    public override PressureCompensation PressureCompensation { get; } = new PressureCompensation
    {
        EE31_0xD5_Idx = 4
    };

    #endregion EE31(0xD5) Firmware R.2.6.0
    #endregion
}
