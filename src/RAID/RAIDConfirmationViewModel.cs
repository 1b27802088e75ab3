/*
 * Runs the confirmation step of RAID volume creation. The constructor builds a confirmation model
 * from the shared config and actions, subscribes to its refresh event, and prepares both a
 * proposed-array summary and a text list of the disks to be used. Creating the volume runs create
 * first; only if that succeeds does it optionally set write-back cache and then initialize parity,
 * sending a toast after each step. A flag silences the refresh handler while creation runs. Both
 * teardown paths go through SetDefaultContext, which unsubscribes, disposes the model and resets
 * the RAID context.
 */
using RstInterfaces.ActivityManagement;
using RstInterfaces.RAID;
using RstInterfaces.Utils;
using RstInterfaces.Verifiers;
using System;
using System.Linq;
using System.Text;
using System.Windows.Input;
using RST.Types;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstUtils;
using RstViewModels.Components.Disk;


namespace RstViewModels.RAID
{
    public class RAIDConfirmationViewModel : NotifyPropertyChanged, IRAIDContext
    {
        #region Members
        private IContextSwitcher<RAIDContextEnum, IRAIDDataModel> _contextSwitcher;
        private IRAIDDataModel _config;
        private IEventAsyncAwaiter _eventAwaiter;

        private bool _isProgressVisible;
        /// <summary>
        /// True only while CreateVolume is running. RefreshRaised checks it so that a refresh
        /// arriving mid-operation does not dispose the model while its awaited calls are still
        /// pending.
        /// </summary>
        private bool _isRefreshTriggered;
        /// <summary>
        /// Cleared when creation starts and never set back, so both commands stay disabled for the
        /// rest of this instance's life.
        /// </summary>
        private bool _isEnabled;
        private bool _deleteDataChecked;
        /// <summary>
        /// Filled once by SetProposedConfiguration with +=; it starts as null, which string
        /// concatenation treats as empty.
        /// </summary>
        private string _diskModelNames;

        private IRAIDConfirmationModel _confirmationModel;
        private ProposedConfigurationViewModel _proposedArrayViewModel;
        private IResourceFetcher _resourceFetcher;
        private IToast _toast;
        private IMainContextSwitcher _mainContextSwitcher;
        #endregion

        #region Ctors
        public RAIDConfirmationViewModel(
            IContextSwitcher<RAIDContextEnum, IRAIDDataModel> contextSwitcher,
            IMainContextSwitcher mainContextSwitcher,
            IRAIDDataModel config,
            IRAIDActions actions,
            IRefreshAction refreshActions,
            Func<IRAIDDataModel, IRAIDActions, IRAIDConfirmationModel> modelCreationFunc,
            IEventAsyncAwaiter eventAwaiter,
            IToast toast,
            IResourceFetcher resourceFetcher)
        {

            _config = config;
            _contextSwitcher = contextSwitcher;
            _eventAwaiter = eventAwaiter;
            _toast = toast;
            _isEnabled = true;
            _isProgressVisible = false;
            _resourceFetcher = resourceFetcher;

            // The model is created and owned here; SetDefaultContext disposes it, so nothing
            // should use it after teardown.
            _confirmationModel = modelCreationFunc(config, actions);
            _confirmationModel.RefreshRaised += RefreshRaised;
            _isRefreshTriggered = false;
            _mainContextSwitcher = mainContextSwitcher;

            // Must run after _resourceFetcher and _config are assigned above, because it reads
            // both.
            SetProposedConfiguration();
        }
        #endregion

        #region Commands
        public RAIDContextEnum Context => RAIDContextEnum.ConfimationContext;
        public string DataTemplateResourceName => "RAIDConfirmationTemplate";

        public ICommand BackCommand
        {
            get
            {
                // A new RelayCommand is built on every get; raising PropertyChanged for
                // "BackCommand" makes bindings fetch a fresh instance whose predicate sees the
                // current _isEnabled.
                return new RelayCommand(Back, () => { return _isEnabled; });
            }
        }
        public ICommand CreateVolumeCommand
        {
            get
            {
                return new RelayCommand(CreateVolume, CanCreateVolume);
            }
        }

        public string DiskModelNames => _diskModelNames;

        public bool DeleteDataChecked
        {
            get
            {
                return _deleteDataChecked;
            }
            set
            {
                _deleteDataChecked = value;
                OnPropertyChanged("DeleteDataChecked");
                // CanCreateVolume depends on this checkbox, so the command binding must be
                // refreshed too.
                OnPropertyChanged("CreateVolumeCommand");
            }
        }


        public bool IsProgressVisible
        {
            get
            {
                return _isProgressVisible;
            }
            set
            {
                if (_isProgressVisible != value)
                {
                    _isProgressVisible = value;
                    OnPropertyChanged("IsProgressVisible");
                }
            }
        }

        public ProposedConfigurationViewModel ProposedArrayViewModel => _proposedArrayViewModel;

        private void Back()
        {
            _contextSwitcher.SwitchContext(RAIDContextEnum.ConfigContext, _config);
        }

        private bool CanCreateVolume()
        {
            // All three must hold: the model permits creation, no creation is already running, and
            // the user has confirmed that data will be deleted.
            return _confirmationModel.CanCreateVolume() && _isEnabled && DeleteDataChecked;
        }

        private async void CreateVolume()
        {
            // UI state is updated before the first await, so progress shows and both commands
            // disable before any long-running work begins.
            IsProgressVisible = true;
            _isRefreshTriggered = true;
            _isEnabled = false;
            OnPropertyChanged("BackCommand");
            OnPropertyChanged("CreateVolumeCommand");

            var (isVolumeCreated, createdVolume) = await _confirmationModel.CreateVolume();
            // A toast is sent on both success and failure; the later steps run only after a
            // successful create.
            SendCreateVolumeToast(isVolumeCreated, createdVolume);

            if (isVolumeCreated)
            {

                // Only an explicit true enables this step.
                if (_config.EnableWriteBackCache == true)
                {
                    // The policy is captured before the change so the toast can show both the old
                    // and the new value.
                    var oldCachePolicy = createdVolume.CachePolicy;
                    var (isSetWriteBackCacheSuccessful, configVolume) = await _confirmationModel.SetWriteBackCache();
                    SendWriteBackCacheToast(isSetWriteBackCacheSuccessful, configVolume, oldCachePolicy);
                }

                if (_config.InitializeParity == true)
                {
                    var (isInitializeVolumeSuccessful, initializedVolume) = await _confirmationModel.InitializeParity();
                    SendInitializeVolumeToast(isInitializeVolumeSuccessful, initializedVolume);
                }
            }
            // These run whatever the outcome: clear the flag, tear down this context, then return
            // the main view to Info.
            _isRefreshTriggered = false;
            SetDefaultContext();
            _mainContextSwitcher.SwitchMainContext(MainContextEnum.Info);
        
        }

        private void SetProposedConfiguration()
        {
            // Select is lazy, so this sequence is enumerated twice, once into the
            // ObservableCollection and once by the foreach below. Each pass creates new
            // DiskViewModel instances, so the listed disks are not the same objects as
            // SelectedDisks.
            var allDiskViewModels =  _config.SelectedDisks
                .Select(x => new DiskViewModel(x, y => new DiskPropertiesViewModel(y, _resourceFetcher), _resourceFetcher));

            _proposedArrayViewModel = new ProposedConfigurationViewModel()
            {
                Name = _config.VolumeName,
                Type = _resourceFetcher.GetEnumString(_config.RaidLevel),
                SelectedDisks = new System.Collections.ObjectModel.ObservableCollection<IDiskViewModel>(allDiskViewModels)
            };


            var addedDisks = new StringBuilder();
            addedDisks.AppendLine(_resourceFetcher.Fetch(ResourceKeys.RaidWillBeCreated));
            // Skips the preservation disk by Id. When PreservationDisk is null, the Id is compared
            // against null, so every disk with a non-null Id is listed.
            foreach (var diskViewModel in allDiskViewModels.Where(d=>d.GetModel().Id != _config.PreservationDisk?.Id))
            {
                addedDisks.AppendLine(GetDiskName(diskViewModel));
            }
            _diskModelNames += addedDisks.ToString();
        }

        private void RefreshRaised(object sender, EventArgs e)
        {
            // A refresh that arrives while creation is running is ignored; CreateVolume performs
            // the teardown itself when it finishes.
            if (_isRefreshTriggered == false)
            {
                SetDefaultContext();
            }
        }

        private void SetDefaultContext()
        {
            // Unsubscribing before Dispose keeps further events from reaching this instance.
            _confirmationModel.RefreshRaised -= RefreshRaised;
            _confirmationModel.Dispose();
            _contextSwitcher.SetDefaultContext();
        }

        private void SendCreateVolumeToast(bool isSuccessfull, IVolumeModel model)
        {
            var title = _resourceFetcher.Fetch(ResourceKeys.VolumeCreationTitle);
            // Success reads the name from the returned volume; failure falls back to the
            // configured name instead of reading the returned model.
            var message = isSuccessfull
                ? string.Format(
                    _resourceFetcher.Fetch(ResourceKeys.VolumeCreationSuccessful), model.Name)
                : string.Format(_resourceFetcher.Fetch(ResourceKeys.VolumeCreationFailed),
                    _config.VolumeName);
            _toast.SendInfo(title, message);
        }

        private void SendWriteBackCacheToast(bool isSuccessfull, IVolumeModel model,
            VolumeCachePolicyEnum oldCachePolicy)
        {
            var title = _resourceFetcher.Fetch(ResourceKeys.WriteBackTitle);
            // Item2 is the string from the TryGetEnumString result; the other element is not
            // checked.
            var oldPolicyString = _resourceFetcher.TryGetEnumString(oldCachePolicy).Item2;
            var newPolicyString = _resourceFetcher.TryGetEnumString(model.CachePolicy).Item2;
            var message = isSuccessfull
                ? string.Format(_resourceFetcher.Fetch(ResourceKeys.WriteBackSucceeded), oldPolicyString,
                    newPolicyString)
                : string.Format(_resourceFetcher.Fetch(ResourceKeys.WriteBackFailed), oldPolicyString);
            _toast.SendInfo(title, message);
        }

        private void SendInitializeVolumeToast(bool isSuccessfull, IVolumeModel model)
        {
            var title = _resourceFetcher.Fetch(ResourceKeys.InitializeTitle);
            var message = isSuccessfull
                ? string.Format(_resourceFetcher.Fetch(ResourceKeys.InitializeSucceeded), model.Name)
                : string.Format(_resourceFetcher.Fetch(ResourceKeys.InitializeFailed), model.Name);
            _toast.SendInfo(title, message);
        }

        /// <summary>
        /// Builds "&lt;type&gt; &lt;Port text&gt; &lt;address&gt; (&lt;size&gt;) " and, for a
        /// system disk, appends "(&lt;Recommended text&gt;)"; the part before that suffix ends with
        /// a space.
        /// </summary>
        private string GetDiskName(IDiskViewModel model)
        {
            var diskName = new StringBuilder();
            diskName.Append(_resourceFetcher.GetEnumString(model.GetModel().Type));
            diskName.Append(" " + _resourceFetcher.Fetch(ResourceKeys.Port) + " ");
            diskName.Append(model.Properties.DiskAddressString);
            diskName.Append(" (");
            diskName.Append(model.Properties.Size);
            diskName.Append(") ");
            if (model.GetModel().IsSystemDisk == true)
            {
                diskName.Append("(");
                diskName.Append(_resourceFetcher.Fetch(ResourceKeys.Recommended));
                diskName.Append(")");
            }
            return diskName.ToString();
        }
        #endregion
    }
}
