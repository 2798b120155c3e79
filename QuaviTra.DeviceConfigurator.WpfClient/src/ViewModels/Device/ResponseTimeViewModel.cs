/*
 * Edits the device's response time. InitializeViewModelAsync reads the measurement interval object
 * from the device and copies its value, label, unit and limits into the view model.
 * SyncConfigurationAsync writes the edited value back into that same stored object and sends it to
 * the device, so initialization must run before any sync.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using Microsoft.Extensions.Logging;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class ResponseTimeViewModel : DeviceSubDetailViewModelBase<ResponseTimeViewModel>
{
    private IMeasurementInterval responseTime;
    private double value;

    public ResponseTimeViewModel(IEEDevice device, IUserInteractionProvider userInteractionProvider)
        : base(device, userInteractionProvider)
    { }

    public override IEnumerable<HelpTextLine> HelpTextLines => new[]
    {
        new HelpTextHeaderLine { TextResourceKey = LabelKey },
        new HelpTextLine { TextResourceKey = "ResponseTime_Description" }
    };

    public string ValueLabel { get; set; }

    public string Unit { get; set; }

    public Limit<double> ValueLimit { get; set; }

    public double ValueLowerBound => ValueLimit.Lower;

    public double ValueUpperBound => ValueLimit.Upper;

    /// <summary>
    /// The bounds are read through ValueLowerBound and ValueUpperBound when validation runs, so the
    /// allowed range follows the ValueLimit the device reported.
    /// </summary>
    [DynamicRangeValidation(nameof(ValueLowerBound),
        nameof(ValueUpperBound),
        ErrorMessageResourceType = typeof(Strings),
        ErrorMessageResourceName = "Common_Value_Validation")]
    public double Value
    {
        get => value;
        set => TrackSetProperty(ref this.value, value);
    }

    protected override string LabelKey => "DeviceMenu_ResponseTime";

    public override async Task InitializeViewModelAsync()
    {
        responseTime = await device.GetResponseTimeAsync();
        // Writing the field directly bypasses TrackSetProperty and its change notification for the
        // loaded value.
        value = responseTime.Value;
        ValueLabel = responseTime.Label;
        Unit = responseTime.Unit;
        ValueLimit = responseTime.ValueLimit;
    }

    public override async Task SyncConfigurationAsync(ILogger logger)
    {
        logger.LogInformation(@"Sync ResponseTimeViewModel:");
        responseTime.Value = value;
        await device.SetResponseTimeAsync(responseTime);
        // ClearChanges runs only after the device write returns; if SetResponseTimeAsync throws,
        // the change state is left as it was.
        ClearChanges();
        logger.LogInformation(@"Sync ResponseTimeViewModel successfully completed");
    }
}
