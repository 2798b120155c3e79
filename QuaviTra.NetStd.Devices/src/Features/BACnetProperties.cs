/*
 * Exposes the BACnet device ID of a device whose bus protocol is BACnet, and reads and writes it
 * over EE31. Instances come only from Create, which returns null unless the protocol is BACnet and
 * the ID read succeeds. Accessing Type throws NotSupportedException.
 */
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

using Common;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

class BACnetProperties : IBACnetProperties, IDeviceFeature
{
    /// <summary>
    /// Private, so an instance exists only after Create has read an ID successfully.
    /// </summary>
    private BACnetProperties()
    {
    }

    public bool IsReadOnly { get; private set; }

    public uint DeviceID { get; set; }
        
    public DeviceFeature Type => throw new NotSupportedException();

    public static async Task<BACnetProperties?> Create(IEE31Protocol ee31, BusProtocolType busProtocolType)
    {
        if (busProtocolType == BusProtocolType.BACnet)
        {
            uint? deviceId = await ReadDeviceIDAsync(ee31);
            if (deviceId.HasValue)
            {
                return new BACnetProperties()
                {
                    IsReadOnly = false,
                    DeviceID = deviceId.Value,
                };
            }
        }

        return null;
    }

    /// <summary>
    /// A failed read is ignored and leaves the previous DeviceID in place, whereas a failed write
    /// throws.
    /// </summary>
    public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
    {
        uint? deviceId = await ReadDeviceIDAsync(ee31);
        if (deviceId.HasValue)
        {
            DeviceID = deviceId.Value;
        }
    }

    public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
    {
        (await ee31.SetBACnetDeviceIDAsync(DeviceID)).ThrowOnFailure();
    }

    private static async Task<uint?> ReadDeviceIDAsync(IEE31Protocol ee31)
    {
        GetBACnetDeviceIDCmdResult result = await ee31.GetBACnetDeviceIDAsync();
        // Any non-success code becomes null instead of an exception, so both Create and the read
        // treat a failure as a missing ID.
        return result.Code == EECmdResultCode.Success ? result.DeviceID : null;
    }
}
