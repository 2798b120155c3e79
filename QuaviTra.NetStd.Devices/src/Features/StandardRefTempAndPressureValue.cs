/*
 * Holds the device's standard reference temperature and pressure as selectable-unit values. It
 * reads them from the device and writes them back over EE31 as one pair. On the device side,
 * temperature uses MVCode.T and pressure uses MVCode.hPa.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;
internal class StandardRefTempAndPressureValue : IRefTempAndPressureValue, IDeviceFeature {

    #region IDeviceFeature
    public DeviceFeature Type => DeviceFeature.StandardReferenceValues;

    public FactoryResetItem FactoryReset {
        get => new() { LabelResourceKey = "TemperatureAndPressureReferenceFactoryReset_Text", Element = 0x10, Group = 1, ResetFeature = Type };
    }
    #endregion IDeviceFeature

    #region IRefTempAndPressureValue
    private SelectableUnitValue? _temperature;
    public ISelectableUnitValue? Temperature {
        get => _temperature;
        // The setter keeps the value only if it is a SelectableUnitValue and otherwise stores
        // null. The read and write methods dereference both fields, so both must be set to that
        // type before either is called.
        init => _temperature = value as SelectableUnitValue;
    }

    private SelectableUnitValue? _pressure;
    public ISelectableUnitValue? Pressure {
        get => _pressure;
        init => _pressure = value as SelectableUnitValue;
    }
    #endregion IRefTempAndPressureValue

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData) {
        var result = await ee31.GetRefTempAndPressureAsync();
        // A failed read throws before either value is changed, so the previous values stay in
        // place.
        result.ThrowOnFailure();

        _temperature!.SetValue(result.TempC, MVCode.T, optionalFeatureData.MVLimits);
        _pressure!.SetValue(result.PresMbar, MVCode.hPa, optionalFeatureData.MVLimits);
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData) {
        // Both values are converted to device units first, then sent in a single set call, so
        // temperature and pressure are always written together.
        var temperature = _temperature!.GetValue(MVCode.T);
        var pressure = _pressure!.GetValue(MVCode.hPa);

        (await ee31.SetRefTempAndPressureAsync(temperature, pressure)).ThrowOnFailure();
    }
}
