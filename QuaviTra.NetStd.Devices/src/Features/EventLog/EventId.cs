/*
 * Internal numeric codes for event log entries, kept in separate ranges: low values 1 to 6, a
 * block from 0x1000, one from 0x2000 and one from 0x2100. Every member has an explicit value, so
 * reordering the members changes no number.
 */
namespace QuaviTra.NetStd.Devices.Features.EventLog
{
    internal enum EventId
    {
        /// <summary>
        /// The low-numbered codes cover power-on, firmware, communication settings, time and a full
        /// sporadic log.
        /// </summary>
        PowerOn = 1,
        CurrentFirmwareVersion = 2,
        FirmwareUpdateStarted = 3,
        CommSettingsChange = 4,
        CurrentUtcTime = 5,
        EventLogSporadicFull = 6,

        /// <summary>
        /// This 0x2000 block is declared before the 0x1000 block, but only the explicit values
        /// count.
        /// </summary>
        OperatingModeChange = 0x2000,
        SmartProbeConnected = 0x2001,
        SmartProbeDetached = 0x2002,
        ARC_Trigger = 0x2003,
        ARC_IntervalTrigger = 0x2004,
        ARC_EnvironmentTrigger = 0x2005,
        ARC_EmergencyStop = 0x2006,
        ARC_NotDoneSinceTooWet = 0x2007,
        InitialOperatingMode = 0x2008,

        CustomerAdjustment = 0x2100,
        CustomerAdjustmentDate = 0x2101,

        HMC01_RH_SensorShortcut = 0x1000,
        HMC01_RH_SensorBroken = 0x1001,
        HMC01_T_SensorShortcut = 0x1002,
        HMC01_T_SensorBroken = 0x1003,
        PT1000_T_SensorShortcut = 0x1004,
        PT1000_T_SensorBroken = 0x1005,
        TubeHeaterFailure = 0x1006,
        RH_Sensor_Contamination = 0x1007,
        RH_Sensor_Dirty = 0x1008,
        RH_Sensor_VeryDirty = 0x1009,
        CP_Misconfiguration = 0x100a,
        VoltageOut_Shortcut_1 = 0x100b,
        VoltageOut_Shortcut_2 = 0x100c,
        CurrentOut_OpenLoop_1 = 0x100d,
        CurrentOut_OpenLoop_2 = 0x100e,
        /// <summary>
        /// 0x100f has no member, so a raw 0x100f cast to EventId prints as a plain number.
        /// </summary>
        DisplayCommunicationError = 0x1010,
        ExtensionModuleError = 0x1011,
        SmartProbeConfigBroken = 0x1012,

        ARC_BakeoutActive = 0x1018,
        CG_BakeoutActive = 0x1019,
        PCB_TemperatureTooLow = 0x1020,
        PCB_TemperatureTooHigh = 0x1021,
        HMC01_T_ValueTooLow = 0x1022,
        HMC01_T_ValueTooHigh = 0x1023,
        PT1000_T_ValueTooLow = 0x1024,
        PT1000_T_ValueTooHigh = 0x1025,
        RH_Sensor_TooDry = 0x1026,
        RH_Sensor_Condensation = 0x1027,
        Int3V3_Failure = 0x1040,
        AD7794_Failure = 0x1041,
        Frequency_Instability = 0x1042,
        SimulationModeActive = 0x1043
    }
}
