/*
 * Presents one stored calibration record of a data point for display. The constructor copies the
 * offset, the gain and the two reference values once. When the calibration's measurement code
 * differs from the data point's measurand, it converts the references into the measurand. The
 * properties then format these copies as text in the localization engine's culture, so later
 * changes to those values in the record are not shown. The time, warning and info visibility are
 * read live from the record.
 */
namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    using QuaviTra.DeviceConfigurator.Services.Interfaces;
    using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
    using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
    using QuaviTra.Measurement;
    using QuaviTra.NetStd.Devices;
    using QuaviTra.NetStd.Devices.Features;
    using Microsoft.Extensions.Logging;
    using WPFLocalizeExtension.Engine;

    internal class CalibrationDataPointViewModel : DataPointViewModel
    {
        private readonly ICalibrationData calibrationData;
        private readonly string calibrationUnit;
        private readonly double offset;
        private readonly double gain;
        private readonly double? refLow;
        private readonly double? refHigh;

        public CalibrationDataPointViewModel(IDataPointConfiguration dataPoint, ICalibrationData calibrationData)
            : base(dataPoint, null)
        {
            this.calibrationData = calibrationData;
            this.calibrationUnit = StringLoader.MVCodeString(calibrationData.CalibrationMVCode);
            this.offset = calibrationData.Offset;
            this.gain = calibrationData.Gain;
            this.refLow = calibrationData.RefLowForDisplay;
            this.refHigh = calibrationData.RefHighForDisplay;

            // Only the references are converted; the offset stays in the calibration unit, which
            // is why Offset is labelled with calibrationUnit and the references with the data
            // point's UnitText.
            if (dataPoint.Measurand != calibrationData.CalibrationMVCode)
            {
                this.refLow = this.refLow.HasValue ? MVConverter.ConvertMeasurement(calibrationData.CalibrationMVCode, dataPoint.Measurand, this.refLow.Value) : null;
                this.refHigh = this.refHigh.HasValue ? MVConverter.ConvertMeasurement(calibrationData.CalibrationMVCode, dataPoint.Measurand, this.refHigh.Value) : null;
            }
        }

        /// <summary>
        /// Yields null when the record carries no timestamp.
        /// </summary>
        public string Time => this.calibrationData.Timestamp?.ToShortDateString();

        /// <summary>
        /// Always two decimals: an offset of 1.5 reads "1.50" followed by the calibration unit
        /// text, with the decimal separator of the current culture.
        /// </summary>
        public string Offset => string.Format(LocalizeDictionary.Instance.Culture, "{0:F2} {1}", this.offset, this.calibrationUnit);

        public string Gain => string.Format(LocalizeDictionary.Instance.Culture, "{0:F2}", this.gain);

        /// <summary>
        /// A missing reference gives an empty string rather than a formatted zero.
        /// </summary>
        public string RefLow => this.refLow.HasValue ? string.Format(LocalizeDictionary.Instance.Culture, "{0:F2} {1}", this.refLow.Value, this.UnitText) : string.Empty;

        public string RefHigh => this.refHigh.HasValue ? string.Format(LocalizeDictionary.Instance.Culture, "{0:F2} {1}", this.refHigh.Value, this.UnitText) : string.Empty;

        public string AdjustmentWarning => this.calibrationData.OptionalWarningMessage;

        public bool IsInfoAvailable => !this.calibrationData.HideInfo;
    }
}
