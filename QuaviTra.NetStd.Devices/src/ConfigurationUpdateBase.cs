using System;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// This object holds settings which should be written to a device.
    /// </summary>
    internal abstract class ConfigurationUpdateBase : IConfigurationUpdateInternal, IConfigurationUpdate
    {
        /// <summary>
        /// Reference to the device's <see cref="IEE31Protocol"/>.
        /// </summary>
        protected IEE31Protocol ee31;

        /// <inheritdoc />
        public IEE31Protocol EE31 => ee31;

        /// <summary>
        /// Gets the applied update as parseable translateable info text.
        /// </summary>
        public abstract string InfoText { get; }

        /// <summary>
        /// Applies the sensor settings.
        /// </summary>
        protected abstract void Apply();

        /// <summary>
        /// Check requirements to write. 
        /// </summary>
        /// <returns></returns>
        protected abstract bool CheckRequirements();

        /// <summary>
        /// Writes specific update to the device.
        /// </summary>
        public Task ApplyAsync()
        {
            // Runs the synchronous protocol calls on a pool thread; exceptions surface through the
            // returned task.
            return Task.Run(() =>
            {
                // ee31 is set only by CheckRequirements(IEE31Protocol), so that call must come
                // first.
                if (ee31 == null)
                    throw new ArgumentNullException(nameof(ee31), "Missing protocol interface");

                Apply();
            });
        }

        /// <summary>
        /// Check requirements to write. 
        /// </summary>
        /// <param name="protocol">Protocol used to communicate with sensors.</param>
        /// <returns>True if requirements to communicate with writable sensors are fulfilled.</returns>
        public bool CheckRequirements(IEE31Protocol protocol)
        {
            // Stores the protocol before the derived check runs, since derived classes read ee31
            // there and later in Apply.
            ee31 = protocol ?? throw new ArgumentNullException(nameof(protocol));
            return CheckRequirements();
        }

        /// <inheritdoc />
        public Task<(bool ok, DeviceError error)> CheckRequirementsAsync(IEE31Protocol protocol)
            => Task.Run(() => (CheckRequirements(protocol), (DeviceError)null));
    }
}
