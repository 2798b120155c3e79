using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;

namespace QuaviTra.NetStd.Devices;

internal class CalibrationFactoryResetItem : IFactoryResetItem
{
    public CalibrationFactoryResetItem(IDataPointConfiguration dp)
    {
        CalibrationDataPoint = dp ?? throw new ArgumentNullException(nameof(dp));
        // The probe id is prefixed only when one is set, for example "3 - " followed by the
        // measurand class label.
        Label = !CalibrationDataPoint.ProbeId.HasValue ? LabelNoProbe : $"{CalibrationDataPoint.ProbeId} - {LabelNoProbe}";
    }
    /// <summary>
    /// Datapoint which calibration data gets erased when the reset is executed.
    /// </summary>
    public IDataPointConfiguration CalibrationDataPoint { get; }
    /// <summary>
    /// Label which describes this <see cref="IFactoryResetItem"/>.
    /// </summary>
    public string Label { get; private set; }
    /// <summary>
    /// Type which indicates which reset method should be used for this reset item.
    /// </summary>
    public FactoryResetType Type => FactoryResetType.Adjustment;
    /// <summary>
    /// Computed on every read from the measurand class of the data point, so the text follows the
    /// current resource culture.
    /// </summary>
    private string LabelNoProbe => string.Format(AppResources.CalibrationFactoryReset_Label, StringLoader.MVClassString(MVEnumerator.GetClass(CalibrationDataPoint.Measurand)));

    /// <summary>
    /// Self-adjustment measurements that use the global reset share one item, built from the first
    /// of them, while every other calibration gets its own item plus its matching multi-point
    /// table, if one exists.
    /// </summary>
    public static List<IFactoryResetItem> Create(List<CalibrationData> calibrationDatas, MultiPointCalibrationFeature multiPointCalibration)
    {
        List<IFactoryResetItem> resetItems = new List<IFactoryResetItem>();
        // A null SelfAdjustment counts as not using the global reset, so those entries fall to the
        // per-calibration loop below.
        List<CalibrationData> measurementsWithSelfAdjGlobalReset = calibrationDatas.Where(x => x.SelfAdjustment != null && x.SelfAdjustment.UseGlobalReset).ToList();
        if (measurementsWithSelfAdjGlobalReset.Count > 0)
        {
            CalibrationFactoryResetItem resetItem = new CalibrationFactoryResetItem(measurementsWithSelfAdjGlobalReset[0].DataPoint);
            // With a single global-reset measurement the probe-specific label is kept.
            if (measurementsWithSelfAdjGlobalReset.Count > 1)
            {
                // when there are multiple self adjustment measurements only the general label make sense
                resetItem.Label = AppResources.CalibrationFactoryResetGlobal_Label;
            }
            resetItems.Add(resetItem);
        }
        foreach (CalibrationData calib in calibrationDatas.Where(x => x.SelfAdjustment == null || !x.SelfAdjustment.UseGlobalReset))
        {
            CalibrationFactoryResetItem resetItem = new CalibrationFactoryResetItem(calib.DataPoint);
            resetItems.Add(resetItem);

            // search for calibration tables and extend the calibration factory reset item by them, to reset calibrated values to factory defaults
            MultiPointCalibrationTable? table = multiPointCalibration?.Tables.Where(x => x.Measurand == calib.DataPoint.Measurand).Cast<MultiPointCalibrationTable>().SingleOrDefault();
            if (table != null)
            {
                resetItems.Add(table);
            }
        }
        return resetItems;
    }
}
