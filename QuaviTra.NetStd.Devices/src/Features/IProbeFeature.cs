namespace QuaviTra.NetStd.Devices.Features
{
    using System.Threading.Tasks;
    using QuaviTra.NetStd.Communication.Protocol;

    /// <summary>
    /// Allows interaction with probe features, which are identified by the values of both, the product type and firmware revision.
    /// </summary>
    internal interface IProbeFeature
    {
        /// <summary>
        /// Gets whether the currently selected product type and firmware revision require the device to be switched from EE08 to EE31 to be able to access features.
        /// </summary>
        bool SwitchToEE31 { get; }

        /// <summary>
        /// Reads the values of the available features from the probe.
        /// </summary>
        /// <param name="ee31">The service providing EE31 communication features.</param>
        /// <param name="probeAddr">The EE08/EE31 probe address.</param>
        /// <param name="modbusSubmodule">The modbus sumodule to use.</param>
        Task ReadFromProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule);

        /// <summary>
        /// Writes the values of the available features to the probe.
        /// </summary>
        /// <param name="ee31">The service providing EE31 communication features.</param>
        /// <param name="probeAddr">The EE08/EE31 probe address.</param>
        /// <param name="modbusSubmodule">The modbus sumodule to use.</param>
        Task WriteToProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule);
    }
}
