/*
 * Adds maximum probe, datapoint and display-line counts and a string collection about calibration
 * support.
 */
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices.Configuration
{
    internal interface IDeviceConfigScannableProbes : IDeviceConfiguration
    {
        int MaxNrOfProbes { get; }
        int MaxNrOfDatapoints { get; }
        int MaxNrOfDisplayLines { get; }

        IReadOnlyCollection<string> SupportsCalibration { get; }
    }
}
