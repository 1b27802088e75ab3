// Stand-in: the cache acceleration as the storage service runs it: its support checks, the disk
// pair it recommends, enabling and disabling with progress, and the reboot that finishes them.
using System;
using System.Linq;
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces.Components.HybridDisk;
using RstInterfaces.Exceptions;
using RstInterfaces.Optane.Models;

namespace RstStubs
{
    public class OptaneModel : IOptaneModel
    {
        private readonly StorageSystem _storage;
        private readonly HostSystem _host;
        private OptaneStatusEnum _status;
        private OptaneDiskPair _enabledPair;
        private NgsaFileCacheModeEnum? _mode;

        public OptaneModel(StorageSystem storage, HostSystem host)
        {
            _storage = storage;
            _host = host;
            _status = storage.Layout.Acceleration.Status;
            var pair = storage.OptaneControllerList.FirstOrDefault();
            if (_status == OptaneStatusEnum.ENABLED && pair != null)
            {
                _enabledPair = new OptaneDiskPair { FastDisk = pair.FastDisk, SlowDisk = pair.SlowDisk };
            }
        }

        public event EventHandler<IOptaneStatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// The checks the service ran; null when the layout gives none.
        /// </summary>
        public IOptaneStatus OptaneStatus => Support == null ? null : new OptaneStatus
        {
            RequiresVMDRemap = _storage.Layout.Acceleration.RequiresVmdRemap,
            IsSupported_CPU = Support.Cpu,
            IsSupported_OS = Support.Os,
            IsSupported_PCH = Support.Pch,
            IsSupported_PreOs = Support.PreOs,
            HasEnoughVolumeSlots = Support.VolumeSlots,
            HasSupported_DiskPairs = SelectedDiskPair != null
        };

        /// <summary>
        /// While idle, acceleration that fails a check is not supported.
        /// </summary>
        public OptaneStatusEnum Status => _status == OptaneStatusEnum.IDLE && (OptaneStatus as OptaneStatus)?.IsSupported != true ? OptaneStatusEnum.NOT_SUPPORTED : _status;

        /// <summary>
        /// The enabled pair, else the smallest free NVMe disk with a larger free disk of another
        /// type, the system disk first. The system disk is accelerated for responsiveness.
        /// </summary>
        public IOptaneDiskPair SelectedDiskPair
        {
            get
            {
                if (_enabledPair != null)
                {
                    return _enabledPair;
                }
                var free = _storage.DiskList.Where(d => d.Usage == DiskUsageEnum.Free).ToList();
                var fast = free.Where(d => d.Type == DiskTypeEnum.NVMe && !d.IsSystemDisk).OrderBy(d => d.TotalSize).FirstOrDefault();
                var slow = free.Where(d => fast != null && d.Type != DiskTypeEnum.NVMe && d.TotalSize > fast.TotalSize).OrderByDescending(d => d.IsSystemDisk).FirstOrDefault();
                return slow == null ? null : new OptaneDiskPair
                {
                    FastDisk = fast,
                    SlowDisk = slow,
                    FileCacheModeRecommended = slow.IsSystemDisk ? NgsaFileCacheModeEnum.ResponsivenessEnhanced : NgsaFileCacheModeEnum.PerformanceEnhanced
                };
            }
        }

        public IHybridDiskModel HybridDiskModel => _storage.HybridDisks.FirstOrDefault(h => h.FastDisk != null && h.FastDisk.Id == SelectedDiskPair?.FastDisk.Id);

        private SupportLayout Support => _storage.Layout.Acceleration.Support;

        public void SetEnableMode(NgsaFileCacheModeEnum mode) => _mode = mode;

        /// <summary>
        /// Accelerates the recommended pair in the chosen mode (else the recommended one).
        /// </summary>
        public void EnableOptane()
        {
            var pair = SelectedDiskPair as OptaneDiskPair;
            if (Status != OptaneStatusEnum.IDLE || pair == null)
            {
                throw new HsaExceptionBase("Acceleration cannot be enabled now.");
            }
            _mode = _mode ?? pair.FileCacheModeRecommended;
            Run(OptaneStatusEnum.ENABLING, OptaneStatusEnum.ENABLE_COMPLETED, () =>
            {
                _enabledPair = pair;
                ((DiskModel)pair.FastDisk).Usage = DiskUsageEnum.ArrayMember;
                ((DiskModel)pair.SlowDisk).Usage = DiskUsageEnum.ArrayMember;
                _storage.OptaneControllerList.Add(new OptaneControllerModel { FastDisk = pair.FastDisk, SlowDisk = pair.SlowDisk, IsSystemVolume = pair.SlowDisk.IsSystemDisk });
                _host.Record("acceleration enabled in mode " + _mode);
            });
        }

        public void DisableOptane(bool shouldSwitch)
        {
            if (Status != OptaneStatusEnum.ENABLED)
            {
                throw new HsaExceptionBase("Acceleration is not enabled.");
            }
            Run(OptaneStatusEnum.DISABLING, OptaneStatusEnum.DISABLE_COMPLETED, () =>
            {
                _storage.OptaneControllerList.RemoveAll(c => c.FastDisk.Id == _enabledPair.FastDisk.Id);
                ((DiskModel)_enabledPair.FastDisk).Usage = DiskUsageEnum.Free;
                ((DiskModel)_enabledPair.SlowDisk).Usage = DiskUsageEnum.Free;
                _enabledPair = null;
                _mode = null;
            });
        }

        public bool CanChangeMode() => Status == OptaneStatusEnum.ENABLED;

        /// <summary>
        /// The restart finishes a completed enabling or disabling.
        /// </summary>
        public void Reboot()
        {
            _host.Record("reboot");
            if (_status == OptaneStatusEnum.ENABLE_COMPLETED || _status == OptaneStatusEnum.DISABLE_COMPLETED)
            {
                SetStatus(_status == OptaneStatusEnum.ENABLE_COMPLETED ? OptaneStatusEnum.ENABLED : OptaneStatusEnum.IDLE, null);
            }
        }

        private void Run(OptaneStatusEnum running, OptaneStatusEnum completed, Action complete)
        {
            SetStatus(running, 0);
            Task.Run(async () =>
            {
                for (uint progress = 10; progress <= 100; progress += 10)
                {
                    await Task.Delay(_storage.Layout.OperationStepMilliseconds);
                    SetStatus(running, progress);
                }
                complete();
                SetStatus(completed, 100);
                _storage.Changed();
            });
        }

        private void SetStatus(OptaneStatusEnum status, uint? progress)
        {
            _status = status;
            StatusChanged?.Invoke(this, new OptaneStatusChangedEventArgs { Status = status, Progress = progress });
        }
    }
}
