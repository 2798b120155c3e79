/*
 * Exposes a device's BACnet properties for editing, mirroring the device ID in a local field. When
 * no properties object is present, the view model reports itself as unavailable and read-only, and
 * keeps edits local.
 */
using System.ComponentModel.DataAnnotations;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class BACnetPropertiesViewModel : DirtyHandlingNotifyPropertyChanged<BACnetPropertiesViewModel>
    {
        private int deviceID;

        public BACnetPropertiesViewModel(IBACnetProperties properties)
        {
            this.Properties = properties;
            // Without a properties object, the device ID starts at 0, which is inside the
            // validated range of 0 to 4194302.
            this.deviceID = (int?)properties?.DeviceID ?? 0;
        }

        public IBACnetProperties Properties { get; }

        public bool IsReadOnly => this.Properties?.IsReadOnly ?? true;

        public bool IsAvailable => this.Properties != null;

        [Range(0, 4194302, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "DeviceInformation_BACnet_Validation")]
        public int DeviceID
        {
            get => this.deviceID;
            set
            {
                // The value is written back as uint only when TrackSetProperty reports a change
                // and a properties object exists, so setting the same number twice writes once.
                if (this.TrackSetProperty(ref this.deviceID, value) && this.Properties != null)
                {
                    this.Properties.DeviceID = (uint)value;
                }
            }
        }
    }
}
