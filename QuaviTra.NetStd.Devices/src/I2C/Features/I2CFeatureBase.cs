/*
 * Base for I2C features that holds a settable protocol reference and a guard that throws
 * NullReferenceException while that reference is null.
 */
using System;
using QuaviTra.NetStd.Communication.Protocol.I2C;

namespace QuaviTra.NetStd.Devices.I2C.Features
{
    public abstract class I2CFeatureBase
    {
        public II2CProtocol I2C { get; set; }

        protected void CheckIfI2cIsAvailable()
        {
            if (this.I2C == null)
            {
                throw new NullReferenceException("ConstantCurrentHeatingFeature has has no Reference to I2C!");
            }
        }
    }
}
