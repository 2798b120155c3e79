namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// SetPipeCrossSection param cmd class for 0xCB command
/// </summary>
public class SetPipeCrossSectionCmdParams : EECmd0xEBParamBase<EECmdResultBase>
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="pipeCrossSectionMm2">in mm²</param>
    public SetPipeCrossSectionCmdParams(float pipeCrossSectionMm2)
        : base(0x03, 0x58, 0x0020, 0,
            false, // only need for blockread commands
            null)
    {
        // Same instance 0x58 as the pipe diameter. Attribute 0x0020 selects the cross section, in
        // mm².
        var next = new byte[4];
        DataTypeConverter.ByteConverter.CopyToArray(pipeCrossSectionMm2, next, 0);
        AddPayload(next);
    }
}
