/*
 * Shared timeout handling for all protocol scanners. ScanAsync sets a deadline TimeoutMs ahead and
 * runs DoScanAsync on the thread pool; subclasses poll IsTimeout and call ResetTimeout after each
 * find, so the deadline counts from the last response.
 */
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Scan
{
    internal abstract class ProtocolScanBase : IProtocolScan
    {
        private DateTime _dateTimeMax;

        public int TimeoutMs { get; set; } = 1000;

        public string? DevicePin { get; set; }

        protected bool IsTimeout => DateTime.Now > _dateTimeMax;

        public async Task<ProtocolScanResult> ScanAsync()
        {
            ResetTimeout();
            return await Task.Run(async () => { return await DoScanAsync(); });
        }

        protected abstract Task<ProtocolScanResult> DoScanAsync();

        protected void ResetTimeout()
        {
            // With TimeoutMs at 1000 the deadline lies one second after the call; it uses local
            // time.
            _dateTimeMax = DateTime.Now + new TimeSpan(0, 0, 0, 0, TimeoutMs);
        }
    }
}
