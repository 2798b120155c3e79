/*
 * Steps a two-point adjustment through StartPointOne, StabilizationPointOne, StartPointTwo,
 * StabilizationPointTwo and AdjustmentFinished, keeping CurrentPoint as the number of the point
 * being set. TransitionToNextState advances the state and the point number together.
 * ResetTransitionToStartPoint steps back from a stabilization to the start of the same point, and
 * Cancel restarts at point 1.
 */
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    public class TwoPointAdjustmentStateViewModel : NotifyPropertyChanged
    {
        private TwoPointAdjustmentState currentState;
        /// <summary>
        /// Starts at 1, becomes 2 on reaching StartPointTwo and 3 on reaching AdjustmentFinished.
        /// </summary>
        private int currentPoint = 1;

        public TwoPointAdjustmentStateViewModel()
        {
            CurrentState = TwoPointAdjustmentState.StartPointOne;
        }

        public int CurrentPoint 
        {
            get { return currentPoint; } 
            private set
            {
                SetProperty(ref currentPoint, value);
            }
        }

        public bool IsAdjustmentFinished => CurrentState == TwoPointAdjustmentState.AdjustmentFinished;

        public bool IsStabilizationRunning => CurrentState == TwoPointAdjustmentState.StabilizationPointOne ||
            CurrentState == TwoPointAdjustmentState.StabilizationPointTwo;

        public TwoPointAdjustmentState CurrentState
        {
            get { return currentState; }
            private set
            {
                SetProperty(ref currentState, value);
                // IsAdjustmentFinished is derived from the state, so it is notified with each
                // change.
                RaisePropertyChanged(() => IsAdjustmentFinished);
            }
        }

        public void Cancel()
        {
            CurrentPoint = 1;
            CurrentState = TwoPointAdjustmentState.StartPointOne;
        }

        public void ResetTransitionToStartPoint()
        {
            // The point number is left alone, so a failed second point resumes at StartPointTwo
            // with CurrentPoint still 2.
            if (CurrentState == TwoPointAdjustmentState.StabilizationPointOne)
            {
                CurrentState = TwoPointAdjustmentState.StartPointOne;
            }
            else if (CurrentState == TwoPointAdjustmentState.StabilizationPointTwo)
            {
                CurrentState = TwoPointAdjustmentState.StartPointTwo;
            }
        }

        public void TransitionToNextState()
        {
            // Example: from StabilizationPointOne with point 1 the default branch gives point 2
            // and StartPointTwo; from StabilizationPointTwo with point 2 it gives point 3 and
            // AdjustmentFinished.
            if (currentPoint == 1)
            {
                switch (CurrentState)
                {
                    case TwoPointAdjustmentState.StartPointOne:
                        CurrentState = TwoPointAdjustmentState.StabilizationPointOne;
                        break;
                    // While on point 1, any state other than StartPointOne is treated as the end
                    // of point one.
                    default:
                        ++CurrentPoint;
                        CurrentState = TwoPointAdjustmentState.StartPointTwo;
                        break;
                }
            }
            else
            {
                switch (CurrentState)
                {
                    case TwoPointAdjustmentState.StartPointTwo:
                        CurrentState = TwoPointAdjustmentState.StabilizationPointTwo;
                        break;
                    default:
                        ++CurrentPoint;
                        CurrentState = TwoPointAdjustmentState.AdjustmentFinished;
                        break;
                }
            }
        }
    }
}
