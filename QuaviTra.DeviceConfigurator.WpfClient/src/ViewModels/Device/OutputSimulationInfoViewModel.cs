/*
 * Mirrors the Info text of each measurand override of an output simulation into an observable list
 * of lines that a view can bind to. Lines are matched by position: a new index is appended, and an
 * existing one is replaced only when its text differs.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.DeviceConfigurator.WpfClient.UserInteraction;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using softaware.ViewPort.Core;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class OutputSimulationInfoViewModel : NotifyPropertyChanged
{
    public ObservableCollection<string> Lines { get; } = new ObservableCollection<string>();

    public void UpdateOutputSimulation(IOutputSimulation outputSimulation)
    {
        for (var i = 0; i < outputSimulation.MeasurandOverrides.Count; i++)
        {
            IMeasurandOverride overrideEntry = outputSimulation.MeasurandOverrides.ElementAt(i);
            UpdateLine(i, overrideEntry.Info);
        }
    }

    private void UpdateLine(int index, string line)
    {
        // Indices arrive in ascending order from 0, so an index at or past Count is always exactly
        // Count, and appending puts the line at that index.
        if (index >= Lines.Count)
        {
            Lines.Add(line);
            return;
        }

        // Skipping equal text avoids a replace notification for lines that did not change.
        if (!Equals(line, Lines[index]))
        {
            Lines[index] = line;
        }
    }
}
