/*
 * Reads and sets a lower and an upper range bar limit per measurand code.
 */
namespace QuaviTra.NetStd.Devices.Features
{
    using QuaviTra.Measurement;

    public interface IRangeBarLimits
    {
        (float lowerLimit, float upperLimit) GetLimit(MVCode code);
        void SetLimit(MVCode code, float lower, float upper);
    }
}
