/*
 * Plain property bag that BaseStationInfo fills by deserializing JSON with Newtonsoft.Json. It has
 * no JsonProperty attributes, so JSON fields are matched to these property names.
 */
namespace QuaviTra.NetStd.Communication.Protocol.Ethernet
{
    public class BaseStationInfoData
    {
        public string SerNrBase { get; set; }
        public string Model { get; set; }
        public string WebSrvFW { get; set; }
        public string ControlFW { get; set; }
        public int UpTimeSecs { get; set; }
        public int AlertCodeTM { get; set; }
        public int AlertCodeOutputs { get; set; }
        public int AlertCodeModbus { get; set; }
        public int NumberTM { get; set; }
        public int NumberRT { get; set; }
    }
}
