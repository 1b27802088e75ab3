/*
 * Enumerations shared by the interfaces and models: disk, controller, RAID level, strip size,
 * cache, volume and system states, plus flags enums for mail notification.
 */
using System;

namespace RST.Types
{
    /// <summary>The kind of a disk; the RAID wizard offers it as the bus that the volume's disks share.</summary>
    public enum DiskTypeEnum { Unknown, HDD, SSD, NVMe }

    public enum ControllerTypeEnum { SATA, PCIe }

    public enum DiskUsageEnum { Free, ArrayMember, Spare }

    /// <summary>
    /// The wizard orders its level list by these values, so declaration order is display order.
    /// </summary>
    public enum RaidLevelEnum { Raid0, Raid1, Raid10, Raid5 }

    /// <summary>
    /// Each value equals the strip size in KB, so (int)StripSizeEnum.Size64KB is 64.
    /// </summary>
    public enum StripSizeEnum { Size4KB = 4, Size8KB = 8, Size16KB = 16, Size32KB = 32, Size64KB = 64, Size128KB = 128 }

    public enum VolumeCachePolicyEnum { Off, ReadOnly, WriteBack, WriteThrough }

    public enum VolumeStateEnum
    {
        VSTE_NORMAL,
        VSTE_DEGRADED,
        VSTE_FAILED,
        VSTE_INITIALIZED,
        VSTE_REBUILDING,
        VSTE_VERIFIED_REPAIR,
        VSTE_MIGRATION,
        VSTE_LOCK_AUTHORIZATION
    }

    public enum OptaneVolumeConcatStateEnum { Normal, Degraded, Failed }

    public enum SystemStatusEnum { Unknown, Ok, Warning, Error }

    public enum PersistentEventsEnum { PinningFeatureRemoved }

    public enum NgsaFileCacheModeEnum { PerformanceEnhanced, ResponsivenessEnhanced }
}

namespace RstMailServiceUtils
{
    /// <summary>
    /// The bit values 1, 2 and 4 combine without overlap: Disk | System is 5.
    /// </summary>
    [Flags]
    public enum DeviceTypeEnum { Disk = 1, Volume = 2, System = 4 }

    [Flags]
    public enum SeverityEnum { Information = 1, Warning = 2, Error = 4 }

    public interface IRegistryWrapper
    {
        void SetMailServiceRegistryValue(bool enabled);
    }
}
