// Stand-in for the Telerik UI for WPF chart and legend controls (commercial, not served): they hold what the client sets and draw nothing.
using System.Collections;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Telerik.Windows.Controls.ChartView;
using Telerik.Windows.Controls.Legend;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.ChartView")]
[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Controls.Legend")]

namespace Telerik.Charting
{
    public enum AxisSmartLabelsMode
    {
        None,
        SmartStep,
        SmartStepAndRange,
    }
}

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Plain CLR properties in this stub, whereas Telerik declares them as dependency properties,
    /// so a XAML Binding set on them fails to load here where Telerik's would update.
    /// </summary>
    public class RadCartesianChart : Control
    {
        public ObservableCollection<CartesianSeries> Series { get; } = new ObservableCollection<CartesianSeries>();

        public CartesianAxis HorizontalAxis { get; set; }

        public CartesianAxis VerticalAxis { get; set; }
    }

    public class RadLegend : Control
    {
        public LegendItemCollection Items { get; set; } = new LegendItemCollection();
    }
}

namespace Telerik.Windows.Controls.Legend
{
    public class LegendItem
    {
        public string Title { get; set; }

        public Brush MarkerFill { get; set; }
    }

    public class LegendItemCollection : ObservableCollection<LegendItem>
    {
    }
}

namespace Telerik.Windows.Controls.ChartView
{
    public abstract class DataPointBinding
    {
    }

    public class PropertyNameDataPointBinding : DataPointBinding
    {
        public string PropertyName { get; set; }
    }

    public abstract class CartesianAxis : Control
    {
        public object Title { get; set; }

        public Telerik.Charting.AxisSmartLabelsMode SmartLabelsMode { get; set; }

        public string LabelFormat { get; set; }

        public Style LabelStyle { get; set; }
    }

    public class LinearAxis : CartesianAxis
    {
    }

    public class DateTimeContinuousAxis : CartesianAxis
    {
    }

    /// <summary>
    /// Same as for the chart: these are not dependency properties here, so ItemsSource, the
    /// bindings and the axis take only directly set values, not XAML Binding expressions.
    /// </summary>
    public abstract class CartesianSeries : Control
    {
        public DataPointBinding CategoryBinding { get; set; }

        public DataPointBinding ValueBinding { get; set; }

        public CartesianAxis VerticalAxis { get; set; }

        public IEnumerable ItemsSource { get; set; }
    }

    public class LineSeries : CartesianSeries
    {
        public Brush Stroke { get; set; }
    }
}
