using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Features;
using System.Collections.Generic;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Interface for relay outputs.
    /// </summary>
    public interface IRelayOutputConfiguration : IOutputConfigurationBase<bool, RelayOutputMode>, IReadOnlyConfiguration, ISelectableDataPoint
    {
        /// <summary>
        /// Gets the available modes.
        /// </summary>
        /// <returns>
        /// List of available modes.
        /// </returns>
        IEnumerable<RelayOutputMode> AvailableModes { get; }

        /// <summary>
        /// Gets the current state.
        /// </summary>
        RelayOutputState CurrentState { get; }

        /// <summary>
        /// Gets or sets the hysteresis for switch point 1
        /// </summary>
        /// <value>
        /// The hysteresis 1.
        /// </value>
        float Hysteresis1 { get; set; }

        /// <summary>
        /// Gets or sets the hysteresis for switch point 2
        /// </summary>
        /// <value>
        /// The hysteresis 2.
        /// </value>
        float? Hysteresis2 { get; set; }

        /// <summary>
        /// Gets or sets the normal state.
        /// </summary>
        /// <value>
        /// The state of the normal.
        /// </value>
        /// <remarks>
        /// <see cref="RelayOutputNormalState.NormallyOpen"/> means that the alarm relay will be <i><b>active</b></i> when there is an <b><i>alarm/error</i></b>.<br />
        /// <see cref="RelayOutputNormalState.NormallyClosed"/> means that the alarm relay will be <i><b>not active</b></i> when there is an <i><b>alarm/error</b></i>.
        /// </remarks>
        RelayOutputNormalState NormalState { get; set; }

        /// <summary>
        /// First switch point
        /// </summary>
        float SwitchPoint1 { get; set; }

        /// <summary>
        /// Second switch point
        /// </summary>
        float? SwitchPoint2 { get; set; }

        /// <summary>
        /// Alarm description.
        /// </summary>
        /// <returns>Value of Alarm 1, depending on mode and sensor type and if applied in conjunction with Alarm 2.</returns>
        string SwitchPointDescription { get; set; }
    }
}
