/*
 * Reads the device's Ethernet settings and edits the IP address, subnet mask, gateway and DNS
 * server through one IPAddressViewModel each. That view model splits an IPv4 address into four
 * tracked byte octets and rebuilds an IPAddress from them. On sync, NetworkSettingsViewModel
 * copies the rebuilt addresses into the settings object it loaded and writes that object to the
 * device. InitializeViewModelAsync must run first, since it sets that object and the four address
 * view models. When the device reports dynamic IP, the address editors are read-only,
 * IsSyncAllowed is false and sync writes nothing.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Extensions.Logging;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// Edits one IPv4 address as four octets; each property change goes through TrackSetProperty,
    /// which feeds the HasChangedData that NetworkSettingsViewModel checks.
    /// </summary>
    public class IPAddressViewModel : LocalizationViewModelBase
    {
        private byte partA;
        private byte partB;
        private byte partC;
        private byte partD;

        /// <summary>
        /// Each octet is checked against 0 to 255, the full byte range, using the shared
        /// Common_Value_Validation message.
        /// </summary>
        [NumericTextRangeValidation(0, 255, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public byte PartA
        {
            get => partA;
            set => TrackSetProperty(ref partA, value);
        }

        [NumericTextRangeValidation(0, 255, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public byte PartB
        {
            get => partB;
            set => TrackSetProperty(ref partB, value);
        }

        [NumericTextRangeValidation(0, 255, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public byte PartC
        {
            get => partC;
            set => TrackSetProperty(ref partC, value);
        }

        [NumericTextRangeValidation(0, 255, ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Common_Value_Validation")]
        public byte PartD
        {
            get => partD;
            set => TrackSetProperty(ref partD, value);
        }

        public string Label { get; }

        public bool IsEditable { get; }

        public IPAddressViewModel(IPAddress address, string labelKey, bool isEditable)
        {
            var addressParts = address.ToString().Split('.');

            // The backing fields are set directly, so no property setter runs while the loaded
            // values are stored.
            partA = byte.Parse(addressParts[0]);
            partB = byte.Parse(addressParts[1]);
            partC = byte.Parse(addressParts[2]);
            partD = byte.Parse(addressParts[3]);

            // The caption is translated once from the resource key at construction.
            Label = FromTranslation(labelKey);
            IsEditable = isEditable;
        }

        public IPAddress GetIPAddress()
        {
            var address = $"{PartA}.{PartB}.{PartC}.{PartD}";

            return IPAddress.Parse(address);
        }
    }

    internal class NetworkSettingsViewModel : DeviceDetailViewModelBase
    {
        private IPAddressViewModel ipAddressVM;
        private IPAddressViewModel subnetMaskVM;
        private IPAddressViewModel gatewayVM;
        private IPAddressViewModel dnsVM;
        /// <summary>
        /// Settings object read from the device. Sync overwrites its four addresses and sends this
        /// same instance, so any other values in it go back unchanged.
        /// </summary>
        private IEthernetSettings ethernetSettings;

        /// <summary>
        /// Gets or sets the of the gathered used ethernet settings from the device.
        /// </summary>
        public IPAddressViewModel IPAddressVM
        {
            get => ipAddressVM;
            set
            {
                TrackSetProperty(ref ipAddressVM, value);
            }
        }

        /// <summary>
        /// Gets or sets the of the used subnet mask.
        /// </summary>
        public IPAddressViewModel SubnetMaskVM
        {
            get => subnetMaskVM;
            set
            {
                TrackSetProperty(ref subnetMaskVM, value);
            }
        }

        /// <summary>
        /// Gets or sets the of the used gateway.
        /// </summary>
        public IPAddressViewModel GatewayVM
        {
            get => gatewayVM;
            set
            {
                TrackSetProperty(ref gatewayVM, value);
            }
        }

        /// <summary>
        /// Gets or sets the settings for the used DNS server.
        /// </summary>
        public IPAddressViewModel DnsVM
        {
            get => dnsVM;
            set
            {
                TrackSetProperty(ref dnsVM, value);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [use DHCP].
        /// </summary>
        public bool UseDhcp { get; set; }

        /// <summary>
        /// Only the base state and the four address view models are checked; UseDhcp plays no part
        /// here.
        /// </summary>
        public override bool HasChangedData => base.HasChangedData || IPAddressVM.HasChangedData || SubnetMaskVM.HasChangedData || GatewayVM.HasChangedData || DnsVM.HasChangedData;

        protected override string LabelKey => "DeviceMenu_NetworkSettings";

        public override IEnumerable<HelpTextLine> HelpTextLines => new[]
        {
            new HelpTextHeaderLine() { TextResourceKey = LabelKey },
            new HelpTextLine() { TextResourceKey = "NetworkSettings_Description" }
        };

        protected override DeviceFeature[] RequiredDeviceFeatures => new[] { DeviceFeature.EthernetSettings };

        public NetworkSettingsViewModel(IComDeviceManager deviceManager)
            : base(deviceManager)
        {
        }

        public override void InitializeViewModel()
        {
            // Only resets change tracking; the data itself is loaded in InitializeViewModelAsync.
            ClearChanges(); // base class call
        }

        public override async Task InitializeViewModelAsync()
        {
            ethernetSettings = await Device.GetEthernetSettingsAsync();
            UseDhcp = ethernetSettings.DynamicIP;

            // With DHCP on, sync is disallowed, and the four editors below are created with
            // isEditable false.
            IsSyncAllowed = !UseDhcp;

            // Each device address is split into octets, and its label key selects the translated
            // caption.
            IPAddressVM = new IPAddressViewModel(ethernetSettings.IPv4, "NetworkSettingsView_IPAddress", !UseDhcp);
            SubnetMaskVM = new IPAddressViewModel(ethernetSettings.SubnetMask, "NetworkSettingsView_SubnetMask", !UseDhcp);
            GatewayVM = new IPAddressViewModel(ethernetSettings.Gateway, "NetworkSettingsView_DefaultGateway", !UseDhcp);
            DnsVM = new IPAddressViewModel(ethernetSettings.DNSServer, "NetworkSettingsView_Dns", !UseDhcp);
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            if (!IsInitialized)
            {
                return;
            }

            try
            {
                logger.LogInformation("Sync NetworkSettingsViewModel started ...");

                // Tests the DynamicIP value loaded from the device, not UseDhcp. With dynamic IP
                // nothing is sent, yet completion is still logged and changes are cleared.
                if (!ethernetSettings.DynamicIP)
                {
                    // All four addresses are rebuilt from their octets and assigned before the
                    // single SetEthernetSettingsAsync call.
                    ethernetSettings.IPv4 = IPAddressVM.GetIPAddress();
                    ethernetSettings.SubnetMask = SubnetMaskVM.GetIPAddress();
                    ethernetSettings.Gateway = GatewayVM.GetIPAddress();
                    ethernetSettings.DNSServer = DnsVM.GetIPAddress();

                    logger.LogInformation("Sync IEthernetSettings started ...");

                    await Device.SetEthernetSettingsAsync(ethernetSettings);

                    logger.LogInformation("Sync IEthernetSettings successfully completed");
                }

                logger.LogInformation("Sync NetworkSettingsViewModel successfully completed");

                // Reached only after a successful write, or when nothing was sent because of
                // dynamic IP.
                ClearChanges();
            }
            catch (Exception ex)
            {
                // The exception is logged and rethrown; ClearChanges has not run, so the edits
                // stay flagged.
                logger.LogError(ex, "Sync NetworkSettingsViewModel aborted");
                throw;
            }
        }
    }
}
