namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get polynom coefficients'
/// </summary>
public class GetPolyCoefficientsCmdParams : 
    EmulationGetCmdParamMatchBase<GetPolyCoefficientsCmdResult>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="sensorNr">Sensor number</param>
    /// <param name="measurand">Measurand (see <see cref="Measurement.MeasurementValue"/>)</param>
    /// <param name="polynomNr">Polynom numeration (10 or 20 allowed, 'x20Bits')</param>
    public GetPolyCoefficientsCmdParams(int sensorNr, int measurand, int polynomNr) 
        : base(236,
               new byte[]
               {
                   0, // <-- Placeholder (sub-module address)
                   Convert.ToByte(sensorNr),
                   Convert.ToByte(measurand),
                   Convert.ToByte(polynomNr)
               })
    {
    }

    #region EmulationGetCmdParamBase / EmulationSetCmdParamBase implementation...

    /// <summary>
    /// In Emulation-'GET'-Command
    /// </summary>
    protected override int EmulationResponseCmdDataOffset => 4;

    /// <summary>
    /// In Emulation-'GET'-Command
    /// </summary>
    protected override bool EmulationResponsePrependZero => true;

    /// <summary>
    /// In Emulation-'GET'-Command
    /// </summary>
    protected override int LengthToMatchEmulationCmd => 4;

    #endregion
}
