/*
 * Device error kinds, numbered implicitly from zero in declaration order.
 */
namespace QuaviTra.NetStd.Devices.Common
{
    public enum DeviceExceptions
    {
        Err_InitInProgress
        , Err_LoadProbeConfig
        , Err_ExecuteCommand
        , Err_FeatureNotAvail
        , Err_FeatureNotInit
        , Err_ExecuteCommandData
    }
}
