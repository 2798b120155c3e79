using System.Collections.Generic;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// No argument asks for classes. Each extra argument narrows the query, giving CmdData lengths
    /// of 0, 2, 4 or 5, and the result parser branches on those lengths.
    /// </summary>
    public class GetSupportedParamsCmdParams : EECmdParamBase
    {
        public GetSupportedParamsCmdParams() : base(EE31CommandCode.GetSupportedParams, null)
        {

        }

        public GetSupportedParamsCmdParams(ushort paramClass) : base(EE31CommandCode.GetSupportedParams, null)
        {
            PrepareParams(paramClass);
        }

        public GetSupportedParamsCmdParams(ushort paramClass, ushort paramCat) 
            : base(EE31CommandCode.GetSupportedParams, null)
        {
            PrepareParams(paramClass, paramCat);
        }

        public GetSupportedParamsCmdParams(ushort paramClass, ushort paramCat, byte paramNr) 
            : base(EE31CommandCode.GetSupportedParams, null)
        {
            PrepareParams(paramClass, paramCat, paramNr);
        }

        /// <summary>
        /// Class and category are appended as 16-bit values and the number as one byte, so the
        /// length is always 2, 4 or 5.
        /// </summary>
        void PrepareParams(ushort paramClass, ushort? paramCat = null, byte? paramNr = null)
        {
            var list = new List<byte>();

            // It is 16 bit:
            ByteConverter.AppendToList(paramClass, list);
            // It is 16 bit:
            if (paramCat.HasValue)
            {
                ByteConverter.AppendToList(paramCat.Value, list);
            }
            // It is 8 bit:
            if (paramNr.HasValue)
            {
                ByteConverter.AppendToList(paramNr.Value, list);
            }

            CmdData = list.ToArray();
        }
    }

    public class GetSupportedParamsCmdResult : EECmdResultBase
    {
        public IReadOnlyList<ushort> ParameterClasses { get; private set; }
        public IReadOnlyList<ushort> CategoriesOfClass { get; private set; }
        public IReadOnlyList<byte> NumbersOfClassAndCategory { get; private set; }
        public IReadOnlyList<uint> IDsOfClassCategoryAndNumber { get; private set; }

        internal override int? CheckMinDataLength { get { return 1; } }

        internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
        {
            // The request length, not the answer, decides how the answer is read. Data[0] is
            // skipped in every branch.
            if (cmdParams.CmdData == null || cmdParams.CmdData.Length == 0)
            {
                // Unfortunately there is no other way to recognize that we are processing
                // result data of command 0xEA with zero data bytes.
                if ((Data.Length - 1) % 2 == 0)
                {
                    // Parameter classes can only be evaluated when data bytes length is even!
                    // This condition differentiates the received result data from data of
                    // categories or numbers that are longer (128|129 or 258|259 or...)
                    var parameterClasses = new List<ushort>();
                    // Each byte pair from index 1 is one class, so 5 data bytes give two classes.
                    for (int i = 1; i < Data.Length; i += 2)
                    {
                        parameterClasses.Add(ByteConverter.ToUInt16(Data, i, false));
                    }
                    ParameterClasses = parameterClasses;
                }
                else
                    Code = EECmdResultCode.InvalidResult;
            }
            else if (cmdParams.CmdData.Length == 2 && (Data.Length - 1) % 2 == 0)
            {
                // Categories can only be evaluated when data bytes length is even!
                // This condition differentiates the received result data from data of
                // parameter classes (128|129|...) that are shorter (128|129 or..) or
                // numbers of class and category that are longer (258|259 or..)
                var categories = new List<ushort>();
                // Categories are read as byte pairs, the same as classes. An odd payload with a
                // 2-byte request falls through to InvalidResult.
                for (int i = 1; i < Data.Length; i += 2)
                {
                    categories.Add(ByteConverter.ToUInt16(Data, i, false));
                }
                CategoriesOfClass = categories;
            }
            else if (cmdParams.CmdData.Length == 4)
            {
                var nrs = new List<byte>();
                // Numbers are single bytes, so any length is accepted. A Data length of 1 gives an
                // empty list.
                for (int i = 1; i < Data.Length; i++)
                {
                    nrs.Add(Data[i]);
                }
                NumbersOfClassAndCategory = nrs;
            }
            else if (cmdParams.CmdData.Length == 5 && (Data.Length - 1) % 4 == 0)
            {
                var ids = new List<uint>();
                // Four bytes per ID, so a Data length of 9 gives two IDs. Any remainder sets
                // InvalidResult.
                for (int i = 1; i < Data.Length; i += 4)
                {
                    ids.Add(ByteConverter.ToUInt32(Data, i, false));
                }
                IDsOfClassCategoryAndNumber = ids;
            }
            else
                Code = EECmdResultCode.InvalidResult;
        }
    }

}
