/*
 * Parses the hardware-configuration reply into components. Data starts with a component count.
 * Each record holds a length n covering component, category, type and n minus 3 attribute bytes,
 * then a text length and that many text bytes.
 */
using System.Collections.Generic;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    public class HardwareComponent
    {
        public byte Component { get; set; }
        public byte Category { get; set; }
        public byte Type { get; set; }

        public IReadOnlyList<byte> Attributes { get; internal set; }
        public string Text { get; set; }
    }

    public class GetHardwareConfCmdResult : EECmdResultBase
    {
        public IReadOnlyList<HardwareComponent> ComponentList { get; private set; }

        internal override int? CheckMinDataLength { get { return 1; } }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            var components = new List<HardwareComponent>();

            // datIdx walks the records in order. For example, [1, 4, 2, 7, 9, 0xAA, 0] yields one
            // component 2/7/9 with attribute [0xAA] and Text left null.
            int datIdx = 0;
            int nrOfComponents = Data[datIdx++];
            for (int i = 0; i < nrOfComponents; i++)
            {
                int n = Data[datIdx++];
                var comp = new HardwareComponent()
                {
                    Component = Data[datIdx++],
                    Category = Data[datIdx++],
                    Type = Data[datIdx++],
                };

                // An n of 3 or less gives an empty attribute array, not null.
                if (n - 3 > 0)
                {
                    var attribues = new byte[n - 3];
                    System.Array.Copy(Data, datIdx, attribues, 0, attribues.Length);
                    comp.Attributes = attribues;
                    datIdx += attribues.Length;
                }
                else
                    comp.Attributes = System.Array.Empty<byte>();

                int strSize = Data[datIdx++];
                if (strSize > 0)
                {
                    comp.Text = StringHelper.ExtractStringContent(Data, datIdx, strSize);
                    datIdx += strSize;
                }

                components.Add(comp);
            }

            ComponentList = components;
        }
    }
}
