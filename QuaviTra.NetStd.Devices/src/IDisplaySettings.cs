/*
 * Groups cloneable display settings. Most values are nullable, and the orientation and precision
 * choices come as read-only collections to pick from. The analog bar is reached through
 * IAnalogBar, which has no setter here.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Resources;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    public interface IDisplaySettings : ICloneable
    {
        bool? Active { get; set; }

        /// <summary>
        /// The unit is milliseconds; a ushort caps it at 65535.
        /// </summary>
        ushort? AlternationIntervalMs { get; set; }

        IAnalogBar AnalogBarSettings { get; }

        IReadOnlyCollection<DisplayOrientation> AvailableOrientations { get; }

        IReadOnlyCollection<int> AvailablePrecisions { get; }

        bool? Backlight { get; set; }

        /// <summary>
        /// Byte percentages; nothing in the type itself limits them to 100.
        /// </summary>
        byte? BrightnessPct { get; set; }

        byte? ContrastPct { get; set; }

        DisplayOrientation? Orientation { get; set; }
    }
}
