// Stand-in for FastIOW (QuaviTra.NetStd.FastIOW.IOWarrior, IPeripheral, II2c): an IO-Warrior and its I2C peripheral; none are ever attached.
namespace QuaviTra.NetStd.FastIOW
{
    public class IOWarrior
    {
        public string Name { get; }

        public string SerialNumber { get; }

        public T? GetPeripheral<T>() where T : class => null;
    }

    public interface IPeripheral
    {
        IOWarrior IOWarrior { get; }
    }

    public interface II2c
    {
        void Enable(int bitRate);

        bool IsAvailable(byte address);

        byte[] ReadBytes(byte address, int length);

        void WriteBytes(byte address, byte[] data);

        byte[] WriteReadBytes(byte address, byte[] data, int length);
    }
}
