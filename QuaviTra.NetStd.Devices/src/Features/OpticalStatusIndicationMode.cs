namespace QuaviTra.NetStd.Devices.Features
{
    /// <summary>
    /// Defines the optical status indication mode.
    /// </summary>
    public enum OpticalStatusIndicationMode
    {
        /// <summary>
        /// Sets optical status indication mode to error indication, that the left LEDs are lit up in red
        /// in case of an error, else LEDs are off
        /// </summary>
        ErrorIndication = 0,

        /// <summary>
        /// Sets optical status indication mode to laminar flow state, that the left LEDs indicate, that
        /// the flow conditions are met
        /// </summary>
        LaminarFlowState = 1,
    }
}
