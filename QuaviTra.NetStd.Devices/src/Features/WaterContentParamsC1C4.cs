/*
 * Adapts the water content feature to devices whose parameters are named C1 to C4 and are read and
 * written with dedicated C1–C4 commands. C1 to C4 are stored in the inherited properties A to D,
 * and CustomParameterNames maps those property names to C1 to C4 for display. Only direct device
 * access is supported. Probe reads and writes throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;

namespace QuaviTra.NetStd.Devices.Features
{
   class WaterContentParamsC1C4 : WaterContentParamsAB
   {
      public override IReadOnlyDictionary<string, string> CustomParameterNames { get; init; } = new Dictionary<string, string>() {
         { nameof(A), nameof(GetParamC1C4CmdResult.C1) },
         { nameof(B), nameof(GetParamC1C4CmdResult.C2) },
         { nameof(C), nameof(GetParamC1C4CmdResult.C3) },
         { nameof(D), nameof(GetParamC1C4CmdResult.C4) },
      };

      public override async Task ReadFromDeviceAsync(IEE31Protocol ee31, OptionalReadFeatureData optionalFeatureData)
      {
         // Uses the same length fallback as the base class: 16 when the command fails or reports a
         // non-positive length.
         var getOilDescriptionLenCmdResult = await ee31.GetOilDescriptionLengthAsync();
         if (getOilDescriptionLenCmdResult.Code == EECmdResultCode.Success && getOilDescriptionLenCmdResult.MaxLength > 0)
         {
            OilDescriptionMaxLength = getOilDescriptionLenCmdResult.MaxLength;
         }
         else
         {
            OilDescriptionMaxLength = 16;
         }
         var oilDescriptionCmdResult = await ee31.GetOilDescriptionAsync();
         oilDescriptionCmdResult.ThrowOnFailure();
         OilDescription = oilDescriptionCmdResult.OilDescription;

         // E is not touched by this read, and the base class's parameter count is not updated,
         // because the base UpdateParams is never called.
         var cmdResult = await ee31.SendCommandAsync(new GetParamC1C4CmdParams());
         cmdResult.ThrowOnFailure();
         A = cmdResult.C1;
         B = cmdResult.C2;
         C = cmdResult.C3;
         D = cmdResult.C4;
      }

      public override Task ReadFromProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule)
      {
         throw new NotSupportedException();
      }

      /// <summary>
      /// Sends the description before the parameters, the reverse of the base order. C and D must
      /// be non-null because Value throws on null. The description is already written when that
      /// happens.
      /// </summary>
      public override async Task WriteToDeviceAsync(IEE31Protocol ee31, OptionalWriteFeatureData optionalFeatureData)
      {
         (await ee31.SetOilDescriptionAsync(OilDescription)).ThrowOnFailure();

         (await ee31.SendCommandAsync(new SetParamC1C4CmdParams(A, B, C.Value, D.Value))).ThrowOnFailure();
      }

      public override Task WriteToProbeAsync(IEE31Protocol ee31, byte probeAddr, byte modbusSubmodule)
      {
         throw new NotSupportedException();
      }
   }
}
