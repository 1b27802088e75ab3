/*
 * Describes the storage items the interface shows: disks, volumes, arrays, controllers, system
 * info, Optane controllers, hybrid disks, ports and ATAPI devices. Their models expose read-only
 * state, and several raise Updated to signal a change. View models add selection and the names of
 * the resources that present an item and its properties; disk view models hand back their model
 * through GetModel.
 */
using System;
using System.Collections.Generic;
using RST.Types;
using RstInterfaces.Components.Disk;
using RstInterfaces.Components.Optane;
using RstInterfaces.Components.Volume;

namespace RstInterfaces.Components
{
    public interface IDiskModel
    {
        string Id { get; }
        string Model { get; }
        string SerialNumber { get; }
        /// <summary>
        /// The RAID wizard groups free disks by this value and offers each group as a bus.
        /// </summary>
        DiskTypeEnum Type { get; }
        /// <summary>
        /// Matched against IControllerModel.Type to find the controllers that serve a bus's free
        /// disks.
        /// </summary>
        ControllerTypeEnum ControllerType { get; }
        /// <summary>
        /// The wizard uses the smallest TotalSize among the chosen disks as the base of the largest
        /// volume size. It also compares each disk's TotalSize against that maximum to decide
        /// whether the disk's data can be kept.
        /// </summary>
        ulong TotalSize { get; }
        int Port { get; }
        /// <summary>
        /// In the wizard a chosen system disk must be the kept disk, and a second system disk
        /// cannot join the selection.
        /// </summary>
        bool IsSystemDisk { get; }
        /// <summary>
        /// The wizard models offer only disks whose value is Free.
        /// </summary>
        DiskUsageEnum Usage { get; }
        event EventHandler Updated;
    }

    public interface IVolumeModel
    {
        string Id { get; }
        string Name { get; }
        VolumeStateEnum State { get; }
        bool IsSystemVolume { get; }
        RaidLevelEnum RaidLevel { get; }
        ulong TotalSize { get; }
        ulong BadBlocks { get; }
        uint? PhysicalSectorSize { get; }
        uint? LogicalSectorSize { get; }
        StripSizeEnum StripSize { get; }
        bool IsInitialized { get; }
        uint OperationProgress { get; }
        VolumeCachePolicyEnum CachePolicy { get; }
        bool? WindowsFlushingEnabled { get; }
        IArrayModel Array { get; }
        bool IsPollingRunning { get; }
        void StartPolling();
        void StopPolling();
        event EventHandler Updated;
    }

    public interface IArrayModel
    {
        string Id { get; }
        string Name { get; }
        DiskTypeEnum DiskType { get; }
        ulong TotalSize { get; }
        ulong FreeSize { get; }
        IEnumerable<IDiskModel> Disks { get; }
        IEnumerable<IVolumeModel> Volumes { get; }
        event EventHandler Updated;
    }

    public interface IControllerModel
    {
        ControllerTypeEnum Type { get; }
        /// <summary>
        /// Nullable: the wizard skips a controller only when this is true, so false and null both
        /// count as RAID mode.
        /// </summary>
        bool? IsAHCIMode { get; }
        /// <summary>
        /// For a bus, the wizard merges these lists over its controllers, drops duplicates and
        /// orders the result by enum value.
        /// </summary>
        IEnumerable<RaidLevelEnum> SupportedRaidLevels { get; }
    }

    public interface ISystemInfoModel
    {
        SystemStatusEnum SystemStatus { get; }
        IEnumerable<PersistentEventsEnum> PersistentEvents { get; }
        string DriverVersion { get; }
    }

    public interface IOptaneControllerModel
    {
        IDiskModel FastDisk { get; }
        IDiskModel SlowDisk { get; }
        OptaneVolumeConcatStateEnum OptaneVolumeConcatState { get; }
        bool? IsSystemVolume { get; }
        uint? PhysicalSectorSize { get; }
        uint? LogicalSectorSize { get; }
        event EventHandler Updated;
    }

    public interface IATAPIDeviceModel
    {
        string Model { get; }
        int Port { get; }
    }

    /// <summary>An item of the storage overview.</summary>
    public interface IComponentViewModel
    {
        bool IsSelected { get; set; }
        string PropertiesTemplateResourcesName { get; }
        string DataTemplateResourcesName { get; }
    }

    public interface IATAPIDeviceViewModel : IComponentViewModel
    {
    }

    public interface IStorageStatusViewModel
    {
        object StatusIcon { get; }
        string StatusMessage { get; }
    }
}

namespace RstInterfaces.Components.Disk
{
    public interface IThirdPartyDiskModel
    {
        string Model { get; }
        string SerialNumber { get; }
        ulong TotalSize { get; }
        int Port { get; }
    }

    public interface IDiskPropertiesViewModel
    {
        string Name { get; }
        string Size { get; }
        string DiskAddressString { get; }
    }

    public interface IDiskActionsViewModel
    {
    }

    public interface IDiskViewModel : IComponentViewModel, IDisposable
    {
        IDiskPropertiesViewModel Properties { get; }
        IDiskModel GetModel();
    }
}

namespace RstInterfaces.Components.Volume
{
    public interface IVolumePropertiesViewModel : IDisposable
    {
    }

    public interface IVolumeActionsViewModel
    {
    }

    public interface IVolumeViewModel : IComponentViewModel, IDisposable
    {
    }
}

namespace RstInterfaces.Components.Array
{
    using RstInterfaces.Base;

    /// <summary>
    /// Binds the generic switcher to array contexts, so SwitchContext takes an ArrayContextEnum and
    /// the IArrayModel it applies to.
    /// </summary>
    public interface IArrayContextSwitcher : IContextSwitcher<ArrayContextEnum, IArrayModel>
    {
    }

    public interface IArrayActionsViewModel
    {
    }

    public interface IArrayViewModel : IComponentViewModel
    {
    }
}

namespace RstInterfaces.Components.Optane
{
    public interface IOptaneVolumeViewModel : IComponentViewModel, IDisposable
    {
    }

    public interface IOptaneArrayViewModel : IComponentViewModel, IDisposable
    {
    }
}

namespace RstInterfaces.Components.HybridDisk
{
    public interface IHybridDiskModel
    {
        string Name { get; }
        IDiskModel FastDisk { get; }
        IDiskModel SlowDisk { get; }
        IOptaneControllerModel OptaneController { get; }
    }

    public interface IHybridDiskViewModel : IComponentViewModel, IDisposable
    {
    }
}

namespace RstInterfaces.Components.Port
{
    public interface IPortModel
    {
        bool IsExternal { get; }
        int PhyAddressPort { get; }
    }

    public interface IPortViewModel : IComponentViewModel
    {
    }
}
