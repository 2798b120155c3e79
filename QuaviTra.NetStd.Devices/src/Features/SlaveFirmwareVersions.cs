/*
 * Reads firmware versions of subordinate modules over the EE31 protocol and turns them into
 * labeled display values. The base class walks its definitions in order and skips any whose
 * required feature is absent or whose preventing feature is present. It sends one version request
 * per remaining module. The derived class instead sends a single hardware-code request and emits
 * one value per version entry after the first. Both format versions through the shared
 * CreateLabeledValue helper.
 */
using QuaviTra.Downloader.DeviceFirmware;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

internal record SlaveFirmwareVersionDefinition(int Module, bool IsOptional, string ResourceName, DeviceFeature? Requires = null, DeviceFeature? Prevents = null);

internal class SlaveFirmwareVersions {
    public required IReadOnlyCollection<SlaveFirmwareVersionDefinition> Definitions { get; init; }

    public virtual async Task<IReadOnlyCollection<ILabeledValue>> ReadAsync(IDeviceConfiguration config, IEE31Protocol ee31, HashSet<DeviceFeature> availableFeatures) {
        var result = new List<ILabeledValue>();

        foreach(var def in Definitions) {
            // A definition that has both Requires and Prevents is read only when the first feature
            // is available and the second is not.
            if(def.Requires != null && !availableFeatures.Contains(def.Requires.Value)) {
                continue;
            }
            if(def.Prevents != null && availableFeatures.Contains(def.Prevents.Value)) {
                continue;
            }

            var fw = await ee31.GetFWVersionAsync(new(def.Module));
            // A failed read adds a not-available entry only for required modules and nothing for
            // optional ones, so the result can be shorter than Definitions.
            if(fw.Code == EECmdResultCode.Success) {
                result.Add(CreateLabeledValue(config, def.ResourceName, fw.Major, fw.Minor, fw.Revision));
            } else if(!def.IsOptional) {
                result.Add(LabeledValue.NotAvailable(config, def.ResourceName));
            }
        }

        return result;
    }

    protected static LabeledValue CreateLabeledValue(IDeviceConfiguration config, string resourceName, byte major, byte minor, byte rev) {
        return new LabeledValue(config) {
            PropertyName = resourceName,
            Value = VersionFormat.FormatFirmwareVersionForDisplay(major, minor, rev)
        };
    }
}

internal class SlaveFirmwareVersionsFromHWCode : SlaveFirmwareVersions {
    // The versions come from the hardware code, so there are no module definitions.
    [System.Diagnostics.CodeAnalysis.SetsRequiredMembers]
    public SlaveFirmwareVersionsFromHWCode() => Definitions = [];

    public override async Task<IReadOnlyCollection<ILabeledValue>> ReadAsync(IDeviceConfiguration config, IEE31Protocol ee31, HashSet<DeviceFeature> availableFeatures) {
        var result = new List<ILabeledValue>();

        var hw = await ee31.GetHWCodeAsync();
        if(hw.Code == EECmdResultCode.Success) {
            // The loop reads MinorVersions and Revisions at the same index as MajorVersions, so
            // those lists must be at least as long. Every entry uses the same "FirmwareRevSlave"
            // label, and a failed request returns an empty list.
            for(int i = 1; i < hw.MajorVersions.Count; ++i) { // skip index 0
                result.Add(CreateLabeledValue(config, "FirmwareRevSlave", hw.MajorVersions[i], hw.MinorVersions[i], hw.Revisions[i]));
            }
        }

        return result;
    }
}
