using QuaviTra.NetStd.Communication.Protocol.Omniport;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Omniport.Features
{
    /// <summary>
    /// Operations for any feature.
    /// </summary>
    /// <remarks>
    /// This is an abstract class.
    /// </remarks>
    public abstract class OmniportFeature
    {
        /// <summary>
        /// Returns <see cref="DeviceFeature" /> of that feature.
        /// </summary>
        /// <remarks>
        /// Implement this in derived features and return it's <see cref="DeviceFeature" />.
        /// </remarks>
        public abstract DeviceFeature DeviceFeature
        {
            get;
        }

        /// <summary>
        /// Does nothing by default; features override it only when they need init data.
        /// </summary>
        internal virtual void InitFeature(IDeviceFeatureInitData featureInitData)
        {
        }

        /// <summary>
        /// Every feature has to read its state from the device; basicInformation is the device's
        /// basic feature and may be null for that feature itself.
        /// </summary>
        internal abstract System.Threading.Tasks.Task ReadFromDeviceAsync(IOmniportProtocol protocol, OmniportFeatureBasic basicInformation);

        /// <summary>
        /// Read-only features keep this no-op default.
        /// </summary>
        internal virtual System.Threading.Tasks.Task WriteToDeviceAsync(IOmniportProtocol protocol)
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }
    }
}
