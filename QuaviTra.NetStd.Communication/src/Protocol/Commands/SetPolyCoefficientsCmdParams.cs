using System.Collections.Generic;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set polynom coefficients'
/// </summary>
public class SetPolyCoefficientsCmdParams : 
    EmulationSetCmdParamMatchBase<EECmdResultBase>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sensorNr">Sensor number</param>
    /// <param name="measurand">Measurand (see <see cref="Measurement.MeasurementValue"/>)</param>
    /// <param name="polynomNr">Polynom numeration (10 or 20 allowed, 'x20Bits')</param>
    /// <param name="degree">Polynom degree</param>
    /// <param name="coefficients">List of polynom coefficients</param>
    public SetPolyCoefficientsCmdParams(
        int sensorNr, int measurand, int polynomNr, 
        int degree, float[] coefficients)
        : base(236,
               null!) // <-- To be set below!
    {
        // Header of 5 bytes, then 4 bytes per coefficient. Three coefficients give 5 + 12 = 17
        // bytes. Convert.ToByte throws OverflowException for values outside 0..255.
        List<byte> cmdData =
        [
            1, // <-- Placeholder (Sub-module address)
            Convert.ToByte(sensorNr),
            Convert.ToByte(measurand),
            Convert.ToByte(polynomNr),
            Convert.ToByte(degree)
        ];
        // Coefficients are appended in array order. Degree and coefficient count are sent as
        // given, without any check between them.
        foreach (float c in coefficients)
            ByteConverter.AppendToList(c, cmdData);

        // Replaces the null passed to the base constructor. CmdData is never null once
        // construction is done.
        CmdData = cmdData.ToArray();
    }

    #region EmulationGetCmdParamBase / EmulationSetCmdParamBase implementation...

    /// <summary>
    /// In Emulation-'SET'-Command
    /// </summary>
    protected override int LengthToMatchEmulationCmd => 4;

    /// <summary>
    /// In Emulation-'SET'-Command
    /// </summary>
    protected override bool ReAllocateEmulationCmdDataForPayload => true;

    #endregion
}
