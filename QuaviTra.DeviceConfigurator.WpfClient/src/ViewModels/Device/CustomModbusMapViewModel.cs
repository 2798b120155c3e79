/*
 * Presents a device's custom Modbus map as an editable list of rows, one per configured entry,
 * where each row picks a measurand and a Float or Integer source register. The map view model
 * builds the rows with consecutive mapped addresses and listens to each row's PropertyChanged.
 * When a row's source changes, it lays out all addresses again, because a Float source takes two
 * registers and an Integer source takes one. GetCustomModbusMap writes the rows back into the same
 * ICustomModbusMap object the rows were built from, replacing its configured entries in row order.
 */
using System.ComponentModel;
using System.Windows.Data;

using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;

using softaware.ViewPort.Commands;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device;

public class CustomModbusMapViewModel : DirtyHandlingNotifyPropertyChanged
{
    private readonly ICustomModbusMap customModbusMap;

    public CustomModbusMapViewModel(ICustomModbusMap customModbusMap)
    {
        this.customModbusMap = customModbusMap ?? throw new ArgumentNullException(nameof(customModbusMap));

        var customModbusMapEntries = new List<CustomModbusMapEntryViewModel>();
        // Addresses are packed back to back from the start address. With start 100 and entries
        // Float, Integer, Float, the rows get 100, 102 and 103.
        ushort mappedRegister = customModbusMap.RegisterStartAddress;
        foreach (var entry in customModbusMap.ConfiguredEntries)
        {
            var viewModel = new CustomModbusMapEntryViewModel
            (
                customModbusMap.ConfiguredEntries.IndexOf(entry) + 1,
                mappedRegister,
                entry,
                customModbusMap.AvailableEntries
            );
            mappedRegister += viewModel.SelectedSource.UsedRegisters;
            // Subscribing lets a later source change in any row shift the addresses of every row
            // after it.
            viewModel.PropertyChanged += this.CustomModbusMapEntryViewModel_PropertyChanged;
            customModbusMapEntries.Add(viewModel);
        }
        this.CustomModbusMapEntries = customModbusMapEntries;

        this.ClearAllCommand = new Command(() =>
        {
            this.ClearAll();
        });
    }

    public Command ClearAllCommand { get; }

    public IEnumerable<CustomModbusMapEntryViewModel> CustomModbusMapEntries { get; }

    public override bool HasChangedData => this.CustomModbusMapEntries.Any(x => x.HasChangedData);

    public ICustomModbusMap GetCustomModbusMap()
    {
        // The configured list is emptied and refilled in row order, so afterwards it holds one
        // entry per row.
        this.customModbusMap.ConfiguredEntries.Clear();
        foreach (var viewModel in this.CustomModbusMapEntries)
        {
            // The entry is the matching object from AvailableEntries, found by measurand. Single
            // throws unless exactly one available entry has that measurand. That shared object's
            // SelectedDataType is then overwritten with the row's chosen source type.
            var entry = this.customModbusMap.AvailableEntries.Where(x => x.Measurand == viewModel.SelectedMeasurand!.DataPoint.Measurand).Single();
            entry.SelectedDataType = viewModel.SelectedSource!.RegisterDataType;
            this.customModbusMap.ConfiguredEntries.Add(entry);
        }
        return this.customModbusMap;
    }

    private void CustomModbusMapEntryViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(CustomModbusMapEntryViewModel.SelectedSource))
        {
            // Re-calculate mapped registers if user selected another source
            var mappedRegister = this.customModbusMap.RegisterStartAddress;
            // Every row is recomputed from the start address, not just the changed one, because a
            // width change in one row moves all later rows.
            foreach (var viewModel in this.CustomModbusMapEntries)
            {
                viewModel.MappedRegisterHex = mappedRegister;
                mappedRegister += viewModel.SelectedSource!.UsedRegisters;
            }

        }
    }

    private void ClearAll()
    {
        foreach (var viewModel in this.CustomModbusMapEntries)
        {
            viewModel.Clear();
        }
    }
}

/// <summary>
/// One row of the map: the measurand chosen from all available entries, its Float or Integer source
/// register, and the address the row is mapped to.
/// </summary>
public class CustomModbusMapEntryViewModel : DirtyHandlingNotifyPropertyChanged
{
    private readonly IEnumerable<ModbusMapEntry> availableEntries;
    private readonly List<DataPointViewModel> availableMeasurands;
    private DataPointViewModel? selectedMeasurand;
    private CustomModbusMapEntrySource? selectedSource;
    private ushort mappedRegister;

    public CustomModbusMapEntryViewModel(int nr, ushort mappedRegister, ModbusMapEntry selectedEntry, IEnumerable<ModbusMapEntry> availableEntries)
    {
        this.Nr = nr;
        this.mappedRegister = mappedRegister;

        this.availableEntries = availableEntries ?? throw new ArgumentNullException(nameof(availableEntries));
        this.availableMeasurands = availableEntries.Select(x => new DataPointViewModel(x.DataPoint, TranslationKeys.CustomModbusMap_Unused)).ToList();

        this.AvailableMeasurands = new ListCollectionView(this.availableMeasurands);
        // Grouping by measurand class is added only when at least one measurand is a main
        // measurand; otherwise the list stays flat.
        if(this.availableMeasurands.Any(x => x.IsMainMeasurand))
        {
            this.AvailableMeasurands!.GroupDescriptions.Add(new PropertyGroupDescription(nameof(DataPointViewModel.MeasurandClass)));
        }

        // SingleOrDefault leaves the selection null when no available entry has the configured
        // measurand. The sources are still built from the configured entry itself.
        this.selectedMeasurand = this.availableMeasurands.Where(x => x.DataPoint!.Measurand == selectedEntry.Measurand).SingleOrDefault();
        this.InitSources(selectedEntry);
    }

    public int Nr { get; }

    public ListCollectionView AvailableMeasurands { get; }

    public IReadOnlyCollection<CustomModbusMapEntrySource>? AvailableSources { get; private set; }

    public ushort MappedRegisterHex
    {
        get => this.mappedRegister;
        set
        {
            if (this.SetProperty(ref this.mappedRegister, value))
            {
                RaisePropertyChanged(() => MappedRegisterDec);
            }
        }
    }

    /// <summary>
    /// Shows the address one higher than the stored value, so a stored 100 displays as 101.
    /// MappedRegisterHex's setter raises this property so both stay in step.
    /// </summary>
    public ushort MappedRegisterDec => (ushort)(this.mappedRegister + 1);

    public DataPointViewModel? SelectedMeasurand
    {
        get => this.selectedMeasurand;
        set
        {
            if (this.TrackSetProperty(ref this.selectedMeasurand, value))
            {
                this.UpdateSources();
            }
        }
    }
    public CustomModbusMapEntrySource? SelectedSource
    {
        get => this.selectedSource;
        set => this.TrackSetProperty(ref this.selectedSource, value);
    }

    public void Clear()
    {
        // Setting the measurand first rebuilds AvailableSources through UpdateSources, so First
        // then picks the new measurand's Float source, which InitSources lists first. First throws
        // if there are no measurands.
        this.SelectedMeasurand = this.availableMeasurands.First();
        this.SelectedSource = this.AvailableSources!.First();
    }
    private void InitSources(ModbusMapEntry entry)
    {
        // Builds exactly two sources, Float then Integer, each pointing at the entry's register
        // for that type. The preselection's Single throws unless the entry's SelectedDataType is
        // one of these two. The backing field is written directly, so no change notice or dirty
        // mark comes from here.
        this.AvailableSources =
        [
            new CustomModbusMapEntrySource { RegisterDataType = ModbusRegisterDataType.Float, SourceRegister = entry.RegisterFloat },
            new CustomModbusMapEntrySource { RegisterDataType = ModbusRegisterDataType.Integer, SourceRegister = entry.RegisterInt },
        ];

        // User might select another modbus entry. Therefore, we preselect the source entry from the initial query.
        // If this is necessary is determined by the device, i.e. when initialized
        this.selectedSource = this.AvailableSources.Where(x => x.RegisterDataType == entry.SelectedDataType).Single();
    }

    private void UpdateSources()
    {
        // Single requires exactly one available entry with the new measurand. Because InitSources
        // writes fields directly, both properties are announced here; the SelectedSource notice
        // also makes the parent map recompute addresses.
        this.InitSources(this.availableEntries.Where(x => x.Measurand == this.selectedMeasurand!.DataPoint!.Measurand).Single());
        RaisePropertyChanged(() => SelectedSource);
        RaisePropertyChanged(() => AvailableSources);
    }
}

public class CustomModbusMapEntrySource
{
    public ushort SourceRegister { get; set; }

    public ModbusRegisterDataType RegisterDataType { get; set; }

    /// <summary>
    /// A Float source occupies two 16-bit registers, and any other type occupies one.
    /// </summary>
    public ushort UsedRegisters => this.RegisterDataType != ModbusRegisterDataType.Float ? (ushort)1 : (ushort)2;

    /// <summary>
    /// Produces labels such as "FLOAT 32 bit" or "INTEGER 16 bit" from the type name and the
    /// register count.
    /// </summary>
    public string Text => $"{this.RegisterDataType}".ToUpper() + $" {this.UsedRegisters * 16} bit";
}
