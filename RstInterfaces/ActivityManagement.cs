/*
 * Declares the storage operations the interface offers on volumes, disks, arrays and the system.
 * Each is an IActivity whose argument type carries the target plus any new value, bundled in a
 * named tuple when more than one is needed. IRAIDActions instead splits volume creation into three
 * awaited steps: RAIDConfirmationModel calls CreateVolume and hands the volume it gets back to the
 * other two.
 */
using System.Threading.Tasks;
using RST.Types;
using RstInterfaces.Components;
using RstInterfaces.RAID;

namespace RstInterfaces.ActivityManagement
{
    public interface IVolumeActions
    {
        bool IsBusy { get; }
        /// <summary>
        /// The tuple members are named, so callers pass (volume, name) and implementations read
        /// args.volume and args.name.
        /// </summary>
        IActivity<(IVolumeModel volume, string name)> RenameVolumeAction { get; }
        IActivity<IVolumeModel> DeleteVolumeAction { get; }
        IActivity<IVolumeModel> InitializeVolumeAction { get; }
        IActivity<IVolumeModel> VerifyVolumeAction { get; }
        IActivity<IVolumeModel> CancelVolumeAction { get; }
        IActivity<IVolumeModel> MarkAsNormalAction { get; }
        IActivity<(IVolumeModel volume, VolumeCachePolicyEnum policy)> SetVolumeCachePolicyAction { get; }
        IActivity<(IVolumeModel volume, bool enabled)> SetVolumeWindowFlushingAction { get; }
        IActivity<(IVolumeModel volume, ulong size)> VolumeExpandAction { get; }
        IActivity<(IVolumeModel volume, RaidLevelEnum level)> VolumeRaidChangeAction { get; }
        IActivity<(IVolumeModel volume, IDiskModel disk)> RebuildVolumeAction { get; }
    }

    public interface IDiskActions
    {
        IActivity<IDiskModel> MarkAsSpare { get; }
        IActivity<IDiskModel> ClearMetadata { get; }
    }

    public interface IArrayActions
    {
        IActivity<(IArrayModel array, IDiskModel disk)> AddDiskAction { get; }
        /// <summary>
        /// Carries the name, level and size together, the same three values the RAID wizard data
        /// holds for a new volume.
        /// </summary>
        IActivity<(IArrayModel array, string name, RaidLevelEnum level, ulong size)> AddVolumeAction { get; }
    }

    public interface ISystemActions
    {
        IActivity<PersistentEventsEnum> ResetPerisitentEventAction { get; }
    }

    /// <summary>Creates a RAID volume and sets it up; each answers the volume, or null when it failed.</summary>
    public interface IRAIDActions
    {
        Task<IVolumeModel> CreateVolume(IRAIDDataModel config);
        Task<bool> SetWriteBackCache(IVolumeModel volume);
        Task<bool> InitializeParity(IVolumeModel volume);
    }

    public interface IRefreshAction
    {
    }

    public interface IEventAsyncAwaiter
    {
    }
}
