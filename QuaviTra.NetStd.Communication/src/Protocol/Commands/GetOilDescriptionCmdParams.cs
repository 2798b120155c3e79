using System.Diagnostics.CodeAnalysis;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Get oil description'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class GetOilDescriptionCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    public GetOilDescriptionCmdParams()
        : base(176)
    {
    }
}
