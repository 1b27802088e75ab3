// Stand-in: the storage service and its driver. It holds the layout's storage objects, does each
// action on them and raises Updated and Reload as the storage changes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces;
using RstInterfaces.ActivityManagement;
using RstInterfaces.Components;
using RstInterfaces.Components.HybridDisk;
using RstInterfaces.Components.Port;
using RstInterfaces.Manage;
using RstInterfaces.RAID;
using RstUtils;

namespace RstStubs
{
    public class Activity<TArgs> : IActivity<TArgs>
    {
        private readonly Func<TArgs, bool> _run;

        public Activity(Func<TArgs, bool> run)
        {
            _run = run;
        }

        public bool IsSupported => true;

        public Task<bool> InvokeAsyc(TArgs args) => Task.FromResult(_run(args));
    }

    public class StorageSystem : IManageModel, IVolumeActions, IDiskActions, IArrayActions, ISystemActions, IRAIDActions, IRefreshAction, IEventAsyncAwaiter
    {
        private readonly object _lock = new object();
        private readonly Dictionary<VolumeModel, CancellationTokenSource> _operations = new Dictionary<VolumeModel, CancellationTokenSource>();
        private int _nextId;

        public StorageSystem(Layout layout)
        {
            Layout = layout;
            Controllers = layout.Controllers.Select(c => new ControllerModel { Type = c.Type, IsAHCIMode = c.AhciMode, SupportedRaidLevels = c.RaidLevels }).ToList();
            DiskList = layout.Disks.Select(d => new DiskModel
            {
                Id = d.Id, Model = d.Model, SerialNumber = d.Serial, Type = d.Type, ControllerType = d.Controller,
                TotalSize = ToBytes(d.SizeGiB), Port = d.Port, IsSystemDisk = d.SystemDisk, Usage = d.Usage
            }).ToList();
            foreach (var a in layout.Arrays)
            {
                var array = new ArrayModel { Id = NewId("array"), Name = a.Name };
                array.DiskList.AddRange(a.Disks.Select(FindDisk));
                array.VolumeList.AddRange(a.Volumes.Select(v => new VolumeModel
                {
                    Id = NewId("volume"), Name = v.Name, RaidLevel = v.Level, State = v.State, TotalSize = ToBytes(v.SizeGiB), StripSize = v.Strip,
                    CachePolicy = v.CachePolicy, IsInitialized = v.Initialized, OperationProgress = v.Progress, BadBlocks = v.BadBlocks,
                    PhysicalSectorSize = v.PhysicalSectorSize, LogicalSectorSize = v.LogicalSectorSize, WindowsFlushingEnabled = v.WriteCacheBufferFlushing,
                    IsSystemVolume = v.SystemVolume, ArrayModel = array
                }));
                ArrayList.Add(array);
            }
            EmptyPorts = layout.EmptyPorts.Select(p => new PortModel { PhyAddressPort = p.Port, IsExternal = p.External }).ToList();
            ATAPIDevices = layout.AtapiDevices.Select(d => new ATAPIDeviceModel { Model = d.Model, Port = d.Port }).ToList();
            OptaneControllerList = layout.AcceleratedPairs.Select(p => new OptaneControllerModel
            {
                FastDisk = FindDisk(p.FastDisk), SlowDisk = FindDisk(p.SlowDisk), OptaneVolumeConcatState = p.State,
                IsSystemVolume = p.SystemVolume, PhysicalSectorSize = p.PhysicalSectorSize, LogicalSectorSize = p.LogicalSectorSize
            }).ToList();
            HybridDisks = layout.HybridDisks.Select(h => new HybridDiskModel
            {
                Name = h.Name, FastDisk = FindDisk(h.FastDisk), SlowDisk = FindDisk(h.SlowDisk),
                OptaneController = h.Accelerated ? new OptaneControllerModel { FastDisk = FindDisk(h.FastDisk), SlowDisk = FindDisk(h.SlowDisk) } : null
            }).ToList();
            PersistentEvents = layout.PersistentEvents.ToList();
            SystemInfo = new SystemInfoModel(this);

            RenameVolumeAction = new Activity<(IVolumeModel volume, string name)>(a => Change(a.volume, v => !string.IsNullOrWhiteSpace(a.name), v => v.Name = a.name));
            DeleteVolumeAction = new Activity<IVolumeModel>(DeleteVolume);
            InitializeVolumeAction = new Activity<IVolumeModel>(v => StartOperation(v, VolumeStateEnum.VSTE_INITIALIZED, m => !m.IsInitialized, m => m.IsInitialized = true));
            VerifyVolumeAction = new Activity<IVolumeModel>(v => StartOperation(v, VolumeStateEnum.VSTE_VERIFIED_REPAIR, m => true, m => { }));
            CancelVolumeAction = new Activity<IVolumeModel>(CancelOperation);
            MarkAsNormalAction = new Activity<IVolumeModel>(a => Change(a, v => v.State == VolumeStateEnum.VSTE_FAILED, v => v.State = VolumeStateEnum.VSTE_NORMAL));
            SetVolumeCachePolicyAction = new Activity<(IVolumeModel volume, VolumeCachePolicyEnum policy)>(a => Change(a.volume, v => true, v => v.CachePolicy = a.policy));
            SetVolumeWindowFlushingAction = new Activity<(IVolumeModel volume, bool enabled)>(a => Change(a.volume, v => v.WindowsFlushingEnabled.HasValue, v => v.WindowsFlushingEnabled = a.enabled));
            VolumeExpandAction = new Activity<(IVolumeModel volume, ulong size)>(a => StartOperation(a.volume, VolumeStateEnum.VSTE_MIGRATION,
                v => a.size > v.TotalSize && v.ArrayModel.RawSize(v.RaidLevel, a.size - v.TotalSize) <= v.ArrayModel.FreeSize, v => v.TotalSize = a.size));
            VolumeRaidChangeAction = new Activity<(IVolumeModel volume, RaidLevelEnum level)>(a => StartOperation(a.volume, VolumeStateEnum.VSTE_MIGRATION,
                v => v.RaidLevel != a.level && RaidRules.IsLevelAllowed(a.level, v.ArrayModel.DiskList.Count) && IsLevelSupported(a.level), v => v.RaidLevel = a.level));
            RebuildVolumeAction = new Activity<(IVolumeModel volume, IDiskModel disk)>(RebuildVolume);
            MarkAsSpare = new Activity<IDiskModel>(d => ChangeDisk(d, m => m.Usage == DiskUsageEnum.Free && !m.IsSystemDisk, DiskUsageEnum.Spare));
            ClearMetadata = new Activity<IDiskModel>(d => ChangeDisk(d, m => m.Usage == DiskUsageEnum.Spare, DiskUsageEnum.Free));
            AddDiskAction = new Activity<(IArrayModel array, IDiskModel disk)>(AddDisk);
            AddVolumeAction = new Activity<(IArrayModel array, string name, RaidLevelEnum level, ulong size)>(a => AddVolume((ArrayModel)a.array, a.name, a.level, a.size, StripSizeEnum.Size16KB) != null);
            ResetPerisitentEventAction = new Activity<PersistentEventsEnum>(ResetPersistentEvent);
        }

        public event EventHandler Reload;

        public Layout Layout { get; }
        public List<ControllerModel> Controllers { get; }
        public List<DiskModel> DiskList { get; }
        public List<ArrayModel> ArrayList { get; } = new List<ArrayModel>();
        public List<OptaneControllerModel> OptaneControllerList { get; }
        public List<PersistentEventsEnum> PersistentEvents { get; }
        public SystemInfoModel SystemInfo { get; }
        public IEnumerable<VolumeModel> Volumes => ArrayList.SelectMany(a => a.VolumeList);

        #region IManageModel
        public IEnumerable<IArrayModel> Arrays => ArrayList.ToList();
        public IEnumerable<IDiskModel> Disks => DiskList.ToList();
        public IEnumerable<IPortModel> EmptyPorts { get; }
        public IEnumerable<IOptaneControllerModel> OptaneControllers => OptaneControllerList.ToList();
        public IEnumerable<IHybridDiskModel> HybridDisks { get; }
        public IEnumerable<IATAPIDeviceModel> ATAPIDevices { get; }
        #endregion

        #region actions
        public bool IsBusy { get { lock (_lock) return _operations.Count > 0; } }
        public IActivity<(IVolumeModel volume, string name)> RenameVolumeAction { get; }
        public IActivity<IVolumeModel> DeleteVolumeAction { get; }
        public IActivity<IVolumeModel> InitializeVolumeAction { get; }
        public IActivity<IVolumeModel> VerifyVolumeAction { get; }
        public IActivity<IVolumeModel> CancelVolumeAction { get; }
        public IActivity<IVolumeModel> MarkAsNormalAction { get; }
        public IActivity<(IVolumeModel volume, VolumeCachePolicyEnum policy)> SetVolumeCachePolicyAction { get; }
        public IActivity<(IVolumeModel volume, bool enabled)> SetVolumeWindowFlushingAction { get; }
        public IActivity<(IVolumeModel volume, ulong size)> VolumeExpandAction { get; }
        public IActivity<(IVolumeModel volume, RaidLevelEnum level)> VolumeRaidChangeAction { get; }
        public IActivity<(IVolumeModel volume, IDiskModel disk)> RebuildVolumeAction { get; }
        public IActivity<IDiskModel> MarkAsSpare { get; }
        public IActivity<IDiskModel> ClearMetadata { get; }
        public IActivity<(IArrayModel array, IDiskModel disk)> AddDiskAction { get; }
        public IActivity<(IArrayModel array, string name, RaidLevelEnum level, ulong size)> AddVolumeAction { get; }
        public IActivity<PersistentEventsEnum> ResetPerisitentEventAction { get; }
        #endregion

        #region IRAIDActions
        /// <summary>
        /// Makes a new array of the chosen disks with one volume; a kept disk's data moves into
        /// the volume through a migration.
        /// </summary>
        public Task<IVolumeModel> CreateVolume(IRAIDDataModel config)
        {
            VolumeModel volume = null;
            lock (_lock)
            {
                var disks = config.SelectedDisks.Select(d => FindDisk(d.Id)).ToList();
                var canCreate = disks.All(d => d != null && (d.Usage == DiskUsageEnum.Free || d == FindDisk(config.PreservationDisk?.Id)))
                    && disks.Select(d => d.Type).Distinct().Count() == 1
                    && RaidRules.IsLevelAllowed(config.RaidLevel, disks.Count) && IsLevelSupported(config.RaidLevel)
                    && disks.All(d => !d.IsSystemDisk || d == FindDisk(config.PreservationDisk?.Id));
                if (canCreate)
                {
                    var array = new ArrayModel { Id = NewId("array"), Name = "Array_" + ArrayList.Count.ToString("0000") };
                    array.DiskList.AddRange(disks);
                    volume = AddVolume(array, config.VolumeName, config.RaidLevel, config.Size, config.StripSize);
                    if (volume != null)
                    {
                        disks.ForEach(d => d.Usage = DiskUsageEnum.ArrayMember);
                        volume.IsSystemVolume = disks.Any(d => d.IsSystemDisk);
                        ArrayList.Add(array);
                    }
                }
            }
            if (volume != null && config.PreservationDisk != null)
            {
                StartOperation(volume, VolumeStateEnum.VSTE_MIGRATION, v => true, v => { });
            }
            Changed();
            return Task.FromResult<IVolumeModel>(volume);
        }

        public Task<bool> SetWriteBackCache(IVolumeModel volume) => SetVolumeCachePolicyAction.InvokeAsyc((volume, VolumeCachePolicyEnum.WriteBack));

        public Task<bool> InitializeParity(IVolumeModel volume) => InitializeVolumeAction.InvokeAsyc(volume);
        #endregion

        public DiskModel FindDisk(string id) => DiskList.FirstOrDefault(d => d.Id == id);

        public bool IsLevelSupported(RaidLevelEnum level) => Controllers.Any(c => c.IsAHCIMode != true && c.SupportedRaidLevels.Contains(level));

        public void Changed() => Reload?.Invoke(this, EventArgs.Empty);

        private static ulong ToBytes(double gib) => (ulong)(gib * RaidRules.GiB);

        private string NewId(string kind) => kind + Interlocked.Increment(ref _nextId);

        private VolumeModel Find(IVolumeModel volume) => Volumes.FirstOrDefault(v => v.Id == volume?.Id);

        /// <summary>
        /// Changes a volume at once when it is present, not busy and allowed.
        /// </summary>
        private bool Change(IVolumeModel volume, Func<VolumeModel, bool> isAllowed, Action<VolumeModel> change)
        {
            VolumeModel model;
            lock (_lock)
            {
                model = Find(volume);
                if (model == null || _operations.ContainsKey(model) || !isAllowed(model))
                {
                    return false;
                }
                change(model);
            }
            model.RaiseUpdated();
            Changed();
            return true;
        }

        private bool ChangeDisk(IDiskModel disk, Func<DiskModel, bool> isAllowed, DiskUsageEnum usage)
        {
            var model = FindDisk(disk?.Id);
            lock (_lock)
            {
                if (model == null || !isAllowed(model))
                {
                    return false;
                }
                model.Usage = usage;
            }
            model.RaiseUpdated();
            Changed();
            return true;
        }

        /// <summary>
        /// Starts a long operation: the volume takes the operation's state and its progress runs
        /// up to 100 in ten steps, then the change is made and the volume is normal again.
        /// </summary>
        private bool StartOperation(IVolumeModel volume, VolumeStateEnum state, Func<VolumeModel, bool> isAllowed, Action<VolumeModel> complete)
        {
            var cancellation = new CancellationTokenSource();
            var started = Change(volume, v => (v.State == VolumeStateEnum.VSTE_NORMAL || state == VolumeStateEnum.VSTE_REBUILDING) && isAllowed(v), v =>
            {
                v.State = state;
                v.OperationProgress = 0;
                _operations[v] = cancellation;
            });
            if (started)
            {
                var model = Find(volume);
                Task.Run(() => RunOperation(model, cancellation.Token, complete));
            }
            return started;
        }

        private async Task RunOperation(VolumeModel volume, CancellationToken cancellation, Action<VolumeModel> complete)
        {
            for (uint progress = 10; progress <= 100; progress += 10)
            {
                await Task.Delay(Layout.OperationStepMilliseconds);
                lock (_lock)
                {
                    if (cancellation.IsCancellationRequested)
                    {
                        return;
                    }
                    volume.OperationProgress = progress;
                }
                volume.RaiseUpdated();
            }
            lock (_lock)
            {
                complete(volume);
                volume.State = VolumeStateEnum.VSTE_NORMAL;
                volume.OperationProgress = 0;
                _operations.Remove(volume);
            }
            volume.RaiseUpdated();
            Changed();
        }

        /// <summary>
        /// Stops a running verification or initialization; a rebuild or migration goes on.
        /// </summary>
        private bool CancelOperation(IVolumeModel volume)
        {
            VolumeModel model;
            lock (_lock)
            {
                model = Find(volume);
                if (model == null || !_operations.TryGetValue(model, out var cancellation)
                    || (model.State != VolumeStateEnum.VSTE_VERIFIED_REPAIR && model.State != VolumeStateEnum.VSTE_INITIALIZED))
                {
                    return false;
                }
                cancellation.Cancel();
                _operations.Remove(model);
                model.State = VolumeStateEnum.VSTE_NORMAL;
                model.OperationProgress = 0;
            }
            model.RaiseUpdated();
            Changed();
            return true;
        }

        /// <summary>
        /// Removes the volume; an array left without volumes is removed and its disks are free.
        /// </summary>
        private bool DeleteVolume(IVolumeModel volume)
        {
            lock (_lock)
            {
                var model = Find(volume);
                if (model == null || _operations.ContainsKey(model))
                {
                    return false;
                }
                var array = model.ArrayModel;
                array.VolumeList.Remove(model);
                if (array.VolumeList.Count == 0)
                {
                    ArrayList.Remove(array);
                    array.DiskList.ForEach(d => d.Usage = DiskUsageEnum.Free);
                }
            }
            Changed();
            return true;
        }

        /// <summary>
        /// A free or spare disk of the volume's type, as large as the array's disks, takes the
        /// missing member's place and the volume is rebuilt onto it.
        /// </summary>
        private bool RebuildVolume((IVolumeModel volume, IDiskModel disk) args)
        {
            var disk = FindDisk(args.disk?.Id);
            var volume = Find(args.volume);
            lock (_lock)
            {
                if (disk == null || volume == null || volume.State != VolumeStateEnum.VSTE_DEGRADED || disk.Usage == DiskUsageEnum.ArrayMember
                    || disk.Type != volume.ArrayModel.DiskType || disk.TotalSize < volume.ArrayModel.DiskList.Min(d => d.TotalSize))
                {
                    return false;
                }
            }
            return StartOperation(volume, VolumeStateEnum.VSTE_REBUILDING, v => true, v => { })
                && AddMember(volume.ArrayModel, disk);
        }

        /// <summary>
        /// A free disk of the array's type joins it when every volume's level allows one more
        /// disk; the volumes then migrate onto it.
        /// </summary>
        private bool AddDisk((IArrayModel array, IDiskModel disk) args)
        {
            var disk = FindDisk(args.disk?.Id);
            var array = ArrayList.FirstOrDefault(a => a.Id == args.array?.Id);
            if (disk == null || array == null || disk.Usage != DiskUsageEnum.Free || disk.IsSystemDisk || disk.Type != array.DiskType
                || array.VolumeList.Any(v => !RaidRules.IsLevelAllowed(v.RaidLevel, array.DiskList.Count + 1) || v.State != VolumeStateEnum.VSTE_NORMAL))
            {
                return false;
            }
            AddMember(array, disk);
            array.VolumeList.ForEach(v => StartOperation(v, VolumeStateEnum.VSTE_MIGRATION, m => true, m => { }));
            return true;
        }

        private bool AddMember(ArrayModel array, DiskModel disk)
        {
            lock (_lock)
            {
                disk.Usage = DiskUsageEnum.ArrayMember;
                array.DiskList.Add(disk);
            }
            disk.RaiseUpdated();
            array.RaiseUpdated();
            Changed();
            return true;
        }

        /// <summary>
        /// A new normal volume in the array's free space, while the array holds fewer than two.
        /// </summary>
        private VolumeModel AddVolume(ArrayModel array, string name, RaidLevelEnum level, ulong size, StripSizeEnum stripSize)
        {
            if (array == null || string.IsNullOrWhiteSpace(name) || size == 0 || array.VolumeList.Count >= 2
                || !RaidRules.IsLevelAllowed(level, array.DiskList.Count) || array.RawSize(level, size) > array.FreeSize)
            {
                return null;
            }
            var volume = new VolumeModel
            {
                Id = NewId("volume"), Name = name, RaidLevel = level, State = VolumeStateEnum.VSTE_NORMAL, TotalSize = size, StripSize = stripSize,
                IsInitialized = level != RaidLevelEnum.Raid5, PhysicalSectorSize = 4096, LogicalSectorSize = 512, WindowsFlushingEnabled = true, ArrayModel = array
            };
            lock (_lock)
            {
                array.VolumeList.Add(volume);
            }
            array.RaiseUpdated();
            Changed();
            return volume;
        }

        private bool ResetPersistentEvent(PersistentEventsEnum persistentEvent)
        {
            bool removed;
            lock (_lock)
            {
                removed = PersistentEvents.Remove(persistentEvent);
            }
            Changed();
            return removed;
        }
    }
}
