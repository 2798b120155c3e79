/*
 * Holds the scanning settings for probes on an RS485 bus: how many probes and data points the
 * device allows, retry count, timeout, discovery switch and bus communication settings. The
 * maximum counts come from a scannable-probe device configuration through UpdateConfig, while the
 * other values are set by callers. ProbeSettingsEqualityComparer compares two settings objects by
 * all six exposed values and hashes the same values, so equal settings produce equal hash codes.
 */
using System.Collections.Generic;

using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;

namespace QuaviTra.NetStd.Devices.Features
{
   class ProbeSettings : DeviceConfigDependentBase<IDeviceConfigScannableProbes>, IProbeSettings
   {
      /// <summary>
      /// With this constructor, both maximum counts stay 0 and RS485Settings stays null until
      /// UpdateConfig is called or the settings are assigned.
      /// </summary>
      public ProbeSettings()
      {
      }

      public ProbeSettings(IDeviceConfigScannableProbes config)
      {
         UpdateConfig(config);
      }

      private int _maxNrOfProbes;
      public int MaxNrOfProbes => _maxNrOfProbes;

      private int _maxNrOfDataPoints;
      public int MaxNrOfDataPoints => _maxNrOfDataPoints;

      /// <summary>
      /// The default of 3 lies inside NrOfRetriesLimit, which spans 0 to 10.
      /// </summary>
      public int NrOfRetries { get; set; } = 3;

      public Limit<int> NrOfRetriesLimit => new Limit<int>(0, 10);

      public ICommunicationSettings RS485Settings { get; set; }

      public bool SensorDiscoveryOn { get; set; }

      /// <summary>
      /// The default of 1000 ms lies inside TimeoutMsLimit, which spans 0 to 4000 ms.
      /// </summary>
      public int TimeoutMs { get; set; } = 1000;

      public Limit<int> TimeoutMsLimit => new Limit<int>(0, 4000);

      /// <summary>
      /// The maximum counts are read-only to callers, so this is how they change. The same
      /// configuration is passed on to the bus settings only when RS485Settings is a
      /// CommunicationSettings instance. Otherwise, including when it is null, only the two counts
      /// are updated.
      /// </summary>
      public override void UpdateConfig(IDeviceConfigScannableProbes config)
      {
         _maxNrOfProbes = config.MaxNrOfProbes;
         _maxNrOfDataPoints = config.MaxNrOfDatapoints;
         if (RS485Settings is CommunicationSettings load)
         {
           load.UpdateConfig(config);
         }
      }
   }

   public class ProbeSettingsEqualityComparer : EqualityComparer<IProbeSettings>
   {
      public static ProbeSettingsEqualityComparer Instance => new ProbeSettingsEqualityComparer();

      public override bool Equals(IProbeSettings x, IProbeSettings y)
      {
         // Two null references count as equal. Exactly one null counts as unequal.
         if (x is null && y is null)
         {
            return true;
         }

         if (x is null || y is null)
         {
            return false;
         }

         return x.MaxNrOfProbes == y.MaxNrOfProbes &&
                x.MaxNrOfDataPoints == y.MaxNrOfDataPoints &&
                x.NrOfRetries == y.NrOfRetries &&
                EqualityComparer<ICommunicationSettings>.Default.Equals(x.RS485Settings, y.RS485Settings) &&
                x.SensorDiscoveryOn == y.SensorDiscoveryOn &&
                x.TimeoutMs == y.TimeoutMs;
      }

      /// <summary>
      /// Hashes exactly the properties that Equals compares, keeping the two methods consistent.
      /// </summary>
      public override int GetHashCode(IProbeSettings obj)
      {
         var hashCode = new System.HashCode();

         hashCode.Add(obj.MaxNrOfProbes);
         hashCode.Add(obj.MaxNrOfDataPoints);
         hashCode.Add(obj.NrOfRetries);
         hashCode.Add(EqualityComparer<ICommunicationSettings>.Default.GetHashCode(obj.RS485Settings));
         hashCode.Add(obj.SensorDiscoveryOn);
         hashCode.Add(obj.TimeoutMs);
         return hashCode.ToHashCode();
      }
   }
}
