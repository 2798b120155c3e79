/*
 * Exposes the A and B water-content coefficients and an oil description with its maximum length.
 */
namespace QuaviTra.NetStd.Devices
{
    public interface IWaterContentParamsAB
    {
        float A { get; set; }
        float B { get; set;  }
        string OilDescription { get; set; }
        int OilDescriptionMaxLength { get; }

    }
}
