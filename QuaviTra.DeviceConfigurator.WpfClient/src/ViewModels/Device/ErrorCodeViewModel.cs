/*
 * Base for device sub-views tied to one error code. Each call to DeviceErrorUpdate picks the first
 * reported error with that code and exposes its description and severity. It then tells the
 * virtual ErrorStateUpdate hook whether the error is active and whether that differs from the
 * previous call.
 */
using System.Collections.Generic;
using System.Linq;
using QuaviTra.DeviceConfigurator.WpfClient.Settings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    using softaware.ViewPort.Core;

    internal abstract class ErrorCodeViewModel<TViewModel> : DeviceSubDetailViewModelBase<TViewModel>, IDeviceErrorUpdate
        where TViewModel : NotifyPropertyChanged
    {
        private readonly ErrorCode errorCodeToHandle;
        private IDeviceError error;
        private bool previousErrorState;

        protected ErrorCodeViewModel(ErrorCode errorCode, IEEDevice device, IUserInteractionProvider userInteractionProvider) : base(device, userInteractionProvider)
        {
            errorCodeToHandle = errorCode;
        }

        public string Description => error?.DescriptionPlain;

        /// <summary>
        /// Falls back to ErrorSeverity.None while no matching error is present.
        /// </summary>
        public ErrorSeverity Severity => error?.Severity ?? ErrorSeverity.None;

        public void DeviceErrorUpdate(IReadOnlyCollection<IDeviceError> deviceErrors)
        {
            // Captured before error is replaced, so the comparison below is against the previous
            // update; the first update compares against no error.
            previousErrorState = error != null;

            error = deviceErrors.FirstOrDefault(x => x.Code == errorCodeToHandle);
            RaisePropertyChanged(nameof(Description));
            RaisePropertyChanged(nameof(Severity));

            bool isActive = error != null;
            ErrorStateUpdate(isActive, isActive != previousErrorState);
        }

        public virtual void ErrorStateUpdate(bool errorState, bool stateChanged)
        {
        }
    }
}
