/*
 * Moves the A and B coefficients and an oil description between this object and the device over
 * EE31. Reading makes three requests in order: A and B, then the allowed description length, then
 * the description. It stops at the first failure, and fields set before that failure keep their
 * new values.
 */
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;

namespace QuaviTra.NetStd.Devices
{
    internal class WaterContentParamsAB : IWaterContentParamsAB
        , IDeviceFeature
    {
        public DeviceFeature Type
        {
            get { return DeviceFeature.WaterContentParams; }
        }

        public float A { get; set; }
        public float B { get; set; }
        public string OilDescription { get; set; }
        public int OilDescriptionMaxLength { get; private set; }

        public void ReadFromDevice(IEE31Protocol ee31)
        {
            var r = ee31.GetParamAB();

            r.ThrowOnFailure();

            A = r.A;
            B = r.B;

            var r1 = ee31.GetOilDescriptionLength();
            r1.ThrowOnFailure();

            // This is the only place OilDescriptionMaxLength is set, so it stays 0 until a read
            // succeeds this far.
            OilDescriptionMaxLength = r1.MaxLength;

            var r2 = ee31.GetOilDescription();
            r2.ThrowOnFailure();

            OilDescription = r2.OilDescription;
        }

        public void WriteToDevice(IEE31Protocol ee31)
        {
            // A and B are written before the description, and if this write fails the description
            // is not sent.
            ee31.SetParamAB(A, B).ThrowOnFailure();
            // The result of this call is checked for failure, like SetParamAB.
            ee31.SetOilDescription(OilDescription).ThrowOnFailure();
        }

    }
}
