/*
 * Reads and writes three recovery timings (interval, bake-out hold time and freeze time) in one of
 * two ways. When UseEBCommand is true, one combined ARC configuration command is used; otherwise
 * each timing has its own time-configuration entry, selected by index. The combined command also
 * carries BakeOutTemperature, which Read stores and Write sends back, so a Read before a Write
 * keeps the device's temperature. On the indexed path, the optional second bake-out and freeze
 * indexes receive the same values as the first ones.
 */
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features;

using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

class AutomaticReCoveryTimes
{
    /// <summary>
    /// Chooses the combined command path; the D6 index properties are only used when this is false.
    /// </summary>
    public bool UseEBCommand { get; init; } = true;

    public float BakeOutTemperature { get; set; }

    public byte D6IndexBakeOut { get; init; } = 11;

    public byte D6IndexInterval { get; init; } = 16;

    public byte D6IndexFreeze { get; init; } = 15;

    /// <summary>
    /// When set, Write copies the bake-out seconds to this second index as well; Read only checks
    /// that this entry can be read.
    /// </summary>
    public byte? D6IndexBakeOut2 { get; init; }

    public byte? D6IndexFreeze2 { get; init; }

    public async Task<(TimeSpan Interval, TimeSpan BakeOut, TimeSpan Freeze)> Read(IEE31Protocol ee31)
    {
        if (UseEBCommand)
        {
            GetArcParameterCmdResult result = await ee31.GetArcConfigAsync();
            result.ThrowOnFailure();
            
            BakeOutTemperature = result.BakeOutTemperature;
            // Device values are whole seconds; for example, 3600 becomes a one-hour TimeSpan.
            TimeSpan interval = TimeSpan.FromSeconds(result.Interval);
            TimeSpan bakeOut = TimeSpan.FromSeconds(result.BakeOutHoldTime);
            TimeSpan freeze = TimeSpan.FromSeconds(result.FreezeTime);
            return (interval, bakeOut, freeze);
        }

        GetTimeConfCmdResult intervalConf = await ee31.GetTimeConfAsync(D6IndexInterval);
        intervalConf.ThrowOnFailure();
        
        GetTimeConfCmdResult bakeOutConf = await ee31.GetTimeConfAsync(D6IndexBakeOut);
        bakeOutConf.ThrowOnFailure();
        
        GetTimeConfCmdResult freezeConf = await ee31.GetTimeConfAsync(D6IndexFreeze);
        freezeConf.ThrowOnFailure();

        // The read widths match the write: the interval is a 32-bit value, and bake-out and freeze
        // are 16-bit values.
        TimeSpan interval1 = TimeSpan.FromSeconds(intervalConf.Value.UInt32);
        TimeSpan bakeOut1 = TimeSpan.FromSeconds(bakeOutConf.Value.UInt16);
        TimeSpan freeze1 = TimeSpan.FromSeconds(freezeConf.Value.UInt16);

        // The second entries are read only so that a failure throws; their values are not
        // returned.
        if (D6IndexBakeOut2.HasValue)
        {
            GetTimeConfCmdResult bakeOut2 = await ee31.GetTimeConfAsync(D6IndexBakeOut2.Value);
            bakeOut2.ThrowOnFailure();
        }
            
        if (D6IndexFreeze2.HasValue)
        {
            GetTimeConfCmdResult freeze2 = await ee31.GetTimeConfAsync(D6IndexFreeze2.Value);
            freeze2.ThrowOnFailure();
        }
            
        return (interval1, bakeOut1, freeze1);
    }

    public async Task Write(IEE31Protocol ee31, TimeSpan interval, TimeSpan bakeOut, TimeSpan freeze)
    {
        if (UseEBCommand)
        {
            // The casts drop fractional seconds, so 90.7 seconds is sent as 90.
            IEECommandResult result = await ee31.SetArcConfigAsync(new (
                BakeOutTemperature,
                (uint)bakeOut.TotalSeconds,
                (uint)interval.TotalSeconds,
                (uint)freeze.TotalSeconds));
            result.ThrowOnFailure();
        }
        else
        {
            IEECommandResult intervalResult = await ee31.SetTimeConfAsync(D6IndexInterval, new()
            {
                UInt32 = (uint)interval.TotalSeconds,
            });
            intervalResult.ThrowOnFailure();
            
            // A 16-bit field holds at most 65535 seconds, about 18.2 hours; a longer TimeSpan does
            // not fit this entry.
            IEECommandResult bakeOutResult = await ee31.SetTimeConfAsync(D6IndexBakeOut, new()
            {
                UInt16 = (ushort)bakeOut.TotalSeconds,
            });
            bakeOutResult.ThrowOnFailure();
            
            IEECommandResult FreezeResult = await ee31.SetTimeConfAsync(D6IndexFreeze, new()
            {
                UInt16 = (ushort)freeze.TotalSeconds,
            });
            FreezeResult.ThrowOnFailure();
            
            // Uses the same seconds as the first bake-out entry, so both indexes end up equal; the
            // freeze pair below follows the same rule.
            if (D6IndexBakeOut2.HasValue)
            {
                IEECommandResult bakeOut2Result = await ee31.SetTimeConfAsync(D6IndexBakeOut2.Value, new()
                {
                    UInt16 = (ushort)bakeOut.TotalSeconds,
                });
                bakeOut2Result.ThrowOnFailure();
            }

            if (D6IndexFreeze2.HasValue)
            {
                IEECommandResult freeze2Result = await ee31.SetTimeConfAsync(D6IndexFreeze2.Value, new()
                {
                    UInt16 = (ushort)freeze.TotalSeconds,
                });
                freeze2Result.ThrowOnFailure();
            }
        }
    }
}
