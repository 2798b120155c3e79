/*
 * Describes a device contract that adds display, probe, probe simulation, heating mode,
 * sensing-element and customer-interface settings on top of IEEDevice, and raises property change
 * notifications. Settings are read through properties or synchronous getters and written back
 * through asynchronous Set methods. Some setters take global settings and a per-item collection in
 * one call, so both are sent together. Authentication and password change are also asynchronous
 * and take an AuthLevel.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices
{
    public interface IEEComplexDevice : IEEDevice, INotifyPropertyChanged
    {
        IReadOnlyCollection<IDisplayWindowLine> DisplayWindowLines { get; }
        IReadOnlyCollection<object> EventLogList { get; }
        IDisplaySettings GlobalDisplaySettings { get; }
        IProbeSettings GlobalProbeSettings { get; }
        IReadOnlyCollection<IProbeConfiguration> ProbeList { get; }
        bool ProbeListUpdateEnabled { get; set; }
        IProbeSimulation ProbeSimulationSettings { get; }
        Task AuthenticateAsync(AuthLevel authLevel, string authPwd);
        Task ChangeAuthAsync(AuthLevel authLevel, string authPwdOld, string authPwdNew);
        ICustomerInterfaceSettings GetCustomerInterfaceSettings();
        /// <summary>
        /// The heating settings come back through an out parameter rather than a return value, and
        /// the sensing-element getter below works the same way.
        /// </summary>
        void GetHeatingModeSettings(out IEnumerable<IHeatingMode> heatingSettings);
        Task<bool> GetProbeModbusPropertiesAsync(IProbeConfiguration probe);
        void GetSensingElementSettings(out IEnumerable<ISensingElementDataGroup> sensingElementDataGroups);
        Task SetCustomerInterfaceSettingsAsync(ICustomerInterfaceSettings interfaceSettings);
        /// <summary>
        /// The global display settings and the per-line window settings are passed in one call
        /// rather than set separately.
        /// </summary>
        Task SetDisplaySettingsAsync(IDisplaySettings displaySettings, IReadOnlyCollection<IDisplayWindowLine> displayWindowLines);
        Task SetHeatingModeSettingsAsync(IEnumerable<IHeatingMode> heatingSettings);
        Task SetProbesAsync(IProbeSettings probeSettings, IReadOnlyCollection<IProbeConfiguration> probeList);
        Task SetProbeSimulationAsync(IProbeSimulation probeSimulation);
        Task SetSensingElementSettingsAsync(IEnumerable<ISensingElementDataGroup> sensingElementDataGroups);
    }
}
