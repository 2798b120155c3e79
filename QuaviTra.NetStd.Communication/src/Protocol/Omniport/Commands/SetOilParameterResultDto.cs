/*
 * Set-oil reply: the oil row fields plus the device's status text.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
    internal class SetOilParameterResultDto : OilParameterDto
    {
        public string Error { get; set; }
    }
}
