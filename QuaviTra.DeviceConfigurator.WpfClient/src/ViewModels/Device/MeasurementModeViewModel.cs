/*
 * Turns a fixed frequency and repeatability pair into its display text. ToString joins three
 * parts: the measurements per second from GetMps, the enum name of the repeatability, and the bit
 * count from GetResolution.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// A frequency and repeatability pair shown as one selectable measurement mode.
    /// </summary>
    public class MeasurementModeViewModel : DirtyHandlingNotifyPropertyChanged<MeasurementModeViewModel>
    {
        /// <summary>
        /// Both values are set only here; the getter-only properties have no setters, so they never
        /// pass through the base class's change tracking.
        /// </summary>
        public MeasurementModeViewModel(Frequency frequency, Repeatability repeatability)
        {
            Frequency = frequency;
            Repeatability = repeatability;
        }

        public Frequency Frequency
        {
            get;
        }

        public Repeatability Repeatability
        {
            get;
        }

        public override string ToString()
        {
            // Both lookups return an empty string for values they do not list rather than
            // throwing, which leaves a gap in the text.
            var mpsFormated = GetMps(Frequency);
            var resolutionFormated = GetResolution(Repeatability);
            // Example: FsoTwoTimes and High give "Periodic 2 mps, High Resolution (13bit)".
            return $"Periodic {mpsFormated} mps, {Repeatability} Resolution {resolutionFormated}";
        }

        private string GetResolution(Repeatability repeatability)
        {
            return repeatability switch
            {
                Repeatability.Low => "(10bit)",
                Repeatability.Medium => "(11bit)",
                Repeatability.High => "(13bit)",
                _ => string.Empty
            };
        }

        private string GetMps(Frequency frequency)
        {
            // For example, Frequency.Half gives "0.5", so the text starts with "Periodic 0.5 mps".
            return frequency switch
            {
                Frequency.Half => "0.5",
                Frequency.One => "1",
                Frequency.Two => "2",
                Frequency.Four => "4",
                Frequency.Ten => "10",
                _ => string.Empty,
            };
        }
    }
}
