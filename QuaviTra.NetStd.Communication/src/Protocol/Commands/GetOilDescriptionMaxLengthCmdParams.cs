using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get oil description maximum length'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetOilDescriptionMaxLengthCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetOilDescriptionMaxLengthCmdParams()
        : base(175)
    {
    }
}
