/*
 * Holds one table cell: a "name [unit]" label and its display text.
 */
namespace QuaviTra.NetStd.Devices.Omniport.Features;

public class DataCollectingMeasurandDto
{
    public string NameAndUnit
    {
        get;
        init;
    }

    public string Value
    {
        get;
        init;
    }
}
