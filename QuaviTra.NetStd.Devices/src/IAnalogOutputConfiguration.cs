/*
 * Describes an analog output configuration built on the common output base, with float error
 * indication values and current or voltage mode. It adds the output span, a constant output
 * setting and limits kept per mode.
 */
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Resources;
using System;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Selects what a constant output refers to; the value itself is ConstantOutputValue.
    /// </summary>
    public enum AnalogConstValueType { None, Measurement, AnalogOut }
    public enum AnalogOutputMode : byte { Current, Voltage }

    public interface IAnalogOutputConfiguration : IOutputConfigurationBase<float, AnalogOutputMode>, IReadOnlyConfiguration, ISelectableDataPoint, ICloneable
    {
        float AnalogOutMax { get; set; }
        float AnalogOutMin { get; set; }
        /// <summary>
        /// One Limit per output mode, so current and voltage can have different ranges.
        /// </summary>
        IReadOnlyDictionary<AnalogOutputMode, Limit<float>> AnalogOutLimit { get; }

        AnalogConstValueType ConstantOutput { get; set; }
        float ConstantOutputValue { get; set; }

        /// <summary>
        /// Keyed like AnalogOutLimit, one Limit per output mode.
        /// </summary>
        IReadOnlyDictionary<AnalogOutputMode, Limit<float>> ErrorIndicationLimit { get; }

        bool SupportsConstValueOutput { get; }
    }
}
