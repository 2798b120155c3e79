using System.Threading.Tasks;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features.ProcessParameters;

/// <summary>
/// Pressure and CO2 corrections. Each part is skipped when its property is null.
/// </summary>
internal class MediumCorrection : IMediumCorrection, IDeviceFeatureWithReboot
{
    public DeviceFeature Type => DeviceFeature.MediumCorrection;

    /// <summary>
    /// Mode (1 = SenseAIR, 9 = K33)
    /// </summary>
    public int Cmd0xEDMode { get; init; }

    /// <summary>
    /// This property will be <c>null</c> for devices supporting pressure measurement only.
    /// </summary>
    public UnitValue? CO2Concentration { get; init; }

    /// <summary>
    /// A reboot is needed only when CO2 has a reboot handler and its value changed.
    /// </summary>
    public bool NeedsReboot => CO2Concentration?.RebootOnChange is not null && (CO2Concentration?.ValueChanged ?? false);

    /// <summary>
    /// Sensor-Number is used to distinguish between multiple CO2 sensors in a device
    /// (for example one for air flow measurement and one for ambient measurement)
    /// only value: 1
    /// </summary>
    public int Cmd0xEDSensorNr { get; init; } = 1;

    /// <summary>
    /// Index (1 or 2) distinguishes between value for settings and measured value
    /// Value: 1 = read + write, 2 = read only
    /// </summary>
    public int Cmd0xEDIndex { get; init; } = 2;

    /// <summary>
    /// This property will be <c>null</c> for devices that do not support
    /// setting of pressure correction values.
    /// </summary>
    public ISelectableUnitValue? ProcessPressure { get; init; }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        if (ProcessPressure is not null)
        {
            var cmdResPressure = await ee31.GetAirPressureAsync();
            cmdResPressure.ThrowOnFailure();
            (ProcessPressure as SelectableUnitValue)!.SetValue(cmdResPressure.AirPressureMbar, MVCode.ProcessPressure, optionalFeatureData.MVLimits);
        }

        if (CO2Concentration is not null)
        {
            var co2 = await ee31.SendCommandAsync(new GetAmbientConditionsCmdParams(Cmd0xEDMode, Cmd0xEDSensorNr, Cmd0xEDIndex));
            co2.ThrowOnFailure();
            CO2Concentration.Init(co2.Value);
        }
    }

    public async Task RebootAsync(IEE31Protocol ee31)
    {
        if (NeedsReboot)
        {
            // Both null-forgiving operators rely on NeedsReboot having checked CO2Concentration
            // and RebootOnChange.
            await CO2Concentration!.RebootOnChange!.RebootAsync(ee31);
        }
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        if (ProcessPressure is not null)
        {
            var de0xSetPressure = (ProcessPressure as SelectableUnitValue)!.GetValue(MVCode.ProcessPressure);
            var resSetPressure = await ee31.SetAirPressureAsync(new SetAirPressureCmdParams(de0xSetPressure));
            resSetPressure.ThrowOnFailure();
        }

        // CO2 is written only when changed, while pressure is always written when present.
        if (CO2Concentration?.ValueChanged ?? false)
        {
            var res = await ee31.SendCommandAsync(new SetAmbientConditionsCmdParams(Cmd0xEDMode, Cmd0xEDSensorNr, Cmd0xEDIndex, CO2Concentration.Value));
            res.ThrowOnFailure();
        }
    }
}
