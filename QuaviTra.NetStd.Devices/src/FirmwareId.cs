namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Helper class for identifying a suitable firmware file.
    /// </summary>
    internal class FirmwareId
    {
        /// <summary>
        /// Gets/sets the existing HWCode.
        /// </summary>
        public ushort HWCode { get; set; }

        /// <summary>
        /// Gets/sets the existing firmware version.
        /// </summary>
        public uint FWVersionCoded { get; set; }
    }
}
