/*
 * Controls a constant-current heater: lists the selectable currents, and reads and sets heating
 * state and current one at a time or both together.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;

namespace QuaviTra.NetStd.Devices.I2C.Features.Heating
{
    public interface IConstantCurrentHeatingFeature
    {
        IEnumerable<HeatingCurrent> AvailableHeatingCurrents { get; }

        Task<HeatingState> GetHeatingStateAsync();

        Task SetHeatingStateAsync(HeatingState state);

        Task<HeatingCurrent> GetCurrentHeatingCurrentAsync();

        Task SetHeatingCurrentAsync(HeatingCurrent current);

        /// <summary>
        /// Takes state and current in a single call, unlike the two separate setters.
        /// </summary>
        Task SetHeaterSettingsAsync(HeatingState state, HeatingCurrent current);
    }
}
