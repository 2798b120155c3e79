/*
 * An immutable description of one analogue output: its mode, its physical signal range and the
 * measurand class it carries. DeviceIdentifier fills it with 4 to 20 for current and 0 to 10 for
 * voltage.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class I2COutputProp
    {
        public I2COutputProp(OutputMode mode, float physRangeMin, float physRangeMax, MVClass measurandClass)
        {
            Mode = mode;
            PhysRangeMin = physRangeMin;
            PhysRangeMax = physRangeMax;
            MeasurandClass = measurandClass;
        }

        public OutputMode Mode { get; }
        public float PhysRangeMin { get; }
        public float PhysRangeMax { get; }
        public MVClass MeasurandClass { get; }
    }
}
