/*
 * Reads and writes the water content parameters and the oil description, either directly on a
 * device or tunneled to a probe. Each read fetches the parameter set, the description's maximum
 * length and the description, in that order. Each write sends the parameters first and then the
 * description, so a rejected parameter write leaves the description unsent. The private read
 * counter records how many parameters the last parameter read returned, either 2 (A, B) or 5 (A to
 * E), and decides what shape of set command is built before writing.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
   class WaterContentParamsAB : IWaterContentParamsAB, IDeviceFeature, IProbeFeature
   {
      /// <summary>
      /// Accepted range for parameter values, from -1,000,000 to 1,000,000.
      /// </summary>
      public Limit<float> ValueLimit { get; init; } = new Limit<float>(-1000000, 1000000);

      public IReadOnlyCollection<IWaterContentParamsAB> DefaultParams { get; init; } = [];
      public virtual IReadOnlyDictionary<string, string> CustomParameterNames { get; init; } = new Dictionary<string, string>();

      public DeviceFeature Type => DeviceFeature.WaterContentParams;

      public float A { get; set; }
      public float B { get; set; }
      public float? C { get; set; }
      public float? D { get; set; }
      public float? E { get; set; }
      public string OilDescription { get; set; }

      public int OilDescriptionMaxLength { get; protected set; }

      /// <summary>
      /// ProbeFeatures checks this flag, so probe reads and writes of this feature always go
      /// through the Modbus-silence and EE31-switch sequence.
      /// </summary>
      public bool SwitchToEE31 => true;

      /// <summary>
      /// Stays 0 until a parameter read succeeds, and is reset to 0 whenever a new parameter read
      /// starts.
      /// </summary>
      int _nrOfParamsRead;

      public virtual async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
      {
         UpdateParams(await ee31.GetParamABAsync());
         UpdateMaxLength(await ee31.GetOilDescriptionLengthAsync());
         UpdateDescription(await ee31.GetOilDescriptionAsync());
      }
      
      public virtual async Task ReadFromProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule)
      {
         // Issues the same three queries as ReadFromDeviceAsync, but tunnels each one through the
         // Modbus submodule to the probe at probeAddr.
         UpdateParams(await ee31.TunneledEE31DataAsync<GetParamABCmdResult>(modbusSubmodule, probeAddr, new GetParamABCmdParams()));
         UpdateMaxLength(await ee31.TunneledEE31DataAsync<GetOilDescriptionLenCmdResult>(modbusSubmodule, probeAddr, new GetOilDescriptionMaxLengthCmdParams()));
         UpdateDescription(await ee31.TunneledEE31DataAsync<GetOilDescriptionCmdResult>(modbusSubmodule, probeAddr, new GetOilDescriptionCmdParams()));
      }
      
      public virtual async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
      {
         var cmdParams = await CheckBeforeWriteAsync(ee31);
         (await ee31.SendCommandAsync<EECmdResultBase>(cmdParams)).ThrowOnFailure();
         (await ee31.SetOilDescriptionAsync(OilDescription)).ThrowOnFailure();
      }

      public virtual async Task WriteToProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule)
      {
         var cmdParams = await CheckBeforeWriteAsync(ee31, (probeAddr, modbusSubmodule));
         (await ee31.TunneledEE31DataAsync<EECmdResultBase>(modbusSubmodule, probeAddr, cmdParams)).ThrowOnFailure();
         (await ee31.TunneledEE31DataAsync<EECmdResultBase>(modbusSubmodule, probeAddr, new SetOilDescriptionCmdParams(OilDescription))).ThrowOnFailure();
      }

      /// <summary>
      /// If no successful parameter read has happened yet, the parameters are read first (tunneled
      /// when tunnelParams is given), so the parameter count is known. That read also overwrites
      /// the properties with the device's values, replacing any unread edits.
      /// </summary>
      private async Task<SetParamABCmdParams> CheckBeforeWriteAsync(IEE31Protocol ee31, (byte probeAddr, byte modbusSubmodule)? tunnelParams = null)
      {
         if (_nrOfParamsRead == 0)
         {
            if (tunnelParams is null)
            {
               UpdateParams(await ee31.GetParamABAsync());
            }
            else
            {
               UpdateParams(await ee31.TunneledEE31DataAsync<GetParamABCmdResult>(tunnelParams.Value.modbusSubmodule, tunnelParams.Value.probeAddr, new GetParamABCmdParams()));
            }
         }

         // Example: a reply holding only A and B gives a count of 2. Any non-null C, D or E then
         // raises NotSupportedException instead of being dropped silently.
         if (_nrOfParamsRead == 2)
         {
            // Probe supports 2 params
            if (C != null || D != null || E != null)
            {
               throw new NotSupportedException($"FW does not support 5 parameters (A, B, C, D, E). Only supports {_nrOfParamsRead} (A, B)");
            }

            return new SetParamABCmdParams(A, B);
         }
         else if (_nrOfParamsRead == 5)
         {
            // With five parameters, a null C, D or E is sent as 0.
            return new SetParamABCmdParams(A, B, C.GetValueOrDefault(), D.GetValueOrDefault(), E.GetValueOrDefault());
         }
         else
         {
            // Any other count reaches this branch, for example 4 when a reply holds C and D but no
            // E.
            throw new NotSupportedException($"Unsupported number of parameters ({_nrOfParamsRead})");
         }
      }

      private void UpdateParams(GetParamABCmdResult cmdResult)
      {
         // Resetting before the failure check means a failed reply leaves the count at 0, which
         // forces a fresh read before the next write.
         _nrOfParamsRead = 0;
         cmdResult.ThrowOnFailure();
         A = cmdResult.A;
         _nrOfParamsRead++;
         B = cmdResult.B;
         _nrOfParamsRead++;
         // Optional parameters missing from the reply leave their properties unchanged rather than
         // setting them to null.
         if (cmdResult.C is not null)
         {
            C = cmdResult.C;
            _nrOfParamsRead++;
         }
         if (cmdResult.D is not null)
         {
            D = cmdResult.D;
            _nrOfParamsRead++;
         }
         if (cmdResult.E is not null)
         {
            E = cmdResult.E;
            _nrOfParamsRead++;
         }
      }

      private void UpdateMaxLength(GetOilDescriptionLenCmdResult cmdResult)
      {
         // Unlike the parameter and description reads, a failed or non-positive length does not
         // throw. It falls back to a length of 16.
         if (cmdResult.Code == EECmdResultCode.Success && cmdResult.MaxLength > 0)
         {
            OilDescriptionMaxLength = cmdResult.MaxLength;
         }
         else
         {
            OilDescriptionMaxLength = 16;
         }
      }

      private void UpdateDescription(GetOilDescriptionCmdResult cmdResult)
      {
         cmdResult.ThrowOnFailure();
         OilDescription = cmdResult.OilDescription;
      }
   }
}
