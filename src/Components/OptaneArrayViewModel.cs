/*
 * Presents one Optane controller model as an array node that holds a disk list and a single
 * volume. The constructor subscribes to the model's Updated event and runs Update once. Each later
 * update rebuilds the contents: total size is taken from the slow disk, the old child view models
 * are disposed and cleared, and new ones are made through the injected factories. Dispose removes
 * the subscription and disposes the children.
 */
using System;
using System.Collections.ObjectModel;

using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Components.Optane;
using RstInterfaces.Utils;

using RstUtils;

namespace RstViewModels.Components
{
    public class OptaneArrayViewModel : NotifyPropertyChanged, IOptaneArrayViewModel
    {
        #region fields

        /// <summary>
        /// AvailableSpace is always formatted from this value, so it shows the same text after
        /// every update.
        /// </summary>
        private const ulong AvailableSpaceConst = 0;

        private bool _isSelected;
        private ObservableCollection<IOptaneVolumeViewModel> _volumes;
        private ObservableCollection<IDiskViewModel> _disks;
        private string _name;
        private string _totalSize;
        private string _availableSpace;
        private string _dataDiskCache;

        private readonly IOptaneControllerModel _model;
        private readonly IResourceFetcher _resourceFetcher;

        /// <summary>
        /// Factories called on each rebuild; the instances they return are owned here and disposed
        /// in ClearViewModels.
        /// </summary>
        private readonly Func<IDiskModel, IDiskViewModel> _diskViewModelFunc;
        private readonly Func<IOptaneControllerModel, IOptaneVolumeViewModel> _volumeViewModelFunc;

        #endregion

        public OptaneArrayViewModel(
            IOptaneControllerModel model,
            IResourceFetcher resourceFetcher,
            Func<IDiskModel, IDiskViewModel> diskViewModelFunc,
            Func<IOptaneControllerModel, IOptaneVolumeViewModel> volumeViewModelFunc)
        {
            _diskViewModelFunc = diskViewModelFunc;
            _volumeViewModelFunc = volumeViewModelFunc;
            _model = model;
            _resourceFetcher = resourceFetcher;
            // The collections are created once and after that only cleared and refilled, so
            // bindings keep the same objects unless the setters replace them.
            _volumes = new ObservableCollection<IOptaneVolumeViewModel>();
            _disks = new ObservableCollection<IDiskViewModel>();
            _totalSize = string.Empty;
            // The name is fetched once here and Update never changes it.
            _name = _resourceFetcher.Fetch(ResourceKeys.OptaneArrayVolume);
            // The subscription comes first, then Update fills every displayed value once without
            // waiting for an event.
            _model.Updated += OnModelUpdate;
            Update();
        }

        #region properties

        /// <summary>
        /// Raises a change notice on every set, even when the value is unchanged.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
        }
        public virtual string PropertiesTemplateResourcesName => "OptaneArrayPropertiesDataTemplate";
        public virtual string DataTemplateResourcesName => "OptaneArrayDataTemplate";
        /// <summary>
        /// The string and collection properties below raise a change notice only when the new value
        /// differs from the stored one.
        /// </summary>
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(nameof(Name));
                }
            }
        }
        public string TotalSize
        {
            get => _totalSize;
            set
            {
                if (_totalSize != value)
                {
                    _totalSize = value;
                    OnPropertyChanged(nameof(TotalSize));
                }
            }
        }
        public string AvailableSpace
        {
            get => _availableSpace;
            set
            {
                if (_availableSpace != value)
                {
                    _availableSpace = value;
                    OnPropertyChanged(nameof(AvailableSpace));
                }
            }
        }
        public string DataDiskCache
        {
            get => _dataDiskCache;
            set
            {
                if (_dataDiskCache != value)
                {
                    _dataDiskCache = value;
                    OnPropertyChanged(nameof(DataDiskCache));
                }
            }
        }
        public ObservableCollection<IOptaneVolumeViewModel> Volumes
        {
            get => _volumes;
            set
            {
                if (_volumes != value)
                {
                    _volumes = value;
                    OnPropertyChanged(nameof(Volumes));
                }
            }
        }
        public ObservableCollection<IDiskViewModel> Disks
        {
            get => _disks;
            set
            {
                if (_disks != value)
                {
                    _disks = value;
                    OnPropertyChanged(nameof(Disks));
                }
            }
        }

        #endregion

        /// <summary>
        /// Unsubscribing first means no model update can rebuild the children once they have been
        /// disposed.
        /// </summary>
        public void Dispose()
        {
            _model.Updated -= OnModelUpdate;
            ClearViewModels();
        }

        public override string ToString()
        {
            return Name;
        }

        #region protected methods

        /// <summary>
        /// Order matters: the children are disposed and cleared before new ones are made, so after
        /// each run Disks holds at most two items and Volumes exactly one. Example: a model with a
        /// fast disk and no slow disk gives the NA text for TotalSize and one item in Disks.
        /// </summary>
        protected virtual void Update()
        {
            TotalSize = _model.SlowDisk != null ? _model.SlowDisk.TotalSize.Format() : _resourceFetcher.Fetch(ResourceKeys.NA);
            ClearViewModels();
            CreateViewModels(_model.FastDisk, _model.SlowDisk, _model);
            AvailableSpace = BytesFormatter.Format(AvailableSpaceConst);
            DataDiskCache = _resourceFetcher.Fetch(ResourceKeys.DataDiskCache);
        }
        
        /// <summary>
        /// Disks are added fast first, then slow, which fixes their display order. A missing disk
        /// is left out.
        /// </summary>
        protected void CreateViewModels(IDiskModel fastDisk, IDiskModel slowDisk, IOptaneControllerModel optaneControllerModel)
        {
            if (fastDisk != null)
            {
                Disks.Add(_diskViewModelFunc(fastDisk));
            }
            if (slowDisk != null)
            {
                Disks.Add(_diskViewModelFunc(slowDisk));
            }
            // The volume is added even when both disks are missing. It is built from the same
            // controller model, so it follows the same Updated event.
            Volumes.Add(_volumeViewModelFunc(optaneControllerModel));
        }

        /// <summary>
        /// Each child is disposed before the lists are cleared, so volume view models drop their
        /// own model subscriptions; without this, discarded volumes would keep updating.
        /// </summary>
        private void ClearViewModels()
        {
            foreach (var volume in _volumes)
            {
                volume.Dispose();
            }
            foreach (var disk in _disks)
            {
                disk.Dispose();
            }
            _volumes.Clear();
            _disks.Clear();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Subscribed in the constructor and removed in Dispose, so the array follows its model.
        /// </summary>
        private void OnModelUpdate(Object sender, EventArgs e)
        {
            Update();
        }

        #endregion
    }
}
