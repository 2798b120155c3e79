namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Retrieves on instance of the device factory.
    /// If no instance does exist one is created.
    /// </summary>
    public static class EEDeviceManagerFactory
    {
        private static readonly object _lockInstance = new object();
        private static EEDeviceManager _instDeviceManager = null;

        /// <summary>
        /// Returns an instance of the device manager
        /// </summary>
        public static IEEDeviceManager DeviceManager
        {
            get
            {
                lock (_lockInstance)
                {
                    if (_instDeviceManager == null)
                    {
                        _instDeviceManager = new EEDeviceManager();
                    }

                    return _instDeviceManager;
                }
            }
        }
    }
}
