// Stand-in: the storage objects (disks, arrays, volumes, controllers, ports, devices, accelerated
// pairs) that the storage service and its driver would report.
using System;
using System.Collections.Generic;
using System.Linq;
using RST.Types;
using RstInterfaces.Components;
using RstInterfaces.Components.HybridDisk;
using RstInterfaces.Components.Port;
using RstInterfaces.Optane.Models;
using RstUtils;

namespace RstStubs
{
    public abstract class StorageObject
    {
        public event EventHandler Updated;

        public void RaiseUpdated() => Updated?.Invoke(this, EventArgs.Empty);
    }

    public class DiskModel : StorageObject, IDiskModel
    {
        public string Id { get; set; }
        public string Model { get; set; }
        public string SerialNumber { get; set; }
        public DiskTypeEnum Type { get; set; }
        public ControllerTypeEnum ControllerType { get; set; }
        public ulong TotalSize { get; set; }
        public int Port { get; set; }
        public bool IsSystemDisk { get; set; }
        public DiskUsageEnum Usage { get; set; }
    }

    public class ArrayModel : StorageObject, IArrayModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<DiskModel> DiskList { get; } = new List<DiskModel>();
        public List<VolumeModel> VolumeList { get; } = new List<VolumeModel>();
        public DiskTypeEnum DiskType => DiskList.Select(d => d.Type).FirstOrDefault();
        public ulong TotalSize => DiskList.Count == 0 ? 0 : (ulong)DiskList.Count * DiskList.Min(d => d.TotalSize);

        /// <summary>
        /// The raw capacity the volumes leave: a volume takes its size spread over the disks that
        /// hold data at its level, on every disk of the array.
        /// </summary>
        public ulong FreeSize
        {
            get
            {
                var used = VolumeList.Aggregate(0UL, (sum, v) => sum + RawSize(v.RaidLevel, v.TotalSize));
                return used >= TotalSize ? 0 : TotalSize - used;
            }
        }

        public IEnumerable<IDiskModel> Disks => DiskList;
        public IEnumerable<IVolumeModel> Volumes => VolumeList;

        public ulong RawSize(RaidLevelEnum level, ulong size)
        {
            var dataDisks = (ulong)Math.Max(RaidRules.DataDisks(level, DiskList.Count), 1);
            return (size + dataDisks - 1) / dataDisks * (ulong)DiskList.Count;
        }
    }

    public class VolumeModel : StorageObject, IVolumeModel
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public VolumeStateEnum State { get; set; }
        public bool IsSystemVolume { get; set; }
        public RaidLevelEnum RaidLevel { get; set; }
        public ulong TotalSize { get; set; }
        public ulong BadBlocks { get; set; }
        public uint? PhysicalSectorSize { get; set; }
        public uint? LogicalSectorSize { get; set; }
        public StripSizeEnum StripSize { get; set; }
        public bool IsInitialized { get; set; }
        public uint OperationProgress { get; set; }
        public VolumeCachePolicyEnum CachePolicy { get; set; }
        public bool? WindowsFlushingEnabled { get; set; }
        public ArrayModel ArrayModel { get; set; }
        public IArrayModel Array => ArrayModel;
        public bool IsPollingRunning { get; private set; }

        /// <summary>
        /// The service reports the running operations' progress by itself; polling is only noted.
        /// </summary>
        public void StartPolling() => IsPollingRunning = true;

        public void StopPolling() => IsPollingRunning = false;
    }

    public class ControllerModel : IControllerModel
    {
        public ControllerTypeEnum Type { get; set; }
        public bool? IsAHCIMode { get; set; }
        public IEnumerable<RaidLevelEnum> SupportedRaidLevels { get; set; }
    }

    public class SystemInfoModel : ISystemInfoModel
    {
        private readonly StorageSystem _storage;

        public SystemInfoModel(StorageSystem storage)
        {
            _storage = storage;
        }

        /// <summary>
        /// Error while a volume has failed, warning while one is degraded, else ok.
        /// </summary>
        public SystemStatusEnum SystemStatus
        {
            get
            {
                var states = _storage.Volumes.Select(v => v.State).ToList();
                return states.Contains(VolumeStateEnum.VSTE_FAILED) ? SystemStatusEnum.Error
                    : states.Contains(VolumeStateEnum.VSTE_DEGRADED) ? SystemStatusEnum.Warning
                    : SystemStatusEnum.Ok;
            }
        }

        public IEnumerable<PersistentEventsEnum> PersistentEvents => _storage.PersistentEvents;

        public string DriverVersion => _storage.Layout.DriverVersion;
    }

    public class OptaneControllerModel : StorageObject, IOptaneControllerModel
    {
        public IDiskModel FastDisk { get; set; }
        public IDiskModel SlowDisk { get; set; }
        public OptaneVolumeConcatStateEnum OptaneVolumeConcatState { get; set; }
        public bool? IsSystemVolume { get; set; }
        public uint? PhysicalSectorSize { get; set; }
        public uint? LogicalSectorSize { get; set; }
    }

    public class PortModel : IPortModel
    {
        public bool IsExternal { get; set; }
        public int PhyAddressPort { get; set; }
    }

    public class ATAPIDeviceModel : IATAPIDeviceModel
    {
        public string Model { get; set; }
        public int Port { get; set; }
    }

    public class HybridDiskModel : IHybridDiskModel
    {
        public string Name { get; set; }
        public IDiskModel FastDisk { get; set; }
        public IDiskModel SlowDisk { get; set; }
        public IOptaneControllerModel OptaneController { get; set; }
    }

    public class OptaneStatus : IOptaneStatus
    {
        public bool RequiresVMDRemap { get; set; }
        public bool IsSupported_CPU { get; set; }
        public bool IsSupported_OS { get; set; }
        public bool IsSupported_PCH { get; set; }
        public bool IsSupported_PreOs { get; set; }
        public bool HasSupported_DiskPairs { get; set; }
        public bool HasEnoughVolumeSlots { get; set; }

        public bool IsSupported => IsSupported_CPU && IsSupported_OS && IsSupported_PCH && IsSupported_PreOs && HasSupported_DiskPairs && HasEnoughVolumeSlots;
    }

    public class OptaneDiskPair : IOptaneDiskPair
    {
        public IDiskModel FastDisk { get; set; }
        public IDiskModel SlowDisk { get; set; }
        public NgsaFileCacheModeEnum FileCacheModeRecommended { get; set; }
    }

    public class OptaneStatusChangedEventArgs : EventArgs, IOptaneStatusChangedEventArgs
    {
        public OptaneStatusEnum Status { get; set; }
        public uint? Progress { get; set; }
    }
}
