/*
 * Names a heating mode and holds its on/off switch.
 */
using System;

namespace QuaviTra.NetStd.Devices
{
    public interface IHeatingMode : ICloneable
    {
        String Name { get; }
        Boolean Switch { get; set; }
    }
}
