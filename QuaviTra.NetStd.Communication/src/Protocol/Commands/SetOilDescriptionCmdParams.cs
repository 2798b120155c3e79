using System.Diagnostics.CodeAnalysis;
using QuaviTra.DataTypeConverter;

namespace QuaviTra.NetStd.Communication.Protocol.Commands;

/// <summary>
/// Command parameter container for command 'Set Oil Description'
/// </summary>
[SuppressMessage("ReSharper", "InconsistentNaming")]
public class SetOilDescriptionCmdParams : EECmdParamBase
{
    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="oilDescription">Oil description to set</param>
    public SetOilDescriptionCmdParams(string oilDescription)
        : base(175, 
               string.IsNullOrEmpty(oilDescription) 
                   ? new byte[1] // <-- Empty string
                   : StringHelper.StringToByteArray(oilDescription))
    {
    }
}
