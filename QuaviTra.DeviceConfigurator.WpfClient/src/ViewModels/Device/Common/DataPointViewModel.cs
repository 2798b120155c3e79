using QuaviTra.Measurement;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;

/// <summary>
/// Display texts of a device data point: measurand class, unit and both together.
/// </summary>
public class DataPointViewModel
{
    private readonly string invalidDefaultClassAndCodeOverrideKey;

    public DataPointViewModel(IDataPointConfiguration dataPoint)
        : this(dataPoint, null)
    {
    }

    /// <param name="invalidDefaultClassAndCodeOverrideKey">Text key shown instead of the measurand
    /// when the data point has none (<see cref="MVCode.MCNULL"/>).</param>
    public DataPointViewModel(IDataPointConfiguration dataPoint, string invalidDefaultClassAndCodeOverrideKey)
    {
        DataPoint = dataPoint;
        this.invalidDefaultClassAndCodeOverrideKey = invalidDefaultClassAndCodeOverrideKey;
    }

    public IDataPointConfiguration DataPoint { get; }

    public bool IsMainMeasurand => DataPoint.MainMeasurand;

    public MVClass MeasurandClass => MVEnumerator.GetClass(DataPoint.Measurand);

    public string MeasurandText => StringLoader.MVClassString(MeasurandClass);

    public string UnitText => StringLoader.MVCodeString(DataPoint.Measurand);

    public string MeasurandAndUnitText => MeasurandViewModel.ClassAndCodeString(DataPoint.Measurand, invalidDefaultClassAndCodeOverrideKey);
}
