/*
 * Reads serial numbers of subordinate modules over EE31, with one request per definition in order,
 * and returns them as labeled values; definitions whose required feature is unavailable are
 * skipped.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

internal record SlaveSerialNumberDefinition(int Module, bool IsOptional, string ResourceName, bool MustBeNonEmpty = false, DeviceFeature? Requires = null);

internal class SlaveSerialNumbers {
    public required IReadOnlyCollection<SlaveSerialNumberDefinition> Definitions { get; init; }

    public async Task<IReadOnlyCollection<ILabeledValue>> ReadAsync(IDeviceConfiguration config, IEE31Protocol ee31, HashSet<DeviceFeature> availableFeatures) {
        var result = new List<ILabeledValue>();

        foreach(var def in Definitions) {
            if(def.Requires != null && !availableFeatures.Contains(def.Requires.Value)) {
                continue;
            }

            var r = await ee31.GetSerialAsync(new(def.Module));
            if(r.Code == EECmdResultCode.Success) {
                // A successful read whose serial is null or empty is dropped when MustBeNonEmpty
                // is set, and no not-available entry is added in its place. A failed read adds a
                // not-available entry only for non-optional definitions.
                if(!string.IsNullOrEmpty(r.Serial) || !def.MustBeNonEmpty) {
                    result.Add(new LabeledValue(config) {
                        PropertyName = def.ResourceName,
                        Value = r.Serial
                    });
                }
            } else if(!def.IsOptional) {
                result.Add(LabeledValue.NotAvailable(config, def.ResourceName));
            }
        }

        return result;
    }
}
