// Stand-in for Plugin.BluetoothLE (CrossBleAdapter, IAdapter, ScanConfig, BleScanType): no BLE adapter on this platform, so a scan ends with no result.
using System.Reactive.Linq;

namespace Plugin.BluetoothLE
{
    public static class CrossBleAdapter
    {
        public static IAdapter Current { get; set; } = new NoAdapter();

        /// <summary>
        /// The adapter when none is present: not scanning, and a scan yields one null result and completes.
        /// </summary>
        private class NoAdapter : IAdapter
        {
            public bool IsScanning => false;

            public IObservable<IScanResult> Scan(ScanConfig config = null) => Observable.Return<IScanResult>(null);

            public void StopScan()
            {
            }
        }
    }

    public interface IAdapter
    {
        bool IsScanning { get; }

        IObservable<IScanResult> Scan(ScanConfig config = null);

        void StopScan();
    }

    public class ScanConfig
    {
        public BleScanType ScanType { get; set; }
    }

    public enum BleScanType
    {
        Background,
        LowPowered,
        Balanced,
        LowLatency
    }

    public interface IScanResult
    {
        IDevice Device { get; }

        IAdvertisementData AdvertisementData { get; }
    }

    public interface IAdvertisementData
    {
        byte[] ManufacturerData { get; }
    }
}
