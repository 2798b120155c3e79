using System;
using QuaviTra.Measurement;

namespace QuaviTra.NetStd.Communication.Protocol.Commands
{
    /// <summary>
    /// EE31 command 158. @see EE31 user manual
    /// Sets medium parameters.
    /// IMPORTANT: Check Data and SensorRange of sensor measurement value 181 after
    /// the command immediately (send get measurement value 181) – wrong parameters may match in an unusable sensor range!
    /// </summary>
    public class SetMediumParameters : EmulationSetCmdParamMatchBase<EECmdResultBase>
    {
        /// <summary>
        /// Initializes sending one value
        /// </summary>
        /// <param name="type">[2 Bytes Parameter] 0: Std. Gas, 1: CMSlot-Gas, 2: Custom Slot w/o calib. data, 3: Custom Slot with calib. data</param>
        /// <param name="parameters">Medium parameters</param>
        public SetMediumParameters(byte type, MediumParameters parameters)
            : base(158, null)
        {
            // One type byte plus the 60-byte MediumParameters block gives 61 bytes.
            CmdData = new byte[61];
            CmdData[0] = type;
            // parameters must not be null, because GetBytes is called on it directly.
            parameters.GetBytes().CopyTo(CmdData, 1);
        }

        /// <summary>
        /// [Emulation only] Default mediumparameters for air
        /// </summary>
        public static MediumParameters EmulationDefaultAir
        {
            get
            {
                // Returns a new instance on each access, so callers may modify it without
                // affecting other users.
                return new MediumParameters
                {
                    MediumID = 1,
                    ParameterVersion = 1,
                    MediumDescription = "Air",
                    F1 = 1.0f,
                    F2 = 0.0f,
                    F3 = 287.102f,
                    F4 = 28.96f,
                    F5 = 1.292f,
                    F6 = 1.0f,
                    F7 = 0.8636f,
                    F8 = 20.0f,
                    F9 = 0.0f
                };
            }
        }

        /// <summary>
        /// [Emulation only] Default mediumparameters for nitrogen (N2)
        /// </summary>
        public static MediumParameters EmulationDefaultN2
        {
            get
            {
                // Returns a new instance on each access, like EmulationDefaultAir.
                return new MediumParameters
                {
                    MediumID = 2,
                    ParameterVersion = 1,
                    MediumDescription = "Nitrogen",
                    F1 = 1.01915760040283f,
                    F2 = -0.009028999879956f,
                    F3 = 296.800018310547f,
                    F4 = 28.0134010314941f,
                    F5 = 1.25f,
                    F6 = 1.01787590980530f,
                    F7 = 0.7f,
                    F8 = 20f,
                    F9 = 0f
                };
            }
        }

        /// <summary>
        /// [Emulation only] Empty medium parameter. <br />
        /// Intentionally set ID and Version to 0 so that EE31 will not recognize the empty values as valid medium parameter
        /// </summary>
        public static MediumParameters EmulationEmpty => new MediumParameters
        {
            MediumID = 0,
            ParameterVersion = 0,
            MediumDescription = string.Empty,
            F1 = 0,
            F2 = 0,
            F3 = 0,
            F4 = 0,
            F5 = 0,
            F6 = 0,
            F7 = 0,
            F8 = 0,
            F9 = 0
        };

        /// <summary>
        /// [Emulation only] A dummy medium parameter to prevent default behaviours (because Air and others will be set by default)
        /// </summary>
        public static MediumParameters EmulationTestDummy => new MediumParameters
        {
            MediumID = 1,
            ParameterVersion = 1,
            MediumDescription = "A",
            F1 = 1.0f,
            F2 = 0.0f,
            F3 = 0.0f,
            F4 = 0.0f,
            F5 = 0.0f,
            F6 = 0.0f,
            F7 = 0.0f,
            F8 = 0.0f,
            F9 = 0.0f
        };
    }
}
