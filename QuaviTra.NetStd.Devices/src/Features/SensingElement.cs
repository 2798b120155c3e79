/*
 * Reads and writes sensing-element calibration values group by group. DataGroupConfiguration is
 * the template: each group's Values list which value types to expose. ReadFromDeviceAsync sends
 * the device commands that fit each group type, fills only the template types whose command
 * succeeded, and publishes the non-empty groups as DataGroups. WriteToDeviceAsync walks DataGroups
 * and writes values in pairs, only where both members of a pair are present, throwing on a failed
 * write. Resistance offsets are handled last in each group, both when reading and when writing.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features;

using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

///<inheritdoc cref="ISensingElement"/>
internal class SensingElement : ISensingElement, IDeviceFeature
{
    /// <inheritdoc />
    public DeviceFeature Type => DeviceFeature.SensingElement;

    /// <inheritdoc />
    public IReadOnlyCollection<SensingElementDataGroup> DataGroupConfiguration { get; init; }

    /// <inheritdoc />
    public IReadOnlyCollection<ISensingElementDataGroup> DataGroups { get; set; }

    /// <inheritdoc />
    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        // Built from scratch, so DataGroups loses any group the device did not answer.
        var data = new List<SensingElementDataGroup>();

        // CMD 5C, 5E, 44
        foreach (var group in this.DataGroupConfiguration)
        {
            var newGroupValues = new List<SensingElementData>();
            // Set by the HMC or Pt branches when the template lists ROffset, so those groups also
            // run the resistance-offset read.
            var tryReadOffset = false;

            // CMD 5C
            if (group.Type == SensingElementDataGroupType.SensingElementDataHMC)
            {
                // A failed read is not thrown here; its values are simply left out of the group.
                var humiditySensorResult = await ee31.GetHumiditySensorPropertiesAsync().ConfigureAwait(false);
                if (humiditySensorResult.Code == EECmdResultCode.Success)
                {
                    // SingleOrDefault throws if the template lists the same type twice, so each
                    // type may appear at most once per group.
                    var pF76Data = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.C76pF);
                    if (pF76Data != null)
                    {
                        // The copy constructor carries heading, type and read-only flag over from
                        // the template entry; only Value comes from the device.
                        newGroupValues.Add(new SensingElementData(pF76Data) { Value = humiditySensorResult.C76pF });
                    }

                    var kPPMData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.FKppm);
                    if (kPPMData != null)
                    {
                        newGroupValues.Add(new SensingElementData(kPPMData) { Value = humiditySensorResult.FKppm });
                    }
                }

                // Uses argument 1, the same value WriteToDeviceAsync passes when writing offset
                // and gain.
                var sensorOffsetResult = await ee31.GetSensorOffsetGainAsync(new(1)).ConfigureAwait(false);
                if (sensorOffsetResult.Code == EECmdResultCode.Success)
                {
                    var olfsetData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.COffset);
                    if (olfsetData != null)
                    {
                        newGroupValues.Add(new SensingElementData(olfsetData) { Value = sensorOffsetResult.Offset });
                    }

                    var gainData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.CGain);
                    if (gainData != null)
                    {
                        newGroupValues.Add(new SensingElementData(gainData) { Value = sensorOffsetResult.Gain });
                    }
                }

                // In HMC groups this command is sent with the flag false. Pt groups send true plus
                // the sensor number, and the write path mirrors both forms.
                var temperatureSensorResult = await ee31.GetTemperatureSensorPropertiesAsync(new(false)).ConfigureAwait(false);
                if (temperatureSensorResult.Code == EECmdResultCode.Success)
                {
                    var r0Data = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.R0Ohm);
                    if (r0Data != null)
                    {
                        newGroupValues.Add(new SensingElementData(r0Data) { Value = temperatureSensorResult.R0Ohm });
                    }

                    var ktData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.TKppm);
                    if (ktData != null)
                    {
                        newGroupValues.Add(new SensingElementData(ktData) { Value = temperatureSensorResult.TKppm });
                    }
                }

                tryReadOffset = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.ROffset) != null;
            }

            // CMD 5E
            var hasPt1000 = group.Type == SensingElementDataGroupType.SensingElementDataPt1000;
            // A Pt1000 group with a check index is read only if that mode-config byte reads
            // successfully and is above zero. A byte of 0 leaves the group with no values, so it
            // is dropped.
            if (hasPt1000 && group.CmdD5IndexCheck.HasValue)
            {
                var pt1000State = await ee31.GetModeConfAsync(new(group.CmdD5IndexCheck.Value)).ConfigureAwait(false);
                hasPt1000 = pt1000State.Code == EECmdResultCode.Success && pt1000State.Value.Byte > 0;
            }

            if (group.Type == SensingElementDataGroupType.SensingElementDataPt100 || hasPt1000)
            {
                    var temperatureSensor = await ee31.GetTemperatureSensorPropertiesAsync(new(true, group.SensorNr)).ConfigureAwait(false);
                    if (temperatureSensor.Code == EECmdResultCode.Success)
                    {
                        var r0Data = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.R0Ohm);
                        if (r0Data != null)
                        {
                            newGroupValues.Add(new SensingElementData(r0Data) { Value = temperatureSensor.R0Ohm });
                        }

                        var ktData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.TKppm);
                        if (ktData != null)
                        {
                            newGroupValues.Add(new SensingElementData(ktData) { Value = temperatureSensor.TKppm });
                        }
                    }

                    tryReadOffset = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.ROffset) != null;
            }
           
            // CMD 44 for ROffset value
            if (group.Type == SensingElementDataGroupType.ResistanceOffset || tryReadOffset)
            {
                var sensorResistanceResult = await ee31.GetSensorResistanceOffsetAsync().ConfigureAwait(false);
                if (sensorResistanceResult.Code == EECmdResultCode.Success)
                {
                    var rOffsetData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.ROffset);
                    if (rOffsetData != null)
                    {
                        newGroupValues.Add(new SensingElementData(rOffsetData) { Value = sensorResistanceResult.Offset });
                    }
                }
            }

            // Groups without any successful value are left out entirely.
            if (newGroupValues.Any())
            {
                // Copies the template's metadata onto the new group; CmdD5IndexCheck is not
                // carried over.
                data.Add(new SensingElementDataGroup()
                {
                    HideLabel = group.HideLabel,
                    Type = group.Type,
                    Values = newGroupValues.ToArray(),
                    CustomLabelResource = group.CustomLabelResource,
                    SensorNr = group.SensorNr
                });
            }
        }

        this.DataGroups = data;
    }

    /// <inheritdoc />
    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        // CMD 5D
        foreach (var group in this.DataGroups)
        {
            // Filled by the HMC and Pt branches so the resistance-offset step at the end writes
            // it.
            ISensingElementData rOffset = null;
            if (group.Type == SensingElementDataGroupType.SensingElementDataHMC)
            {
                var pF76Data = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.C76pF);
                var kPPMData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.FKppm);
                // Values are written only as complete pairs; if one half is missing, that pair is
                // skipped without an error.
                if (pF76Data != null && kPPMData != null)
                {
                    (await ee31.SetHumiditySensorPropertiesAsync(new((float)pF76Data.Value, (ushort)kPPMData.Value))
                        .ConfigureAwait(false)).ThrowOnFailure();
                }

                var olfsetData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.COffset);
                var gainData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.CGain);
                if (olfsetData != null && gainData != null)
                {
                    (await ee31.SetSensorOffsetGainAsync(new((float)olfsetData.Value, (float)gainData.Value, 1))
                        .ConfigureAwait(false)).ThrowOnFailure();
                }

                var r0Data = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.R0Ohm);
                var ktData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.TKppm);
                if (r0Data != null && ktData != null)
                {
                    (await ee31.SetTemperatureSensorPropertiesAsync(new((float)r0Data.Value, (ushort)ktData.Value, false))
                        .ConfigureAwait(false)).ThrowOnFailure();
                }

                rOffset = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.ROffset);
            }

            // CMD 5E
            if (group.Type == SensingElementDataGroupType.SensingElementDataPt100 || group.Type == SensingElementDataGroupType.SensingElementDataPt1000)
            {
                var r0Data = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.R0Ohm);
                var ktData = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.TKppm);
                
                rOffset = group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.ROffset);

                if (r0Data != null && ktData != null)
                {
                    // SensorNr is taken only from a SensingElementDataGroup; any other group
                    // implementation sends a null sensor number.
                    var temperatureResult = await ee31.SetTemperatureSensorPropertiesAsync(new((float)r0Data.Value, (ushort)ktData.Value, true, (group as SensingElementDataGroup)?.SensorNr))
                        .ConfigureAwait(false);
                    if (temperatureResult.Code != EECmdResultCode.Success)
                    {
                        Globals.ThrowExecuteCommandFailure(temperatureResult);
                    }
                }
            }

            // CMD 44
            if (group.Type == SensingElementDataGroupType.ResistanceOffset || rOffset != null)
            {
                // ResistanceOffset groups have not looked up their offset yet, so they do it here.
                rOffset ??= group.Values.SingleOrDefault(x => x.Type == SensingElementDataType.ROffset);
                if (rOffset != null)
                {
                    (await ee31.SetSensorResistanceOffsetAsync(new((float)rOffset.Value)).ConfigureAwait(false)).ThrowOnFailure();
                }
            }
        }
    }
}
