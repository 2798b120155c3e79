/*
 * Reads the calibration date for one measured value. The request byte is the MVCode, mapped to the
 * EE31 index when converters exist, and the reply bytes are day, month and year minus 2000.
 */
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

public class GetCalibrationDateCmdParams : EmulationGetCmdParamMatchBase<GetCalibrationDateCmdResult>
{
    public GetCalibrationDateCmdParams(MVCode mvCode)
        : base(0xE1, new[] { (byte)mvCode })
    {
    }

    internal override void ConvertData(IEECmdConverters protConverters)
    {
        CmdData[0] = protConverters == null ? CmdData[0] : protConverters.MVCodeToEE31MVIndex((MVCode)CmdData[0]);
    }
}

public class GetCalibrationDateCmdResult : EECmdResultBase
{
    public DateTime? CalibrationDate { get; private set; }

    internal override int? CheckMinDataLength => 3;

    internal override void InterpretResult(bool reverseByteOrder, IEECmdConverters cmdConv, IEECommandParameter cmdParams)
    {
        // A day or month out of range marks the result invalid.
        if (Data[0] < 1 || Data[0] > 31 || Data[1] < 1 || Data[1] > 12)
        {
            Code = EECmdResultCode.InvalidResult;
            return;
        }
        // Day 1, month 1 and a year byte of 0 or 1 count as the unset date and give null, while
        // bytes 15, 6, 23 give 15 June 2023.
        bool isDateOfManufactoring = (Data[2] == 1 || Data[2] == 0) && Data[1] == 1 && Data[0] == 1;
        CalibrationDate = isDateOfManufactoring ? null : new DateTime(2000 + Data[2], Data[1], Data[0]);
    }
}
