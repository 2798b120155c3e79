// Stand-in for Plugin.BluetoothLE (IDevice, ConnectionConfig, IGattService, IGattCharacteristic, CharacteristicGattResult): a BLE peripheral; none is ever found.
namespace Plugin.BluetoothLE
{
    public interface IDevice
    {
        Guid Uuid { get; }

        string Name { get; }

        void Connect(ConnectionConfig config = null);

        void CancelConnection();

        bool IsConnected();

        IObservable<int> RequestMtu(int size);

        IObservable<IGattService> DiscoverServices();

        IObservable<IGattCharacteristic> GetCharacteristicsForService(Guid serviceUuid);
    }

    public class ConnectionConfig
    {
        public bool AutoConnect { get; set; }

        public ConnectionPriority AndroidConnectionPriority { get; set; }
    }

    public enum ConnectionPriority
    {
        Normal,
        High,
        Low
    }

    /// <summary>
    /// Has no members in this stub, unlike the plugin's service interface, which exposes members
    /// such as the service UUID.
    /// </summary>
    public interface IGattService
    {
    }

    public interface IGattCharacteristic
    {
        Guid Uuid { get; }

        bool CanNotifyOrIndicate();

        IObservable<bool> EnableNotifications(bool useIndicationIfAvailable);

        IObservable<CharacteristicGattResult> WhenNotificationReceived();

        IObservable<CharacteristicGattResult> WriteWithoutResponse(byte[] value);
    }

    public class CharacteristicGattResult
    {
        public byte[] Data { get; set; }
    }
}
