/*
 * Groups the min, max and average detail values of a reading and keeps their display precision in
 * step. It exposes a command that runs the caller's reset callback for min and max. Disposing this
 * object disposes the three values.
 */
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;

using softaware.ViewPort.Commands;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;


public class DetailValuesViewModel : NotifyPropertyChanged, IDisposable
{
    private int precision;

    public DetailValuesViewModel
       (
           DetailValueViewModel min,
           DetailValueViewModel max,
           DetailValueViewModel avg,
           int precision,
           Func<Task> resetMinMaxAsync
       )
    {
        this.Min = min;
        this.Max = max;
        this.Avg = avg;
        this.Precision = precision;
        this.IsResetAvailable = resetMinMaxAsync != null;
        this.ResetCommand = new AsyncCommand(() => resetMinMaxAsync(), null);
    }

    public bool IsResetAvailable { get; }

    public AsyncCommand ResetCommand { get; }

    public DetailValueViewModel Min { get; }

    public DetailValueViewModel Max { get; }

    public DetailValueViewModel Avg { get; }

    public int Precision
    {
        get => this.precision;
        set
        {
            // The three values are updated only when the new precision differs from the current
            // field.
            if (this.SetProperty(ref this.precision, value))
            {
                this.Min.Precision = value;
                this.Max.Precision = value;
                this.Avg.Precision = value;
            }
        }
    }

    #region IDisposable Support
    private bool disposedValue = false;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // The flag makes every Dispose call after the first do nothing.
        if (!this.disposedValue)
        {
            if (disposing)
            {
                this.Min?.Dispose();
                this.Max?.Dispose();
                this.Avg?.Dispose();
            }
            this.disposedValue = true;
        }
    }
    #endregion
}
