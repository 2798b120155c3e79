/*
 * Builds the list of active status items for a device or a probe. Device errors from the EE31
 * error list are mapped back to status codes through StatusCodeToEE31Error. A probe's Modbus
 * status register is read through a tunnel, and each set bit becomes a status code equal to its
 * mask value. Both paths end in UpdateStatusInformation, which maps codes to text resources
 * through StatusCodeToStringResources or falls back to an unknown entry. Both dictionaries start
 * as default!, so they must be assigned before any read. Writing is a no-op in both directions.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

internal partial class StatusInformation : IStatusInformation, IProbeFeature, IDeviceFeature {

    #region IDeviceFeature
    public DeviceFeature Type => DeviceFeature.StatusInformation;
    #endregion IDeviceFeature

    #region IStatusInformation
    public ushort ModbusStatusRegister { get; set; }
    public IReadOnlyDictionary<int, (int Bit, StatusInformationType Type, string DescriptionResource, string InfoResource)> StatusCodeToStringResources { get; set; } = default!;
    public IReadOnlyDictionary<int, (byte ErrorCode, ErrorSeverity Severity, ushort? InfoCode)> StatusCodeToEE31Error { get; set; } = default!;
    #endregion IStatusInformation

    public IReadOnlyCollection<StatusInformationListItem> StatusInformations { get; private set; } = Array.Empty<StatusInformationListItem>();

    public bool SwitchToEE31 => false;

    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData) {
        var errors = await ee31.GetDeviceErrorListAsync(new());
        errors.ThrowOnFailure();

        var statusCodes = new List<int>();
        foreach(var error in errors.DeviceErrors) {
            // An entry matches when error code and severity agree and its InfoCode either equals
            // the error's or is null, which acts as a wildcard. SingleOrDefault throws if two
            // entries match, such as a wildcard and a specific entry for the same code and
            // severity. The int? cast lets "no match" be null instead of key 0, and unmatched
            // errors are dropped.
            var statusCode = StatusCodeToEE31Error
                .Where(kv => (kv.Value.ErrorCode == error.ErrorCode)
                            && ((byte)kv.Value.Severity == error.Severity)
                            && ((kv.Value.InfoCode == error.InfoCode) || (kv.Value.InfoCode == null))
                ).Select(kv => (int?)kv.Key)
                .SingleOrDefault();

            if(statusCode != null) {
                statusCodes.Add(statusCode.Value);
            }
        }

        UpdateStatusInformation(statusCodes);
    }

    // Status information is read-only; nothing is written to the device.
    public Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData) => Task.CompletedTask;

    public async Task ReadFromProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule) {
        var modbus = new ModbusHelper(probeAddr);
        // Requests one holding register at ModbusStatusRegister from the probe address. If the
        // tunnel call fails, StatusInformations keeps its previous contents, while an empty or
        // missing response clears it.
        var errors = await ee31.TunneledDataAsync(new(modbusSubmodule, modbus.CreateRequest_ReadHoldingRegisters(ModbusStatusRegister, 1), 0x1F4, 0x00, 0x00));
        if(errors.Code == EECmdResultCode.Success) {
            var values = modbus.ReadResponse_ReadHoldingRegisters(errors.Payload);
            if((values == null) || (values.Length < 1)) {
                UpdateStatusInformation(Array.Empty<int>());
                return;
            }

            var statusCodes = new List<int>();
            // The code added is the mask, not the bit index: a register value of 0x0005 yields
            // codes 1 and 4. Keys of StatusCodeToStringResources used on this path must therefore
            // be masks.
            for(int i = 0; i < 16; ++i) {
                var mask = 1 << i; // .. 1, 2, 4, 8, 16, ...
                if((values[0] & mask) != 0) {
                    statusCodes.Add(mask);
                }
            }
            UpdateStatusInformation(statusCodes);
        }
    }

    // The status register is read-only; nothing is written to the probe.
    public Task WriteToProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule) => Task.CompletedTask;

    private void UpdateStatusInformation(IReadOnlyCollection<int> errorCodes) {
        var modList = new List<StatusInformationListItem>();

        foreach(int code in errorCodes) {
            if(StatusCodeToStringResources.TryGetValue(code, out var mapped)) {
                modList.Add(new StatusInformationListItem {
                    Bit = mapped.Bit,
                    StatusCode = code,
                    Type = mapped.Type,
                    DescriptionResource = mapped.DescriptionResource,
                    InfoResource = mapped.InfoResource
                });
            } else {
                // For an unmapped code, Bit is set to the code itself, which on the probe path is
                // a mask rather than a bit index.
                modList.Add(new StatusInformationListItem {
                    Bit = code,
                    StatusCode = code,
                    Type = StatusInformationType.Unknown,
                    DescriptionResource = "DeviceStatus_Unknown",
                    InfoResource = "DeviceStatus_Unknown"
                });
            }
        }

        // The collection is replaced as a whole, so a caller holding the previous reference keeps
        // seeing the old list.
        StatusInformations = modList;
    }
}

public class StatusInformationListItem {

    public int Bit { get; internal set; }

    public int StatusCode { get; internal set; }

    public string Description => Globals.GetLocalizedString(DescriptionResource);

    /// <summary>
    /// An empty InfoResource gives an empty string without a lookup, whereas Description always
    /// looks its resource up.
    /// </summary>
    public string Information => (!string.IsNullOrEmpty(InfoResource)) ? Globals.GetLocalizedString(InfoResource) : string.Empty;

    public StatusInformationType Type { get; internal set; }

    internal string DescriptionResource { get; set; } = default!;

    internal string InfoResource { get; set; } = default!;
}
