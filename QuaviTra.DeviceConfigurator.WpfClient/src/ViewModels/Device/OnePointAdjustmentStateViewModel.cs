/*
 * Steps a one-point adjustment through StartPointOne, then StabilizationPointOne, then
 * AdjustmentFinished. TransitionToNextState moves forward, ResetTransitionToStartPoint steps back
 * only from stabilization, and Cancel always returns to StartPointOne. Both flags are read from
 * CurrentState rather than stored.
 */
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class OnePointAdjustmentStateViewModel : NotifyPropertyChanged
    {
        private OnePointAdjustmentState currentState;

        public OnePointAdjustmentStateViewModel()
        {
            CurrentState = OnePointAdjustmentState.StartPointOne;
        }

        public bool IsAdjustmentFinished => CurrentState == OnePointAdjustmentState.AdjustmentFinished;

        public bool IsStabilizationRunning => CurrentState == OnePointAdjustmentState.StabilizationPointOne ||
            CurrentState == OnePointAdjustmentState.StabilizationPointOne;

        public OnePointAdjustmentState CurrentState
        {
            get { return currentState; }
            private set
            {
                // IsAdjustmentFinished is computed from the state, so its notification is raised
                // with every state change.
                SetProperty(ref currentState, value);
                RaisePropertyChanged(() => IsAdjustmentFinished);
            }
        }

        public void Cancel()
        {
            CurrentState = OnePointAdjustmentState.StartPointOne;
        }

        public void ResetTransitionToStartPoint()
        {
            // In any other state, including AdjustmentFinished, the state is left unchanged.
            if (CurrentState == OnePointAdjustmentState.StabilizationPointOne)
            {
                CurrentState = OnePointAdjustmentState.StartPointOne;
            }
        }

        public void TransitionToNextState()
        {
            switch (CurrentState)
            {
                case OnePointAdjustmentState.StartPointOne:
                    CurrentState = OnePointAdjustmentState.StabilizationPointOne;
                    break;
                // Any state other than StartPointOne, including AdjustmentFinished itself, leads
                // to AdjustmentFinished.
                default:
                    CurrentState = OnePointAdjustmentState.AdjustmentFinished;
                    break;
            }
        }
    }
}
