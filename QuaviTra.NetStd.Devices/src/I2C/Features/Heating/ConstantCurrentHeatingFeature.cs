/*
 * Heating control over an I2C protocol object that forwards each get and set to the static
 * ConstantCurrentHeating commands, passing along the stored I2C reference. The constructor builds
 * the list of selectable heating currents from the member count of the Current enum.
 * GetCurrentHeatingCurrentAsync reads the raw current from the device and maps it back to an entry
 * of that list. The read and the single-value setters call CheckIfI2cIsAvailable before touching
 * the bus.
 */
using QuaviTra.NetStd.Communication.Protocol.I2C;
using QuaviTra.NetStd.Communication.Protocol.I2C.Commands;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;

namespace QuaviTra.NetStd.Devices.I2C.Features.Heating
{
    public class ConstantCurrentHeatingFeature : I2CFeatureBase, IConstantCurrentHeatingFeature
    {
        public ConstantCurrentHeatingFeature(II2CProtocol i2C)
        {
            this.I2C = i2C;
            // The count is the number of declared Current members, and InitDefaultHeatingCurrents
            // turns it into that many list entries.
            this.InitDefaultHeatingCurrents(Enum.GetValues(typeof(Current)).Length);
        }

        /// <summary>
        /// The setter is public, so callers can replace the list. GetCurrentHeatingCurrentAsync
        /// then searches whatever list is set at the time.
        /// </summary>
        public IEnumerable<HeatingCurrent> AvailableHeatingCurrents { get; set; }

        public async Task<HeatingCurrent> GetCurrentHeatingCurrentAsync()
        {
            this.CheckIfI2cIsAvailable();

            var currentHeatingCurrent = await ConstantCurrentHeating.GetCurrentHeatingCurrentAsync(this.I2C);
            // The first entry whose Current matches the value read from the device is returned. If
            // the list is null or nothing matches, a new entry with Available false and
            // C_Undefined is returned instead of null.
            return this.AvailableHeatingCurrents?.Where(c => c.Current == currentHeatingCurrent)?.FirstOrDefault() ?? 
                new HeatingCurrent() { Available = false, Current = Current.C_Undefined };
        }

        public async Task<HeatingState> GetHeatingStateAsync()
        {
            this.CheckIfI2cIsAvailable();

            return await ConstantCurrentHeating.GetHeatingStateAsync(this.I2C);
        }

        public async Task SetHeaterSettingsAsync(HeatingState state, HeatingCurrent current)
        {
            await ConstantCurrentHeating.SetHeaterSettingsAsync(this.I2C, state, current.Current);
        }

        public async Task SetHeatingCurrentAsync(HeatingCurrent current)
        {
            this.CheckIfI2cIsAvailable();

            await ConstantCurrentHeating.SetHeatingCurrentAsync(this.I2C, current.Current);
        }

        public async Task SetHeatingStateAsync(HeatingState state)
        {
            this.CheckIfI2cIsAvailable();

            await ConstantCurrentHeating.SetHeatingStateAsync(this.I2C, state);
        }

        private void InitDefaultHeatingCurrents(int count)
        {
            var availableCurrents = new List<HeatingCurrent>
            {
                new HeatingCurrent
                {
                    Current = Current.C_Undefined,
                    Available = true,
                }
            };

            // The loop starts at 1 because C_Undefined was already added above. For example, a
            // count of 4 gives entries for C_Undefined and the casts of 1, 2 and 3, all marked
            // available.
            for (int i = 1; i < count; i++)
            {
                var current = new HeatingCurrent
                {
                    Available = true,
                    Current = (Current)(short)i,
                };

                availableCurrents.Add(current);
            }

            this.AvailableHeatingCurrents = availableCurrents;
        }
    }
}
