/*
 * Scans a fixed list of Ethernet addresses one at a time by requesting base station info from each
 * through the shared protocol object, and keeps a result for every address that answers. It uses
 * the base class's timeout: the loop stops once IsTimeout is set, and every address whose request
 * finishes without throwing calls ResetTimeout. An exception at one address is logged and the loop
 * moves on.
 */
using QuaviTra.NetStd.Communication.Logging;
using QuaviTra.NetStd.Communication.Protocol.Ethernet;
using QuaviTra.NetStd.Communication.Protocol.Ethernet.Commands;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Scan.Ethernet
{
    class ProtocolScanEthernet : ProtocolScanBase
    {
        // ############## PRIVATE MEMBERS

        private readonly IEthernetProtocol _ethernet;

        private readonly IEnumerable<string> _addressesToScan;              // URLs or IP addresses to scan


        // ILogger for this class
        private static readonly ILogger _logger = LogManager.GetLogger(nameof(ProtocolScanEthernet));


        // ############## CONSTRUCTORS

        /// <exception cref="ArgumentNullException"></exception>
        public ProtocolScanEthernet(
            IEthernetProtocol ethernet,
            IEnumerable<string> addressesToScan)
        {
            // Addresses are checked first, so when both arguments are null the exception names
            // addressesToScan.
            _addressesToScan = addressesToScan ?? throw new ArgumentNullException(nameof(addressesToScan));
            _ethernet = ethernet ?? throw new ArgumentNullException(nameof(ethernet));
        }


        // ############## PROTECTED METHODS

        protected override async Task<ProtocolScanResult> DoScanAsync()
        {
            return await Task.Run(async () =>
            {
                List<ProtocolScanResultEthernet> devices = [];

                foreach (var address in _addressesToScan)
                {
                    // Checked only before each address, so a request already under way still
                    // finishes, while any later addresses are skipped.
                    if (IsTimeout ) break;

                    try
                    {
                        // Read base station info and reset timeout
                        if (_logger.IsEnabled(LogLevel.Trace))
                            _logger.LogTrace($"Start scan on Adress: {{address}}...", address);

                        BaseStationInfoData? data = await BaseStationInfo.GetBaseStationInfoAsync(_ethernet, address);

                        if (data != null)
                        {
                            // Every result shares the one _ethernet instance used for the scan.
                            devices.Add(new ProtocolScanResultEthernet(address, data) { EthernetProtocol = _ethernet });
                        }
                        else
                        {
                            // No data came back, so outstanding requests on the shared protocol
                            // are dropped before the next address uses it.
                            _ethernet.CancelPendingRequests();
                        }

                        // Reached for silent addresses too; only an exception skips it.
                        ResetTimeout();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "DoScanAsync failed");
                    }
                };

                // The array is empty when nothing answered or when the timeout hit before the
                // first address; it is never null.
                return new ProtocolScanResult(devices.ToArray());
            });
        }
    }
}
