/*
 * Reads the JSON reply to a set-oil request and maps its Error text to a result code.
 */
using System;
using Newtonsoft.Json;


namespace QuaviTra.NetStd.Communication.Protocol.Omniport.Commands
{
    public class SetOilParameterResult : OmniportCommandResult
    {
        #region [Internal Properties]

        internal SetOilParameterResultDto DTO
        {
            get; private set;
        }

        #endregion

        #region [Protected Methods]

        protected override void DecodeReceivedData(string receivedData)
        {
            DTO = JsonConvert.DeserializeObject<SetOilParameterResultDto>(receivedData);

            if (DTO == null)
            {
                DTO = new SetOilParameterResultDto();
                Code = OmniportCommandResultCode.Error;
                Error = "Unable to deserialize SetOilParameterResultDto!";
                return;
            }

            // An "already in use" prefix, case ignored, gets its own code so callers can tell it
            // apart from other failures.
            if (DTO.Error != null && DTO.Error.StartsWith("error: parameter or data already in use", StringComparison.OrdinalIgnoreCase))
            {
                Code = OmniportCommandResultCode.OilParamAlreadyInUse;
                Error = DTO.Error;
                return;
            }

            // Only the exact text "OK" counts as success and leaves Code untouched. A missing
            // Error field also lands here and stores null as the error text.
            if (DTO.Error != "OK")
            {
                Code = OmniportCommandResultCode.Error;
                Error = DTO.Error;
                return;
            }
        }

        #endregion
    }
}
