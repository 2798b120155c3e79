/*
 * Describes adjustable sensor settings and reads or writes them: each ISensorSetting gives a type,
 * label, unit, value limit and factor, and ISensorSettingsFeature pairs one setting description
 * each for interval, CO2 coefficient and CO2 offset with get and set calls.
 */
namespace QuaviTra.NetStd.Devices.MCP2221.Features.SensorSettings
{
    using System.Threading.Tasks;

    using QuaviTra.NetStd.Devices.Common;

    public interface ISensorSetting
    {
        SettingsType SettingsType { get; }

        // e.g. to convert ppm Value to Percent
        double Faktor { get; }

        Limit<double> ValueLimit { get; set; }

        string Label { get; set; }

        string Unit { get; }
    }

    public interface ISensorSettingsFeature
    {
        ISensorSetting MeasurementIntervalSetting { get; }

        ISensorSetting Co2CoefficientSetting { get; }

        ISensorSetting Co2OffsetSetting { get; }

        Task<ushort> GetMeasurementIntervalAsync();

        Task SetMeasurementIntervalAsync(ushort interval);

        Task<ushort> GetCo2CoefficientAsync();

        Task SetCo2CoefficientAsync(ushort coefficient);

        /// <summary>
        /// The offset is a signed short, so it may be negative; interval and coefficient use
        /// unsigned ushort.
        /// </summary>
        Task<short> GetCustomerCo2OffsetAsync();

        Task SetCustomerCo2OffsetAsync(short offset);
    }

    /// <summary>
    /// None is zero, so it is the default for an unset SettingsType.
    /// </summary>
    public enum SettingsType
    {
        None,
        Interval,
        Coefficient,
        Offset,
    }
}
