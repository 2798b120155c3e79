/*
 * Keeps three lists in step with the transmitters connected to the base station: one entry per
 * probe, plus one status chart and one RSSI chart per transmitter. Data arrives by two routes,
 * both handled by UpdateProbes: an awaited fetch in InitializeViewModelAsync, and the
 * ConnectedDeviceDataChanged event that InitializeViewModel subscribes to. UpdateProbes matches
 * entries by serial number and updates them in place. Unmatched entries are collected and then
 * added on the UI dispatcher. Dispose unsubscribes from the event and drops all three collections.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.BaseStation.Transmitters;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Ethernet;
using QuaviTra.NetStd.Devices.Features;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static System.Net.WebRequestMethods;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class BaseStationDeviceProbesViewModel : DeviceDetailViewModelBase
    {
        #region private fields        

        /// <summary>
        /// Each collection has its own lock. The lock covers only reading or replacing the field
        /// reference, not enumerating or changing the items.
        /// </summary>
        private readonly object probesLock = new object();
        private readonly object tmStatusLock = new object();
        private readonly object tmRssiLock = new object();

        private ObservableCollection<ProbeViewModel> probes = new ObservableCollection<ProbeViewModel>();
        private ObservableCollection<TransmitterStatusChartViewModel> transmittersStatus = new ObservableCollection<TransmitterStatusChartViewModel>();
        private ObservableCollection<TransmitterRssiChartViewModel> transmittersRssiStatus = new ObservableCollection<TransmitterRssiChartViewModel>();

        #endregion

        #region public properties

        public BaseStationDeviceProbesViewModel(IComDeviceManager deviceManager) : base(deviceManager)
        {
        }

        /// <summary>
        /// Nothing is written back to the device, which is why SyncConfigurationAsync below simply
        /// returns a completed task.
        /// </summary>
        public override bool IsSyncAllowed => false;

        public ObservableCollection<ProbeViewModel> Probes         
        {
            get
            {
                lock (probesLock)
                {
                    return probes;
                }
            }
            // Unlike the two transmitter setters, this one raises no change notification.
            // UpdateProbes therefore writes the field directly and raises the notification itself.
            private set
            {
                lock (probesLock)
                {
                    probes = value;
                }
            }
        }
        public ObservableCollection<TransmitterStatusChartViewModel> TransmittersStatus
        {
            get
            {
                lock (tmStatusLock)
                {
                    return transmittersStatus;
                }
            }
            private set
            {
                lock (tmStatusLock)
                {
                    // The assignment goes through SetProperty while the lock is held, so another
                    // thread cannot read the field halfway through a swap.
                    SetProperty(ref transmittersStatus, value);                    
                }
            }           
        }
        public ObservableCollection<TransmitterRssiChartViewModel> TransmittersRssiValues
        {
            get
            {
                lock (tmRssiLock)
                {
                    return transmittersRssiStatus;
                }
            }
            private set
            {
                lock (tmRssiLock)
                {
                    SetProperty(ref transmittersRssiStatus, value);                    
                }
            }
        }

        public override IEnumerable<HelpTextLine> HelpTextLines 
        {
            get
            {
                // There is a single help line, and its predicate always returns true.
                return
                [
                    new HelpTextLine
                    {
                        TextResourceKey = "DeviceMenu_BaseStationProbes_Description",                    
                        IsAvailableFunc = () => true
                    }
                ];
            }
        }

        #endregion
        
        #region Override methods

        /// <summary>
        /// Default getter for the description of the form
        /// </summary>
        protected override string LabelKey { get { return "DeviceMenu_BaseStationProbes"; } }

        /// <summary>
        /// Get method to override the required device features like listed in <see cref="DeviceFeature"/>
        /// </summary>
        protected override DeviceFeature[] RequiredDeviceFeatures => new DeviceFeature[] { DeviceFeature.BaseStationConnectedDevices };

        /// <summary>
        /// Init the view model
        /// </summary>
        public override void InitializeViewModel()
        {          
            // The handler receives the whole list of connected transmitters each time. Dispose
            // removes this subscription again.
            Device.BaseStationConnectedDevices.ConnectedDeviceDataChanged += ProbesPropertyChanged;
            ClearChanges();
        }

        public async override Task InitializeViewModelAsync()
        {
            await base.InitializeViewModelAsync();

            // Loads the current transmitters once, so the lists fill before any change event
            // arrives.
            var connectedDevices = await Device.BaseStationConnectedDevices.GetConnectedDevicesAsync();

            UpdateProbes(connectedDevices);
        }

        public override Task SyncConfigurationAsync(Microsoft.Extensions.Logging.ILogger logger)
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Release used resources if necessary
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Device may be null if it was never assigned. Skipping the unsubscribe in that
                // case avoids a null dereference.
                if (Device != null)
                {
                    Device.BaseStationConnectedDevices.ConnectedDeviceDataChanged -= ProbesPropertyChanged;
                }

                // Clearing the fields releases the view models; the getters will return null from
                // here on.
                transmittersRssiStatus = null;
                transmittersStatus = null;
                probes = null;
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Private methods

        private void ProbesPropertyChanged(object? sender, IEnumerable<ConnectedTransmitter> data)
        {
            UpdateProbes(data);
        }

        /// <summary>
        /// Merges a transmitter snapshot into the three lists. For example, if transmitter TX1
        /// reports probes P1 and P2 and only P1 is already listed, P1 is updated in place and a new
        /// view model is created for P2. After the loop, only the newly created items are added on
        /// the UI thread.
        /// </summary>
        private void UpdateProbes(IEnumerable<ConnectedTransmitter> connectedDevices)
        {        
            try
            {
                var viewModelsToAdd = new List<ProbeViewModel>();
                // New items are gathered here rather than added straight away. This keeps the
                // bound collections from being changed off the UI thread inside the loop.
                var tmStatisVmsToAdd = new ObservableCollection<TransmitterStatusChartViewModel>();
                var tmRssiVmsToAdd = new ObservableCollection<TransmitterRssiChartViewModel>();

                foreach (var dev in connectedDevices)
                {
                    foreach (var probe in dev.Probes)
                    {
                        // The match ignores case, so "p1" finds an existing "P1"; if there are
                        // duplicates, only the first one is updated.
                        var vm = Probes?.Where(p => p.SerialNumber.Equals(probe.SerialNr, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                        if (vm != null)
                        {
                            vm.UpdateData(probe);
                        }
                        else
                        {
                            // The view model records the owning transmitter's name together with
                            // the probe's serial number.
                            vm = new ProbeViewModel(probe.SerialNr, dev.Name, probe);                            
                            viewModelsToAdd.Add(vm);
                        }                      
                    }

                    // Each transmitter serial maps to one status chart; an existing chart is
                    // refreshed with the whole transmitter object.
                    var tmStatus = TransmittersStatus.Where(t => t.SerialNumber.Equals(dev.SerialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (tmStatus != null)
                    {
                        tmStatus.UpdateData(dev);
                    }
                    else
                    {
                        tmStatisVmsToAdd.Add(new TransmitterStatusChartViewModel(dev.SerialNumber, dev));
                    }

                    // This follows the same lookup-or-create rule as the status chart, but for the
                    // RSSI chart list.
                    var tmRsii = TransmittersRssiValues.Where(t => t.SerialNumber.Equals(dev.SerialNumber, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
                    if (tmRsii != null)
                    {
                        tmRsii.UpdateData(dev);
                    }
                    else
                    {
                        tmRssiVmsToAdd.Add(new TransmitterRssiChartViewModel(dev.SerialNumber, dev));
                    }
                }

                if (viewModelsToAdd.Count > 0) //Lock not necessary because of Dispatcher.Invoke
                {
                    // Dispatcher.Invoke runs the delegate on the UI thread and blocks this thread
                    // until it finishes. Because of this, all changes to the bound collection
                    // happen on the UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {                        
                        // The Contains filter uses ProbeViewModel's equality to skip items already
                        // in the list.
                        Probes?.AddRange(viewModelsToAdd.Where(p => Probes?.Contains(p) == false).ToList());
                        // OrderBy is stable, so probes of the same transmitter keep the order in
                        // which they were added.
                        var sortedData = Probes.OrderBy(i => i.SerNrTransmitter);
                        // The sorted list replaces the field directly, which bypasses the lock and
                        // the setter. Raising the notification next makes the bindings pick up the
                        // new collection instance.
                        probes = new ObservableCollection<ProbeViewModel>(sortedData);
                        RaisePropertyChanged(nameof(Probes));
                    });
                }

                if (tmStatisVmsToAdd.Count > 0) //Lock not necessary because of Dispatcher.Invoke
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {                        
                        // Status charts are appended in arrival order and are not sorted, unlike
                        // the probes.
                        TransmittersStatus.AddRange(tmStatisVmsToAdd.Where(t => !TransmittersStatus.Contains(t)).ToList());
                        RaisePropertyChanged(nameof(TransmittersStatus));                        
                    });
                }

                if (tmRssiVmsToAdd.Count > 0) //Lock not necessary because of Dispatcher.Invoke
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {                        
                        // New RSSI charts are likewise appended without sorting, after the
                        // Contains filter.
                        TransmittersRssiValues.AddRange(tmRssiVmsToAdd.Where(t => !TransmittersRssiValues.Contains(t)).ToList());
                        RaisePropertyChanged(nameof(TransmittersRssiValues));
                    });
                }
            }
            catch (Exception ex)
            {
                // Any failure is wrapped with the original as the inner exception and rethrown. It
                // reaches whoever called UpdateProbes: the event source or
                // InitializeViewModelAsync.
                throw new Exception("Exception occoured at UpdateProbes()", ex);
            }
        }

        #endregion
    }
}
