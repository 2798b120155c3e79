namespace QuaviTra.NetStd.Communication.Protocol
{
    /// <summary> Enum describing the orientation of the display. </summary>
    public enum DisplayOrientation : byte
    {
        /// <summary> Invalid display orientation setting. </summary>
        INVALID     = 0xFF,
        /// <summary> Normal display orientation. </summary>
        Normal      = 0,
        /// <summary> Display upside down. </summary>
        UpsideDown  = 1,
        /// <summary> Display rotated by 270 degrees. </summary>
        Side270     = 2,
        /// <summary> Display rotated by 90 degrees. </summary>
        Side90      = 3
    }
}
