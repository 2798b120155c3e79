/*
 * Subclass of EE360 that keeps all of its base configuration and overrides only the model text and
 * the name reported for the device.
 */
using QuaviTra.Measurement;
using System.Collections.Generic;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;

namespace QuaviTra.NetStd.Devices.Configuration
{
    /// <summary>EE360 variant reported under a customer-specific device name.</summary>
    internal class EE360_WCP : EE360
    {
        #region Properties (Public)
        /// <summary>
        /// nameof yields the literal class name, so renaming the class changes this model text.
        /// </summary>
        public override string ModelText => nameof (EE360_WCP);
        #endregion


        #region Methods (Public)
        public override string GetCustomDeviceName(IEnumerable<MVCode> supportedMeasurands)
        {
            return AppResources.deviceName_EE360_Obsaro;
        }
        #endregion
    }
}
