/*
 * Turns a device error item read over the EE31 protocol, or a named product-specific error, into
 * an error with a code, a severity and a localized description. The item constructor maps the raw
 * byte code and severity onto the enums, falling back to ProductSpecific, Unknown or None. It
 * takes its resource key from an optional custom mapping on the configuration. Quitting sends the
 * raw code back through the protocol.
 */
using QuaviTra.NetStd.Communication.Protocol;
using QuaviTra.NetStd.Communication.Protocol.Commands;
using QuaviTra.NetStd.Devices.Common;
using QuaviTra.NetStd.Devices.Configuration;
using System;
using System.Threading.Tasks;

namespace QuaviTra.NetStd.Devices
{
    /// <summary>
    /// Internal lightweight class for dealing with <see cref="IDeviceError" />.
    /// </summary>
    internal class DeviceError : IDeviceError
    {
        private readonly DeviceErrorItem _errorItem;
        private readonly IEE31Protocol _ee31;
        private readonly string _configName;

        // "ErrorCode_" + <error code>
        private readonly string _descriptionResourceName;

        public DeviceError(IEE31Protocol ee31, DeviceErrorItem errorItem, IDeviceConfiguration config)
        {
            _ee31 = ee31 ?? throw new ArgumentNullException(nameof(ee31));
            _errorItem = errorItem ?? throw new ArgumentNullException(nameof(errorItem));
            // Only the configuration's type name is kept, and DescriptionPlain passes it to the
            // localized lookup.
            _configName = config?.GetType().Name;
            //if config implements custom mapping interface, mapping function will be executed, otherwise customDescriptionResourceKey will be null
            string customDescriptionResourceKey = null;
            // A custom mapping may supply a resource key that replaces the default one. The code
            // is then mapped: a value defined in ErrorCode is used as is, an undefined value in
            // 0x80–0xff becomes ProductSpecific, and anything else becomes Unknown.
            if (config is ICustomDeviceErrorMapping customMapping)
                customMapping.MapDeviceError(_errorItem, out customDescriptionResourceKey);
            // Map to error code
            if (Enum.IsDefined(typeof(ErrorCode), (int)errorItem.ErrorCode))
                Code = (ErrorCode)errorItem.ErrorCode;
            // Is this a product specific error?
            else if ((0x80 <= errorItem.ErrorCode) && (errorItem.ErrorCode <= 0xff))
                Code = ErrorCode.ProductSpecific;
            else
                Code = ErrorCode.Unknown;
            // Undefined severity values fall back to None instead of throwing.
            if (Enum.IsDefined(typeof(ErrorSeverity), errorItem.Severity))
                Severity = (ErrorSeverity)errorItem.Severity;
            else
                Severity = ErrorSeverity.None;

            // For example, an undefined code in 0x80–0xff with no custom key yields the key
            // "ErrorCode_ProductSpecific".
            _descriptionResourceName = customDescriptionResourceKey ?? "ErrorCode_" + Code.ToString();
        }

        /// <summary>
        /// Builds an error without a device item: CodeValue and InfoCode read 0, and CanBeQuit is
        /// false.
        /// </summary>
        public DeviceError(string descriptionResourceName, ErrorSeverity severity)
        {
            Code = ErrorCode.ProductSpecific;
            Severity = severity;
            _descriptionResourceName = descriptionResourceName;
        }

        public ErrorCode Code { get; }

        public byte CodeValue => _errorItem?.ErrorCode ?? 0;

        /// <summary>
        /// Item-based errors append the raw code and info code, e.g. "... (133.2)" for code 133 and
        /// info 2. Other errors use the resource lookup without the configuration name.
        /// </summary>
        public string Description
            => _errorItem is not null
                ? $"{DescriptionPlain} ({CodeValue}.{InfoCode})"
                : Globals.GetLocalizedString(_descriptionResourceName);

        public string DescriptionPlain => Globals.GetLocalizedString(_descriptionResourceName, _configName);

        public ushort InfoCode => _errorItem?.InfoCode ?? 0;

        public ErrorSeverity Severity { get; }

        public bool CanBeQuit => _errorItem?.IsHistoricToQuit ?? false;
        public async Task QuitAsync()
        {
            // Sends the raw byte code rather than the mapped enum, so product-specific and unknown
            // errors are quit by their device value.
            await _ee31.QuitDeviceErrorAsync(new QuitErrorCmdParams(CodeValue));
        }
    }
}
