/*
 * Holds the settings shared by every kind of output port: the selected and available data points,
 * the measurement range, the mode, the read-only flags and the error indication. Subclasses fill
 * these members from the device and write them back. GetDataPointOfSharedMeasurandOrUnitSystem
 * picks the data point another output should show when the two outputs share a measurand or a unit
 * system. UpdateUnitSystemAsync brings the device's unit system in line with the selected data
 * point before a subclass writes its configuration.
 */
using System.Text.Json.Serialization;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices.Features;

internal class OutputConfigurationBase<TErrorIndicator, TMode> : IOutputConfigurationBase<TErrorIndicator, TMode>
{
    #region IOutputConfigurationBase

    /// <summary>
    /// Starts as an empty array, so callers can enumerate it before a read has filled it.
    /// </summary>
    public IReadOnlyCollection<IDataPointConfiguration> AvailableDataPoints { get; set; } = Array.Empty<IDataPointConfiguration>();
    public CheckOutputMeasurementRangeMode CheckMeasurementRangeMode { get; set; } = CheckOutputMeasurementRangeMode.Check;

    #endregion

    #region IReadOnlyConfiguration

    public bool IsReadOnly { get; set; }
    public byte PortId { get; set; }

    public string? Description { get; set; }
    [JsonIgnore]
    public bool MeasurementRangeReadOnly { get; set; }
    [JsonIgnore]
    public string? MeasurementRangeMaxReadOnlyText { get; set; }
    [JsonIgnore]
    public string? MeasurementRangeMinReadOnlyText { get; set; }
    /// <summary>
    /// True only when the range is read-only and both limit texts are non-empty; one empty text
    /// hides both.
    /// </summary>
    public bool MeasurementRangeReadOnlyShowText => 
        MeasurementRangeReadOnly &&
        !string.IsNullOrEmpty(MeasurementRangeMaxReadOnlyText) &&
        !string.IsNullOrEmpty(MeasurementRangeMinReadOnlyText);
    public float MeasurementRangeMin { get; set; }
    public float MeasurementRangeMax { get; set; }
    public TMode Mode { get; set; }
    public IOutputConfigurationBase<TErrorIndicator, TMode>? OutputNeedsDifferentMeasurand { get; set; }
    [JsonIgnore]
    public string MeasurementRangeWarningText { get; set; } = string.Empty;
    [JsonIgnore]
    public string ModeChangeJumperWarningText { get; set; } = string.Empty;
    [JsonIgnore]
    public bool ReadOnlyMeasurandClassText { get; set; }
    public IDataPointConfiguration? SelectedDataPoint { get; set; }
    public bool SupportsChangeMode { get; set; }

    #endregion

    #region Error indication output

    public bool ErrorIndication { get; set; }
    /// <summary>
    /// Starts at the type's default until a read from the device sets it.
    /// </summary>
    public TErrorIndicator ErrorIndicationValue { get; set; } = default!;
    public bool ShareMode { get; set; }
    /// <summary>
    /// These two flags can only be set from outside and are read only by
    /// GetDataPointOfSharedMeasurandOrUnitSystem.
    /// </summary>
    public bool ShareMeasurandUnit { private get; set; }
    public bool ShareUnitSystem { private get; set; }
    public bool SupportsErrorIndication { get; set; }

    #endregion

    /// <summary>
    /// Protected, so only subclasses create instances, and each is bound to its port id from the
    /// start.
    /// </summary>
    protected OutputConfigurationBase(byte id)
    {
        PortId = id;
    }

    /// <summary>
    /// Falls back to the other output's own selection whenever either side has no selection or no
    /// sharing rule applies. A matching rule can still return null when the other output's
    /// available list lacks the wanted measurand.
    /// </summary>
    public IDataPointConfiguration? GetDataPointOfSharedMeasurandOrUnitSystem(IOutputConfigurationBase<TErrorIndicator, TMode> other)
    {
        if (SelectedDataPoint != null && other.SelectedDataPoint != null) {
            // With ShareMeasurandUnit set and both measurands in the same class, the other output
            // takes this output's exact measurand. This check runs before the unit system rule.
            if (ShareMeasurandUnit && MVEnumerator.IsDifferentClass(SelectedDataPoint.Measurand, other.SelectedDataPoint.Measurand) == false) {
                return other.AvailableDataPoints.FirstOrDefault(x => x.Measurand == SelectedDataPoint.Measurand);
            }

            // Converts the other output's measurand into this output's unit system. If this output
            // is neither SI nor US, the code falls through to the other output's own selection.
            if (ShareUnitSystem && MVEnumerator.IsDifferentUnitSystem(SelectedDataPoint.Measurand, other.SelectedDataPoint.Measurand)) {
                if (MVEnumerator.IsUnitSystemSI(SelectedDataPoint.Measurand)) {
                    return other.AvailableDataPoints.FirstOrDefault(x => x.Measurand == MVEnumerator.EnsureUnitSystemSI(other.SelectedDataPoint.Measurand));
                }
                if (MVEnumerator.IsUnitSystemUS(SelectedDataPoint.Measurand)) {
                    return other.AvailableDataPoints.FirstOrDefault(x => x.Measurand == MVEnumerator.EnsureUnitSystemUS(other.SelectedDataPoint.Measurand));
                }
            }
        }

        return other.SelectedDataPoint;
    }

    /// <summary>
    /// Sends a unit command only when the device's cached system differs and the new one is not
    /// Custom. The cache is updated only after a successful reply, so a failed command leaves the
    /// old value and the next call tries again. A failure does not throw here.
    /// </summary>
    protected async Task UpdateUnitSystemAsync(IEE31Protocol ee31, IDeviceConfiguration deviceConfiguration)
    {
        if (deviceConfiguration?.CmdConverters != null && SelectedDataPoint != null) {
            var oldUnitSystem = deviceConfiguration.CmdConverters.SIUS;
            var newUnitSystem = MVEnumerator.GetUnitSystem(SelectedDataPoint.Measurand);
            if (oldUnitSystem != newUnitSystem && newUnitSystem != SIUSUnit.Custom) {
                var result = await ee31.SetUnitAsync(new SetUnitCmdParams(newUnitSystem));
                if (result.Code == EECmdResultCode.Success) {
                    deviceConfiguration.CmdConverters.SIUS = newUnitSystem;
                }
            }
        }
    }
}
