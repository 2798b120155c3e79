namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Param cmd class for 0xCB command
/// </summary>
public class SetPipeDiameterCmdParams : EECmd0xEBParamBase<EECmdResultBase>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pipeDiameterMm">in mm</param>
    public SetPipeDiameterCmdParams(float pipeDiameterMm)
        : base(0x03, 0x58, 0x0000, 0,
            false, // only need for blockread commands
            null)
    {
        // Same instance 0x58 as the cross section. Attribute 0x0000 selects the diameter, in mm.
        var next = new byte[4];
        DataTypeConverter.ByteConverter.CopyToArray(pipeDiameterMm, next, 0);
        AddPayload(next);
    }
}
