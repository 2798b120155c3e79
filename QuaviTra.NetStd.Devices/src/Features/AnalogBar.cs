/*
 * Keeps the analog bar's on/off state and one pair of limits per measurand class for the
 * application currently active on the device, and transfers them over the EE31 protocol.
 * ReadFromDeviceAsync must run first: it records the active application and fills the limits
 * dictionary that the get, set and write methods depend on. MainMVCodesByApplication must be
 * assigned before reading or writing. Limits are stored in the unit the device reported; getting
 * and setting convert between the caller's code and that stored code through MVConverter.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices.Features
{
    internal class AnalogBar : IAnalogBar
    {
        /// <summary>
        /// Set only by ReadFromDeviceAsync; before a read it holds the enum's default value.
        /// </summary>
        private ApplicationId _currentApplication;

        public bool IsEnabled { get; set; }
        /// <summary>
        /// If this is null or lacks the current application, a read leaves no limits and a write
        /// sends only the on/off state.
        /// </summary>
        public IReadOnlyDictionary<ApplicationId, MVCode[]> MainMVCodesByApplication { get; set; }

        /// <summary>
        /// One entry per measurand class; the stored code records which unit Lower and Upper are
        /// in.
        /// </summary>
        public IDictionary<MVClass, (MVCode Code, float Lower, float Upper)> LimitsByCurrentApplication { get; } = new Dictionary<MVClass, (MVCode, float, float)>();

        /// <summary>
        /// Throws NotSupportedException when the code's class has no limits for the current
        /// application.
        /// </summary>
        public Limit<float> GetLimitForFirstLineMeasurand(MVCode code)
        {
            var clazz = MVEnumerator.GetClass(code);
            if (!LimitsByCurrentApplication.TryGetValue(clazz, out var limit))
            {
                throw new System.NotSupportedException($"{code} is not supported by current application: {_currentApplication}");
            }

            // Same unit as stored: the values are returned without conversion.
            if (code == limit.Code)
            {
                return new Limit<float>(limit.Lower, limit.Upper);
            }
            else
            {
                // Converts from the stored unit to the requested one, for example device limits in
                // one pressure unit returned in another.
                var converted = MVConverter.ConvertMeasurements(limit.Code, code, new[] { (double)limit.Lower, limit.Upper });
                return new Limit<float>((float)converted.ElementAt(0), (float)converted.ElementAt(1));
            }
        }

        /// <summary>
        /// Limits are converted back into the stored unit, so the device keeps the unit it
        /// reported.
        /// </summary>
        public void SetLimitForFirstLineMeasurand(MVCode code, Limit<float> limits)
        {
            var clazz = MVEnumerator.GetClass(code);
            if (!LimitsByCurrentApplication.TryGetValue(clazz, out var limit))
            {
                throw new System.NotSupportedException($"{code} is not supported by current application: {_currentApplication}");
            }

            if (code == limit.Code)
            {
                LimitsByCurrentApplication[clazz] = (code, limits.Lower, limits.Upper);
            }
            else
            {
                var converted = MVConverter.ConvertMeasurements(code, limit.Code, new[] { (double)limits.Lower, limits.Upper });
                LimitsByCurrentApplication[clazz] = (limit.Code, (float)converted.ElementAt(0), (float)converted.ElementAt(1));
            }
        }

        public async Task ReadFromDeviceAsync(IEE31Protocol ee31)
        {
            var analogBarStateResult = await ee31.GetAnalogBarStateAsync();
            analogBarStateResult.ThrowOnFailure();
            IsEnabled = analogBarStateResult.IsOn;

            // Throws NotSupportedException when the application id cannot be read.
            var appId = await ApplicationSettings.TryGetApplicationIdAsync(ee31);
            if (appId == null)
            {
                throw new System.NotSupportedException($"Feature not supported: {DeviceFeature.DifferentialPressureApplications}");
            }

            _currentApplication = appId.Value;

            // Cleared first, so limits from a previously active application do not remain.
            LimitsByCurrentApplication.Clear();
            if (MainMVCodesByApplication?.TryGetValue(_currentApplication, out var mvCodes) == true)
            {
                // Over all measurand codes
                foreach (var mv in mvCodes)
                {
                    // Read limits
                    var limitsResult = await ee31.GetAnalogBarLimitsAsync((byte)mv);
                    limitsResult.ThrowOnFailure();

                    // save ignoring the unit of measurement
                    LimitsByCurrentApplication.Add(MVEnumerator.GetClass(mv), (mv, limitsResult.LowerLimit, limitsResult.UpperLimit));
                }
            }
        }

        public async Task WriteToDeviceAsync(IEE31Protocol ee31)
        {
            var result = await ee31.SetAnalogBarStateAsync(new SetAnalogBarStateCmdParams(IsEnabled));
            result.ThrowOnFailure();

            // Uses the application recorded by the last read, not a fresh query.
            if (MainMVCodesByApplication?.TryGetValue(_currentApplication, out var mvCodes) == true)
            {
                foreach (var code in mvCodes)
                {
                    // Throws KeyNotFoundException if a listed class has no limits, for example
                    // when MainMVCodesByApplication changed after the read. Writes already sent
                    // stay applied on the device.
                    var limit = LimitsByCurrentApplication[MVEnumerator.GetClass(code)];
                    result = await ee31.SetAnalogBarLimitsAsync(new SetAnalogBarLimitsCmdParams((byte)limit.Code, limit.Lower, limit.Upper));
                    result.ThrowOnFailure();
                }
            }
        }
    }
}
