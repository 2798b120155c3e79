/*
 * Wraps a measurand override so it can be selected in the view: the override is passed to the
 * selectable-measurand base and also exposed as a property, and null is rejected at construction.
 */
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.NetStd.Devices.Features;
using System;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class MeasurandOverrideViewModel : SelectableMeasurandViewModel
    {
        public MeasurandOverrideViewModel(IMeasurandOverride measurandOverride) : base(measurandOverride)
        {
            MeasurandOverride = measurandOverride ??
                throw new ArgumentNullException(nameof(measurandOverride));
        }

        public IMeasurandOverride MeasurandOverride { get; }
    }
}
