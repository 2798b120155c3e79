/*
 * Water content parameters: A and B as plain floats, C to E nullable, display names for custom
 * parameters, a shared float limit, an oil description with a maximum length, and default sets of
 * the same type.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using System.Collections.Generic;
    using QuaviTra.NetStd.Devices.Common;

    public interface IWaterContentParamsAB
    {
        float A { get; set; }

        float B { get; set; }

        /// <summary>
        /// C, D and E can be null, so a parameter set may carry only A and B.
        /// </summary>
        float? C { get; set; }

        float? D { get; set; }

        float? E { get; set; }

        IReadOnlyDictionary<string, string> CustomParameterNames { get; }

        Limit<float> ValueLimit { get; }

        string OilDescription { get; set; }

        int OilDescriptionMaxLength { get; }

        IReadOnlyCollection<IWaterContentParamsAB> DefaultParams { get; }
    }
}
