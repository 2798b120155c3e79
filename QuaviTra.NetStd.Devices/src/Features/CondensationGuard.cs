/*
 * Mirrors a device's condensation guard settings: an enable flag, a relative humidity set point
 * and its timing values. ReadFromDeviceAsync fills the properties from the device, and
 * WriteToDeviceAsync sends them back. Each method reads or writes the set point through a mode
 * configuration index when ModeIdxSetPoint is given, and through the dedicated set point command
 * otherwise. Timing goes through CondensationGuardTimes. It uses either one combined configuration
 * command, which carries the interval, bake-out hold time, freeze time and bake-out temperature,
 * or a single time configuration entry that holds only the interval. CondensationGuardTimes keeps
 * the bake-out temperature from the last read, so a later combined write sends that value back.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
    internal class CondensationGuard : ICondensationGuard, IDeviceFeature
    {
        public DeviceFeature Type => DeviceFeature.CondensationGuard;

        public bool Enabled { get; set; }
        public byte? ModeIdxSetPoint { get; init; } = null;
        public float SetPointRH { get; set; }
        public TimeSpan? BakeOutHoldTime { get; set; }
        public TimeSpan Interval { get; set; }
        public bool? IntervalDisabled { get; set; }
        public bool IntervalCanBeDisabled { get; init; }

        public TimeSpan? FreezeTime { get; set; }

        public Common.Limit<float>? SetPointLimit { get; init; }
        public Common.Limit<TimeSpan> IntervalLimit { get; init; } = new(TimeSpan.FromMinutes(3), TimeSpan.FromHours(1));
        public CondensationGuardTimes Times { get; init; } = new();
        public byte ModeIdxEnabled { get; init; } = 2;

        public async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
        {
            var enabled = await ee31.GetModeConfAsync(new(ModeIdxEnabled));
            enabled.ThrowOnFailure();
            // Any nonzero byte counts as enabled. A write always sends Byte1 or Byte0.
            Enabled = enabled.Value.Byte != 0;

            if (ModeIdxSetPoint is not null)
            {
                var setPoint = await ee31.GetModeConfAsync(new(ModeIdxSetPoint.Value));
                setPoint.ThrowOnFailure();
                // The mode configuration holds the set point as one byte, so only whole values
                // from 0 to 255 come back here.
                SetPointRH = setPoint.Value.Byte;
            }
            else
            {
                var setPoint = await ee31.GetCondensationGuardSetPointAsync();
                setPoint.ThrowOnFailure();
                SetPointRH = setPoint.SetPoint;
            }

            // With the combined command, Times.Read also stores BakeOutTemperature for the next
            // write. With the single time entry, bake-out and freeze times come back null.
            var (interval, bakeOutHoldTime, freezeTime) = await Times.Read(ee31);

            if (IntervalCanBeDisabled)
            {
                // On devices where the interval can be disabled, a zero interval is read as
                // disabled. Elsewhere IntervalDisabled stays null and zero is kept as an ordinary
                // interval.
                IntervalDisabled = interval == TimeSpan.Zero;
            }
            else
            {
                IntervalDisabled = null;
            }

            Interval = interval;
            BakeOutHoldTime = bakeOutHoldTime;
            FreezeTime = freezeTime;

        }

        public async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
        {
            (await ee31.SetModeConfAsync(new(ModeIdxEnabled, Enabled ? EE31Value.Byte1 : EE31Value.Byte0)))
                .ThrowOnFailure();

            if (ModeIdxSetPoint is not null)
            {
                (await ee31.SetModeConfAsync(new(ModeIdxSetPoint.Value, new() { Byte = (byte)SetPointRH })))
                    .ThrowOnFailure();
            }
            else
            {
                (await ee31.SetCondensationGuardSetPointAsync(SetPointRH))
                    .ThrowOnFailure();
            }

            var interval = Interval;
            // When the interval is disabled, zero is sent but Interval keeps its value in this
            // object. The next read sets Interval to zero.
            if (IntervalCanBeDisabled && IntervalDisabled is true)
            {
                interval = TimeSpan.Zero;
            }

            await Times.Write(ee31, interval, BakeOutHoldTime, FreezeTime);
        }
    }

    internal class CondensationGuardTimes
    {
        /// <summary>
        /// Chooses between the combined configuration command (true) and the single time
        /// configuration entry at D6IndexInterval (false).
        /// </summary>
        public bool UseEBCommand { get; init; } = true;

        public float BakeOutTemperature { get; set; }

        public byte D6IndexInterval { get; init; } = 24;

        public async Task<(TimeSpan interval, TimeSpan? bakeOutHold, TimeSpan? freezeTime)> Read(IEE31Protocol ee31)
        {
            if (UseEBCommand)
            {
                var config = await ee31.GetCondensationGuardConfigAsync();
                config.ThrowOnFailure();

                BakeOutTemperature = config.BakeOutTemperature;
                // The device reports all three times in whole seconds.
                TimeSpan interval = TimeSpan.FromSeconds(config.Interval);
                TimeSpan bakeOutHoldTime = TimeSpan.FromSeconds(config.BakeOutHoldTime);
                TimeSpan freezeTime = TimeSpan.FromSeconds(config.FreezeTime);
                return (interval, bakeOutHoldTime, freezeTime);
            }
            else
            {
                var timeConf = await ee31.GetTimeConfAsync(D6IndexInterval);
                timeConf.ThrowOnFailure();
                // The interval is read as a 16-bit count of seconds, so it tops out at 65535 s,
                // about 18.2 hours.
                TimeSpan interval = TimeSpan.FromSeconds(timeConf.Value.UInt16);

                return (interval, null, null);
            }
        }

        public async Task Write(IEE31Protocol ee31, TimeSpan interval, TimeSpan? bakeOut, TimeSpan? freeze)
        {
            if (UseEBCommand)
            {
                // A missing bake-out or freeze time is sent as 0. Casts drop fractional seconds,
                // for example 90.9 s becomes 90.
                uint bakeOutSec = (uint)(bakeOut?.TotalSeconds ?? 0);
                uint intervalSec = (uint)(interval.TotalSeconds);
                uint freezeSec = (uint)(freeze?.TotalSeconds ?? 0);

                (await ee31.SetCondensationGuardConfigAsync(new(BakeOutTemperature, bakeOutSec, intervalSec, freezeSec)))
                    .ThrowOnFailure();
            }
            else
            {
                (await ee31.SetTimeConfAsync(D6IndexInterval, new EE31Value() { UInt16 = (ushort)(interval.TotalSeconds) }))
                    .ThrowOnFailure();
            }
        }
    }
}
