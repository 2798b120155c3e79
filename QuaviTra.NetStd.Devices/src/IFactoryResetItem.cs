namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// One selectable factory reset option, described by its label and reset type.
    /// </summary>
    public interface IFactoryResetItem
    {
        /// <summary>
        /// Label widget
        /// </summary>
        string Label
        {
            get;
        }

        /// <summary>
        /// Reset type
        /// </summary>
        /// <remarks>
        /// Note - This property may not be changed by data bindings.
        /// </remarks>
        FactoryResetType Type
        {
            get;
        }
    }
}
