/*
 * One sensing element parameter: heading, label, unit, type and a settable double value, plus a
 * ReadOnly flag.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    public interface ISensingElementData
    {
        string Heading { get; }

        string Label { get; }

        bool ReadOnly { get; }

        SensingElementDataType Type { get; }

        string Unit { get; }

        double Value { get; set; }
    }
}
