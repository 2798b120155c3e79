/*
 * Drives output simulation on a device over the protocol. AnalogOutOverride keeps a forced current
 * or voltage value per port and sends those values. OutputSimulation reads each measurand override
 * value and its limits from device parameters. It then writes the chosen values and a duration to
 * start a simulation, or a zero duration to stop one. ReadFromDeviceAsync stores the protocol the
 * later calls use, so it must run before them.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices.Features;

internal class AnalogOutOverride
{
    /// <summary>
    /// Keyed by port id; each entry holds the port's mode and its override value, and a null value
    /// means no override.
    /// </summary>
    private readonly IDictionary<int, (AnalogOutputMode, float?)> _portValues =
        new Dictionary<int, (AnalogOutputMode, float?)>();

    /// <summary>
    /// A second call for the same port replaces the earlier entry.
    /// </summary>
    public void Set(int portId, AnalogOutputMode mode, float? overrideValue)
    {
        if (!_portValues.ContainsKey(portId)) {
            _portValues.Add(portId, (mode, overrideValue));
        }
        else {
            _portValues[portId] = (mode, overrideValue);
        }
    }

    /// <summary>
    /// Returns null both for an unknown port and for a port whose override was set to null.
    /// </summary>
    public float? Get(int portId)
    {
        if (_portValues.TryGetValue(portId, out var value)) {
            return value.Item2;
        }

        return null;
    }

    public async Task WriteAsync(IEE31Protocol ee31)
    {
        // Sends LastCommandDoneAsync only when at least one port holds a null value.
        if (_portValues.Values.Any(x => x.Item2 == null)) {
            (await ee31.LastCommandDoneAsync()).ThrowOnFailure();
        }

        // Sends one command per port with a value. Any mode other than Current goes out as a
        // voltage, and the port id is cast to byte, so ids are expected to fit in 0–255.
        foreach (var kvp in _portValues.Where(x => x.Value.Item2 != null)) {
            if (kvp.Value.Item1 == AnalogOutputMode.Current) {
                (await ee31.SetOutputCurrentAsync(
                    new SetOutputCurrentCmdParams(true, (byte)kvp.Key, kvp.Value.Item2!.Value)))
                    .ThrowOnFailure();
            }
            else {
                (await ee31.SetOutputVoltageAsync(
                    new SetOutputVoltageCmdParams(true, (byte)kvp.Key, kvp.Value.Item2!.Value)))
                    .ThrowOnFailure();
            }
        }
    }
}

/// <summary>
/// Pairs a measurand with the device parameter index that holds its simulated value.
/// </summary>
internal class MeasurandOverride : SelectableUnitValue, IMeasurandOverride
{
    public MeasurandOverride(MVCode measurand, int index)
    {
        Measurand = measurand;
        ValueIndex = index;
    }

    // IMeasurandOverride

    public string Info =>
        $"{StringLoader.MVClassString(MVEnumerator.GetClass(Measurand))}: {Value} {StringLoader.MVCodeString(SelectedUnit)}";

    public MVCode Measurand { get; }

    public int ValueIndex { get; }
}

internal class OutputSimulation : IOutputSimulation, IDeviceFeature
{
    private IEE31Protocol? _ee31;

    #region IOutputSimulation

    public int DurationIndex { get; init; }

    public IReadOnlyCollection<IMeasurandOverride> MeasurandOverrides { get; init; }

    public ushort MaxDurationSec { get; init; }

    public DeviceFeature Type => DeviceFeature.OutputSimulation;

    #endregion

    /// <summary>
    /// Reads the duration parameter and decodes its first two bytes as a ushort in machine byte
    /// order.
    /// </summary>
    public async Task<ushort> GetCurrentDurationSecAsync()
    {
        var result = await _ee31!.ReadParametersAsync([DurationIndex]);
        result.ThrowOnFailure();

        return BitConverter.ToUInt16(result.Data);
    }

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        _ee31 = ee31;

        // Fetches all override values in one request, in the order of MeasurandOverrides.
        var response = await ee31.ReadParametersAsync(MeasurandOverrides
            .Select(x => x.ValueIndex)
            .ToArray());
        response.ThrowOnFailure();

        // Each value is a 4-byte float at offset 4 × position. For example, the third override is
        // read from bytes 8 to 11.
        var i = 0;
        foreach (var mo in MeasurandOverrides) {
            mo.UpdateValue(BitConverter.ToSingle(response.Data, i), mo.Measurand);
            i += 4;

            // Limits are copied only for measurands present in MVLimits; the rest keep their
            // current limits.
            if (optionalFeatureData.MVLimits.TryGetValue(mo.Measurand, out var limit)) {
                mo.ValueLimit.Lower = (float)limit.Lower;
                mo.ValueLimit.Upper = (float)limit.Upper;
            }
        }
    }

    public async Task StartAsync(
        ushort durationSec,
        IReadOnlyCollection<IMeasurandOverride> measurandOverrides)
    {
        foreach (var lvOV in measurandOverrides) {
            var value = lvOV.Value;
            // Values entered in another unit are converted to the measurand's own unit before they
            // are written.
            if (lvOV.SelectedUnit != lvOV.Measurand) {
                value = (float)MVConverter.ConvertMeasurement(lvOV.SelectedUnit, lvOV.Measurand, value);
            }

            var writeResult = await _ee31!.WriteParameterAsync(lvOV.ValueIndex, BitConverter.GetBytes(value));
            writeResult.ThrowOnFailure();
        }

        // The duration is written after all values, so the values are already in place when it is
        // set. If a value write throws, the earlier writes stay applied and the duration is not
        // written.
        var result = await _ee31!.WriteParameterAsync(DurationIndex, BitConverter.GetBytes(durationSec));
        result.ThrowOnFailure();
    }

    public async Task StopAsync()
    {
        // A duration of zero is what this class writes to stop the simulation.
        var result = await _ee31!.WriteParameterAsync(DurationIndex, BitConverter.GetBytes((ushort)0));
        result.ThrowOnFailure();
    }

    public Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // This feature is not written through the generic feature path; use StartAsync and
        // StopAsync instead.
        throw new NotSupportedException();
    }
}
