// Stand-in for FastIOW (QuaviTra.NetStd.FastIOW.EEFastIOW): the IO-Warrior connection; no iowkit, so no IO-Warrior is found.
namespace QuaviTra.NetStd.FastIOW
{
    public static class EEFastIOW
    {
        public static bool Connected { get; private set; }

        public static void OpenConnection(bool force)
        {
            Connected = false;
        }

        public static IEnumerable<IOWarrior> GetIOWarriors() => Enumerable.Empty<IOWarrior>();

        public static void CloseConnection()
        {
            Connected = false;
        }
    }
}
