namespace RstViewModels.RAID
{
    using Common;
    using Components.Disk;
    using RstInterfaces.Base;
    using RstInterfaces.Components;
    using RstInterfaces.Components.Disk;
    using RstInterfaces.RAID;
    using RstInterfaces.Utils;
    using RstUtils;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using RST.Types;

    /// <summary>
    /// Represents RAID Configuration UI
    /// </summary>
    public class RAIDConfigurationViewModel : NotifyPropertyChanged, IRAIDContext
    {
        #region Global Members

        /// <summary>
        /// Name of the data template resource
        /// </summary>
        private const string _dataTemplateResourceName = "RAIDConfigurationTemplate";

        /// <summary>
        /// Represents that context switcher for switching RAID process next pages
        /// </summary>
        private IContextSwitcher<RAIDContextEnum, IRAIDDataModel> _switcher;

        /// <summary>
        /// String to hold text in voume size text box
        /// </summary>
        private string _volumeSizeText;

        /// <summary>
        /// Number to represent the size of the volume.
        /// </summary>
        private ulong _volumeSize;

        /// <summary>
        /// String to hold the percentage for volume size
        /// </summary>
        private string _volumeSizePercentage;

        /// <summary>
        /// Represents UI model for array creation process
        /// </summary>
        private IRAIDConfigurationModel _creationModel;

        /// <summary>
        /// Instance of proposed configuration view model
        /// </summary>
        private ProposedConfigurationViewModel _proposedArrayViewModel;

        /// <summary>
        /// Available disks for array creation process
        /// </summary>
        private List<CheckableViewModel<IDiskViewModel>> _availableDisks;

        /// <summary>
        /// Disk for data preservation available disk list
        /// </summary>
        private ObservableCollection<CheckableViewModel<IDiskViewModel>> _disksForPreservation;

        /// <summary>
        /// Represents the resource fetcher instance
        /// </summary>
        private IResourceFetcher _resourceFetcher;

        /// <summary>
        /// Factory method to create disk view model instances
        /// </summary>
        private readonly Func<IDiskModel, IDiskViewModel> _diskViewModelFunc;
       
        #endregion // Global Members

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <c>RAIDConfigurationViewModel</c> class
        /// </summary>
        /// <param name="switcher">The context switcher object for switching context during array creation process.</param>
        /// <param name="config">Array configuration for the array that needs to be created</param>
        /// <param name="modelCreationFunc">Model creation function</param>
        /// <param name="diskViewModelFunc">Disk view model creation function</param>
        /// <param name="resourceFetcher">The resource fetcher</param>
        public RAIDConfigurationViewModel(IContextSwitcher<RAIDContextEnum, 
            IRAIDDataModel> switcher, 
            IRAIDDataModel config, 
            Func<IRAIDDataModel, IRAIDConfigurationModel> modelCreationFunc, 
            Func<IDiskModel, IDiskViewModel> diskViewModelFunc,
            IResourceFetcher resourceFetcher)
        {
            _diskViewModelFunc = diskViewModelFunc;
            _switcher = switcher;
            _resourceFetcher = resourceFetcher;
            // The model is built from the incoming configuration, and all the state below is read
            // from it, so it has to come first.
            _creationModel = modelCreationFunc(config);
            _availableDisks = new List<CheckableViewModel<IDiskViewModel>>();
            _disksForPreservation = new ObservableCollection<CheckableViewModel<IDiskViewModel>>();
            _proposedArrayViewModel = new ProposedConfigurationViewModel();
            // Order matters: the preservation list looks up disk view models in the available
            // list, and the proposed configuration reads their checked state.
            SetAvailableDisks();
            UpdatePreservableDisksCheckers();
            SetProposedConfiguration();
            // Assigned to the field rather than the property, so SetVolumeSize is not called back
            // on the model with the value just read from it.
            _volumeSize = _creationModel.VolumeSize;
            SetVolumeText();
            IsWriteBackCacheChecked = _creationModel.IsWriteBackCacheChecked;
            IsInitChecked = _creationModel.IsInitializationParityChecked;
            // An empty property name tells the view to refresh every binding at once.
            OnPropertyChanged(string.Empty);
        }
        
        #endregion //Constructor
        
        #region public properties

        /// <summary>
        /// Gets or sets the radio button state
        /// </summary>
        public bool? IsNoChecked { get; set; }

        /// <summary>
        /// Gets value indicating if "No" can be clicked
        /// </summary>
        public bool IsNoEnabled { get; set; }

        /// <summary>
        /// Gets value indicating if the disk preservation is supported.
        /// </summary>
        public bool IsDataPreservationEnable
        {
            get 
            { 
                return _creationModel.IsDataPreservationEnabled;
            }
        }

        /// <summary>
        /// Gets value indicating if volume size change is enabled or not.
        /// </summary>
        public bool IsVolumeSizeChangeEnable
        {
            get 
            { 
                return _creationModel.IsVolumeSizeChangeEnable;
            }
        }

        /// <summary>
        /// Gets value indicating if strip size change is visible or not.
        /// </summary>
        public bool IsStripSizeChangeVisible
        {
            get
            {
                return _creationModel.IsStripSizeSupported;
            }
        }

        /// <summary>
        /// Gets value indicating if strip size change is enabled or not.
        /// </summary>
        public bool IsStripSizeChangeEnable
        {
            get
            {
                return _creationModel.IsStripSizeEnabled;
            }
        }

        /// <summary>
        /// Gets value indicating if write back cache change is enabled or not.
        /// </summary>
        public bool IsWriteBackCacheEnable
        {
            get 
            { 
                return _creationModel.IsWriteBackCacheSupported;
            }
        }

        /// <summary>
        /// Gets or sets the radio button state
        /// </summary>
        public bool? IsWriteBackCacheChecked { get; set; }

        /// <summary>
        /// Gets value indicating if checkbox for Initialization Parity is visible or not.
        /// </summary>
        public bool IsInitVisible
        {
            get
            {
                return _creationModel.IsInitializationParitySupported;
            }
        }

        /// <summary>
        /// Gets value indicating if checkbox for Initialization Parity is enabled or not.
        /// </summary>
        public bool IsInitEnabled
        {
            get 
            { 
                return _creationModel.IsInitializationParityEnable;
            }
        }

        /// <summary>
        /// Gets or sets the radio button state
        /// </summary>
        public bool IsInitChecked { get; set; }

        /// <summary>
        /// Gets the context of this view model
        /// </summary>
        public RAIDContextEnum Context
        {
            get { return RAIDContextEnum.RAIDConfiguration; }
        }

        /// <summary>
        /// Gets the datatemplate type to be loaded in the UI
        /// </summary>
        public string DataTemplateResourceName
        {
            get { return _dataTemplateResourceName; }
        }

        /// <summary>
        /// Gets or sets for volume size text box.
        /// </summary>
        public string VolumeSizeText
        {
            get { return _volumeSizeText; }

            set
            {
                _volumeSizeText = value;
                OnPropertyChanged(nameof(VolumeSizeText));
            }
        }

        /// <summary>
        /// Gets or sets the volume size
        /// </summary>
        public ulong VolumeSize 
        {
            get 
            { 
                return _volumeSize;
            }
            set 
            {
                // A change is pushed to the model and the text and percentage are recomputed
                // before the view is told.
                if(_volumeSize != value)
                {
                    _volumeSize = value;
                    _creationModel.SetVolumeSize(_volumeSize);
                    SetVolumeText();
                    OnPropertyChanged(nameof(VolumeSize));
                }
            }
        }

        /// <summary>
        /// Gets or sets the volume size percentage
        /// </summary>
        public string VolumeSizePercentage 
        { 
            get 
            { 
                return _volumeSizePercentage;
            } 
            set
            {
                if(_volumeSizePercentage != value)
                {
                    _volumeSizePercentage = value;
                    OnPropertyChanged(nameof(VolumeSizePercentage));
                }
            } 
        }

        /// <summary>
        /// Gets Maximum possible volume size for RAID volume
        /// </summary>
        public ulong MaxVolumeSize
        {
            get { return _creationModel.MaxVolumeSize; }
        }

        /// <summary>
        /// Gets Minimum volume size for RAID volume
        /// </summary>
        public ulong MinVolumeSize
        {
            get { return _creationModel.MinVolumeSize; }
        }

        /// <summary>
        /// Gets small change value for slider.
        /// </summary>
        public ulong SliderSmallChangeValue
        {
            get 
            { 
                // One step of the slider is 1 GiB.
                return RaidRules.GiB; 
            }
        }

        /// <summary>
        /// Gets the proposed configuration view model
        /// </summary>
        public ProposedConfigurationViewModel ProposedArrayViewModel
        {
            get 
            { 
                return _proposedArrayViewModel;
            }
        }

        /// <summary>
        /// Available disks to be displayed on the UI
        /// </summary>
        public List<CheckableViewModel<IDiskViewModel>> AvailableDisks
        {
            get 
            { 
                return _availableDisks;
            }
        }

        /// <summary>
        /// Available disks for Preservation to be displayed on the UI
        /// </summary>
        public ObservableCollection<CheckableViewModel<IDiskViewModel>> DisksForPreservation
        {
            get 
            { 
                return _disksForPreservation;
            }
        }

        /// <summary>
        /// Gets the list of stip sizes which are available for user selection
        /// </summary>
        public IEnumerable<StripSizeEnum> AvailableStripSizes
        {
            get 
            { 
                return _creationModel.AvailableStripSizes;
            }
        }

        /// <summary>
        /// Gets or sets the selected stip size
        /// </summary>
        public StripSizeEnum SelectedStripSize 
        { 
            get 
            { 
                return _creationModel.SelectedStripSize;
            }
            set 
            { 
                _creationModel.SetStripSize(value);
            } 
        }

        /// <summary>
        /// Select Disk Command
        /// </summary>
        public ICommand SelectionCommand
        {
            get
            {
                return new RelayCommand((x) =>
                {
                    SelectionChanged(x as CheckableViewModel<IDiskViewModel>);
                },
                null);
            }
        }

        /// <summary>
        /// SelectDiskForPreservation Command
        /// </summary>
        public ICommand DataPreservationChanged
        {
            get
            {
                return new RelayCommand(SelectedDataPreservationDiskChanged, null);
            }
        }

        /// <summary>
        /// Navigate to proposed configuration view command
        /// </summary>
        public ICommand NextCommand
        {
            get
            {
                return new RelayCommand(Next, CanNext);
            }
        }

        /// <summary>
        /// Back command
        /// </summary>
        public ICommand BackCommand
        {
            get
            {
                return new RelayCommand(Back, null);
            }
        }
        
        #endregion //public properties

        #region private methods

        /// <summary>
        /// Create disk view models and assign the properties
        /// </summary>
        private void SetAvailableDisks()
        {
            foreach (var model in _creationModel.AvailableDisks)
            {
                // Checked and enabled state come from the model, so a disk already chosen in the
                // configuration shows as checked.
                var vm = new CheckableViewModel<IDiskViewModel>(_diskViewModelFunc(model))
                {
                    IsChecked = _creationModel.SelectedDisks.Contains(model),
                    IsEnabled = _creationModel.CanBeSelected(model)
                };
                _availableDisks.Add(vm);
            }
        }

        /// <summary>
        /// Selection changed event handler
        /// </summary>
        /// <param name="diskViewModel">the checkable view model on which selection changed</param>
        private void SelectionChanged(CheckableViewModel<IDiskViewModel> diskViewModel)
        {
            if (diskViewModel.IsChecked == true)
            {
                _creationModel.SelectDisk(diskViewModel.Content.GetModel());
            }
            else
            {
                _creationModel.DeselectDisk(diskViewModel.Content.GetModel());
            }

            // Select is used only for its side effect; ToList forces it to run. Each pick can
            // change which other disks are still allowed.
            _availableDisks
                .Select(x =>
                {
                    x.IsEnabled = _creationModel.CanBeSelected(x.Content.GetModel());
                    return x;
                }).ToList();

            // Preservation choices, the proposed summary and the size all depend on the selected
            // set, so they are rebuilt after every change.
            UpdatePreservableDisksCheckers();
            SetProposedConfiguration();

            // The model may recompute the volume size after a selection change, so the field is
            // reloaded without writing it back.
            _volumeSize = _creationModel.VolumeSize;
            SetVolumeText();
            IsWriteBackCacheChecked = _creationModel.IsWriteBackCacheChecked;
            IsInitChecked = _creationModel.IsInitializationParityChecked;
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Get the selected disk for preservation.
        /// </summary>
        private void SelectedDataPreservationDiskChanged()
        {
            var selectedDisk = DisksForPreservation.FirstOrDefault(x => x.IsChecked == true);

            // The event fires for every radio button change; the model is updated only when the
            // checked state really differs from the preserved disk, so repeated events do not
            // reset the volume size.
            if (NoClickedFromDifferentOrigin(selectedDisk) ||
               YesClickedFromDifferentOrigin(selectedDisk))
            {
                if (selectedDisk != null)
                {
                    var model = selectedDisk.Content.GetModel();
                    _creationModel.SetPreservedDisk(model);
                }
                else
                {
                    // No checked disk means "No" was chosen, which clears the preserved disk.
                    _creationModel.SetPreservedDisk(null);
                }

                _volumeSize = _creationModel.VolumeSize;
                SetVolumeText();
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Deduces whether the event arose because of the 'no' check without any selection already from a 'yes' selection
        /// </summary>
        /// <param name="checker">The checkable view model</param>
        /// <returns>Whether it's a 'no' selection from a different origin</returns>
        private bool NoClickedFromDifferentOrigin(CheckableViewModel<IDiskViewModel> checker)
        {
            // "No" is now chosen while the model still holds a preserved disk.
            return checker == null && _creationModel.PreservedDisk != null;
        }

        /// <summary>
        /// Deduces whether the event arose because of the 'yes' check with a selection from a 'no'
        /// </summary>
        /// <param name="checker">The checkable view model</param>
        /// <returns>Whether it's a 'yes' selection from a different origin</returns>
        private bool YesClickedFromDifferentOrigin(CheckableViewModel<IDiskViewModel> checker)
        {
            // Compared by reference: a disk is checked that is not the one the model holds.
            return checker != null && _creationModel.PreservedDisk != checker.Content.GetModel();
        }

        /// <summary>
        /// Update the check box status for preservation visibility.
        /// </summary>
        private void UpdatePreservableDisksCheckers()
        {
            // Starts with "No" checked and disabled and the list cleared; with too few disks this
            // is the final state.
            IsNoEnabled = false;
            IsNoChecked = true;
            DisksForPreservation.Clear();
            if (!_creationModel.IsNotEnoughDisks)
            {
                IsNoEnabled = true;
                foreach (var model in _creationModel.PreservableDisks) 
                {
                    // Reuses the disk view model already in the available list; First throws if a
                    // preservable disk is missing from that list.
                    var item = new CheckableViewModel<IDiskViewModel>(_availableDisks.Where(x => x.Content.GetModel() == model).First().Content)
                    {
                        IsEnabled = true,
                        IsChecked = false
                    };

                    // When the system disk is in the array its data must be kept, so the disk is
                    // forced checked and "No" can't be chosen.
                    if (_creationModel.IsSystemDiskSelected)
                    {
                        IsNoEnabled = false;
                        IsNoChecked = false;
                        item.IsChecked = true;
                        item.IsEnabled = false;
                    }
                    else if (model == _creationModel.PreservedDisk)
                    {
                        IsNoChecked = false;
                        item.IsChecked = true;
                        item.IsEnabled = true;
                    }

                    DisksForPreservation.Add(item);
                }
            }
        }

        /// <summary>
        /// Sets the text and percentage based on current volume size
        /// </summary>
        private void SetVolumeText()
        {
            double volumeSizePercentage = 0;
            // A size of zero shows 0%. Otherwise the percentage is the position between min and
            // max, rounded half up: min 100 GB, max 300 GB and size 150 GB give 25%.
            if (VolumeSize > 0)
            {
                // Both differences are unsigned, so a size below the minimum wraps around to a
                // huge number.
                var sizeAboveMinimum = VolumeSize - MinVolumeSize;
                // When max equals min the division is 0/0 or x/0, which gives NaN or infinity in
                // double arithmetic rather than throwing.
                var sizeRange = MaxVolumeSize - MinVolumeSize;
                volumeSizePercentage = 100.0 * ((double)sizeAboveMinimum / sizeRange);
                volumeSizePercentage = Math.Floor(volumeSizePercentage + 0.5);
            }

            VolumeSizeText = BytesFormatter.Format(VolumeSize);
            VolumeSizePercentage = string.Format("{0}%", volumeSizePercentage);
            // Written into the current proposed view model, so SetProposedConfiguration has to run
            // before this for the size to reach the new instance.
            _proposedArrayViewModel.Size = VolumeSizeText;
        }

        /// <summary>
        /// Sets the configuration properties for the proposed config
        /// </summary>
        private void SetProposedConfiguration()
        {
            var selectedDisksModel = _availableDisks.Where(x => x.IsChecked == true)
                                                    .Select(x => x.Content.GetModel());

            // Builds new disk view models for the summary instead of reusing the checkable ones,
            // so the summary has no link to the selection list.
            var selectedDisks = selectedDisksModel.Select(x =>
            {
                Func<IDiskModel, IDiskPropertiesViewModel> propertiesFunc = y =>
                {
                    return new DiskPropertiesViewModel(y, _resourceFetcher);
                };

                return new DiskViewModel(x, propertiesFunc, _resourceFetcher);
            });


            // Swaps in a new instance without raising PropertyChanged on its own; callers refresh
            // all bindings afterwards.
            _proposedArrayViewModel = new ProposedConfigurationViewModel()
            {
                Name = _creationModel.VolumeName,
                Type = _resourceFetcher.GetEnumString(_creationModel.SelectedRaidLevel),
                SelectedDisks = new ObservableCollection<IDiskViewModel>(selectedDisks)
            };
        }

        /// <summary>
        /// Indicates if the Next command can be fired
        /// </summary>
        /// <returns>true or false as required</returns>
        private bool CanNext()
        {
            return _creationModel.CanGetConfig();
        }

        /// <summary>
        /// Executes next command
        /// </summary>
        private void Next()
        {
            // The checkbox values are only handed to the model here, just before the configuration
            // is read, so they must be set before GetConfig.
            _creationModel.SetWriteBackCache(IsWriteBackCacheChecked);
            _creationModel.SetVolumeInitialization(IsInitChecked);
            var config = _creationModel.GetConfig();
            _switcher.SwitchContext(RAIDContextEnum.RAIDProposedConfiguration, config);
        }

        /// <summary>
        /// Executes Back command
        /// </summary>
        private void Back()
        {
            // Going back passes the model's reset configuration to the previous step, not the one
            // currently being edited.
            var prevData = _creationModel.ResetConfig();
            _switcher.SwitchContext(RAIDContextEnum.RAIDCreation, prevData);
        }
        #endregion //private methods
    }
}
