using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>
    /// Parameterization of EE85-A3 device type.
    /// </summary>
    /// <seealso cref="EE850" />
    internal class EE850A3 : EE850
    {
        #region properties
        /// <summary>
        /// Gets the converters set for custom connector application.
        /// </summary>
        /// <value>
        /// The commands converter set.
        /// </value>
        public override IEECmdConverters CmdConverters
        {
            // Returning null replaces the converter set inherited from EE850, so callers of this
            // model must handle a missing converter.
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the device model text.
        /// </summary>
        /// <value>
        /// The model text of the device
        /// </value>
        public override string ModelText
        {
            // Only the model text and the converters differ from EE850; everything else is
            // inherited unchanged.
            get
            {
                return "EE850A3";
            }
        }

        #endregion
    }
}
