/*
 * Compares relay output configurations by first checking the shared output settings with the base
 * comparer, then the relay-specific members. GetHashCode combines the base hash with the same
 * relay members.
 */
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices.Features;

public class RelayOutputEqualityComparer : EqualityComparer<IRelayOutputConfiguration>
{
    public static RelayOutputEqualityComparer Instance => new();

    /// <summary>
    /// CurrentState, AvailableModes and SwitchPointDescription are not compared, so two relays
    /// differing only in these count as equal.
    /// </summary>
    public override bool Equals(IRelayOutputConfiguration? x, IRelayOutputConfiguration? y)
    {
        if (x == null && y == null) {
            return true;
        }

        if (x == null || y == null) {
            return false;
        }

        // The base comparison runs first and short-circuits, so relay members are checked only
        // when the shared settings match.
        return
            OutputBaseEqualityComparer<bool, RelayOutputMode>.Instance.Equals(
                x,
                y) &&
            x.NormalState == y.NormalState &&
            x.SwitchPoint1 == y.SwitchPoint1 &&
            x.Hysteresis1 == y.Hysteresis1 &&
            EqualityComparer<float?>.Default.Equals(x.SwitchPoint2, y.SwitchPoint2) &&
            EqualityComparer<float?>.Default.Equals(x.Hysteresis2, y.Hysteresis2);
    }

    public override int GetHashCode(IRelayOutputConfiguration obj)
    {
        var hash = new HashCode();

        hash.Add(OutputBaseEqualityComparer<bool, RelayOutputMode>.Instance.GetHashCode(obj));
        hash.Add(obj.NormalState);
        hash.Add(obj.SwitchPoint1);
        hash.Add(obj.Hysteresis1);
        // Nullable floats go through the default comparer, so a null switch point gets a fixed
        // hash.
        hash.Add(EqualityComparer<float?>.Default.GetHashCode(obj.SwitchPoint2));
        hash.Add(EqualityComparer<float?>.Default.GetHashCode(obj.Hysteresis2));

        return hash.ToHashCode();
    }
}
