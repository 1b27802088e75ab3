using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Components;
using RstInterfaces.Manage;
using RstInterfaces.RAID;
using RstUtils;

namespace RstModels
{
    /// <summary>
    /// What the Create RAID volume wizard carries from step to step.
    /// </summary>
    public class RAIDDataModel : IRAIDDataModel
    {
        public string VolumeName { get; set; } = "Volume_0000";
        public DiskTypeEnum BusType { get; set; }
        public RaidLevelEnum RaidLevel { get; set; }
        public IList<IDiskModel> SelectedDisks { get; } = new List<IDiskModel>();
        public IDiskModel PreservationDisk { get; set; }
        public ulong Size { get; set; }
        public StripSizeEnum StripSize { get; set; } = StripSizeEnum.Size16KB;
        public bool? EnableWriteBackCache { get; set; }
        public bool InitializeParity { get; set; }
    }

    /// <summary>
    /// The select-type step: the buses that have free disks, the RAID levels the controllers
    /// of a bus support, and which of them the free disks on that bus allow.
    /// </summary>
    public class RAIDSelectionModel : IRAIDSelectionModel
    {
        private readonly IRAIDDataModel _data;
        private readonly List<IDiskModel> _freeDisks;
        private readonly List<IControllerModel> _controllers;

        public RAIDSelectionModel(IRAIDDataModel data, IEnumerable<IDiskModel> disks, IEnumerable<IControllerModel> controllers)
        {
            data.ThrowOnNull(nameof(data));
            _data = data;
            _freeDisks = disks.Where(d => d.Usage == DiskUsageEnum.Free).ToList();
            _controllers = controllers.ToList();
            BusType = IsBusSupported(data.BusType) ? data.BusType : AvailableBuses.Where(IsBusSupported).DefaultIfEmpty(data.BusType).First();
            SelectedRaidLevel = IsRaidEnable(data.RaidLevel) ? data.RaidLevel : SupportedRaidLevels.Where(IsRaidEnable).Cast<RaidLevelEnum?>().FirstOrDefault();
        }

        public string VolumeName
        {
            get => _data.VolumeName;
            set => _data.VolumeName = value;
        }

        public IEnumerable<DiskTypeEnum> AvailableBuses => _freeDisks.Select(d => d.Type).Distinct().OrderBy(t => t);

        public DiskTypeEnum BusType { get; set; }

        /// <summary>
        /// The levels of the RAID-mode controllers that the bus's free disks are on.
        /// </summary>
        public IEnumerable<RaidLevelEnum> SupportedRaidLevels => BusControllers(BusType).SelectMany(c => c.SupportedRaidLevels).Distinct().OrderBy(l => l);

        public RaidLevelEnum? SelectedRaidLevel { get; set; }

        /// <summary>
        /// A bus supports RAID when it has two free disks on a RAID-mode controller.
        /// </summary>
        public bool IsBusSupported(DiskTypeEnum bus) => FreeDisks(bus).Count() >= 2 && BusControllers(bus).Any();

        /// <summary>
        /// A level is allowed when the bus's free disks are enough for it.
        /// </summary>
        public bool IsRaidEnable(RaidLevelEnum level)
        {
            var count = FreeDisks(BusType).Count();
            return SupportedRaidLevels.Contains(level) && Enumerable.Range(1, count).Any(n => RaidRules.IsLevelAllowed(level, n));
        }

        /// <summary>
        /// Writes the choices into the wizard data; another bus or level drops the disks chosen
        /// before.
        /// </summary>
        public IRAIDDataModel UpdateConfig()
        {
            if (_data.BusType != BusType || _data.RaidLevel != SelectedRaidLevel)
            {
                _data.SelectedDisks.Clear();
                _data.PreservationDisk = null;
                _data.Size = 0;
            }
            _data.BusType = BusType;
            _data.RaidLevel = SelectedRaidLevel ?? _data.RaidLevel;
            return _data;
        }

        private IEnumerable<IDiskModel> FreeDisks(DiskTypeEnum bus) => _freeDisks.Where(d => d.Type == bus);

        private IEnumerable<IControllerModel> BusControllers(DiskTypeEnum bus)
        {
            var controllerTypes = FreeDisks(bus).Select(d => d.ControllerType).Distinct().ToList();
            return _controllers.Where(c => c.IsAHCIMode != true && controllerTypes.Contains(c.Type));
        }
    }

    /// <summary>
    /// The configuration step: the disks, the disk whose data is kept, the size, the strip size,
    /// write-back cache and parity initialization, under the rules of the chosen level.
    /// </summary>
    public class RAIDConfigurationModel : IRAIDConfigurationModel
    {
        private static readonly Dictionary<RaidLevelEnum, StripSizeEnum[]> _stripSizes = new Dictionary<RaidLevelEnum, StripSizeEnum[]>
        {
            { RaidLevelEnum.Raid0, new[] { StripSizeEnum.Size4KB, StripSizeEnum.Size8KB, StripSizeEnum.Size16KB, StripSizeEnum.Size32KB, StripSizeEnum.Size64KB, StripSizeEnum.Size128KB } },
            { RaidLevelEnum.Raid1, new StripSizeEnum[0] },
            { RaidLevelEnum.Raid10, new[] { StripSizeEnum.Size4KB, StripSizeEnum.Size8KB, StripSizeEnum.Size16KB, StripSizeEnum.Size32KB, StripSizeEnum.Size64KB } },
            { RaidLevelEnum.Raid5, new[] { StripSizeEnum.Size16KB, StripSizeEnum.Size32KB, StripSizeEnum.Size64KB, StripSizeEnum.Size128KB } }
        };

        private readonly IRAIDDataModel _data;

        public RAIDConfigurationModel(IRAIDDataModel data, IEnumerable<IDiskModel> disks)
        {
            data.ThrowOnNull(nameof(data));
            _data = data;
            AvailableDisks = disks.Where(d => d.Usage == DiskUsageEnum.Free && d.Type == data.BusType).OrderBy(d => d.Port).ToList();
            var chosen = data.SelectedDisks.Where(s => AvailableDisks.Any(d => d.Id == s.Id)).ToList();
            data.SelectedDisks.Clear();
            chosen.ForEach(data.SelectedDisks.Add);
            if (!AvailableStripSizes.Contains(data.StripSize) && AvailableStripSizes.Any())
            {
                data.StripSize = data.RaidLevel == RaidLevelEnum.Raid0 ? StripSizeEnum.Size16KB : StripSizeEnum.Size64KB;
            }
            // Coming back from the confirmation keeps the size chosen before.
            var size = data.Size;
            Update();
            SetVolumeSize(size == 0 ? MaxVolumeSize : size);
        }

        public string VolumeName => _data.VolumeName;
        public RaidLevelEnum SelectedRaidLevel => _data.RaidLevel;
        public IEnumerable<IDiskModel> AvailableDisks { get; }
        public IEnumerable<IDiskModel> SelectedDisks => _data.SelectedDisks;

        /// <summary>
        /// A chosen disk can always be let go; another can join while the level takes more disks
        /// (RAID 1 two, RAID 10 four) and, for the system disk, while none is chosen yet.
        /// </summary>
        public bool CanBeSelected(IDiskModel disk)
        {
            if (_data.SelectedDisks.Contains(disk))
            {
                return true;
            }
            var maxDisks = _data.RaidLevel == RaidLevelEnum.Raid1 ? 2 : _data.RaidLevel == RaidLevelEnum.Raid10 ? 4 : int.MaxValue;
            return _data.SelectedDisks.Count < maxDisks && !(disk.IsSystemDisk && IsSystemDiskSelected);
        }

        public void SelectDisk(IDiskModel disk)
        {
            if (!_data.SelectedDisks.Contains(disk) && AvailableDisks.Contains(disk) && CanBeSelected(disk))
            {
                _data.SelectedDisks.Add(disk);
                Update();
            }
        }

        public void DeselectDisk(IDiskModel disk)
        {
            if (_data.SelectedDisks.Remove(disk))
            {
                Update();
            }
        }

        public bool IsNotEnoughDisks => !RaidRules.IsLevelAllowed(_data.RaidLevel, _data.SelectedDisks.Count);

        public bool IsDataPreservationEnabled => !IsNotEnoughDisks;

        /// <summary>
        /// A chosen disk whose data fits into the volume; with the system disk chosen, only it.
        /// </summary>
        public IEnumerable<IDiskModel> PreservableDisks => IsNotEnoughDisks ? Enumerable.Empty<IDiskModel>()
            : _data.SelectedDisks.Where(d => (!IsSystemDiskSelected || d.IsSystemDisk) && d.TotalSize <= MaxVolumeSize).ToList();

        public IDiskModel PreservedDisk => _data.PreservationDisk;

        public void SetPreservedDisk(IDiskModel disk)
        {
            _data.PreservationDisk = disk;
            Update();
        }

        public bool IsSystemDiskSelected => _data.SelectedDisks.Any(d => d.IsSystemDisk);

        public bool IsVolumeSizeChangeEnable => !IsNotEnoughDisks && MaxVolumeSize > MinVolumeSize;

        public ulong VolumeSize => _data.Size;

        /// <summary>
        /// RAID 0: disks x smallest; RAID 1: smallest; RAID 10: 2 x smallest of four; RAID 5:
        /// (disks - 1) x smallest.
        /// </summary>
        public ulong MaxVolumeSize => IsNotEnoughDisks ? 0
            : RaidRules.MaxVolumeSize(_data.RaidLevel, _data.SelectedDisks.Count, _data.SelectedDisks.Min(d => d.TotalSize));

        /// <summary>
        /// The kept disk's data must fit; otherwise one slider step.
        /// </summary>
        public ulong MinVolumeSize => IsNotEnoughDisks ? 0 : Math.Min(MaxVolumeSize, PreservedDisk?.TotalSize ?? RaidRules.GiB);

        public void SetVolumeSize(ulong size)
        {
            _data.Size = Math.Max(MinVolumeSize, Math.Min(MaxVolumeSize, size));
        }

        public bool IsStripSizeSupported => AvailableStripSizes.Any();
        public bool IsStripSizeEnabled => IsStripSizeSupported && !IsNotEnoughDisks;
        public IEnumerable<StripSizeEnum> AvailableStripSizes => _stripSizes[_data.RaidLevel];
        public StripSizeEnum SelectedStripSize => _data.StripSize;

        public void SetStripSize(StripSizeEnum stripSize)
        {
            if (AvailableStripSizes.Contains(stripSize))
            {
                _data.StripSize = stripSize;
            }
        }

        public bool IsWriteBackCacheSupported => !IsNotEnoughDisks;
        public bool? IsWriteBackCacheChecked => _data.EnableWriteBackCache;

        public void SetWriteBackCache(bool? enable)
        {
            _data.EnableWriteBackCache = IsWriteBackCacheSupported ? enable : false;
        }

        /// <summary>
        /// Parity is initialized for RAID 5 only, and not while kept data migrates into it.
        /// </summary>
        public bool IsInitializationParitySupported => _data.RaidLevel == RaidLevelEnum.Raid5;
        public bool IsInitializationParityEnable => IsInitializationParitySupported && PreservedDisk == null && !IsNotEnoughDisks;
        public bool IsInitializationParityChecked => _data.InitializeParity;

        public void SetVolumeInitialization(bool initialize)
        {
            _data.InitializeParity = initialize && IsInitializationParityEnable;
        }

        public bool CanGetConfig() => !IsNotEnoughDisks && !string.IsNullOrWhiteSpace(_data.VolumeName)
            && VolumeSize >= MinVolumeSize && VolumeSize <= MaxVolumeSize && VolumeSize > 0
            && (!IsSystemDiskSelected || (PreservedDisk != null && PreservedDisk.IsSystemDisk));

        public IRAIDDataModel GetConfig() => _data;

        /// <summary>
        /// Drops the disks, the kept disk and the size, keeping the name, bus and level.
        /// </summary>
        public IRAIDDataModel ResetConfig()
        {
            _data.SelectedDisks.Clear();
            _data.PreservationDisk = null;
            _data.Size = 0;
            return _data;
        }

        /// <summary>
        /// After each change of the disks: a kept disk must still be preservable (the system
        /// disk always is kept), and the size is the largest the disks allow.
        /// </summary>
        private void Update()
        {
            var preservable = PreservableDisks.ToList();
            if (IsSystemDiskSelected)
            {
                _data.PreservationDisk = preservable.FirstOrDefault();
            }
            else if (_data.PreservationDisk != null && !preservable.Contains(_data.PreservationDisk))
            {
                _data.PreservationDisk = null;
            }
            _data.Size = MaxVolumeSize;
            SetVolumeInitialization(_data.InitializeParity);
        }
    }

    /// <summary>
    /// The confirmation step: creates the volume, then sets write-back cache and initializes
    /// parity on it. RefreshRaised tells of each change of the storage until Dispose.
    /// </summary>
    public class RAIDConfirmationModel : IRAIDConfirmationModel
    {
        private readonly IRAIDDataModel _data;
        private readonly IRAIDActions _actions;
        private readonly IManageModel _manageModel;
        private IVolumeModel _volume;

        public RAIDConfirmationModel(IRAIDDataModel data, IRAIDActions actions, IManageModel manageModel)
        {
            data.ThrowOnNull(nameof(data));
            actions.ThrowOnNull(nameof(actions));
            manageModel.ThrowOnNull(nameof(manageModel));
            _data = data;
            _actions = actions;
            _manageModel = manageModel;
            _manageModel.Reload += OnReload;
        }

        public event EventHandler RefreshRaised;

        public bool CanCreateVolume() => _volume == null && RaidRules.IsLevelAllowed(_data.RaidLevel, _data.SelectedDisks.Count) && _data.Size > 0;

        public async Task<(bool, IVolumeModel)> CreateVolume()
        {
            _volume = await _actions.CreateVolume(_data);
            return (_volume != null, _volume);
        }

        public async Task<(bool, IVolumeModel)> SetWriteBackCache()
            => (_volume != null && await _actions.SetWriteBackCache(_volume), _volume);

        public async Task<(bool, IVolumeModel)> InitializeParity()
            => (_volume != null && await _actions.InitializeParity(_volume), _volume);

        public void Dispose()
        {
            _manageModel.Reload -= OnReload;
        }

        private void OnReload(object sender, EventArgs e) => RefreshRaised?.Invoke(this, EventArgs.Empty);
    }
}
