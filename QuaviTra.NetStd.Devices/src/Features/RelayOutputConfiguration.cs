/*
 * Reads and writes one relay output port's configuration through the protocol. ReadFromDeviceAsync
 * fetches the port's config and decodes the mode, relay state and normal state. It also fills the
 * data point, range, switch points and error indication settings. WriteToDeviceAsync first aligns
 * the device unit system, then sends one relay config command built from these members.
 */
using Newtonsoft.Json;

using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices.Features;

internal class RelayOutputConfiguration : OutputConfigurationBase<bool, RelayOutputMode>, IRelayOutputConfiguration
{
    public RelayOutputConfiguration(byte id) : base(id)
    {
    }

    #region IRelayOutputConfiguration

    [JsonIgnore]
    public IEnumerable<RelayOutputMode> AvailableModes { get; set; } =
        (RelayOutputMode[])Enum.GetValues(typeof(RelayOutputMode));

    public RelayOutputState CurrentState { get; set; }
    public float Hysteresis1 { get; set; }
    public float? Hysteresis2 { get; set; }
    public RelayOutputNormalState NormalState { get; set; }
    [JsonIgnore]
    public string? SwitchPointDescription { get; set; }

    public float SwitchPoint1 { get; set; }
    public float? SwitchPoint2 { get; set; }

    #endregion

    #region IDeviceFeature

    public DeviceFeature Type => DeviceFeature.RelayOutputs;

    #endregion

    #region Methods

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        var output = await ee31.GetOutputConfigAsync(new GetOutputConfigCmdParams(PortId));
        output.ThrowOnFailure();

        // A value supplied by the caller wins; otherwise support is assumed whenever the device
        // reports an error indication flag at all, even one set to false.
        SupportsErrorIndication = optionalFeatureData.SupportsErrorIndictation ??
            output.RelayOut.ErrorIndicationEnabled != null;
        // Relay outputs always allow the mode to change.
        SupportsChangeMode = true;

        AvailableDataPoints = optionalFeatureData.AvailableDataPoints.ToArray();
        Description = optionalFeatureData.DeviceConfiguration.GetOutputDescription(
            "relayOut_Description",
            PortId);
        // Any output mode other than error indicator or window is read as Hysteresis.
        Mode = output.RelayOut.OutputMode == OutputMode.Relay_ErrorIndication ? RelayOutputMode.ErrorIndicator :
            output.RelayOut.OutputMode == OutputMode.Window ? RelayOutputMode.Window :
            RelayOutputMode.Hysteresis;
        // High nibble of RelayConfig holds the state: 0x20 open (Inactive), 0x10 closed (Active), anything else NotAvailable.
        // Example: 0x23 gives Inactive.
        CurrentState = (output.RelayOut.RelayConfig & 0xF0) == 0x20
            ? RelayOutputState.Inactive
            : (output.RelayOut.RelayConfig & 0xF0) == 0x10
                ? RelayOutputState.Active
                : RelayOutputState.NotAvailable;
        // Bit 0x02 of RelayConfig set means normally open. For example, 0x23 gives NormallyOpen
        // and 0x21 gives NormallyClosed.
        NormalState = (output.RelayOut.RelayConfig & 0x02) == 0x02
            ? RelayOutputNormalState.NormallyOpen
            : RelayOutputNormalState.NormallyClosed;
        // Null when no data point maps to the device's MVIndex. SingleOrDefault throws if more
        // than one data point maps to it.
        SelectedDataPoint =
            AvailableDataPoints.SingleOrDefault(x => optionalFeatureData.DataPointSelector(x) == output.RelayOut.MVIndex);
        MeasurementRangeMin = output.RelayOut.MVRangeMin;
        MeasurementRangeMax = output.RelayOut.MVRangeMax;
        SwitchPoint1 = output.RelayOut.SwitchPoint1;
        Hysteresis1 = output.RelayOut.Hysteresis1;
        // The second switch point and hysteresis exist only in window mode; in other modes they
        // are cleared to null.
        SwitchPoint2 = output.RelayOut.OutputMode == OutputMode.Window
            ? output.RelayOut.SwitchPoint2
            : null;
        Hysteresis2 = output.RelayOut.OutputMode == OutputMode.Window
            ? output.RelayOut.Hysteresis2
            : null;
        // If the device omits the error indication fields, both default to false.
        ErrorIndication = output.RelayOut.ErrorIndicationEnabled ?? false;
        ErrorIndicationValue = output.RelayOut.ErrorIndicationValue ?? false;
        SwitchPointDescription = Globals.GetLocalizedString(
            "relayOut_SwitchPointDescription",
            optionalFeatureData.DeviceConfiguration.GetType().Name);
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // Runs first so the device's unit system matches the selected data point before the switch
        // points are written. A unit command that fails does not stop the write.
        await UpdateUnitSystemAsync(ee31, optionalFeatureData.DeviceConfiguration);

        // Error indicator mode sends only the normal state and error indication. Every other mode
        // also needs a selected data point; the second switch point and hysteresis are sent only
        // in window mode.
        var result = await ee31.SetOutputConfigAsync(Mode == RelayOutputMode.ErrorIndicator
            ? new SetOutputConfigCmdParams_Relay(
                PortId,
                NormalState == RelayOutputNormalState.NormallyOpen,
                ErrorIndication,
                ErrorIndicationValue)
            : new SetOutputConfigCmdParams_Relay(
                PortId,
                NormalState == RelayOutputNormalState.NormallyOpen,
                optionalFeatureData.MVCodeOrIndexSelector(SelectedDataPoint!),
                MeasurementRangeMin,
                MeasurementRangeMax,
                SwitchPoint1,
                Hysteresis1,
                Mode == RelayOutputMode.Window
                    ? SwitchPoint2
                    : null,
                Mode == RelayOutputMode.Window
                    ? Hysteresis2
                    : null,
                MVVariant.CommercialUnits,
                ErrorIndication,
                ErrorIndicationValue));
        result.ThrowOnFailure();
    }

    #endregion
}
