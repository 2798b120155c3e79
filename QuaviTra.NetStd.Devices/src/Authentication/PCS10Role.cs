namespace QuaviTra.NetStd.Devices.Authentication
{
    /// <summary>
    /// The values rise with the level of privilege, starting at 0 for User.
    /// </summary>
    public enum PCS10Role
    {
        /// <summary>
        /// No role (not signed in), below User
        /// </summary>
        None = -1,

        /// <summary>
        /// General user level roles (First level)
        /// </summary>
        User = 0,

        /// <summary>
        /// Role has permitted changes when labtop is connected
        /// </summary>
        EEUser = 1,

        /// <summary>
        /// Service role
        /// </summary>
        Service = 2,

        /// <summary>
        /// Developer role
        /// </summary>
        Developer= 3,
    }
}
