namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// The range bar state under its older name (analog bar)
    /// </summary>
    public class SetAnalogBarStateCmdParams : SetRangeBarStateCmdParams
    {
        public SetAnalogBarStateCmdParams(bool setOn) : base(setOn)
        {
        }
    }

    /// <summary>
    /// The range bar limits under their older name (analog bar)
    /// </summary>
    public class SetAnalogBarLimitsCmdParams : SetRangeBarLimitsCmdParams
    {
        public SetAnalogBarLimitsCmdParams(int index, float lowerLimit, float upperLimit) : base(index, lowerLimit, upperLimit)
        {
        }
    }
}
