/*
 * One measured value with its MVCode, a flag for whether reset is available, and an asynchronous
 * Reset.
 */
namespace QuaviTra.Measurement
{
    using System.Threading.Tasks;

    using QuaviTra.Measurement;

    internal interface IMeasurementVariantValue
    {
        bool IsResetAvailable { get; }

        MVCode MVCode { get; }

        double Value { get; }

        Task Reset();
    }
}
