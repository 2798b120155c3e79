/*
 * Reads a one-byte device code without a CRC check and looks it up in fixed tables to describe the
 * model. The constructor fills Model, ModelText and the two flags from one table and collects up
 * to two analogue output descriptions from two others, in output order. A code missing from the
 * tables leaves Model and ModelText null, both flags false and Outputs empty.
 */
using QuaviTra.Measurement;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Communication.Protocol.I2C.Commands
{
    public class DeviceIdentifier
    {
        private static readonly string EE4x1 = "EE4x1";
        private static readonly string EE160 = "EE160";
        private static readonly byte[] _cmd = { 0x71, 0x54, 0x01 };

        /// <summary>
        /// The tuple items are family name, full model text, IsAnalogue and IsCurrent, in that
        /// order.
        /// </summary>
        private static readonly Dictionary<byte, (string, string, bool, bool)> CodeToModel = new Dictionary<byte, (string, string, bool, bool)>()
        {
            { 0x28, (EE4x1, $"{EE4x1}-A6", true, true) },
            { 0x29, (EE4x1, $"{EE4x1}-A3", true, false) },
            { 0x2A, (EE160, $"{EE160}-A3", true, false) },
            { 0x2B, (EE160, $"{EE160}-A6", true, true) },
            { 0x2C, (EE160, $"{EE160}-J3", false, false) }
        };

        private static readonly Dictionary<byte, I2COutputProp> CodeToOutput1 = new Dictionary<byte, I2COutputProp>()
        {
            { 0x28, new I2COutputProp(OutputMode.Current, 4, 20, MVClass.IndustrialMainH)},
            { 0x29, new I2COutputProp(OutputMode.Voltage, 0, 10, MVClass.IndustrialMainH)},
            { 0x2A, new I2COutputProp(OutputMode.Voltage, 0, 10, MVClass.EnvironmentalH)},
            { 0x2B, new I2COutputProp(OutputMode.Current, 4, 20, MVClass.EnvironmentalH)}
        };

        /// <summary>
        /// Only codes 0x2A and 0x2B have a second output. Code 0x2C has a model entry but appears
        /// in neither output table, so it reports no outputs.
        /// </summary>
        private static readonly Dictionary<byte, I2COutputProp> CodeToOutput2 = new Dictionary<byte, I2COutputProp>()
        {
            { 0x2A, new I2COutputProp(OutputMode.Voltage, 0, 10, MVClass.IndustrialMainH)},
            { 0x2B, new I2COutputProp(OutputMode.Current, 4, 20, MVClass.IndustrialMainH)}
        };

        public DeviceIdentifier(byte code)
        {
            Code = code;
            if (CodeToModel.TryGetValue(Code, out var props))
            {
                Model = props.Item1;
                ModelText = props.Item2;
                IsAnalogue = props.Item3;
                IsCurrent = props.Item4;
            }

            // For example, code 0x2B yields a 4 to 20 current output of class EnvironmentalH
            // followed by a 4 to 20 current output of class IndustrialMainH.
            List<I2COutputProp> outputs = new List<I2COutputProp>();
            if (CodeToOutput1.TryGetValue(Code, out var output1))

            {
                outputs.Add(output1);
            }

            if (CodeToOutput2.TryGetValue(Code, out var output2))
            {
                outputs.Add(output2);
            }

            Outputs = outputs;
        }

        public byte Code { get; }
        public string Model { get; }
        public string ModelText { get; }
        public bool IsAnalogue { get; }
        public bool IsCurrent { get; }
        public IReadOnlyList<I2COutputProp> Outputs { get; } = System.Array.Empty<I2COutputProp>();

        public static async Task<DeviceIdentifier> ReadAsync(II2CProtocol i2c)
        {
            return new DeviceIdentifier((await i2c.ReadAsync(_cmd, 1, false))[0]);
        }
    }
}
