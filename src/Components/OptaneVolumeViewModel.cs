/*
 * Shows the volume side of an Optane controller model: status, usable capacity, whether it is the
 * system volume, and the sector sizes, each turned into display text. The constructor subscribes
 * to the model's Updated event and fills every value once through Update. Each later event refills
 * them, and Dispose removes the subscription. The array view model creates and disposes these
 * instances on each of its rebuilds.
 */
using System;
using RstInterfaces.Base;
using RstInterfaces.Components;
using RstInterfaces.Components.Disk;
using RstInterfaces.Components.Optane;
using RstInterfaces.Utils;
using RstUtils;

namespace RstViewModels.Components
{
    public class OptaneVolumeViewModel : NotifyPropertyChanged, IOptaneVolumeViewModel
    {
        #region fields

        private bool _isSelected;
        private string _status;
        private string _type;
        private string _usableDriveCapacity;
        private string _systemVolume;
        private string _physicalSectorSize;      
        private string _logicalSectorSize;
        private string _name;

        /// <summary>
        /// These fields are assigned only in the constructor.
        /// </summary>
        private IOptaneControllerModel _model;
        private IResourceFetcher _resourceFetcher;

        #endregion

        public OptaneVolumeViewModel(IOptaneControllerModel model, IResourceFetcher resourceFetcher)
        {               
            _model = model;
            _resourceFetcher = resourceFetcher;

            _model.Updated += OnModelUpdated;

            // The name comes from a resource and is used only by ToString; no property exposes it.
            _name = _resourceFetcher.Fetch(ResourceKeys.FastDisksArrayName);
            Update();
        }

        #region properties

        /// <summary>
        /// Raises a change notice on every set, including when the value does not change.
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
        public virtual string PropertiesTemplateResourcesName => "OptaneVolumePropertiesDataTemplate";
        public virtual string DataTemplateResourcesName => "OptaneVolumeDataTempalate";
        public string Status
        {
            get => _status;
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged(nameof(Status));
                }
            }
        }
        /// <summary>
        /// The value is stored upper-cased, but the change check compares the incoming text with
        /// the stored upper-case text. So a lower-case value with the same letters is stored again
        /// and still raises a notice. Update never sets this property.
        /// </summary>
        public string Type
        {
            get => _type;
            set
            {
                if (_type != value)
                {
                    _type = value.ToUpper();
                    OnPropertyChanged(nameof(Type));
                }
            }
        }       
        public string UsableDriveCapacity
        {
            get => _usableDriveCapacity;
            set
            {
                if (_usableDriveCapacity != value)
                {
                    _usableDriveCapacity = value;
                    OnPropertyChanged(nameof(UsableDriveCapacity));
                }
            }
        }
        public string SystemVolume
        {
            get => _systemVolume;
            set
            {
                if (_systemVolume != value)
                {
                    _systemVolume = value;
                    OnPropertyChanged(nameof(SystemVolume));
                }
            }
        }        
        public string PhysicalSectorSize
        {
            get => _physicalSectorSize;
            set
            {
                if (_physicalSectorSize != value)
                {
                    _physicalSectorSize = value;
                    OnPropertyChanged(nameof(PhysicalSectorSize));
                }
            }
        }
        public string LogicalSectorSize
        {
            get => _logicalSectorSize;
            set
            {
                if (_logicalSectorSize != value)
                {
                    _logicalSectorSize = value;
                    OnPropertyChanged(nameof(LogicalSectorSize));
                }
            }
        }

        #endregion

        /// <summary>
        /// Only the event subscription is undone; the properties keep their last values.
        /// </summary>
        public void Dispose()
        {
            _model.Updated -= OnModelUpdated;
        }

        public override string ToString()
        {
            return _name;
        }

        #region protected methods

        /// <summary>
        /// Runs on every model update. Capacity is read from the slow disk; without one it shows
        /// NA, as the array does.
        /// </summary>
        protected virtual void Update()
        {
            // Status is the localized text for the model's concatenation state enum value.
            Status = _resourceFetcher.GetEnumString(_model.OptaneVolumeConcatState);
            UsableDriveCapacity = _model.SlowDisk != null ? _model.SlowDisk.TotalSize.Format() : _resourceFetcher.Fetch(ResourceKeys.NA);
            
            // Three-way mapping of the nullable flag: null gives NA, true gives Yes and false
            // gives No, each as fetched resource text.
            SystemVolume = _model.IsSystemVolume == null ? _resourceFetcher.Fetch(ResourceKeys.NA) :
                _model.IsSystemVolume == true ? _resourceFetcher.Fetch(ResourceKeys.Yes) : _resourceFetcher.Fetch(ResourceKeys.No);

            // A missing sector size shows NA. A present one is cast to ulong before Format is
            // called; for example, 512 becomes 512UL.
            PhysicalSectorSize = _model.PhysicalSectorSize.HasValue ? ((ulong)_model.PhysicalSectorSize.Value).Format() : _resourceFetcher.Fetch(ResourceKeys.NA);
            LogicalSectorSize = _model.LogicalSectorSize.HasValue ? ((ulong)_model.LogicalSectorSize.Value).Format() : _resourceFetcher.Fetch(ResourceKeys.NA);
        }
        #endregion

        #region private methods

        private void OnModelUpdated(Object sender, EventArgs e)
        {
            Update();
        }

        #endregion
    }
}
