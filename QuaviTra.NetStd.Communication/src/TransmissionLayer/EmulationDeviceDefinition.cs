using System;

namespace QuaviTra.NetStd.Communication.TransmissionLayer
{
    /// <summary>
    /// Immutable description of one emulated device: every property is get-only and set once in the
    /// constructor, so an instance can be shared without copies changing under it.
    /// </summary>
    internal class EmulationDeviceDefinition
    {
        /// <summary>
        /// No argument is checked here; a null model text or a zero address or code is stored as
        /// given.
        /// </summary>
        public EmulationDeviceDefinition(
            UInt16 busAddr,
            string modelText,
            UInt16 hwCode,
            bool hasDisplay)
        {
            BusAddr = busAddr;
            ModelText = modelText;
            HWCode = hwCode;
            HasDisplay = hasDisplay;
        }

        /// <summary>
        /// Gets the device address.
        /// </summary>
        /// <value>
        /// The device address.
        /// </value>
        public UInt16 BusAddr { get; }

        /// <summary>
        /// Gets the model of the device as text.
        /// </summary>
        /// <value>
        /// The model as text.
        /// </value>
        public string ModelText { get; }

        /// <summary>
        /// Gets a value indicating whether the device has a display.
        /// </summary>
        /// <value>
        /// <c>true</c> if the device has a display; otherwise, <c>false</c>.
        /// </value>
        public bool HasDisplay { get; }

        /// <summary>
        /// Gets the hardware code.
        /// </summary>
        /// <value>
        /// The hardware code.
        /// </value>
        public UInt16 HWCode { get; }
    }
}
