/*
 * Edits the multi-point calibration tables of a device. MultiPointAdjustmentViewModel loads the
 * calibration asynchronously and wraps each table in a MultiPointAdjustmentTableViewModel, which
 * wraps each row in an entry view model. Dirty and error state are gathered upward from rows to
 * tables to the page. Edits stay in the view models until SyncConfigurationAsync copies every
 * table's rows back into the table objects, sends the whole calibration to the device and, on
 * success, clears the change marks. Each table also relays the live reading of its matching
 * measurement value and must be disposed to detach that handler.
 */
using QuaviTra.DeviceConfigurator.Services.Interfaces;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device.Common;
using QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Util;
using QuaviTra.DeviceConfigurator.WpfClient.Validation;
using QuaviTra.DeviceConfigurator.WpfClient.Resources.Strings;
using QuaviTra.NetStd.Devices;
using QuaviTra.NetStd.Devices.Features;
using QuaviTra.NetStd.Devices.Features.MultiPointCalibration;
using Microsoft.Extensions.Logging;
using softaware.ViewPort.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using System.Collections.ObjectModel;

namespace QuaviTra.DeviceConfigurator.WpfClient.ViewModels.Device
{
    /// <summary>
    /// One editable row: a reference point and its deviation, plus bounds taken from the
    /// neighbouring rows that limit the reference.
    /// </summary>
    internal class MultiPointAdjustmentTableEntryViewModel : DirtyHandlingNotifyPropertyChanged<MultiPointAdjustmentTableEntryViewModel>
    {
        /// <summary>
        /// Called after every tracked change of Reference, so the owning table can recompute the
        /// bounds of all rows.
        /// </summary>
        private readonly Action baseValueChangedAction;

        private int nr;
        private float referenceValue;
        private float baseLowerBound;
        private float baseUpperBound;
        private float deviationValue;

        public MultiPointAdjustmentTableEntryViewModel(int nr, MultiPointCalibrationTableEntry entry, Action baseValueChangedAction)
        {
            if (baseValueChangedAction == null) throw new ArgumentNullException(nameof(baseValueChangedAction));

            this.baseValueChangedAction = baseValueChangedAction;

            this.nr = nr;
            referenceValue = entry.Reference;
            deviationValue = entry.Deviation;
            // The bounds start unlimited and stay so until the owning table recomputes them after
            // some row's reference changes.
            baseLowerBound = float.MinValue;
            baseUpperBound = float.MaxValue;
        }

        public float BaseLowerBound
        {
            get { return baseLowerBound; }
            set
            {

                // Bounds are set with SetProperty, not TrackSetProperty, so moving them does not
                // mark the row as changed. Reference is announced as changed too, because its
                // range attribute is declared over these two bounds.
                if (SetProperty(ref baseLowerBound, value))
                {
                    baseLowerBound = value;
                    RaisePropertyChanged(() => Reference);
                }
            }
        }

        public float BaseUpperBound
        {
            get { return baseUpperBound; }
            set
            {
                if (SetProperty(ref baseUpperBound, value))
                {
                    baseUpperBound = value;
                    RaisePropertyChanged(() => Reference);
                }
            }
        }

        // gets or sets the value of soll
        [DynamicRangeValidation(nameof(BaseLowerBound), nameof(BaseUpperBound), ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = nameof(Strings.Common_Value_Validation))]
        public float Reference
        {
            get { return referenceValue; }
            set
            {
                // The table is notified only when TrackSetProperty reports a change, so assigning
                // the same value again does not recompute bounds.
                if (TrackSetProperty(ref referenceValue, value))
                {
                    baseValueChangedAction();
                }
            }
        }

        public float Deviation
        {
            get { return deviationValue; }
            set { TrackSetProperty(ref deviationValue, value); }
        }

        public int Nr
        {
            get { return nr; }
            // 1-based display numbering, rewritten by the table after inserts and removals; it is
            // set untracked, so renumbering alone does not mark the row changed.
            set { SetProperty(ref nr, value); }
        }
    }

    /// <summary>
    /// Edits one calibration table as an observable list of rows, with commands to insert, remove
    /// and clear rows, and relays the current reading of the device measurement value whose unit
    /// matches the table's measurand.
    /// </summary>
    internal class MultiPointAdjustmentTableViewModel : DirtyHandlingNotifyPropertyChanged<MultiPointAdjustmentTableViewModel>, IDisposable
    {
        private readonly IMultiPointCalibrationTable table;
        private readonly IMeasurementValue measurementValue;

        private int selectedIndex = -1;

        public MultiPointAdjustmentTableViewModel(IEEDevice device, IMultiPointCalibrationTable table)
        {
            this.table = table ?? throw new ArgumentNullException(nameof(table));

            // Rows are numbered from 1 in table order; each row's callback recomputes the bounds
            // of the whole table.
            this.Entries = new ObservableCollection<MultiPointAdjustmentTableEntryViewModel>(
            table.Entries.Select((x, n) => new MultiPointAdjustmentTableEntryViewModel(n + 1, x, () =>
            {
                UpdateBaseValuesBounds();
            })).ToArray());

            // Single throws unless exactly one measurement value of the device has a unit equal to
            // the table's measurand.
            this.measurementValue = device.MeasurementValues.Where(x => x.Unit == table.Measurand).Single();
            this.DataPointViewModel = new DataPointViewModel(this.measurementValue.DataPoint, null);
            // Removed again in Dispose; until then the device's measurement value holds a
            // reference to this view model through the handler.
            this.measurementValue.PropertyChanged += this.MeasurementValue_PropertyChanged;

            // A new row goes right after the selection, or at index 0 when nothing is selected
            // (-1). Adding is allowed only while the row count is below the table's maximum.
            AddAfter = new Command(() => InsertEntry(selectedIndex + 1), () => Entries.Count < table.MaxEntries);
            // Clearing is always allowed and records Entries as changed; setting SelectedIndex to
            // -1 refreshes the buttons when the selection actually changes.
            Clear = new Command(() => { Entries.Clear(); SelectedIndex = -1; TrackChangedProperty(nameof(Entries)); }, null);
            Remove = new Command(() => RemoveEntry(selectedIndex), () => selectedIndex >= 0 && Entries.Count > 0);

            // Assigned to the field directly, so no change is raised during construction; the last
            // row starts selected, or -1 for an empty table.
            selectedIndex = Entries.Count - 1;
        }

        public override bool HasChangedData
        {
            // A table counts as changed if its own tracked properties, such as Entries after an
            // insert, removal or clear, or any of its rows changed.
            get { return base.HasChangedData || this.Entries.Any(x => x.HasChangedData); }
        }

        public override void ClearChanges()
        {
            // The entries first, so the notification of the base sees them clean.
            foreach (var entryViewModel in this.Entries)
            {
                entryViewModel.ClearChanges();
            }
            base.ClearChanges();
        }

        public override bool HasError
        {
            get { return base.HasError || this.Entries.Any(x => x.HasError); }
        }

        public Command AddAfter { get; }

        public Command Clear { get; }

        public double CurrentValue
        {
            get { return this.measurementValue.CurrentValue; }
        }

        public DataPointViewModel DataPointViewModel { get; }

        public ObservableCollection<MultiPointAdjustmentTableEntryViewModel> Entries { get; set; }

        public string MeasurandAndUnitText => DataPointViewModel.MeasurandAndUnitText;

        public Command Remove { get; }

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (this.SetProperty(ref selectedIndex, value))
                {
                    UpdateButtonCanExecute();
                }
            }
        }

        public void Dispose()
        {
            this.measurementValue.PropertyChanged -= this.MeasurementValue_PropertyChanged;
        }

        public void UpdateTableEntries()
        {
            var entries =
                Entries.Select(
                        x => new MultiPointCalibrationTableEntry(x.Reference, x.Deviation))
                    .ToList();
            // Only here do edits reach the table object: rows are copied in display order as new
            // entries, replacing the previous list.
            table.Entries = entries;
        }

        private void InsertEntry(int index)
        {
            // A new row copies the reference of the row before it, so it starts inside its
            // neighbours' bounds; an empty table starts at the measurand's upper bound. Inserting
            // at index 0 into a non-empty table copies the reference of the first row.
            var entry = new MultiPointCalibrationTableEntry(Entries.Count == 0 ? table.MeasurandUpperBound : Entries[Math.Max(index - 1, 0)].Reference, 0);
            // The number passed here is provisional; UpdateIndexes below renumbers all rows from
            // 1.
            Entries.Insert(index, new MultiPointAdjustmentTableEntryViewModel(index, entry, () =>
            {
                UpdateBaseValuesBounds();
            }));
            SelectedIndex = index;
            UpdateIndexes();
        }

        private void RemoveEntry(int index)
        {
            Entries.RemoveAt(index);
            // Keeps the selection on the row that moved into the freed slot, or on the new last
            // row. For example, removing index 2 of three rows selects index 1, and removing the
            // only row gives -1.
            SelectedIndex = index >= Entries.Count ? index - 1 : index;
            UpdateIndexes();
        }

        private void UpdateIndexes()
        {
            foreach (var tableEntry in Entries)
            {
                tableEntry.Nr = Entries.IndexOf(tableEntry) + 1;
            }

            // Inserting or removing rows is recorded as a change of Entries, which feeds
            // HasChangedData. The command availability is then refreshed for the new count.
            TrackChangedProperty(nameof(Entries));
            UpdateButtonCanExecute();
        }

        private void UpdateBaseValuesBounds()
        {
            // Each row is bounded by its neighbours' references, and by the table's measurand
            // limits at both ends. For example, references 10, 20, 30 with limits 0 and 100 give
            // bounds 0–20, 10–30 and 20–100.
            for (var n = 0; n < Entries.Count; n++)
            {
                Entries[n].BaseLowerBound = n > 0 ? Entries[n - 1].Reference : table.MeasurandLowerBound;
                Entries[n].BaseUpperBound = n < Entries.Count - 1 ? Entries[n + 1].Reference : table.MeasurandUpperBound;
            }
        }

        private void UpdateButtonCanExecute()
        {
            AddAfter.RaiseCanExecuteChanged();
            Remove.RaiseCanExecuteChanged();
        }

        private void MeasurementValue_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the current reading are forwarded; other property changes of the
            // measurement value are ignored.
            if (e.PropertyName == nameof(measurementValue.CurrentValue))
            {
                this.RaisePropertyChanged(() => CurrentValue);
            }
        }
    }

    /// <summary>
    /// Device page holding every multi-point calibration table of the device; it declares the
    /// MultiPointCalibration feature as required.
    /// </summary>
    internal class MultiPointAdjustmentViewModel : DeviceDetailViewModelBase
    {
        private IMultiPointCalibration calibration;

        private MultiPointAdjustmentTableViewModel selectedTable;

        /// <summary>
        /// Empty until InitializeViewModelAsync runs, so the aggregate properties below already
        /// work before loading.
        /// </summary>
        public IReadOnlyCollection<MultiPointAdjustmentTableViewModel> Tables { get; set; } = Array.Empty<MultiPointAdjustmentTableViewModel>();

        public MultiPointAdjustmentViewModel(IComDeviceManager deviceManager)
            : base(deviceManager)
        {
        }

        public override IEnumerable<HelpTextLine> HelpTextLines
        {
            get
            {
                // A header with the page label, followed by the description line, which is always
                // available.
                return new HelpTextLine[]
                {
                    new HelpTextHeaderLine() { TextResourceKey = this.LabelKey },
                    new HelpTextLine()
                    {
                        TextResourceKey = nameof(Strings.MultiPointAdjustment_Description),
                        IsAvailableFunc = () => true
                    }
                };
            }
        }

        public override bool HasChangedData
        {
            get { return base.HasChangedData || this.Tables.Any(x => x.HasChangedData); }
        }

        public override void ClearChanges()
        {
            foreach (var tableViewModel in this.Tables)
            {
                tableViewModel.ClearChanges();
            }
            base.ClearChanges();
        }

        public override bool HasValidationErrors
        {
            get { return base.HasValidationErrors || this.Tables.Any(x => x.HasError); }
        }

        public MultiPointAdjustmentTableViewModel SelectedTable
        {
            get { return selectedTable; }
            set { this.SetProperty(ref selectedTable, value); }
        }

        protected override string LabelKey => nameof(Strings.DeviceMenu_MultiPointAdjustment);

        protected override DeviceFeature[] RequiredDeviceFeatures => new DeviceFeature[]
        {
            DeviceFeature.MultiPointCalibration
        };

        public override void InitializeViewModel()
        {
        }

        public override async Task InitializeViewModelAsync()
        {
            // The calibration object is kept because its tables are edited in place and sent back
            // as a whole by SyncConfigurationAsync.
            this.calibration = await this.Device.GetMultiPointCalibrationAsync();

            this.Tables = this.calibration.Tables.Select(x => new MultiPointAdjustmentTableViewModel(this.Device, x)).ToArray();
            // Set through the field, so no change is raised for SelectedTable here.
            selectedTable = this.Tables.FirstOrDefault();
        }

        public override async Task SyncConfigurationAsync(ILogger logger)
        {
            // Nothing is sent before initialization, since the calibration and its tables are not
            // loaded yet.
            if (!IsInitialized)
            {
                return;
            }

            try
            {
                // Rows are written back into the table objects first, because the device receives
                // the calibration object that holds those tables.
                foreach (var entryViewModel in Tables)
                {
                    entryViewModel.UpdateTableEntries();
                }

                logger.LogInformation("Sync MultiPointAdjustmentViewModel started ...");

                await this.Device.SetMultiPointCalibrationAsync(this.calibration);

                logger.LogInformation("Sync MultiPointAdjustmentViewModel successfully completed");

                // Change marks are cleared only after SetMultiPointCalibrationAsync completed
                // without throwing. On failure the error is logged and rethrown, and the edits
                // stay marked as changed.
                ClearChanges();
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Sync MultiPointAdjustmentViewModel aborted");
                throw;
            }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Every table detaches from its measurement value, the selected one last; the null
                // check covers a page with no tables.
                foreach (var tableViewModel in Tables.Where(x => x != selectedTable))
                {
                    tableViewModel.Dispose();
                }

                selectedTable?.Dispose();
            }
        }
    }
}
